/*
 * Moves a grid cube one tile at a time with DOTween tweens that slide, roll, jump, or jump while
 * rotating, then searches below it for the bricks it now stands on. Requests come from
 * SignalProvider.OnInputReceived when ListenToInput is set, or from direct calls to
 * Move(direction). While a move is running, a Player keeps one pending request in m_PendingMove,
 * and Update replays it later. The main Move flips the direction when InverseDirection is set,
 * checks IsMovementForbidden with box casts that can push a blocking MovementController, and
 * starts tweens whose start and complete callbacks are OnMovementStart and OnMovementFinish. The
 * finish coroutine waits for FindGround, moves TargetBricks into CurrentBricks, calls
 * InteractEnter on those bricks and allows movement again; contact with a moving platform can
 * explode the mesh and end the game.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using DG.Tweening;
using UnityEngine;
using UnityEngine.Events;
using Random = UnityEngine.Random;


public class MovementController : MonoBehaviour
{    
    #region Variables
    
    /// <summary>
    /// OnMovementStarted is raised from OnMovementStart once a tween begins.
    /// </summary>
    [HideInInspector]
    public UnityEvent OnMovementStarted;
    [HideInInspector]
    public UnityEvent OnMovementFinished;
    [HideInInspector]
    public UnityEvent OnMovementFinishedStarted;
    [HideInInspector]
    public UnityEvent OnMovementFinishedForbidden;

    /// <summary>
    /// Read separately in OnEnable and OnDisable, so it must keep the same value while the
    /// component is enabled for the subscription to be removed again.
    /// </summary>
    public bool ListenToInput;

    [Space(6), Header("Components")]
    public Rigidbody RigidBody;
    public BoxCollider BoxCollider;
    public Renderer Renderer;

    [Space(6), Header("Properties")]
    public Enums.eCharacterType CharacterType;
    public Enums.eMovementType MovementType = Enums.eMovementType.Rotate;
    /// <summary>
    /// Applied only by the Rotate branch of Move; Jump takes its own ease argument.
    /// </summary>
    public Ease Ease = Ease.Linear;
    /// <summary>
    /// When set, the finish coroutine snaps the rigidbody onto TargetBricks[0] and rounds its
    /// rotation to multiples of 90 degrees.
    /// </summary>
    public bool RePositionOnFinish;
    public float Duration = 0.2f;
    public float JumpPower = 0.5f;
    /// <summary>
    /// Adds whole tiles to the Move and Jump destinations: the target is localPosition + direction
    /// * (1 + ExtraSteps), so ExtraSteps 2 moving Right from x 0 lands at x 3.
    /// </summary>
    public float ExtraSteps = 0;
    /// <summary>
    /// Designer flags ORed into the box-cast result, so a flagged side is blocked even with nothing
    /// in the way.
    /// </summary>
    public Directions ForbiddenDirections;
    /// <summary>
    /// Flips every requested direction; cubes with this set are also never pushed by a neighbour in
    /// IsMovementForbidden.
    /// </summary>
    public bool InverseDirection = false;
    public bool MovePivotOnly = false;
    /// <summary>
    /// Cleared when a move is accepted and in Fall; set back to true at the end of the finish
    /// coroutine only while the level was not previously completed.
    /// </summary>
    public bool IsMovementAllowed = true;
    public float Gravity = -9.81f;
    public float StartOffsetY = 3;

    /// <summary>
    /// CurrentBricks are the bricks stood on now, PreviousBricks the ones before the last
    /// successful ground search, and TargetBricks the latest search result; TargetBricksHash only
    /// removes duplicates while that result is filled.
    /// </summary>
    public List<Brick> PreviousBricks = new List<Brick>();
    public List<Brick> CurrentBricks = new List<Brick>();
    public List<Brick> TargetBricks = new List<Brick>();
    public HashSet<Brick> TargetBricksHash = new HashSet<Brick>();
    [HideInInspector]
    public Transform OrignalParent;
    [HideInInspector]
    public Vector3 OrignalPosition;
    [HideInInspector]
    public Enums.eDirection CurrentDirection;

    public List<Enums.eDirection> InputPool = new List<Enums.eDirection>();

    /// <summary>
    /// Ground casts accept Trigger but not Player, while blocking casts accept Player but not
    /// Trigger, so cubes block one another but a trigger still counts as ground.
    /// </summary>
    private static readonly string[] sr_GroundCollisionLayers = new[] { "Platform", "MovingPlatform", "Obstacle", "Trigger" };
    private static readonly string[] sr_CollisionLayers = new[] { "Platform", "MovingPlatform", "Obstacle", "Player" };

    /// <summary>
    /// Screen-plane step for each direction, where y stands for world z; Up and Forward share a
    /// vector, as do Down and Back.
    /// </summary>
    Dictionary<Enums.eDirection, Vector2> m_DirectionsVectorDictionaryVec2 = new Dictionary<Enums.eDirection, Vector2>()
    {
        {Enums.eDirection.Left, Vector2.left},
        {Enums.eDirection.Up, Vector2.up},
        {Enums.eDirection.Forward, Vector2.up},
        {Enums.eDirection.Right, Vector2.right},
        {Enums.eDirection.Down, Vector2.down},
        {Enums.eDirection.Back, Vector2.down},
    };

    /// <summary>
    /// World step of one tile in x or z; Up and Forward both map to +z.
    /// </summary>
    Dictionary<Enums.eDirection, Vector3> m_DirectionsVectorDictionary = new Dictionary<Enums.eDirection, Vector3>()
    {
        {Enums.eDirection.Left, Vector3.left},
        {Enums.eDirection.Up, Vector3.forward},
        {Enums.eDirection.Forward, Vector3.forward},
        {Enums.eDirection.Right, Vector3.right},
        {Enums.eDirection.Down, Vector3.back},
        {Enums.eDirection.Back, Vector3.back},
    };

    /// <summary>
    /// Euler increments used by JumpRotate; they match the roll angles Rotate derives from the 2D
    /// vector, for example Right gives (0, 0, -90) in both.
    /// </summary>
    Dictionary<Enums.eDirection, Vector3> m_DirectionsVectorRotationDictionary = new Dictionary<Enums.eDirection, Vector3>()
    {
        {Enums.eDirection.Left, new Vector3(0, 0, 90)},
        {Enums.eDirection.Up, new Vector3(90, 0, 0)},
        {Enums.eDirection.Forward, new Vector3(90, 0, 0) },
        {Enums.eDirection.Right, new Vector3(0, 0, -90)},
        {Enums.eDirection.Down, new Vector3(-90, 0, 0)},
        {Enums.eDirection.Back, new Vector3(-90, 0, 0) },
    };

    /// <summary>
    /// Height the roll lift is added to, captured when a Rotate move starts.
    /// </summary>
    float m_YOffset;
    /// <summary>
    /// True only while a rigidbody roll runs; LateUpdate applies the lift while it is set and
    /// OnMovementFinish clears it.
    /// </summary>
    bool m_EnabledRotationRigid = false;
    WaitForSeconds m_WaitDelay = new WaitForSeconds(0.25f);
    /// <summary>
    /// One-slot buffer: Move fills it only while empty, so further inputs during the same move are
    /// dropped.
    /// </summary>
    public Enums.eDirection m_PendingMove = Enums.eDirection.None;
    Vector3 m_MoveStartPosition;
    /// <summary>
    /// Roll lift = (sin(a * offsetFix1) + sin(b * offsetFix1)) * offsetFix2, with a and b the tilt
    /// angles reduced to 0..90; at 45 degrees sin(90) = 1 gives a lift of 0.21, and at 0 or 90
    /// degrees the lift is 0.
    /// </summary>
    public float offsetFix1 = 2f;
    public float offsetFix2 = 0.21f;
    /// <summary>
    /// Half-extents for the box casts: the probe box is 0.4 thick along the cast axis and 0.6
    /// across the other two.
    /// </summary>
    float m_CastThinExtent = 0.2f;
    float m_CastWideExtent = 0.3f;

    #region DirectionalMotionVectors

    /// <summary>
    /// The face-centre points below all come from Renderer.bounds, a world-space box, so they move
    /// and rotate with the mesh, not with the pivot.
    /// </summary>
    public Vector3 ForwardPosition
    {
        get
        {
            return new Vector3(CenterPosition.x, CenterPosition.y, Renderer.bounds.max.z);
        }
    }
    public Vector3 BackPosition
    {
        get
        {
            return new Vector3(CenterPosition.x, CenterPosition.y, Renderer.bounds.min.z);
        }
    }
    public Vector3 LeftPosition
    {
        get
        {
            return new Vector3(Renderer.bounds.min.x, CenterPosition.y, CenterPosition.z);
        }
    }
    public Vector3 RightPosition
    {
        get
        {
            return new Vector3(Renderer.bounds.max.x, CenterPosition.y, CenterPosition.z);
        }
    }
    public Vector3 TopPosition
    {
        get
        {
            return new Vector3(CenterPosition.x, Renderer.bounds.max.y, CenterPosition.z);
        }
    }
    public Vector3 BottomPosition
    {
        get
        {
            return new Vector3(CenterPosition.x, Renderer.bounds.min.y, CenterPosition.z);
        }
    }
    public Vector3 CenterPosition
    {
        get
        {
            // Falls back to the origin when no Renderer is assigned; the face properties read
            // Renderer.bounds directly and have no such fallback.
            return Renderer != null ? Renderer.bounds.center : Vector3.zero;
        }
    }
    public Vector3 CenterPositionComputed
    {
        get
        {
            return transform.ComputeTotalBounds().center;
        }
    }
    /// <summary>
    /// The offsets below are vectors from the transform pivot to the bounds points; for a 1-unit
    /// cube pivoted at its centre, PivotTopOffset is (0, 0.5, 0).
    /// </summary>
    public Vector3 PivotTopOffset
    {
        get
        {
            return TopPosition - transform.position;
        }
    }
    public Vector3 PivotBottomOffset
    {
        get
        {
            return BottomPosition - transform.position;
        }
    }
    public Vector3 PivotCenterOffset
    {
        get
        {
            return CenterPosition - transform.position;
        }
    }
    public Vector3 PivotLeftOffset
    {
        get
        {
            return LeftPosition - transform.position;
        }
    }

    #endregion
    #region Raycasts

    /// <summary>
    /// For a scale y of 1 this is 0.5 + 0.4 = 0.9.
    /// </summary>
    private float m_RaycastCollisionDistance
    {
        get
        {
            return transform.localScale.y / 2 + 0.4f;
        }
    }
    /// <summary>
    /// For a scale y of 1 this is 0.5 + 0.15 = 0.65.
    /// </summary>
    private float m_RaycastGroundCollisionDistance
    {
        get
        {
            return transform.localScale.y / 2 + 0.15f;
        }
    }
    #endregion
    #endregion
    #region Methods
    /// <summary>
    /// Editor-time fill of the first active child Renderer, so the face properties work without
    /// manual setup.
    /// </summary>
    private void OnValidate()
    {
        if (Renderer == null)
        {
            Renderer = GetComponentInChildren<Renderer>(false);
        }
    }
    /// <summary>
    /// Fills any components left unassigned, then records the parent and position before anything
    /// can reparent the cube.
    /// </summary>
    private void Awake()
    {
        if (RigidBody == null)
        {
            RigidBody = GetComponent<Rigidbody>();
        }
        if (BoxCollider == null)
        {
            BoxCollider = GetComponent<BoxCollider>();
        }
        if (Renderer == null)
        {
            Renderer = GetComponentInChildren<Renderer>(false);
        }
        OrignalParent = transform.parent;
        OrignalPosition = transform.position;
    }
    /// <summary>
    /// Coroutine that raises the cube by StartOffsetY, waits until the rigidbody settles, then runs
    /// the normal finish, which finds ground and allows movement again.
    /// </summary>
    public IEnumerator Fall()
    {
        IsMovementAllowed = false;
        SetPositionYOffset(StartOffsetY);
        yield return StartCoroutine(WaitForRigidBodyStop());
        OnMovementFinish();
    }
    
    private void OnEnable()
    {
        if (ListenToInput) 
        {
            SignalProvider.OnInputReceived += OnInputReceived;
        }
    }
    private void OnDisable()
    {
        if (ListenToInput) 
        {
            SignalProvider.OnInputReceived -= OnInputReceived;
        }
    }
    private void OnInputReceived(Enums.eDirection i_CubeDirection)
    {
        if (ListenToInput) 
        {
            Move(i_CubeDirection);
        }
    }
    /// <summary>
    /// Waits one physics step first, so the velocity checked has been updated; the threshold 0.001
    /// on sqrMagnitude means a speed below about 0.032.
    /// </summary>
    public IEnumerator WaitForRigidBodyStop()
    {
        yield return new WaitForFixedUpdate();
        yield return new WaitUntil(() => RigidBody.velocity.sqrMagnitude < 0.001f);
    }
    /// <summary>
    /// Puts the cube's bottom on the brick top, assuming the pivot is centred and the height equals
    /// localScale.y: brick top y 1 with scale y 1 gives y 1.5. With no brick it lifts the cube by
    /// half its height from where it is.
    /// </summary>
    public void SetPosition(Brick i_Brick = null)
    {
        Vector3 l_Pos = i_Brick == null ? transform.position : i_Brick.TopPosition;
        transform.position = l_Pos + new Vector3(0, transform.localScale.y / 2, 0);
    }
    public void SetPositionYOffset(float i_YOffset = 0)
    {
        transform.position = transform.position + new Vector3(0, i_YOffset, 0);
    }
    /// <summary>
    /// Replays the buffered move once movement is allowed again; the buffer is cleared even if that
    /// move is then forbidden, so a blocked buffered move is lost.
    /// </summary>
    private void Update()
    {
        if (m_PendingMove != Enums.eDirection.None && IsMovementAllowed) 
        {
            Move(transform, m_PendingMove, MovementType, ForbiddenDirections, Duration, JumpPower, ExtraSteps, true);
            m_PendingMove = Enums.eDirection.None;
        }
    }

    /// <summary>
    /// While busy, only a Player buffers the request, and only the first one; other character types
    /// drop it.
    /// </summary>
    public void Move(Enums.eDirection i_CubeDirection)
    {
        if (!IsMovementAllowed)
        {
            if (CharacterType == Enums.eCharacterType.Player && m_PendingMove == Enums.eDirection.None)
            {
                m_PendingMove = i_CubeDirection;
            }
            return;
        }
        Move(transform, i_CubeDirection, MovementType, ForbiddenDirections, Duration, JumpPower, ExtraSteps, true);
    }
    /// <summary>
    /// Tween OnStart callback: records where this move began for the collision check and calls
    /// InteractExit on the bricks being left.
    /// </summary>
    public void OnMovementStart()
    {
        m_MoveStartPosition = this.transform.position;
        IsMovementAllowed = false;
        for (int i = 0; i < CurrentBricks.Count; i++)
        {
            CurrentBricks[i].ActionsManager.InteractExit(this);
        }
        OnMovementStarted.InvokeSafe();
    }
    /// <summary>
    /// Stops the LateUpdate lift before the finish coroutine runs; it serves both as the tween
    /// completion callback and as the end of Fall.
    /// </summary>
    public void OnMovementFinish()
    {
        m_EnabledRotationRigid = false;
        StartCoroutine(onMovementFinish());
    }
    /// <summary>
    /// Order matters: the ground search must finish before the lists are swapped and InteractEnter
    /// runs, and movement is allowed again only after that, so the next move's InteractExit sees
    /// the new CurrentBricks.
    /// </summary>
    public IEnumerator onMovementFinish()
    {
        OnMovementFinishedStarted.InvokeSafe();


        BoxCollider.center = BoxCollider.center.Round();
        yield return StartCoroutine(FindGround());
        // FindGround returns only after a hit, yet TargetBricks can still be empty when no hit has
        // a Brick in its parents or the only one is this object's own Brick; CurrentBricks then
        // keep their old value.
        if (TargetBricks.Count > 0)
        {
            if (Singleton<DebugManager>.Instance.DebugMovement)
            {
                Debug.LogError($"Ground Found: {TargetBricks[0].name}");
            }
            // Copied, so the next FindGround, which clears TargetBricks, keeps both lists.
            PreviousBricks = new List<Brick>(CurrentBricks);
            CurrentBricks = new List<Brick>(TargetBricks);
            for (int i = 0; i < CurrentBricks.Count; i++)
            {
                CurrentBricks[i].ActionsManager.InteractEnter(this);
            }
            //Backup position in case of imprecisions
            if (RePositionOnFinish)
            {
                // Waits for a physics step, so MovePosition and MoveRotation apply after the
                // fixed-update tweens have ended.
                yield return new WaitForFixedUpdate();
                RigidBody.MovePosition(TargetBricks[0].TopPosition + new Vector3(0, transform.localScale.y / 2, 0));
                RigidBody.MoveRotation(Quaternion.Euler(RigidBody.transform.eulerAngles.RoundAngle(90)));
            }
            if (Singleton<DebugManager>.Instance.DebugMovement)
            {
                Debug.LogError($"OnMovementFinish Finish - TargetBricks[0]: {TargetBricks[0].name}");
            }
        }
        else
        {
            if (Singleton<DebugManager>.Instance.DebugMovement)
            {
                Debug.LogError($"OnMovementFinish Finish - No TargetBrick");
            }
        }
        // After a previously completed level, movement stays locked here.
        if (!Singleton<LevelManager>.Instance.WasLevelPreviouslyCompleted)
        {
            IsMovementAllowed = true;
        }

        if(CharacterType == Enums.eCharacterType.Obstacle && CurrentDirection != Enums.eDirection.None)
        {
            Singleton<SoundManager>.Instance.PlayMoveObstacleSound();
        }
        OnMovementFinished.InvokeSafe();
    }
    /// <summary>
    /// Polls every frame with a 0.6 x 0.4 x 0.6 box cast reaching 0.5 down from the centre; each
    /// frame without a hit adds 250 to the mass, so three misses give original + 750, and the mass
    /// is restored once ground appears.
    /// </summary>
    public IEnumerator FindGround()
    {
        if (Singleton<DebugManager>.Instance.DebugMovement)
        {
            Debug.LogError($"FindGround - Searching ground, IsMovementAllowed: {IsMovementAllowed}");
        }
        float orginalMass = RigidBody.mass;
        float rayDistance = 0.5f;
        yield return new WaitUntil(() =>
        {

            RaycastHit groundHit;
            bool foundHit = Physics.BoxCast(CenterPosition, new Vector3(m_CastWideExtent, m_CastThinExtent, m_CastWideExtent), Vector3.down, out groundHit, Quaternion.identity, rayDistance, LayerMask.GetMask(sr_GroundCollisionLayers));
            if (!foundHit)
            {
                RigidBody.mass += 250;
            }
            return foundHit;
        });
        RigidBody.mass = orginalMass;
        // A second cast gathers every hit, so a cube spanning two bricks gets both;
        // TargetBricks[0] is whichever hit comes first in the array.
        RaycastHit[] hit = Physics.BoxCastAll(CenterPosition, new Vector3(m_CastWideExtent, m_CastThinExtent, m_CastWideExtent), Vector3.down, Quaternion.identity, rayDistance, LayerMask.GetMask(sr_GroundCollisionLayers));

        TargetBricks.Clear();
        TargetBricksHash.Clear();
        for (int i = 0; i < hit.Length; i++)
        {
            // One brick can return several hits through its child colliders, so the hash keeps
            // each brick once.
            Brick l_Brick = hit[i].transform.GetComponentInParent<Brick>();
            if (l_Brick != null && !TargetBricksHash.Contains(l_Brick))
            {
                TargetBricks.Add(l_Brick);
                TargetBricksHash.Add(l_Brick);
            }
        }
        // The cube's own colliders may sit on a ground layer, so its own Brick is removed from the
        // result.
        TargetBricks.Remove(GetComponent<Brick>());
    }
    /// <summary>
    /// Returns true when a tween was started and false when the move is forbidden, the cube is
    /// busy, or an exception was caught, logged and sent to GA.LogEvent. IsMovementForbidden runs
    /// before IsMovementAllowed is checked, so its cast and any push happen even while this cube is
    /// busy.
    /// </summary>
    public bool Move(Transform i_Transform, Enums.eDirection i_CubeDirection, Enums.eMovementType i_MovementType, Directions i_ForbiddenDirections, float i_Duration = 0.2f, float i_JumpPower = 0.5f, float i_ExtraSteps = 0, bool i_WithObstacle = true)
    {
        try
        {
            i_CubeDirection = inverseDirection(i_CubeDirection, InverseDirection);
            if (!IsMovementForbidden(i_Transform, i_CubeDirection, i_ForbiddenDirections, i_WithObstacle) && IsMovementAllowed)
            {
                // Cleared right away, before the tween's OnStart runs, so a second call in the
                // same frame is rejected.
                IsMovementAllowed = false;

                Vector3 l_DirectionVector = m_DirectionsVectorRotationDictionary[i_CubeDirection];
                // Example: localPosition (0, 0, 0), Right and ExtraSteps 1 give (2, 0, 0).
                Vector3 l_DestinationPoint = i_Transform.localPosition + m_DirectionsVectorDictionary[i_CubeDirection] + i_ExtraSteps * m_DirectionsVectorDictionary[i_CubeDirection];
                Vector2 l_MovementVectorScreen = m_DirectionsVectorDictionaryVec2[i_CubeDirection];
                CurrentDirection = i_CubeDirection;

                switch (i_MovementType)
                {
                    case Enums.eMovementType.Move:
                        i_Transform.DOLocalMove(l_DestinationPoint, i_Duration).OnStart(OnMovementStart).OnComplete(OnMovementFinish);
                        break;
                    case Enums.eMovementType.Rotate:
                        // Rotate always steps one tile and ignores ExtraSteps; Right has the
                        // screen vector (1, 0), giving the step (1, 0, 0) and the roll angles (0,
                        // 0, -90).
                        Vector3 l_StepVector = new Vector3(l_MovementVectorScreen.x, 0, l_MovementVectorScreen.y);
                        Vector3 l_RollAngles = new Vector3(l_MovementVectorScreen.y * 90, 0, -l_MovementVectorScreen.x * 90);
                        // Under the original parent the rigidbody is tweened in fixed updates and
                        // LateUpdate applies the lift; under any other parent the transform is
                        // tweened in local space and the lift is applied in OnUpdate.
                        if (transform.parent == OrignalParent)
                        {
                            m_EnabledRotationRigid = true;
                            m_YOffset = RigidBody.transform.position.y;
                            // Only the rotation tween carries the start and finish callbacks; the
                            // position tween has the same duration and ease and runs alongside it.
                            RigidBody.DORotate(l_RollAngles, i_Duration, RotateMode.WorldAxisAdd).SetUpdate(UpdateType.Fixed).SetEase(Ease).OnStart(OnMovementStart).onComplete += OnMovementFinish;
                            RigidBody.DOMove(RigidBody.transform.position + l_StepVector, i_Duration).SetEase(Ease).SetUpdate(UpdateType.Fixed);
                        }
                        else
                        {
                            m_YOffset = transform.localPosition.y;
                            transform.DOLocalRotate(l_RollAngles, i_Duration, RotateMode.WorldAxisAdd).SetUpdate(UpdateType.Late).SetEase(Ease).OnStart(OnMovementStart).OnUpdate(() =>
                           {
                               // Same lift formula as LateUpdate, applied to the local y so the
                               // cube's edge stays on the surface while it tips.
                               transform.localPosition = new Vector3(transform.localPosition.x, m_YOffset + (Mathf.Sin(Mathf.Deg2Rad * AngleTo90Range(transform.localEulerAngles.z) * offsetFix1) + Mathf.Sin(Mathf.Deg2Rad * AngleTo90Range(transform.localEulerAngles.x) * offsetFix1)) * offsetFix2, transform.localPosition.z);
                           }).onComplete += OnMovementFinish;
                            transform.DOLocalMove(transform.localPosition + l_StepVector, i_Duration).SetEase(Ease).SetUpdate(UpdateType.Late);
                        }
                        break;
                    case Enums.eMovementType.Jump:
                        // A single arc of height JumpPower to 1 + ExtraSteps tiles away.
                        i_Transform.DOLocalJump(i_Transform.localPosition + m_DirectionsVectorDictionary[i_CubeDirection] + i_ExtraSteps * m_DirectionsVectorDictionary[i_CubeDirection], i_JumpPower, 1, i_Duration).OnStart(OnMovementStart).OnComplete(OnMovementFinish);
                        break;
                    case Enums.eMovementType.JumpRotate:
                        Sequence mySequence = DOTween.Sequence();
                        // The jump target adds only ExtraSteps tiles, so with ExtraSteps 0 the
                        // cube lands on its own tile while turning by the dictionary angles; both
                        // tweens start at time 0 and the callbacks sit on the sequence.
                        mySequence.Insert(0, i_Transform.DOLocalJump(i_Transform.localPosition + i_ExtraSteps * m_DirectionsVectorDictionary[i_CubeDirection], i_JumpPower, 1, i_Duration));
                        mySequence.Insert(0, i_Transform.DOLocalRotate(l_DirectionVector, i_Duration, RotateMode.WorldAxisAdd)).OnStart(OnMovementStart).OnComplete(OnMovementFinish);
                        break;
                    default:
                        break;
                }
                return true;
            }
            return false;

        }
        catch (Exception l_Exception)
        {
            Debug.LogError($"Exception: MovementController-Move: {l_Exception.Message}");
            Singleton<GameManager>.Instance.GA.LogEvent("Exception", "MovementController-Move", $"{l_Exception.Message}-{l_Exception.StackTrace}");
            return false;
        }
    }
    /// <summary>
    /// Each frame of a rigidbody roll, rebuilds y from the baseline plus the lift while x and z
    /// follow the DOMove tween. With RePositionOnFinish, J reapplies the finish snap onto
    /// TargetBricks[0] and logs it.
    /// </summary>
    void LateUpdate()
    {
        if (m_EnabledRotationRigid)
        {
            RigidBody.MovePosition(new Vector3(RigidBody.position.x, m_YOffset + (Mathf.Sin(Mathf.Deg2Rad * AngleTo90Range(RigidBody.rotation.eulerAngles.z) * offsetFix1) + Mathf.Sin(Mathf.Deg2Rad * AngleTo90Range(RigidBody.rotation.eulerAngles.x) * offsetFix1)) * offsetFix2, RigidBody.position.z));
        }
        if (Input.GetKeyDown(KeyCode.J) && RePositionOnFinish)
        {
            RigidBody.MovePosition(TargetBricks[0].TopPosition + new Vector3(0, transform.localScale.y / 2, 0));
            RigidBody.MoveRotation(Quaternion.Euler(RigidBody.transform.eulerAngles.RoundAngle(90)));
            Debug.LogError($"FINISH RESET POS: {TargetBricks[0].name} Parent: {transform.parent}Late: {m_EnabledRotationRigid}");
        }
    }
    /// <summary>
    /// Reduces an angle to 0..90: 315 gives 45, 270 gives 0 and -30 gives 30.
    /// </summary>
    float AngleTo90Range(float angle)
    {
        angle = Mathf.Abs(angle);
        return angle % 90f;
    }
    /// <summary>
    /// World-space jump to any destination with its own ease, sharing the start and finish
    /// callbacks; it does not check IsMovementAllowed or blocked directions.
    /// </summary>
    public void Jump(Vector3 i_JumpDestination, float i_JumpPower, float i_Duration, Ease i_EaseJump)
    {
        transform.DOJump(i_JumpDestination, i_JumpPower, 0, i_Duration).SetEase(i_EaseJump).OnStart(OnMovementStart).OnComplete(OnMovementFinish);
    }
    /// <summary>
    /// The bottom edge on the side being rolled towards: half a tile that way and 0.5 down, so (0,
    /// 0.5, 0) moving Right gives (0.5, 0, 0); None returns the origin.
    /// </summary>
    Vector3 getSourcePivot(Vector3 i_Position, Enums.eDirection i_CubeDirection)
    {
        Vector3 l_ReturnVal = Vector3.zero;
        switch (i_CubeDirection)
        {
            case Enums.eDirection.Left:
                l_ReturnVal = i_Position - Vector3.right / 2 + new Vector3(0, -0.5f, 0);
                break;
            case Enums.eDirection.Forward:
            case Enums.eDirection.Up:
                l_ReturnVal = i_Position + Vector3.forward / 2 + new Vector3(0, -0.5f, 0);
                break;
            case Enums.eDirection.Right:
                l_ReturnVal = i_Position + Vector3.right / 2 + new Vector3(0, -0.5f, 0);
                break;
            case Enums.eDirection.Back:
            case Enums.eDirection.Down:
                l_ReturnVal = i_Position - Vector3.forward / 2 + new Vector3(0, -0.5f, 0);
                break;
            default:
                break;
        }
        return l_ReturnVal;
    }
    /// <summary>
    /// One tile from the position in the given direction; None returns the origin.
    /// </summary>
    Vector3 getRotationEndValue(Vector3 i_Position, Enums.eDirection i_CubeDirection)
    {
        Vector3 l_ReturnVal = Vector3.zero;
        switch (i_CubeDirection)
        {
            case Enums.eDirection.Left:
                l_ReturnVal = i_Position - Vector3.right;
                break;
            case Enums.eDirection.Forward:
            case Enums.eDirection.Up:
                l_ReturnVal = i_Position + Vector3.forward;
                break;
            case Enums.eDirection.Right:
                l_ReturnVal = i_Position + Vector3.right;
                break;
            case Enums.eDirection.Back:
            case Enums.eDirection.Down:
                l_ReturnVal = i_Position - Vector3.forward;
                break;
            default:
                break;
        }
        return l_ReturnVal;
    }
    /// <summary>
    /// Checks this transform against the component's own ForbiddenDirections.
    /// </summary>
    public bool IsMovementForbidden(Enums.eDirection i_CubeDirection, bool i_WithObstacle = true)
    {
        return IsMovementForbidden(transform, i_CubeDirection, ForbiddenDirections, i_WithObstacle);
    }
    public bool IsMovementForbidden(Transform i_Transform, Enums.eDirection i_CubeDirection, Directions i_ForbiddenDirections, bool i_WithObstacle = true)
    {
        bool l_MovementForbidden = false;
        RaycastHit l_Hit = new RaycastHit();
        switch (i_CubeDirection)
        {
            case Enums.eDirection.Left:
                // Each cast uses a box thin along the move axis, reaching half a tile plus m_CastThinExtent
                // plus 0.1, so only a neighbour in the next tile blocks. Designer-set forbidden
                // directions are ORed in even without a hit.
                l_MovementForbidden = Physics.BoxCast(CenterPosition,new Vector3(m_CastThinExtent, m_CastWideExtent, m_CastWideExtent), Vector3.left, out l_Hit, Quaternion.identity, 0.5f + m_CastThinExtent + 0.1f, LayerMask.GetMask(sr_CollisionLayers));
                l_MovementForbidden |= i_ForbiddenDirections.Left;
                break;
            case Enums.eDirection.Forward:
            case Enums.eDirection.Up:
                l_MovementForbidden = Physics.BoxCast(CenterPosition, new Vector3(m_CastWideExtent, m_CastWideExtent, m_CastThinExtent), Vector3.forward, out l_Hit, Quaternion.identity, 0.5f + m_CastThinExtent + 0.1f, LayerMask.GetMask(sr_CollisionLayers));
                l_MovementForbidden |= i_ForbiddenDirections.Up;
                break;
            case Enums.eDirection.Right:
                l_MovementForbidden = Physics.BoxCast(CenterPosition, new Vector3(m_CastThinExtent, m_CastWideExtent, m_CastWideExtent), Vector3.right, out l_Hit, Quaternion.identity, 0.5f + m_CastThinExtent + 0.1f, LayerMask.GetMask(sr_CollisionLayers));
                l_MovementForbidden |= i_ForbiddenDirections.Right;
                break;
            case Enums.eDirection.Back:
            case Enums.eDirection.Down:
                l_MovementForbidden = Physics.BoxCast(CenterPosition, new Vector3(m_CastWideExtent, m_CastWideExtent, m_CastThinExtent), Vector3.back, out l_Hit, Quaternion.identity,  0.5f + m_CastThinExtent + 0.1f, LayerMask.GetMask(sr_CollisionLayers));
                l_MovementForbidden |= i_ForbiddenDirections.Down;
                break;
            default:
                break;
        }
        // A designer-set block has no hit transform, so only a real hit can push. A pushed
        // obstacle runs its own Move and checks; this call still reports blocked, so the pusher
        // stays put. In a row the push passes forward, and only the first cube with free space
        // moves.
        if (l_MovementForbidden && i_WithObstacle)
        {
            if (l_Hit.transform != null)
            {
                MovementController l_ObstacleToUnlock = l_Hit.transform.GetComponentInParent<MovementController>() ?? l_Hit.transform.GetComponent<MovementController>() ;
                if (l_ObstacleToUnlock != null && l_ObstacleToUnlock.isActiveAndEnabled && !l_ObstacleToUnlock.InverseDirection)
                {
                    l_ObstacleToUnlock.Move(i_CubeDirection);
                }
            }
            if (Singleton<DebugManager>.Instance.DebugMovementCollisions)
            {
                if (l_Hit.transform == null)
                {
                    Debug.LogError($"{name} can't move {i_CubeDirection} Reason: Settings");
                }
                else
                {
                    Debug.LogError($"{name} can't move {i_CubeDirection}, Reason: {l_Hit.transform.parent.name} {l_Hit.transform.name}");

                }
            }
        }
        return l_MovementForbidden;
    }
    /// <summary>
    /// Maps to the opposite of Left, Right, Up or Down; Forward becomes Down and Back becomes Up,
    /// and None stays None.
    /// </summary>
    private Enums.eDirection inverseDirection(Enums.eDirection i_CubeDirection, bool i_IsInversed)
    {
        if (!i_IsInversed)
        {
            return i_CubeDirection;
        }


        switch (i_CubeDirection)
        {
            case Enums.eDirection.Left:
                i_CubeDirection = Enums.eDirection.Right;
                break;
            case Enums.eDirection.Forward:
            case Enums.eDirection.Up:
                i_CubeDirection = Enums.eDirection.Down;
                break;
            case Enums.eDirection.Right:
                i_CubeDirection = Enums.eDirection.Left;
                break;
            case Enums.eDirection.Back:
            case Enums.eDirection.Down:
                i_CubeDirection = Enums.eDirection.Up;
                break;
            default:
                break;
        }
        return i_CubeDirection;
    }
    public void ResetParent()
    {
        this.SetParent(OrignalParent);
    }
    /// <summary>
    /// Only colliders tagged MovingPlatform count. The cube explodes when the brick's
    /// MovePlatformAction is enabled with ExplodeOnContact, when its speed is above about 2.24
    /// (sqrMagnitude 5), or when it was carried off its tile.
    /// </summary>
    private void OnCollisionEnter(Collision collision)
    {
        if (collision.collider.CompareTag("MovingPlatform"))
        {
            bool explodeFromContactWithMovingPlatform = false;
            // The Brick is looked up only on the collided GameObject itself, not its parents, so a
            // platform whose Brick sits on a parent never counts as explode-on-contact.
            var brick = collision.gameObject.GetComponent<Brick>();
            if (brick != null && brick.ActionsManager.MovePlatformAction.Enabled)
            {
                explodeFromContactWithMovingPlatform = brick.ActionsManager.MovePlatformAction.ExplodeOnContact;
            }
            // m_MoveStartPosition is set in OnMovementStart, so this is the distance moved since the current
            // move began. A sqrMagnitude above 5 (over about 2.24 units) with no ground within 1.5
            // below means a platform carried the cube off its tile.
            Vector3 differenceInDuringSingleMovePos = transform.position - m_MoveStartPosition;
            if (explodeFromContactWithMovingPlatform 
                || RigidBody.velocity.sqrMagnitude > 5f
                || (differenceInDuringSingleMovePos.sqrMagnitude > 5f && !Physics.Raycast(transform.position, Vector3.down, 1.5f)))
            {
                // The exploder is fetched or added on the Renderer's object, since that object
                // holds the mesh.
                MeshExploder meshExploder =  MethodExtensionForMonoBehaviourTransform.GetOrAddComponent<MeshExploder>(Renderer);
                StartCoroutine(Explode(meshExploder));
            }
        }
    }


    /// <summary>
    /// Waits for the end of the frame, then explodes the mesh and hides the renderer and collider;
    /// GameOver follows two seconds later, and with no exploder nothing happens.
    /// </summary>
    IEnumerator Explode(MeshExploder i_MeshExploder)
    {
        yield return new WaitForEndOfFrame();
        if (i_MeshExploder != null)
        {
            i_MeshExploder.Explode();
            Renderer.enabled = false;
            BoxCollider.enabled = false;

            yield return new WaitForSeconds(2f);
            Singleton<GameManager>.Instance.GameOver();

        }
    }


    #endregion
}
