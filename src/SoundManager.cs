/*
 * Plays background music on MusicSource and sound effects as one-shots on SoundSource. Start
 * begins the main music and restores the saved mute state from the PlayerPrefs key IsMute. SetMute
 * and RevertMute work as a pair around a temporary mute. Every effect goes through playOneShot,
 * which applies a per-sound volume and an optional delay scheduled with DOTween.
 */
using DG.Tweening;
using UnityEngine;

public class SoundManager : Singleton<SoundManager>
{
    #region PUBLIC_MEMBER

    public AudioSource MusicSource;
    public AudioSource SoundSource;

    public AudioClip MainMusic;
    public AudioClip CubeRotateSound;
    public AudioClip TriggerClickSound;
    public AudioClip MoveObstacleSound;
    public AudioClip ClickSound;
    public AudioClip RewardSound;
    public AudioClip SkinClickSound;
    public AudioClip EndLevelSound;

    /// <summary>
    /// Checked when a shot is scheduled, so clearing it does not cancel shots that are already
    /// waiting on a delay.
    /// </summary>
    public bool Enabled = true;

    #endregion

    #region PRIVATE_MEMBER

    /// <summary>
    /// Taken only from MusicSource, yet RevertMute applies it to both sources.
    /// </summary>
    private bool m_PrevMuteState;

    #endregion

    #region UNITY

    private void Start()
    {
        MusicSource.clip = this.MainMusic;
        MusicSource.Play();

        // 1 means muted; when the key is missing the default of 0 means sound is on.
        bool isMute = PlayerPrefs.GetInt("IsMute", 0) == 1 ? true : false;
        SetMute(isMute);
    }

    #endregion

    #region PUBLIC_METHODS

    public void ToggleMusic()
    {
        MusicSource.mute = !MusicSource.mute;
        // Only the music toggle is saved; ToogleSound changes SoundSource without saving.
        PlayerPrefs.SetInt("IsMute", MusicSource.mute ? 1 : 0);
    }

    public void ToogleSound()
    {
        SoundSource.mute = !SoundSource.mute;
    }

    public void SetMute(bool i_State)
    {
        // Each call overwrites the saved state. For example, with music on, SetMute(true) saves
        // false; a second SetMute(true) saves true, and RevertMute then leaves both sources muted.
        m_PrevMuteState = this.MusicSource.mute;
        this.MusicSource.mute = i_State;
        this.SoundSource.mute = i_State;
    }

    public void RevertMute()
    {
        this.MusicSource.mute = m_PrevMuteState;
        this.SoundSource.mute = m_PrevMuteState;
    }

    public void Mute()
    {
        this.MusicSource.mute = true;
        this.SoundSource.mute = true;
    }

    public bool IsMuted()
    {
        // True when either source is muted, not only when both are.
        return (MusicSource.mute || SoundSource.mute);
    }

    public void PlayCubeRotateSound(float i_Delay = 0f)
    {
        playOneShot(SoundSource, CubeRotateSound, 1.0f, i_Delay);
    }

    public void PlayTriggerClickSound(float i_Delay = 0f)
    {
        playOneShot(SoundSource, TriggerClickSound, 0.8f, i_Delay);
    }

    public void PlayMoveObstacleSound(float i_Delay = 0f)
    {
        playOneShot(SoundSource, MoveObstacleSound, 1.0f, i_Delay);
    }

    public void PlayUIClickSound(float i_Delay = 0f)
    {
        playOneShot(SoundSource, ClickSound, 1.0f, i_Delay);
    }

    public void PlayRewardSound(float i_Delay = 0f)
    {
        playOneShot(SoundSource, RewardSound, 1.0f, i_Delay);
    }

    public void PlaySkinClickSound(float i_Delay = 0f)
    {
        playOneShot(SoundSource, SkinClickSound, 0.6f, i_Delay);
    }

    public void PlayEndLevelSound(float i_Delay = 0f)
    {
        playOneShot(SoundSource, EndLevelSound, 0.8f, i_Delay);
    }

    #endregion

    #region AUX_METHODS

    private void playOneShot(AudioSource i_AudioSource, AudioClip i_AudioClip, float i_Volume = 1.0f, float i_Delay = 0f)
    {
        if (Enabled && i_AudioSource != null && i_AudioClip != null)
        {
            // Even a delay of 0 goes through DOVirtual.DelayedCall, so the sound plays from a
            // tween callback and not inside this call.
            DOVirtual.DelayedCall(i_Delay, () =>
            {
                // The volume is written to the shared source right before each shot and stays
                // there until the next shot changes it.
                i_AudioSource.volume = i_Volume;
                i_AudioSource.PlayOneShot(i_AudioClip);
            });
        }
    }

    #endregion
}
