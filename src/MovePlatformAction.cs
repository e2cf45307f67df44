/*
 * Moves its brick to a Destination and back on an endless loop and carries the player with it.
 * Awake creates the empty sequence and records the start point. Start then appends the legs. A
 * brick with a Rigidbody is tweened in world space on the fixed update; otherwise its transform is
 * tweened in local space. Pause and Play control the whole sequence.
 */
using DG.Tweening;
using System;
using UnityEngine;

[Serializable]
public class MovePlatformAction : Actions, ITween
{
    public Ease Ease { get { return m_Ease; } set { m_Ease = value; } }
    public float Duration { get { return m_Duration; } set { m_Duration = value; } }

    public Destination Destination;
    public float Delay;
    [HideInInspector]
    public bool PlayOnStart = true;
    public bool ExplodeOnContact;

    [SerializeField] Ease m_Ease = Ease.OutQuad;
    [SerializeField] float m_Duration = 0.5f;
    /// <summary>
    /// Holds a world position when a Rigidbody exists and a local position otherwise, matching the
    /// tween type each branch of OnStart uses for the return leg.
    /// </summary>
    Vector3 m_OrginalPosition;
    Sequence m_Sequence;
    Rigidbody m_Rigidbody;


    protected override void OnAwake()
    {
        base.OnAwake();
        m_Rigidbody = Brick.GetComponentInChildren<Rigidbody>();
        // The sequence exists from Awake, so Pause and Play work before OnStart appends the legs.
        // Delay holds off its start.
        m_Sequence = DOTween.Sequence().SetDelay(Delay).SetTarget(Brick).SetUpdate(UpdateType.Fixed);
        m_OrginalPosition = m_Rigidbody != null ? m_Rigidbody.position : Brick.transform.localPosition;

    }
    public void Pause()
    {
        m_Sequence.Pause();
    }

    public void Play()
    {
        m_Sequence.Play();
    }

    protected override void OnStart()
    {
        base.OnStart();
        if (m_Rigidbody != null)
        {
            // The merged local target minus the current local position is passed through the
            // rigidbody's own transform, which yields the world point DOMove needs.
            var worldSpaceDestinationOffset = m_Rigidbody.transform.TransformPoint(m_Rigidbody.transform.localPosition.Merge(Destination) - m_Rigidbody.transform.localPosition);

            // One cycle is: go for Duration, hold 1 s, return for Duration, hold 1 s, then
            // restart. With the default 0.5 s, a cycle lasts 3 s.
            m_Sequence
                .Append(m_Rigidbody.DOMove(worldSpaceDestinationOffset, Duration).SetEase(Ease).SetUpdate(UpdateType.Fixed))
                .AppendInterval(1)
                .Append(m_Rigidbody.DOMove(m_OrginalPosition, Duration).SetEase(Ease).SetUpdate(UpdateType.Fixed))
                .AppendInterval(1)
                .SetLoops(-1, LoopType.Restart);
        }
        else
        {
            // Without a Rigidbody, the target is merged from the recorded local position and
            // tweened on the normal update.
            var destinationNormalized = m_OrginalPosition.Merge(Destination);

            m_Sequence
                .Append(Brick.transform.DOLocalMove(destinationNormalized, Duration).SetEase(Ease).SetUpdate(UpdateType.Normal))
                .AppendInterval(1)
                .Append(Brick.transform.DOLocalMove(m_OrginalPosition, Duration).SetEase(Ease).SetUpdate(UpdateType.Normal))
                .AppendInterval(1)
                .SetLoops(-1, LoopType.Restart);
        }
    }

    protected override void OnInteractEnter(MovementController i_MovementController)
    {
        // Parenting lets the player ride the platform. It is then placed 0.5 units above the
        // brick's top face.
        i_MovementController.SetParent(Brick.transform);
        i_MovementController.transform.position = Brick.TopPosition + new Vector3(0, 0.5f, 0);
    }

    protected override void OnInteractExit(MovementController i_MovementController)
    {
    }

    protected override void OnInteract(MovementController i_MovementController)
    {

    }
}
