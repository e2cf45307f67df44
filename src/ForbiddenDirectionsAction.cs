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
        // Leaving gives the runner a fresh, empty set, so this block's own settings stay as they are.
        i_MovementController.ForbiddenDirections = new Directions();
    }

    /// <summary>
    /// Hands this block's set to the runner while it stands here; leaving replaces it.
    /// </summary>
    protected override void OnInteract(MovementController i_MovementController)
    {
        i_MovementController.ForbiddenDirections = Directions;
    }
}
