using System;

/// <summary>
/// Directions a mover may not take; a class so that one set can be shared by reference.
/// </summary>
[Serializable]
public class Directions
{
    public bool Left;
    public bool Up;
    public bool Right;
    public bool Down;
}
