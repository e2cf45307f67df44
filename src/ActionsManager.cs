/*
 * Runs the actions attached to one brick when a runner enters or leaves it. Awake and Start
 * forward to each action in a fixed order, with TriggerAction last. InteractEnter and InteractExit
 * handle level end, parenting and an optional fixed joint, and forward to the actions unless an
 * enabled trigger is Off. On exit the joint is removed, and a coroutine damps the runner's upward
 * motion until it nearly stops.
 */
using System.Collections;
using UnityEngine;
using System;
using DG.Tweening;
using static Enums;

public class ActionsManager : MonoBehaviour
{
    //variables
    [HideInInspector] public Brick Brick;
    public bool IsEndLevel;
    public bool SetParent;
    public bool AttachedRigidBody;

    //Actions
    [Header("Actions")]
    public TriggerAction TriggerAction;
    public MoveAction MoveAction;
    public MovePlatformAction MovePlatformAction;
    public JumpAction JumpAction;
    public FlyOutAction FlyOut;
    public RotateAction Rotate;
    public SpawnBrickAction SpawnBrick;
    public ExplodeAction Explode;
    public GamePlayChangerAction GamePlayChanger;
    public ForbiddenDirectionsAction ForbiddenDirections;

    public Action OnInteractionEnter;
    public Action OnInteractionExit;

    //array of all actions
    Actions[] Actions;

    /// <summary>
    /// A new array is built from the current field values on each read. TriggerAction is listed
    /// last, so in each pass every other action runs before the trigger.
    /// </summary>
    Actions[] m_Actions
    {
        get
        {
            return new Actions[] {   MoveAction,
                                     MovePlatformAction,
                                     JumpAction,
                                     FlyOut,
                                     Rotate, 
                                     SpawnBrick,
                                     Explode,
                                     GamePlayChanger,
                                     ForbiddenDirections,
                                     TriggerAction};
        }
    }

    //functions
    #region Start/End
    public void Awake()
    {
        //param
        Actions = m_Actions;
        Brick = GetComponent<Brick>();

        //awake all actions
        for(int i = 0; i < Actions.Length; i++)
        {
            // Awake runs on every action, enabled or not, so each one receives this manager and
            // the brick.
            Actions[i].Awake(this, Brick);
        }
    }

    public void Start()
    {
        //start all actions
        for(int i = 0; i < m_Actions.Length; i++)
        {
            Actions[i].Start(Brick);
        }

        //start
        if(AttachedRigidBody)
        {
            // With a rigidbody attached, the brick is made kinematic and gravity-free, so it stays
            // in place while it can still hold a FixedJoint to the runner.
            Rigidbody rigidBody = Brick.gameObject.GetOrAddComponent<Rigidbody>();
            rigidBody.useGravity = false;
            rigidBody.isKinematic = true;
        }
    }

    //On Enter
    public void InteractEnter(MovementController i_MovementController)
    {
        if(DebugManager.Instance.DebugMovement)
        {
            Debug.LogError("InteractionEnter Interact: " + gameObject.name);
        }

        // Only a runner tagged Player plays the end sound and completes the level; other movement
        // controllers go through the rest of the method as usual.
        if(IsEndLevel && i_MovementController.CompareTag("Player"))
        {
            SoundManager.Instance.PlayEndLevelSound();
            LevelManager.Instance.LevelComplete();
        }

        //set the runner not as parent before any action
        i_MovementController.ResetParent();
        
        //trigger checking
        if(!TriggerAction.Enabled || TriggerAction.TriggerState != eTriggerState.Off)
        {
            //interaction
            for(int i = 0; i < m_Actions.Length; i++)
            {
                // Actions run when the trigger is disabled or in any state other than Off. An Off
                // trigger blocks them, but parenting, the joint and the callback below still
                // happen.
                Actions[i].InteractEnter(i_MovementController, Brick);
            }
        }

        if(SetParent)
        {
            // Parenting comes after the actions and after the earlier ResetParent, so the runner
            // ends up under this brick for the rest of its stay.
            i_MovementController.SetParent(Brick.transform);
        }

        //set the rigid body
        if(AttachedRigidBody)
        {
            FixedJoint joint = Brick.gameObject.GetOrAddComponent<FixedJoint>();
            // An existing joint is reused, and it is pointed at the runner's rigidbody on each
            // entry.
            joint.connectedBody = i_MovementController.RigidBody;
        }

        OnInteractionEnter.InvokeSafe();
    }

    //On Exit
    public void InteractExit(MovementController i_MovementController)
    {
        //trigger checking
        if(!TriggerAction.Enabled || TriggerAction.TriggerState != eTriggerState.Off)
        {
            //interaction
            for(int i = 0; i < m_Actions.Length; i++)
            {
                Actions[i].InteractExit(i_MovementController, Brick);
            }
        }

        //set the rigid body
        if(AttachedRigidBody)
        {
            // Detaching runs as a coroutine because the damping loop below waits across physics
            // steps.
            StartCoroutine(detachRigidBody(i_MovementController));    
        }

        OnInteractionExit.InvokeSafe();
    }

    IEnumerator detachRigidBody(MovementController i_MovementController)
    {
        Brick.gameObject.GetOrAddComponent<FixedJoint>().connectedBody = null;
        // The connection is cleared before the component is destroyed, which releases the runner
        // within this same call.
        Destroy(Brick.gameObject.GetOrAddComponent<FixedJoint>());

        float prevY = -9999;
        // The loop runs once per physics step until the runner's squared speed is 0.01 or less,
        // which is a speed of at most 0.1.
        while(i_MovementController.RigidBody.velocity.sqrMagnitude > 0.01f)
        {
           if(i_MovementController.RigidBody.velocity.y > 0.0f)
           {
                if(i_MovementController.RigidBody.velocity.y > prevY)
                {
                    // An upward speed larger than the last one recorded is replaced by a small
                    // downward one. With y at 5 and a fixed step of 0.02, velocity becomes (0,
                    // -0.1, 0) and prevY becomes -0.1, so any later upward speed is caught again.
                    // The start value of -9999 lets the first upward speed qualify.
                    i_MovementController.RigidBody.velocity = new Vector3(0.0f, -(i_MovementController.RigidBody.velocity.y) * Time.fixedDeltaTime, 0.0f);
                    prevY = i_MovementController.RigidBody.velocity.y;
                }
               
           }
            yield return new WaitForFixedUpdate();
        }
    }
    #endregion //Start/End
}
