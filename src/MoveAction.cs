/*
 * Moves one or more target bricks when this action fires. Targets marked as sequence are joined
 * into a single paused Sequence stored in Tweener, while a non-sequence target gets its own tween.
 * Both are played forward on each interaction. RunOnce and RecreateTweens decide whether those
 * tweens are built once and reused, or rebuilt after the last one has stopped.
 */
using System;
using System.Collections.Generic;
using UnityEngine;
using DG.Tweening;

[Serializable()]
public class MoveAction : Actions
{
    [Tooltip("This will set enable = false, once the tween is finished")]
    public bool RunOnce;

    [Tooltip("This will enable to re-tween, incase we want to tween again and again, and once the tween finishes it has new value, so we want to tween with the new values (ex. a Trigger that lowers a Wall, 1 by 1)")]
    public bool RecreateTweens;

    public List<MoveTarget> MoveTargets;
    public Tween TweenOutOfSequence;

    protected override void OnStart()
    {
        base.OnStart();

        foreach(MoveTarget t in MoveTargets)
        {
            t.OnStart();
        }

    }

    public void Add(Brick i_Target, Destination i_Destination, float i_Duration = 1.0f, bool i_IsSequence = true, bool i_TweenImmediately = false, Ease i_Ease = Ease.OutQuad)
    {
        // An added target is inserted at index 0, so it is joined before the targets set up
        // earlier.
        MoveTargets.Insert(0, new MoveTarget(i_Target, i_Destination, i_Duration, i_IsSequence, i_TweenImmediately, i_Ease, false));
    }

    #region states

    protected override void OnInteractEnter(MovementController i_MovementController)
    {

    }

    protected override void OnInteractExit(MovementController i_MovementController)
    {

    }

    protected override void OnInteract(MovementController i_MovementController)
    {
        // Auto-killed tweens clear Tweener when they complete, which lets the next interaction
        // build fresh ones.
        bool autoKill = RunOnce || RecreateTweens;
        
        if(Tweener == null || (RecreateTweens && !isTweenerPlaying()))
        {
            // RunOnce switches the action off as soon as its tweens are built, so later entries
            // skip it while the first run is still playing.
            Enabled = !RunOnce;

            Tweener = DOTween.Sequence().
                           SetTarget(Brick.transform).
                           SetAutoKill(autoKill).
                           Pause();

            foreach(MoveTarget t in MoveTargets)
            {
                if(t.IsSequence)
                {
                    (Tweener as Sequence).Join(t.Tween());
                }
                else if(TweenOutOfSequence == null || RecreateTweens)
                {
                    // On a normal build only the first non-sequence target gets a tween, because
                    // the field is already set for the rest. With RecreateTweens each one is
                    // tweened and the field keeps the last.
                    TweenOutOfSequence = t.Tween();
                }
            }
        }

        if(TweenOutOfSequence != null)
        {
            TweenOutOfSequence.PlayForward();
        }

        // Tweens that were kept are played forward again rather than rebuilt.
        Tweener.PlayForward();
    }

    #endregion ends

    bool isTweenerPlaying()
    {
        bool isTweenerPlaying = false;

        if(Tweener != null)
        {
            isTweenerPlaying = Tweener.IsPlaying();
        }

        return isTweenerPlaying;
    }
}
