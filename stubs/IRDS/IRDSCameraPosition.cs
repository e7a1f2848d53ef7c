// Stand-in for iRDS's IRDSCameraPosition: one camera view of a car (its transform is the view point) with the distances, dampings and field of view the iRDS cameras follow it with.
using UnityEngine;

public class IRDSCameraPosition : MonoBehaviour
{
    public float distance = 6f, height = 2f;
    public Vector3 distanceSides;
    public float heightDamping = 2f, rotationDamping = 3f, sidesDamping = 2f;
    public float fieldOfView = 60f, minFieldOfView = 60f, maxFieldOfView = 75f, fieldOfViewChangeSpeedMultiplier = 1f;
    public bool getRotationFromWaypoints;
}
