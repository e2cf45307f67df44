/*
 * Fades the renderer's _TintColor to white at DestinationAlpha (given on a 0–255 scale, so 30
 * gives about 0.118) and back, looping forever.
 */
using DG.Tweening;
using UnityEngine;

public class AlphaFader : MonoBehaviour {

    public Renderer Renderer;
    public float Duration = 1.0f;
    public float DestinationAlpha = 30f;

    public Ease Ease = Ease.Linear;

    private void Start()
    {
        if (Renderer != null)
        {
            Renderer.material.DOColor(new Color(1.0f, 1.0f, 1.0f, DestinationAlpha / 255.0f), "_TintColor", Duration).SetLoops(-1, LoopType.Yoyo).SetEase(Ease);
        }
    }


}
