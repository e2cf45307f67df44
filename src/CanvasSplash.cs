/*
 * Fades a splash image and then its canvas group out with DOTween when the scene starts, and
 * deactivates the group's object when the sequence finishes. This runs only in builds, or in the
 * editor when PlayInEditor is set. ShowSplashScreen builds a longer sequence that scales and fades
 * the image in first, then ends the same way.
 */
using UnityEngine;
using System.Collections;
using DG.Tweening;
using UnityEngine.UI;

public class CanvasSplash : MonoBehaviour
{
    public Image            SplashImage;
    public CanvasGroup      CanvasGroup;
    public float            Duration       = 1.5f;
    public bool             PlayInEditor   = false;

	void Start()
    {
		// Falls back to a CanvasGroup on this object, since HideSplash and splashComplete use
		// CanvasGroup without a null check.
		if (CanvasGroup == null) CanvasGroup = GetComponent<CanvasGroup>();
		if (PlayInEditor || !Application.isEditor)
        {
			if (SplashImage != null)
			{
				CanvasGroup.gameObject.SetActiveRecursivelyF(true);
				HideSplash();
			}
		}
	}

	public void HideSplash()
	{
		Sequence splashSequence = DOTween.Sequence();

		// With Duration 1.5 the image fades over 1.5s and the group over 1.3s, so the group's
		// object is deactivated after about 2.8s.
		splashSequence = splashSequence.Append(SplashImage.DOFade(0, Duration)).Append(CanvasGroup.DOFade(0, Duration - .2f))
			.OnComplete(splashComplete).SetUpdate(false);
	}

	IEnumerator ShowSplashScreen()
    {
		yield return new WaitForEndOfFrame();
		Sequence splashSequence = DOTween.Sequence();

        splashSequence = splashSequence.Append(SplashImage.transform.DOScale(1, Duration + .1f)).
			Join(SplashImage.DOFade(1, Duration + .3f)).
			AppendInterval(0.5f).Append(SplashImage.DOFade(0, Duration)).Append(CanvasGroup.DOFade(0, Duration - .2f)).OnComplete(splashComplete).SetUpdate(false);
    }

    void splashComplete()
    {
		CanvasGroup.gameObject.SetActiveRecursivelyF(false);
	}
}
