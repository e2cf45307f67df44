/// <summary>
/// Builds and plays its tween when TweenExtended asks for a new one.
/// </summary>
public interface ITweenable
{
    void OnTweenPlay();
}
