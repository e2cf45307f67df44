/*
 * Toggles an object's height. Each Execute tweens Y to YDestination when not activated, or back to
 * the Y recorded at Start otherwise, and IsActivated flips only when that tween completes.
 */
using DG.Tweening;
using UnityEngine;

public class TriggerMovement : Trigger
{
    public float Duration = 2f;
    public bool IsActivated = false;
    public float YDestination;
    public float YDestinationOrginal;

    private void Start()
    {
        YDestinationOrginal = transform.position.y;
    }

    public override void Execute(System.Action i_OnActivatedCallback, System.Action i_OnDeactivatedCallback)
    {
        // The callbacks replace any earlier ones and are kept for later parameterless Execute
        // calls.
        OnTargetActivate = i_OnActivatedCallback;
        OnTargetDeactivate = i_OnDeactivatedCallback;
        // Because IsActivated changes only on completion, calling Execute again mid-tween starts
        // another tween in the same direction.
        if (!IsActivated)
        {
            transform.DOMoveY(YDestination, Duration).OnComplete(onActivated);
        }
        else
        {
            transform.DOMoveY(YDestinationOrginal, Duration).OnComplete(onDeactivated);
        }
    }

    public override void Execute()
    {
        if (!IsActivated)
        {
            transform.DOMoveY(YDestination, Duration).OnComplete(onActivated);
        }
        else
        {
            transform.DOMoveY(YDestinationOrginal, Duration).OnComplete(onDeactivated);
        }
    }

    private void onActivated()
    {
        OnTargetActivate.InvokeSafe();
        // The flag is set after the callback runs, so the callback still sees the old state.
        IsActivated = true;
    }

    private void onDeactivated()
    {
        OnTargetDeactivate.InvokeSafe();
        IsActivated = false;
    }
}
