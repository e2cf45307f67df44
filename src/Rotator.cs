/*
 * Spins the object each frame about Axis, taken in local space, at RotateSpeed degrees per second.
 */
using UnityEngine;

public class Rotator : MonoBehaviour
{
    public Vector3 Axis;
    public float RotateSpeed = 90;

    private void Update()
    {
        transform.rotation *= Quaternion.AngleAxis(RotateSpeed * Time.deltaTime, Axis);
    }
}
