/*
 * Drives a panel that unlocks the next level after rewarded videos are watched. On enable it loads
 * the next level's saved data, sets the required count if no video has been watched yet, saves,
 * and shows the count. Each finished video decrements the count, records the watch and saves. At
 * zero the level unlocks, the reward-unlock tally grows, a message appears and the level-unlock
 * box closes; otherwise the videos left are shown.
 */
using UnityEngine;
using UnityEngine.UI;

public class UnlockNextLevel : MonoBehaviour
{
    public Button Button;
    public Text VideosCounterText;
    private GameLevelData m_LevelToUnlock;
    private const int k_DefaultVideoCounter = 5;

    private void Awake()
    {
        if (Button != null)
        {
            // Added once in Awake, so repeated enables do not stack listeners.
            Button.onClick.AddListener(ShowRewardVideo);
        }
    }

    private void OnEnable()
    {
        m_LevelToUnlock = Singleton<DataManager>.Instance.GameData.GetGameLevelData(Singleton<LevelManager>.Instance.NextUniqueLevel.UniqueID);

        // The requirement is set only before the first video, so reopening the panel keeps partial
        // progress.
        if (m_LevelToUnlock.UnlockVideosWatched == 0)
        {
            m_LevelToUnlock.UnlockVideos = k_DefaultVideoCounter;

            // Example: with no reward unlocks yet it needs 3, with 1 or 2 it needs 4, and with 3
            // or more it keeps the default 5.
            if (Singleton<DataManager>.Instance.GameData.UnlockedLevelsByReward == 0)
                m_LevelToUnlock.UnlockVideos = 3;
            else if (Singleton<DataManager>.Instance.GameData.UnlockedLevelsByReward < 3)
                m_LevelToUnlock.UnlockVideos = 4;

            Singleton<DataManager>.Instance.GameData.SetGameLevelData(m_LevelToUnlock);
        }

        VideosCounterText.text = m_LevelToUnlock.UnlockVideos.ToString();
    }

    private void ShowRewardVideo()
    {
        Singleton<GameManager>.Instance.LogEvent("UnlockNextLevelRewardVideoStart", m_LevelToUnlock.LevelID.ToString(), "VideosCounter", m_LevelToUnlock.UnlockVideos);
        Singleton<AdsManager>.Instance.Video.ShowReward((string i_MediationAdapterClassName) =>
        {
            Singleton<SoundManager>.Instance.PlayRewardSound();
            m_LevelToUnlock.UnlockVideos--;
            m_LevelToUnlock.UnlockVideosWatched++;
            Singleton<DataManager>.Instance.GameData.SetGameLevelData(m_LevelToUnlock);
            Singleton<GameManager>.Instance.LogEvent("UnlockNextLevelRewardVideoFinish", m_LevelToUnlock.LevelID.ToString(), "VideosCounter", m_LevelToUnlock.UnlockVideos);

            VideosCounterText.text = m_LevelToUnlock.UnlockVideos.ToString();

            // Uses <= rather than ==, so a count that is already at zero or below also unlocks.
            if (m_LevelToUnlock.UnlockVideos <= 0)
            {
                Singleton<GameManager>.Instance.LogEvent("UnlockNextLevelCompletedByRewardVideo", m_LevelToUnlock.LevelID.ToString(), "VideosCounter", m_LevelToUnlock.UnlockVideos);
                Singleton<DataManager>.Instance.GameData.UnlockLevel(m_LevelToUnlock.LevelUniqueID);
                Singleton<DataManager>.Instance.GameData.UnlockedLevelsByReward++;
                Singleton<MessageBoxFactory>.Instance.ShowInfoMessageBox(string.Format("Level {0}\nUnlocked", m_LevelToUnlock.LevelID));
                Singleton<MessageBoxFactory>.Instance.Close(Singleton<MessageBoxFactory>.Instance.LevelUnlockMessageBox);
            }
            else
            {
                i_MediationAdapterClassName = string.Empty;
                Singleton<MessageBoxFactory>.Instance.ShowInfoMessageBox(string.Format("Reward Complete\nVideos left: {0}{1}", m_LevelToUnlock.UnlockVideos, i_MediationAdapterClassName));
            }

            // Saved after either branch, so the decremented count persists even when the level
            // stays locked.
            Singleton<DataManager>.Instance.Save();
        });
    }
}
