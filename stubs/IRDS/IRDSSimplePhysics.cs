// Stand-in for iRDS's IRDSSimplePhysics: the simplified car's contact state found each step (on the ground, surface material, longitudinal and lateral slip, wheel spin angle, steering).
using UnityEngine;

public class IRDSSimplePhysics : MonoBehaviour
{
    public float wheelRadius = 0.34f, groundDistance = 0.6f;
    public bool onGround;
    public PhysicMaterial contactMaterial;
    public float longSlip, lateralSlip, rotation, steering;

    Rigidbody body;
    IRDSCarControllInput inputs;

    void Awake()
    {
        body = GetComponent<Rigidbody>();
        inputs = GetComponent<IRDSCarControllInput>();
    }

    void FixedUpdate()
    {
        onGround = IRDSGround.Cast(transform, transform.position + transform.up * 0.1f, -transform.up, groundDistance + 0.1f, out RaycastHit hit);
        contactMaterial = onGround ? hit.collider.sharedMaterial : null;
        steering = inputs != null ? inputs.inputSteer : 0f;
        Vector3 local = body != null ? transform.InverseTransformDirection(body.velocity) : Vector3.zero;
        lateralSlip = onGround ? Mathf.Abs(local.x) : 0f;
        longSlip = onGround && inputs != null ? Mathf.Abs(inputs.inputTorque - inputs.brake) * Mathf.Clamp01(1f - Mathf.Abs(local.z) / 10f) : 0f;
        rotation = Mathf.Repeat(rotation + local.z / wheelRadius * Time.fixedDeltaTime, 2f * Mathf.PI);
    }
}
