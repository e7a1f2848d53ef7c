// Stand-in for iRDS's IRDSObstacle: something on the track the AI avoids (or drives into when hitObject), with its size, centre and speed.
using UnityEngine;

namespace IRDS
{
    public class IRDSObstacle : MonoBehaviour
    {
        public bool hitObject;
        public Transform MyTransform { get; private set; }
        public Transform Center { get; private set; }
        public float CarWidth { get; private set; }
        public float CarDepth { get; private set; }
        public Vector3 Speed => body != null ? MyTransform.InverseTransformDirection(body.velocity) : Vector3.zero;

        Rigidbody body;

        void Awake()
        {
            MyTransform = transform;
            body = GetComponentInParent<Rigidbody>();
            Bounds b = IRDSGround.LocalBounds(transform);
            CarWidth = b.size.x;
            CarDepth = b.size.z;
            if (b.center.sqrMagnitude < 1e-6f)
            {
                Center = transform;
                return;
            }
            Center = new GameObject("ObstacleCenter").transform;
            Center.SetParent(transform, false);
            Center.position = transform.position + transform.rotation * b.center;
        }
    }
}
