/*
 * Swaps a UI icon between two sprites according to whether the sound manager's music source is
 * muted, refreshing it at start and after each toggle.
 */
using DG.Tweening;
using UnityEngine;
using UnityEngine.UI;

public class MusicToggle : MonoBehaviour
{
    public Image Icon;
    public Sprite MusicOff;
    public Sprite MusicOn;

    private void Start()
    {
        updateIcon();
    }

    public void Toggle()
    {
        SoundManager.Instance.ToggleMusic();
        SoundManager.Instance.ToogleSound();
        updateIcon();
    }

    private void updateIcon()
    {
        Icon.sprite = SoundManager.Instance.MusicSource.mute ? MusicOff : MusicOn;
    }
}
