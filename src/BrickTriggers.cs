/*
 * Triggers that act on other bricks. Each BrickTrigger names a target Brick and a direction, and
 * BrickTriggers groups them by kind. Start, Trigger and RewindTrigger each walk all the groups in
 * a fixed order and call the matching hook on every enabled trigger that has a target. The
 * concrete triggers move the target's MovementController, pause and play its platform move, rotate
 * it or rewind that rotation, or switch on its rotate action.
 */
using System;
using UnityEngine;
using static Enums;

[Serializable]
public abstract class BrickTrigger
{
    public bool Enabled;
    public Brick Brick;
    public eDirection Direction = eDirection.Left;

    public abstract void OnStart();
    public abstract void OnTrigger();
    public abstract void OnRewindTrigger();
}

[Serializable]
public class BrickTriggers
{
    public MoveObstacleTrigger[] MoveObstacleTrigger;
    public MovePlatformTrigger[] MovePlatformTrigger;
    public RotateTrigger[] RotateTrigger;
    public EnablerTrigger[] EnableTrigger;

    [HideInInspector] public Brick Brick;

    /// <summary>
    /// The array is rebuilt on each read, and the groups are visited in this order: move obstacle,
    /// move platform, rotate, enable.
    /// </summary>
    private BrickTrigger[][] m_Triggers
    {
        get
        {
            return new BrickTrigger[][] {   MoveObstacleTrigger, 
                                            MovePlatformTrigger,
                                            RotateTrigger,
                                            EnableTrigger
                                        };
        }
    }

    public void Start(Brick i_Brick)
    {
        Brick = i_Brick;

        foreach(BrickTrigger[] brickTrigger in m_Triggers)
        {
            foreach(BrickTrigger trigger in brickTrigger)
            {
                // Triggers that are disabled or have no target Brick are skipped here and in the
                // other two passes.
                if(trigger.Enabled && trigger.Brick != null)
                {
                    trigger.OnStart();
                }
            }
        }
    }

    public void Trigger()
    {
        foreach(BrickTrigger[] brickTrigger in m_Triggers)
        {
            foreach(BrickTrigger trigger in brickTrigger)
            {
                if(trigger.Enabled && trigger.Brick != null)
                {
                    trigger.OnTrigger();
                }
            }
        }
    }

    public void RewindTrigger()
    {
        foreach(BrickTrigger[] brickTrigger in m_Triggers)
        {
            foreach(BrickTrigger trigger in brickTrigger)
            {
                if(trigger.Enabled && trigger.Brick != null)
                {
                    trigger.OnRewindTrigger();
                }
            }
        }
    }
}

[Serializable]
public class EnablerTrigger : BrickTrigger
{
    public bool Rotate;

    public override void OnRewindTrigger()
    {
        
    }

    public override void OnStart()
    {
        
    }

    public override void OnTrigger()
    {
        enableActions();
    }

    void enableActions()
    {

        if(Rotate)
        {
            enableAction(Brick.ActionsManager.Rotate);
        }
    }

    void enableAction(Actions i_Action)
    {
        // Enabled is set first because Awake and Start only run OnAwake and OnStart on an enabled
        // action. Calling them again gives the rotate action the setup it skipped while it was
        // off.
        i_Action.Enabled = true;
        i_Action.Awake(Brick.ActionsManager, Brick);
        i_Action.Start(Brick);
    }
}

[Serializable]
public class MoveObstacleTrigger : BrickTrigger
{
    public override void OnStart()
    {
        
    }

    public override void OnTrigger()
    {
        MovementController movementController = Brick.GetComponent<MovementController>();

        if(movementController != null)
        {
            // Nothing happens when the target has no MovementController.
            movementController.Move(Direction);
        }
    }

    public override void OnRewindTrigger()
    {
        
    }

}

[Serializable]
public class MovePlatformTrigger : BrickTrigger
{
    public override void OnStart()
    {
        // The platform starts paused and stays still until this trigger fires and calls Play.
        Brick.ActionsManager.MovePlatformAction.Pause();
    }

    public override void OnTrigger()
    {
        Brick.ActionsManager.MovePlatformAction.Play();
    }

    public override void OnRewindTrigger()
    {
        Debug.LogError("No OnRewindTrigger in MovePlatformTrigger");
    }

}

[Serializable]
public class RotateTrigger : BrickTrigger
{
    public bool StartRotated;

    [Tooltip("Kill tween on finish")]
    public bool KillOnFinish;

    public override void OnStart()
    {
        if(StartRotated)
        {
            // The target is put in its rotated state at start, through the Rotate overload that
            // takes 0.0f, the direction and true.
            Brick.ActionsManager.Rotate.Tween(0.0f, Direction, true);
        }
    }

    public override void OnTrigger()
    {
        // KillOnFinish is passed on to Rotate.Tween; its tooltip says it kills the tween when the
        // tween ends.
        Brick.ActionsManager.Rotate.Tween(Direction, KillOnFinish);
    }

    public override void OnRewindTrigger()
    {
        Brick.ActionsManager.Rotate.Rewind();
    }
}
