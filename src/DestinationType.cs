/// <summary>
/// The two kinds of destination value: a position or a scale.
/// </summary>
public enum DestinationType
{
    Position,
    Scale
}
