/*
 * Turns on built-in gravity for the Rigidbody of whatever enters this trigger.
 */
using UnityEngine;

public class GravityEnabledCollider : MonoBehaviour
{
    private void OnTriggerEnter(Collider other)
    {
        // The entering object must have a Rigidbody, or this line throws.
        other.GetComponent<Rigidbody>().useGravity = true;
    }
}
