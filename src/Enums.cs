/*
 * Gathers the game's enumerations as nested types of a MonoBehaviour, so other code refers to them
 * as Enums.ActionType, Enums.eDirection and so on.
 */
using System;
using UnityEngine;

public class Enums : MonoBehaviour
{
    [SerializeField]
    public enum ActionType
    {
        FlyTo,
        Spawn,
        Move,
        ShakeCamera
    }

    [SerializeField]
    public enum Layers
    {
        Platform,
        Trigger,
        NoPhysics
    }

    [SerializeField]
    public enum Tags
    {
        Player,
        Shadows
    }

    [SerializeField]
    public enum eCharacterType
    {
        Player,
        Obstacle
    }

    /// <summary>
    /// None is the first member, so it is the default value (0) of an unset direction.
    /// </summary>
    [SerializeField]
    public enum eDirection
    {
        None,
        Left,
        Forward,
        Right,
        Back,
        Up,
        Down,
    }

    [SerializeField]
    public enum eInteractType
    {
        Enter,
        Exit,
        Manual
    }

    [SerializeField]
    public enum eMovementType
    {
        Move,
        Rotate,
        Jump,
        JumpRotate,
    }

    /// <summary>
    /// The values have no explicit numbers, so inserting a member in the middle shifts the stored
    /// integers of all later ones.
    /// </summary>
    [SerializeField]
    public enum eRewindModes
    {
        TimeOrTarget,
        Target,
        RewindTargetOnly,
        RewindTriggerOnly,
        Exit,
        None,
    }

    /// <summary>
    /// Each member is a distinct power of two, so several can be combined: MovePlatform |
    /// MoveObstacle is 1 + 4 = 5.
    /// </summary>
    [Flags]
    public enum eTriggerActions
    {
        None = 0,
        MovePlatform = 1,
        Rotate = 2,
        MoveObstacle = 4,
        New4 = 8,
        New5 = 16,
    }

    [SerializeField]
    public enum eTriggerState
    {
        On,
        Off
    }
}
