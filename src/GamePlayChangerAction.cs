/*
 * Switches the runner's movement type and rigidbody drag values as soon as it enters the brick.
 */
using System;
using UnityEngine;
using static Enums;
using DG.Tweening;
using static UnityEngine.Mathf;
using static UnityEngine.Vector3;

[Serializable]
public class GamePlayChangerAction : Actions
{
    public eMovementType MovementType;
    public float Drag;
    public float AngularDrag;

    protected override void OnInteractEnter(MovementController i_MovementController)
    {  
        // These values are applied on entry whatever InteractType is. Nothing here restores them
        // on exit, so they hold until another brick sets them.
        i_MovementController.MovementType = MovementType;
        i_MovementController.RigidBody.drag = Drag;
        i_MovementController.RigidBody.angularDrag = AngularDrag;
    }

    protected override void OnInteractExit(MovementController i_MovementController)
    {
        
    }

    protected override void OnInteract(MovementController i_MovementController)
    {
       
    }
}
