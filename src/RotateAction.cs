/*
 * Turns a brick 180 degrees when the player interacts with it. The axis and sign come from the
 * player's move direction, or from a fixed RotateVector when AutoRotate is off. One tween is built
 * on the first call and replayed after that. After every turn or rewind, the layer of a brick
 * nested under this one is set by whether this brick is upside down. An upside-down brick puts its
 * child on NoPhysics; an upright one puts it on Trigger.
 */
using DG.Tweening;
using System.Collections.Generic;
using UnityEngine;

[System.Serializable]
public class RotateAction : Actions, ITween
{
    public bool AutoRotate;
    public bool IgnoreDirection;
    public Vector3 RotateVector;
    public bool RotateModelOnly;
    public Ease Ease { get { return m_Ease; } set { m_Ease = value; } }
    public float Duration { get { return m_Duration; } set { m_Duration = value; } }
    [SerializeField] Ease m_Ease;
    [SerializeField] float m_Duration;
    Transform m_RotateTransform;
    /// <summary>
    /// Left and None roll +180 about z, Right rolls −180 about z, Up and Forward pitch +180 about
    /// x, and Down and Back pitch −180 about x.
    /// </summary>
    Dictionary<Enums.eDirection, Vector3> m_DirectionsVectorRotationDictionary;
    public Brick ChildBrick;


    /// <summary>
    /// Sets the defaults: automatic axis choice, OutQuad easing and a one-second turn.
    /// </summary>
    public RotateAction()
    {
        AutoRotate = true;
        m_Ease = Ease.OutQuad;
        m_Duration = 1f;

        m_DirectionsVectorRotationDictionary = new Dictionary<Enums.eDirection, Vector3>
        {
            { Enums.eDirection.None,    new Vector3(0,0,180)     },
            { Enums.eDirection.Left,    new Vector3(0,0,180)     },
            { Enums.eDirection.Up,      new Vector3(180,0,0)     },
            { Enums.eDirection.Forward, new Vector3(180,0,0)     },
            { Enums.eDirection.Right,   new Vector3(0,0,-180)    },
            { Enums.eDirection.Down,    new Vector3(-180,0,0)    },
            { Enums.eDirection.Back,    new Vector3(-180,0,0)    },
        };
    }
    protected override void OnAwake()
    {
        base.OnAwake();
        SetChildBrickLayer();
    }
    protected override void OnStart()
    {
        base.OnStart();
    }
    protected override void OnInteractEnter(MovementController i_MovementController)
    {
        
    }

    protected override void OnInteractExit(MovementController i_MovementController)
    {
        
    }
    protected override void OnInteract(MovementController i_MovementController)
    {
        // The player's current move direction picks the axis from the table.
        Tween(i_MovementController.CurrentDirection);
    }
    
    public void Tween(Enums.eDirection i_RotateDirection, bool i_AutoKill = true)
    {
        Tween(Duration, i_RotateDirection, i_AutoKill);
    }

    public void Tween(float i_Duration, Enums.eDirection i_RotateDirection, bool i_AutoKill = true)
    {
        // The tween is built only while Tweener is unset. Later calls just PlayForward the
        // existing one, so their duration and direction are not used.
        if (Tweener == null)
        {
            // RotateModelOnly turns only the mesh's transform and leaves the brick's own transform
            // unrotated.
            m_RotateTransform = RotateModelOnly ? Brick.MeshRenderer.transform : Brick.transform;
            var rotationVector = AutoRotate ? m_DirectionsVectorRotationDictionary[i_RotateDirection] : RotateVector;
            // An upside-down brick counts as already flipped, and the turn is then negated so the
            // brick flips back instead of turning further; its other angles, such as a yaw, stay.
            var isReverse = Vector3.Dot(m_RotateTransform.up, Vector3.down) > 0f;
            var direction = ((isReverse && IgnoreDirection == false) ? new Vector3(-1, -1, -1) : new Vector3(1, 1, 1));
            // Example: an upside-down brick at (0,0,180) rolled Left gets (0,0,180) negated, which
            // targets (0,0,0) and flips it upright. With IgnoreDirection set, it would target
            // (0,0,360) instead.
            var playRotate = m_RotateTransform.eulerAngles + Vector3.Scale(rotationVector, direction);
            // The tween is created paused so the PlayForward below starts it. OnRotationComplete
            // re-evaluates the child layer once the turn ends.
            Tweener = m_RotateTransform.DOLocalRotate(playRotate, i_Duration).SetEase(Ease).SetAutoKill(i_AutoKill).OnComplete(OnRotationComplete).Pause();
        }
        Tweener.PlayForward();
    }
    /// <summary>
    /// After a rewind the brick's orientation has changed back, so the child's layer is recomputed.
    /// </summary>
    protected override void OnRewindFinish(System.Action i_RewindFinishCallback = null)
    {
        base.OnRewindFinish(i_RewindFinishCallback);
        SetChildBrickLayer();
    }
    void OnRotationComplete()
    {
        SetChildBrickLayer();
    }
    /// <summary>
    /// The child brick is searched for once with GetComponentInChildrenNoRoot and cached. A
    /// positive dot product with down means this brick's up axis points more than 90 degrees away
    /// from world up.
    /// </summary>
    void SetChildBrickLayer()
    {
        if(ChildBrick == null)
        {
            ChildBrick = Brick.transform.GetComponentInChildrenNoRoot<Brick>();
        }
        if(ChildBrick!=null)
        {
            if (Vector3.Dot(Brick.transform.up, Vector3.down) > 0f)
            {
                ChildBrick.transform.SetLayerRecursively(Enums.Layers.NoPhysics);
            }
            else
            {
                ChildBrick.transform.SetLayerRecursively(Enums.Layers.Trigger);
            }
        }
    }
}
