/*
 * Pairs a DOTween tween with the ITweenable that produces it. PlayTween replays the held tween
 * forward when IsPlayForwardAvailable reports that it can. Otherwise it asks the ITweenable to
 * play, and it can jump the held tween straight to its end.
 */
using DG.Tweening;
using UnityEngine;

public class TweenExtended
{
    public Tween Tween;
    public ITweenable Tweenable;

    public TweenExtended(ITweenable tweenable)
    {
        this.Tweenable = tweenable;
    }
    public Tween PlayTween(bool i_TweenImmediately = false)
    {
        if (Tween.IsPlayForwardAvailable())
        {
            Debug.LogError("Playing Forward!!!");
            Tween.PlayForward();
        }
        else
        {
            Debug.LogError("Playing Regular!!!");
            Tweenable.OnTweenPlay();
            if (i_TweenImmediately && Tween != null)
            {
                Debug.LogError("IMMEDIATELY");
                // Goto to the full duration with andPlay false puts the tween at its final state
                // at once and leaves it paused there.
                Tween.Goto(Tween.Duration(), false);
            }
        }
        return Tween;
    }
}
