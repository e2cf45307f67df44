/*
 * One tweened change of a brick's local position or scale. OnStart records the target's starting
 * position and scale plus the destinations merged from them, and can jump straight to the end
 * state. Tween kills the previous tween, builds a new one that is not auto-killed, and returns it
 * for MoveAction to join or play. Targets with a Rigidbody are moved in world space on the physics
 * update.
 */
using System;
using UnityEngine;
using DG.Tweening;

[Serializable()]
public class MoveTarget : ITween
{
    public Brick Target;

    [Tooltip("Set the tween to its orginal position before Tweening")]
    public bool SetOrginalPositionBeforeTween;

    [Tooltip("Reset the orginal positions and re-calculate them")]
    public bool ResetOrginalPositions;
    public Tween MoveTween;
    public Destination Destination;

   

    [SerializeField, HideInInspector]
    bool m_IsValidated;
    Vector3 m_OrginalPosition;
    Vector3 m_OrginalDestination;
    Vector3 m_OrginalScale;
    Vector3 m_OrginalScaleDestination;
    /// <summary>
    /// This field is private and not marked for saving, so it is false on inspector-made targets;
    /// only the constructor sets it.
    /// </summary>
    bool m_TweenImmediately;
    /// <summary>
    /// IsSequence is not saved, so a target set up in the inspector always reloads with it true;
    /// only code can set it false.
    /// </summary>
    [NonSerialized]
    public bool IsSequence = true;

    [SerializeField]
    Ease m_Ease = Ease.OutQuad;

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

    [SerializeField]
    float m_Duration = 0.75f;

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

    public MoveTarget()
    {
        // Repeats the field defaults, Ease OutQuad and Duration 0.75.
        Initialize();
    }

    public MoveTarget(Brick i_Target, Destination i_Destination, float i_Duration = 1.0f, bool i_IsSequence = true, bool i_TweenImmediately = false, Ease i_Ease = Ease.OutQuad, bool i_FreezePlayerRotation = false)
    {
        Target = i_Target;
        Destination = i_Destination;
        Duration = i_Duration;
        Ease = i_Ease;
        IsSequence = i_IsSequence;
        m_TweenImmediately = i_TweenImmediately;
    }

    public void Initialize()
    {
        Ease = Ease.OutQuad;
        Duration = 0.75f;
    }

    public void OnStart()
    {
        // Originals are captured at start, so a non-relative tween aims at a destination computed
        // from where the target began.
        setOrginalPositions();

        if(m_TweenImmediately)
        {
            Tween(true);
        }
    }

    void setOrginalPositions()
    {
        //orginal position
        if(Target != null)
        {
            m_OrginalPosition = Target.transform.localPosition;
            m_OrginalDestination = Target.transform.localPosition.Merge(Destination);
            m_OrginalScale = Target.transform.localScale;
            m_OrginalScaleDestination = Target.transform.localScale.Merge(Destination);
        }
    }

    public Tween Tween(bool i_TweenImmediately = false)
    {
        //set
        if(Target != null)
        {
            // The previous tween is never auto-killed, so it is killed here before the new one
            // takes over the transform.
            if(MoveTween != null)
            {
                MoveTween.Kill();
            }

            //position
            if(Destination.DestinationType == DestinationType.Position)
            {
                // Snapping back first makes the tween replay the same move each time instead of
                // starting from wherever the last one stopped.
                if(SetOrginalPositionBeforeTween)
                {
                    Target.transform.localPosition = m_OrginalPosition;
                }

                if(ResetOrginalPositions)
                {
                    // Re-recording makes the stored originals and destinations follow the target's
                    // current place.
                    setOrginalPositions();
                }

                // Relative adds the offset to the current local position, for example (1,0,0) plus
                // (0,2,0) gives (1,2,0). Otherwise the destination recorded earlier is used.
                Vector3 destination = Destination.IsRelative ? Target.transform.localPosition + Destination.Position : m_OrginalDestination;
                Rigidbody rigidBody = Target.GetComponent<Rigidbody>();

                if(rigidBody != null)
                {
                    // The local destination is converted to world space by adding the current
                    // world-minus-local offset. Local (1,0,0), world (5,0,0) and destination
                    // (1,2,0) give (5,2,0); this treats the parent as a pure shift.
                    Vector3 rgPos = destination - rigidBody.transform.localPosition + rigidBody.transform.position;
                    
                    // The rigidbody is moved on the fixed update so the move stays in step with
                    // physics.
                    MoveTween = rigidBody
                        .DOMove(rgPos, Duration)
                        .SetUpdate(UpdateType.Fixed)
                        .SetEase(Ease)
                        .SetAutoKill(false);
                }
                else
                {
                    MoveTween = Target.transform
                        .DOLocalMove(destination, Duration)
                        .SetUpdate(UpdateType.Normal)
                        .SetEase(Ease)
                        .SetAutoKill(false);
                }
            }
            //scale
            else if(Destination.DestinationType == DestinationType.Scale)
            {
                if(SetOrginalPositionBeforeTween)
                {
                    Target.transform.localScale = m_OrginalScale;
                }

                if(ResetOrginalPositions)
                {
                    setOrginalPositions();
                }

                // Destination.Position is used as a scale offset here, for example scale (1,1,1)
                // plus (0,1,0) gives (1,2,1).
                Vector3 destination = Destination.IsRelative ? Target.transform.localScale + Destination.Position : m_OrginalScaleDestination;

                MoveTween = Target.transform
                            .DOScale(destination, Duration)
                            .SetUpdate(UpdateType.Normal)
                            .SetEase(Ease)
                            .SetAutoKill(false);
            }

            //jump to the end immediately
            if(i_TweenImmediately && MoveTween != null)
            {
                // Going to the full duration, loops included, leaves the target in its end state
                // at once.
                MoveTween.Goto(MoveTween.Duration(true));
            }
        }

        // When Target is null, the current MoveTween is returned unchanged.
        return MoveTween;
    }
}
