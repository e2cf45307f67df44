/*
 * Destroys the parent object of anything entering this trigger, killing its tweens first.
 */
using DG.Tweening;
using UnityEngine;

public class ObstacleDestroyCollider : MonoBehaviour
{
    private void OnTriggerEnter(Collider other)
    {
        other.transform.parent.DOKill();
        Destroy(other.transform.parent.gameObject);
    }
}
