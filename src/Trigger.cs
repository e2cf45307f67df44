/*
 * Base for objects that perform an action, optionally given callbacks for when their target
 * activates or deactivates.
 */
using System;
using UnityEngine;

public abstract class Trigger : MonoBehaviour
{
    public Action OnTargetDeactivate;
    public Action OnTargetActivate;
    public abstract void Execute();
    public abstract void Execute(Action i_OnActivatedCallback, Action i_OnDeactivatedCallback);
}
