/*
 * Loads the Game scene additively behind a splash and fills the slider with load progress. It then
 * completes the bar over time, fades the splash, fades the outer canvas group, and unloads the
 * Loader scene. The Start coroutine turns off the splash's audio listener once loading nears
 * completion.
 */
using DG.Tweening;
using UnityEngine;
using UnityEngine.SceneManagement;
using UnityEngine.UI;
using System.Collections;

/// <summary>
/// Fades in the title then shows the button and loads the game
/// </summary>
public class SplashLoader : MonoBehaviour
{
    public float Duration = 1.5f;
    public float ProgressStep = .6f;
    public Ease Ease = Ease.OutQuad;
    public AudioListener CurrentAudioListener;
    public CanvasGroup CanvasGroup;
    public CanvasGroup CanvasGroupSplash;
    public Slider Slider;
    private float m_ElapsedTime;

    private const string k_SceneLoaderName = "Loader";
    private const string k_SceneGameName = "Game";
    private AsyncOperation m_AsyncOperation;

    private IEnumerator Start()
    {
        m_AsyncOperation = SceneManager.LoadSceneAsync(k_SceneGameName, LoadSceneMode.Additive);

        while (!m_AsyncOperation.isDone)
        {
            // Unity's async load reports 0.9 once the data is loaded and only scene activation
            // remains.
            if (m_AsyncOperation.progress >= .9f)
            {
                CurrentAudioListener.enabled = false;
            }

            yield return null;
        }
        // A load that finished without showing 0.9 still leaves one listener.
        CurrentAudioListener.enabled = false;
    }

    private void Update()
    {
        if (!m_AsyncOperation.isDone)
        {
            // Example: with ProgressStep 0.6 the divisor is 1.5, so a progress of 0.9 shows 0.6
            // and loading fills the first 60% of the bar.
            Slider.value = m_AsyncOperation.progress / (.9f / ProgressStep);
        }

        if (m_AsyncOperation.isDone)
        {
            m_ElapsedTime += Time.deltaTime;
            // The remaining 0.4 fills at 0.4 / Duration per second, so with Duration 1.5 the bar
            // reaches 1 after about 1.5 seconds.
            Slider.value += Mathf.Clamp01((1f - ProgressStep) * (1f / Duration) * Time.deltaTime);

            if (Slider.value >= 1f)
            {
                CanvasGroupSplash.alpha -= (1f / Duration) * Time.deltaTime;

                if (CanvasGroupSplash.alpha <= .2f)
                {
                    // Once the splash drops to 0.2 alpha, the outer group fades at twice the
                    // splash's rate.
                    CanvasGroup.alpha -= (1f / (Duration * .5f)) * Time.deltaTime;

                    if (CanvasGroup.alpha <= 0f)
                    {
                        SceneManager.UnloadSceneAsync(k_SceneLoaderName);
                    }
                }
            }
        }
    }
}
