/// <summary>
/// A swipe direction: none, four straight ones, or four diagonals.
/// </summary>
public enum Swipe
{
    None,
    Up,
    Down,
    Left,
    Right,
    UpLeft,
    UpRight,
    DownLeft,
    DownRight
}
