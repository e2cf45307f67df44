/// <summary>
/// One of two sides, either left or right.
/// </summary>
public enum eSide
{
    Left,
    Right
}
