using UnityEngine;
using DG.Tweening;

public class MyTween : MonoBehaviour
{
    public eSide Side;
    public Ease Ease = Ease.OutQuad;
    public float Duration = 1f;
    public Canvas Canvas;

    private Vector3 m_OrginalLocalPosition;
    private float m_TweenOffsetScreenLocalPositionX;

    /// <summary>
    /// The offset is one canvas width to the left or right, so the element starts and ends fully
    /// off screen.
    /// </summary>
    private void Awake()
    {
        m_OrginalLocalPosition = transform.localPosition;
        float screenWidth = Canvas.GetComponent<RectTransform>().rect.width;
        m_TweenOffsetScreenLocalPositionX = Side == eSide.Right ? screenWidth : -screenWidth;
    }

    /// <summary>
    /// The slide-in runs whenever the object is enabled, as well as when Show is called.
    /// </summary>
    private void OnEnable()
    {
        Show();
    }

    /// <summary>
    /// Performs the show tweening.
    /// </summary>
    public void Show()
    {
        // Kills a running tween first so a show that interrupts a hide starts from the edge
        // instead of mid-slide.
        transform.DOKill();
        transform.SetLocalX(m_TweenOffsetScreenLocalPositionX);
        transform.DOLocalMoveX(m_OrginalLocalPosition.x, Duration).SetEase(Ease).SetDelay(.1f).SetUpdate(false);
    }

    /// <summary>
    /// Performs the hide tweening.
    /// </summary>
    /// <param name="i_Callback">The callback to call when finished.</param>
    public void Hide(TweenCallback i_Callback = null)
    {
        // A show still pending or running is killed so the two do not slide the same axis.
        transform.DOKill();
        transform.DOLocalMoveX(m_TweenOffsetScreenLocalPositionX, Duration).SetEase(Ease).OnComplete(i_Callback).SetUpdate(false);
    }
}
