/*
 * Shakes the game camera's position whenever something enters this trigger, then destroys the
 * assigned BoxCollider component, if one is set.
 */
using DG.Tweening;
using UnityEngine;


public class ShakeCameraOnTrigger : MonoBehaviour
{
    public BoxCollider BoxCollider;
    public float ShakeDuration = 1f;
    public float ShakeStrength = 1f;

    private void OnTriggerEnter(Collider other)
    {
        GameManager.Instance.Camera.DOShakePosition(ShakeDuration, ShakeStrength);
        if(BoxCollider != null)
        {
            Destroy(BoxCollider);
        }
    }
}
