/*
 * Makes the runner jump onto a target brick. On request it also shakes the camera on landing, by
 * adding a trigger collider to the target and configuring a ShakeCameraOnTrigger on the runner.
 */
using System;
using UnityEngine;
using DG.Tweening;

[Serializable]
public class JumpAction : Actions, ITween
{
    public Brick Target;
    public bool ShakeOnLand;


    [SerializeField]
    Ease m_Ease = Ease.OutBounce;

    public Ease Ease
    {
        get
        {
            return m_Ease;
        }
        set
        {
            m_Ease = value;
        }
    }

    public float JumpPower = 1.5f;

    [SerializeField]
    float m_Duration = 1.5f;

    public float Duration
    {
        get
        {
            return m_Duration;
        }
        set
        {
            m_Duration = value;
        }
    }

    public float ShakeDuration = 1;

    public float ShakeStrength = 1;


    protected override void OnInteractEnter(MovementController i_MovementController)
    {
        
    }

    protected override void OnInteractExit(MovementController i_MovementController)
    {
        
    }

    protected override void OnInteract(MovementController i_MovementController)
    {
        if(Target != null)
        {
            // Subtracting PivotBottomOffset aims the runner's pivot so that its bottom, not its
            // pivot, meets the target's top.
            i_MovementController.Jump(Target.TopPosition - i_MovementController.PivotBottomOffset, JumpPower, Duration, Ease);

            if(ShakeOnLand)
            {
                //Add Trigger For Shake
                BoxCollider boxCollider = Target.gameObject.AddComponent<BoxCollider>();

                // The trigger's center y is 2 / scale.y, limited to 0..1. A target scaled 4 high
                // gets 0.5, and one scaled 2 or less gets 1.
                boxCollider.center = boxCollider.center.Change(y: Mathf.Clamp(2 / Target.transform.localScale.y, 0, 1));
                // Each such interaction adds a collider with AddComponent, while the shaker on the
                // runner is reused and repointed at the newest collider.
                boxCollider.isTrigger = true;
                
                i_MovementController.GetOrAddComponent<ShakeCameraOnTrigger>().BoxCollider = boxCollider;
                i_MovementController.GetOrAddComponent<ShakeCameraOnTrigger>().ShakeDuration = ShakeDuration;
                i_MovementController.GetOrAddComponent<ShakeCameraOnTrigger>().ShakeStrength = ShakeStrength;
            }
        }
    }

}
