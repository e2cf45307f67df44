/*
 * Slides a settings panel in and out along X with DOTween; the panel's scene position is captured
 * as the on-screen target and it starts parked off-screen. Toggling flips between the two, and a
 * scene load or the player starting to move closes it.
 */
using UnityEngine;
using DG.Tweening;
using UnityEngine.SceneManagement;

public class SettingsManager : MonoBehaviour
{
    public GameObject Settings;
    public float ShowDuration = 0.5f;
    public float HideDuration = 0.75f;

    private float m_ScreenOffsetX = -200f;
    private Vector3 m_TargetPosition;
    private bool m_IsOn;

    private void Start()
    {
        m_TargetPosition = Settings.transform.position;
        // The target is read before the panel is moved, so Start must run while the panel sits at
        // its shown position.
        Settings.transform.SetX(m_ScreenOffsetX);
        m_IsOn = false;
    }

    private void OnEnable()
    {
        SceneManager.sceneLoaded += SceneManager_SceneLoaded;
    }

    private void OnDisable()
    {
        SceneManager.sceneLoaded -= SceneManager_SceneLoaded;
    }

    public void ToggleSetting()
    {
        Singleton<SoundManager>.Instance.PlayUIClickSound();
        if (!m_IsOn)
        {
            TurnOn();
        }
        else
        {
            TurnOff();
        }
    }

    private void SceneManager_SceneLoaded(Scene i_Scene, LoadSceneMode i_LoadSceneMode)
    {
        TurnOff();
    }

    private void TurnOn()
    {
        m_IsOn = true;
        // Killing running tweens lets a toggle interrupt a half-finished slide; SetUpdate(true)
        // keeps the slide running when time scale is zero.
        Settings.transform.DOKill();
        Settings.transform.DOMoveX(m_TargetPosition.x, ShowDuration).SetEase(Ease.OutQuad).SetUpdate(true).OnComplete(() =>
        {
            Singleton<GameManager>.Instance.PlayerMovementController.OnMovementStarted.RegisterOnce(TurnOff);
            Singleton<GameManager>.Instance.LogEvent("Impression", "Settings", "None");
        });
    }

    private void TurnOff()
    {
        m_IsOn = false;
        Settings.transform.DOKill();
        Settings.transform.DOMoveX(m_ScreenOffsetX, HideDuration).SetEase(Ease.OutQuad).SetUpdate(true);
    }
}
