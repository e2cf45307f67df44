/*
 * Drives a pressure switch. Awake registers a scale move on the switch brick with the
 * ActionsManager's MoveAction. Entering plays a click and, in the target modes, resets or arms the
 * linked RewindTarget switch. Leaving marks the switch Off and rewinds it according to RewindMode.
 * Interacting fires the BrickTriggers, which receive this brick on Start.
 */
using System;
using DG.Tweening;
using UnityEngine;

[Serializable]
public class TriggerAction : Actions
{
    public Enums.eTriggerState TriggerState;
    public Brick RewindTarget;
    public float RewindTime;
    public BrickTriggers  BrickTriggers;
    [Tooltip("RewindTriggerOnly - Will allow to hit the trigger numerous times (rotating bridge over and over, ex.level11)")]
    public Enums.eRewindModes RewindMode = Enums.eRewindModes.Exit;

    protected override void OnAwake()
    {
        base.OnAwake();
        // A switch that starts Off passes increaseDistance. Only RewindTriggerOnly passes
        // toggleDirection as false.
        var increaseDistance = TriggerState == Enums.eTriggerState.Off;
        var toggleDirection = RewindMode != Enums.eRewindModes.RewindTriggerOnly;
        this.ActionsManager.MoveAction.Add(Brick, new Destination(new Vector3(0, 0.15f, 0), new Vector3(0, 1, 0), DestinationType.Scale), 0.5f, toggleDirection, increaseDistance);
        this.ActionsManager.MoveAction.Enabled = true;
    }
    protected override void OnStart()
    {
        BrickTriggers.Start(Brick);
    }
    protected override void OnInteractEnter(MovementController i_MovementController)
    {
        SoundManager.Instance.PlayTriggerClickSound();
        // In Target mode with the target switch Off, the target is reset first, and the switch
        // below then also arms rewindOnTarget.
        if (RewindMode == Enums.eRewindModes.Target && RewindTarget != null && RewindTarget.ActionsManager.TriggerAction.TriggerState == Enums.eTriggerState.Off)
        {
            rewindTargetOnly();
        }
        switch (RewindMode)
        {
            case Enums.eRewindModes.Target:
                rewindOnTarget();
                break;
            case Enums.eRewindModes.RewindTargetOnly:
                rewindTargetOnly();
                break;
            default:
                break;
        }
    }
    protected override void OnInteractExit(MovementController i_MovementController)
    {
        // The state is set Off on every exit before the mode is handled; RewindTriggerOnly sets it
        // back to On.
        this.Brick.ActionsManager.TriggerAction.TriggerState = Enums.eTriggerState.Off;

        switch (RewindMode)
        {
            // Schedules a rewind after RewindTime seconds and also arms a rewind for when
            // RewindTarget is next entered.
            case Enums.eRewindModes.TimeOrTarget:
                rewindOnTime(RewindTime);
                rewindOnTarget();
                break;
            case Enums.eRewindModes.Exit:
                rewindOnExit();
                break;
            case Enums.eRewindModes.RewindTriggerOnly:
                rewindTriggerOnly();
                break;
            case Enums.eRewindModes.None:
                break;
            default:
                break;
        }
    }
    protected override void OnInteract(MovementController i_MovementController)
    {
        BrickTriggers.Trigger();
    }
    private void rewindOnExit()
    {
        rewind();
    }
    private void rewindOnTime(float i_Delay)
    {
        // The callback resets the BrickTriggers once the delayed rewind of the move runs.
        Brick.ActionsManager.MoveAction.Rewind(null, rewindBrickTriggers, i_Delay);
    }
    private void rewindOnTarget()
    {
        // Registers with RewindTarget's OnInteractionEnterOnce, so stepping onto the target
        // rewinds this switch and its triggers.
        RewindTarget.OnInteractionEnterOnce(() =>
        {
            rewind();
        });
    }
    private void rewindTargetOnly()
    {
        // The target switch's press is played back and it is marked On; this switch stays pressed.
        RewindTarget.ActionsManager.MoveAction.Rewind();
        RewindTarget.ActionsManager.TriggerAction.TriggerState = Enums.eTriggerState.On;
    }
    private void rewindTriggerOnly()
    {
        // reverse the trigger tween if we can
        if (Brick.ActionsManager.MoveAction.TweenOutOfSequence != null)
        {
            // The press is played back in place, and RecreateTweens is set on the move action
            // afterwards.
            Brick.ActionsManager.MoveAction.TweenOutOfSequence.PlayBackwards();
            Brick.ActionsManager.MoveAction.RecreateTweens = true;
        }
        Brick.ActionsManager.TriggerAction.TriggerState = Enums.eTriggerState.On;
    }
    /// <summary>
    /// The move is rewound before the BrickTriggers are reset.
    /// </summary>
    private void rewind()
    {
        Brick.ActionsManager.MoveAction.Rewind();
        rewindBrickTriggers();
    }
    private void rewindBrickTriggers()
    {
        BrickTriggers.RewindTrigger();
    }
}
