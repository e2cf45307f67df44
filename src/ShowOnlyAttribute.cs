/// <summary>
/// Carries no data and only marks a serialized field for inspector drawers to detect.
/// </summary>
public class ShowOnlyAttribute : UnityEngine.PropertyAttribute
{
}
