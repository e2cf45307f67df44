/*
 * Replaces Unity's built-in gravity on the Rigidbody with a scaled downward acceleration applied
 * every physics step.
 */
using UnityEngine;

[RequireComponent(typeof(Rigidbody))]
public class CustomGravity : MonoBehaviour
{
    /// <summary>
    /// Static, so changing it affects every instance at once.
    /// </summary>
    public static float globalGravity = -9.81f;
    public float gravityScale = 1.0f;

    private Rigidbody m_rb;

    private void OnEnable()
    {
        m_rb          = GetComponent<Rigidbody>();

        m_rb.useGravity = false;
    }

    private void FixedUpdate()
    {
        // For example, gravityScale 0.5 gives -4.905 on the Y axis.
        Vector3 gravity = globalGravity * gravityScale * Vector3.up;
        m_rb.AddForce(gravity, ForceMode.Acceleration);
    }
}
