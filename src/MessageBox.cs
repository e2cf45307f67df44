/*
 * Animated dialog panel with optional Yes and No buttons: Show stores per-call callbacks, sets the
 * text and pops the panel in with a scale tween, and Close shrinks it and then deactivates it. A
 * button click plays a click sound, then fires the inspector UnityEvent before the per-call
 * Action, so listeners attached by a factory run first.
 */
using System;
using DG.Tweening;
using UnityEngine;
using UnityEngine.Events;
using UnityEngine.UI;

public class MessageBox : MonoBehaviour
{
    public Text Text;
    public Button Yes;
    public Button No;
    public UnityEvent OnYesClicked;
    public UnityEvent OnNoClicked;

    public Action m_YesCallback;
    public Action m_NoCallback;

    private void Awake()
    {
        if (Text == null)
        {
            Text = GetComponentInChildren<Text>();
        }
        if (Yes != null)
        {
            Yes.onClick.AddListener(YesClicked);
        }
        if (No != null)
        {
            No.onClick.AddListener(NoClicked);
        }
    }

    /// <summary>
    /// Wipes every listener on the button, including ones added elsewhere, then reattaches only
    /// YesClicked.
    /// </summary>
    public void RestorYesClickedEvent()
    {
        if (Yes != null)
        {
            Yes.onClick.RemoveAllListeners();
            Yes.onClick.AddListener(YesClicked);
        }
    }

    public void RestorNoClickedEvent()
    {
        if (No != null)
        {
            No.onClick.RemoveAllListeners();
            No.onClick.AddListener(NoClicked);
        }
    }

    public void Show(string i_Text = null, Action i_YesCallback = null, Action i_NoCallback = null)
    {
        // Callbacks are overwritten on every Show, so passing null clears a callback left from a
        // previous display.
        m_YesCallback = i_YesCallback;
        m_NoCallback = i_NoCallback;
        if (i_Text != null)
        {
            Text.text = i_Text;
        }
        gameObject.SetActive(true);
        // Starting from zero scale, the sequence overshoots to 1.25 over 0.55 s and settles back
        // to 1 over 0.15 s after a 0.1 s delay.
        transform.localScale = Vector3.zero;
        var sequence = DOTween.Sequence().SetEase(Ease.OutQuad).SetDelay(0.1f).SetUpdate(false);
        sequence.Append(transform.DOScale(1.25f, 0.55f));
        sequence.Append(transform.DOScale(1f, 0.15f));
    }

    public void Close(TweenCallback i_CompleteCallback = null)
    {
        // An inactive box is left alone and its completion callback is not invoked.
        if (gameObject.activeSelf)
        {
            var sequence = DOTween.Sequence().SetEase(Ease.OutQuad).OnComplete(i_CompleteCallback);
            sequence.Append(transform.DOScale(0f, 0.35f)).AppendCallback(() => gameObject.SetActive(false));
        }
    }

    public void YesClicked()
    {
        Singleton<SoundManager>.Instance.PlayUIClickSound();
        OnYesClicked.InvokeSafe();
        m_YesCallback.InvokeSafe();
    }

    public void NoClicked()
    {
        Singleton<SoundManager>.Instance.PlayUIClickSound();
        OnNoClicked.InvokeSafe();
        m_NoCallback.InvokeSafe();
    }

    public void SetButtonsActive(bool i_Yes = true, bool i_No = false)
    {
        Yes.gameObject.SetActive(i_Yes);
        No.gameObject.SetActive(i_No);
    }
}
