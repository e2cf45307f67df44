using System;
using UnityEngine;
using static Enums;
using DG.Tweening;
using static UnityEngine.Mathf;
using static UnityEngine.Vector3;

[Serializable]
public class ForbiddenDirectionsAction : Actions
{
    public Directions Directions;

    protected override void OnInteractEnter(MovementController i_MovementController)
    {  

    }

    protected override void OnInteractExit(MovementController i_MovementController)
    {
        // Leaving clears the runner's own flags. Because Directions is a shared object assigned on
        // entry, this may also clear this block's settings.
        i_MovementController.ForbiddenDirections.Left = false;
        i_MovementController.ForbiddenDirections.Up = false;
        i_MovementController.ForbiddenDirections.Right = false;
        i_MovementController.ForbiddenDirections.Down = false;
    }

    /// <summary>
    /// Assigns the object itself, not a copy, for when it fires.
    /// </summary>
    protected override void OnInteract(MovementController i_MovementController)
    {
        i_MovementController.ForbiddenDirections = Directions;
    }
}
