using DG.Tweening;

/// <summary>
/// Anything tweened with its own ease and duration.
/// </summary>
public interface ITween
{
    Ease Ease { get; set; }
    float Duration { get; set; }
}
