/*
 * Base for the per-block behaviours an ActionsManager drives. Every entry point is gated on
 * Enabled, and enter and exit calls are routed to the subclass hooks. The manager calls Awake,
 * then Start, then InteractEnter and InteractExit as a runner arrives and leaves. OnInteract fires
 * on only one of those two, chosen by InteractType. Tweener holds the subclass's current tween,
 * and Rewind plays that tween backwards.
 */
using System;
using UnityEngine;
using DG.Tweening;

[Serializable]
public abstract class Actions
{
    //variables
    public bool Enabled;
    public Enums.eInteractType InteractType;

    [HideInInspector] public ActionsManager ActionsManager;
    [HideInInspector] public Brick Brick;

    private Tween m_Tweener;
    public Tween Tweener
    {
        get { return m_Tweener; }
        set
        {
            m_Tweener = value;
            // The kill callback sets the field to null, so a tween that auto-kills on completion
            // leaves Tweener null afterwards; a tween that was replaced leaves its successor.
            if(m_Tweener != null)
                m_Tweener.OnKill(() => { if(m_Tweener == value) m_Tweener = null; });
        }
    }

    [HideInInspector] public bool IsRewindAvailable;
    public Action OnInteractionEnter;
    public Action OnInteractionExit;

    //functions

    #region States
    protected abstract void OnInteractEnter(MovementController i_MovementController);

    protected abstract void OnInteractExit(MovementController i_MovementController);

    protected abstract void OnInteract(MovementController i_MovementController);

    protected virtual void OnAwake() { }

    protected virtual void OnStart() { }
    #endregion

    #region Rewind
    /// <summary>
    /// Rewind the tween
    /// </summary>
    /// <param name="i_RewindFinishCallback">Callback once the rewind is done</param>
    /// <param name="i_RewindStartCallback">Callback once the rewind is started</param>
    /// <param name="i_Delay">Delay before the rewind starts</param>
    public virtual void Rewind(Action i_RewindFinishCallback = null, Action i_RewindStartCallback = null, float i_Delay = 0.0f)
    {
        // The delay runs in unscaled time because of the true argument, so a paused or slowed time
        // scale does not stretch it.
        DOVirtual.DelayedCall(i_Delay, () => { OnRewindStart(i_RewindFinishCallback, i_RewindStartCallback, i_Delay); }, true);
    }

    protected virtual void OnRewindStart(Action i_RewindFinishCallback = null, Action i_RewindStartCallback = null, float i_Delay = 0.0f)
    {
        if (m_Tweener != null) 
        {
            // Only a tween that has moved off its start and is not already heading back gets
            // rewound. A tween still at position 0, or one mid-rewind, is left alone and neither
            // callback runs.
            if(m_Tweener.fullPosition > 0.0f && !m_Tweener.IsBackwards())
            {
                m_Tweener.OnRewind(() => { OnRewindFinish(i_RewindFinishCallback); });
                m_Tweener.PlayBackwards();
                i_RewindStartCallback.InvokeSafe();
            }
            // The manager's trigger is switched On whenever a tween exists, even when the rewind
            // itself was skipped.
            ActionsManager.TriggerAction.TriggerState = Enums.eTriggerState.On;
        }
    }

    protected virtual void OnRewindFinish(Action i_RewindFinishCallback = null)
    {
        i_RewindFinishCallback.InvokeSafe();
    }
    #endregion Rewind

    #region Start / End
    /// <param name="i_ActionsManager"></param>
    /// <param name="i_Brick"></param>
    public void Awake(ActionsManager i_ActionsManager, Brick i_Brick)
    {
        // References are stored before the Enabled check, so a disabled action still knows its
        // manager and brick if something switches it on later.
        ActionsManager = i_ActionsManager;
        Brick = i_Brick;

        if(Enabled)
        {
            OnAwake();
        }
    }

    public void Start(Brick i_BrickInteracted)
    {
        if(Enabled)
        {
            OnStart();
        }
    }

    public void InteractEnter(MovementController i_MovementController, Brick i_BrickInteracted)
    {
        if(Enabled)
        {
            OnInteractEnter(i_MovementController);

            //only when entering
            if(InteractType == Enums.eInteractType.Enter)
            {
                OnInteract(i_MovementController);
            }
        }
    }

    public void InteractExit(MovementController i_MovementController, Brick i_BrickInteracted)
    {
        if(Enabled)
        {
            OnInteractExit(i_MovementController);

            //only when exiting
            if(InteractType == Enums.eInteractType.Exit)
            {
                OnInteract(i_MovementController);
            }
        }
    }
    #endregion
}
