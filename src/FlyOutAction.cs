/*
 * Sends the brick off toward a destination with an eased move and fades its sprite out; by default
 * this happens when the runner leaves.
 */
using System;
using UnityEngine;
using DG.Tweening;
using static UnityEngine.Mathf;
[Serializable]
public class FlyOutAction : Actions, ITween
{
    public Destination Destination;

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
    float m_Duration = 1.0f;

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

    public FlyOutAction()
    {
        // Exit is only the default; a value saved for this field replaces it when the object is
        // loaded.
        InteractType = Enums.eInteractType.Exit;
    }

    protected override void OnInteractEnter(MovementController i_MovementController)
    {

    }

    protected override void OnInteractExit(MovementController i_MovementController)
    {

    }

    protected override void OnInteract(MovementController i_MovementController)
    {
        if(Brick.SpriteRenderer != null)
        {
            // The fade takes 15% of Duration, for example 0.15 seconds with the default 1.0, so
            // the sprite is gone well before the move ends.
            Brick.SpriteRenderer.DOFade(0, Duration * 0.15f);
        }

        Vector3 destination = Brick.transform.position.Merge(Destination);

        // The move works on world position and runs over the full Duration with the chosen Ease.
        Brick.transform.DOMove(destination, Duration).SetEase(Ease);
    }

}
