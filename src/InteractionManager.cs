/*
 * On each scene load, decides whether to offer a skin unlock or a rate prompt, showing at most one
 * per load. SceneManager_SceneLoaded records level data and resets m_IsAllowed. Only when a
 * rewarded video is loaded does it run the first-attempt skin check and then the normal one;
 * RateUs runs afterward in every case. Each check needs m_IsAllowed and clears it when it shows a
 * box, so the first check that fires wins. m_UnlockSkinSceneCoolDownCounter spaces skin offers:
 * showing one sets it to UnlockSkinCoolDown, and eligible loads count it down.
 */
using System;
using UnityEngine;
using System.Linq;
using UnityEngine.SceneManagement;

public class InteractionManager : Singleton<InteractionManager>
{
    /// <summary>
    /// Compared with GameData.TotalSceneLoaded using a strict greater-than, so with 10 the eleventh
    /// counted load is the first that qualifies.
    /// </summary>
    [Tooltip("The minimum amount of scene load before showing unlock skin message")]
    public int UnlockSkinMinimumSceneLoadedCounter = 10;

    [Tooltip("The counter for first attempt scene load before showing unlock skin message")]
    public int UnlockSkinFirstAttemptSceneLoadedCounter = 2;

    [Tooltip("The counter for normal attempt scene load before showing unlock skin message")]
    public int UnlockSkinNormalAttemptSceneLoadedCounter = 6;

    /// <summary>
    /// Copied into m_UnlockSkinSceneCoolDownCounter each time a skin offer is shown.
    /// </summary>
    [Tooltip("Wait minimum 4 scene load between skin unlock msg")]
    public int UnlockSkinCoolDown = 4;

    public int RateUsSessionsCounter = 10;

    private int m_UnlockSkinSceneCoolDownCounter;

    private bool m_IsAllowed = true;

    private GameLevelData m_PreviousGameLevelData;
    private GameLevelData m_CurrentGameLevelData;

    private int m_SceneLoadedCounter;

    /// <summary>
    /// Subscribing in OnEnable and removing in OnDisable keeps a disabled manager from reacting to
    /// loads.
    /// </summary>
    void OnEnable()
    {
        SceneManager.sceneLoaded += SceneManager_SceneLoaded;
    }

    void OnDisable()
    {
        SceneManager.sceneLoaded -= SceneManager_SceneLoaded;
    }

    void SceneManager_SceneLoaded(Scene i_Scene, LoadSceneMode i_LoadSceneMode)
    {
        // Any exception in the checks is reported to analytics instead of breaking the scene load.
        try
        {
            m_SceneLoadedCounter++;
            m_IsAllowed = true;
            m_PreviousGameLevelData = Singleton<DataManager>.Instance.GameData.LastCompletedLevel;
            m_CurrentGameLevelData = Singleton<LevelManager>.Instance.CurrentGameLevelData;
            if (Singleton<AdsManager>.Instance.Video.IsLoaded())
            {
                SkinInteractionFirstLevelAttempt();
                SkinInteractionNormal();
            }
           
            RateUs();
        }
        catch (Exception e)
        {
            Singleton<GameManager>.Instance.GA.LogEvent("Exception", "InteractionManager-SceneLoaded", string.Format("{0}-{1}", e.Message, e.StackTrace), 0);
        }
    }

    /// <summary>
    /// Example with 10: the outer test needs more than 10 attempts and the inner one a multiple of
    /// 10, so prompts come at 20, 30 and so on until the third callback stores "Rated" as 1.
    /// </summary>
    private void RateUs()
    {
        if (m_IsAllowed && Singleton<DataManager>.Instance.GameData.TotalSessionAttempts > RateUsSessionsCounter)
        {
            bool hasUserRated = PlayerPrefs.GetInt("Rated", 0) == 1;

            if (Singleton<DataManager>.Instance.GameData.TotalSessionAttempts > 0 &&
                Singleton<DataManager>.Instance.GameData.TotalSessionAttempts % RateUsSessionsCounter == 0 && 
                !hasUserRated)
            {
                Singleton<MessageBoxFactory>.Instance.ShowRateMessageBox(
                    null,
                    null,
                    () => { PlayerPrefs.SetInt("Rated", 1); },
                    null);
                m_IsAllowed = false;
            }
        }
    }

    /// <summary>
    /// Runs after the first-attempt check in the same load, so it acts only when that check showed
    /// nothing; past the minimum scene count, a finished cooldown shows a random rewardable skin.
    /// </summary>
    private void SkinInteractionNormal()
    {
        if (m_IsAllowed)
        {
            Skin[] skinsLocked = Singleton<SkinsManager>.Instance.SkinsRewardable;
            if (Singleton<DataManager>.Instance.GameData.TotalSceneLoaded > UnlockSkinMinimumSceneLoadedCounter)
            {
                if (m_UnlockSkinSceneCoolDownCounter <= 0)
                {
                    Skin skin = skinsLocked.Randomize();
                    showSkinUnlockMsgBox(skin);
                }
                else if (m_CurrentGameLevelData.Attempts != 0)
                {
                    // The cooldown counts down once per eligible load; a first attempt's check has
                    // already counted it. With a cooldown of 4, four such loads pass before the
                    // next offer.
                    m_UnlockSkinSceneCoolDownCounter--;
                }
            }
        }
    }

    /// <summary>
    /// Acts only on a level's first attempt. With the cooldown finished it prefers the locked skin
    /// tied to the previous level id, so entering level 8 looks for level 7's skin; SingleOrDefault
    /// throws if two locked skins share that id.
    /// </summary>
    private void SkinInteractionFirstLevelAttempt()
    {
        if (m_IsAllowed)
        {
            int previousLevelID = m_CurrentGameLevelData.LevelID - 1;
            Skin[] skinsLocked = Singleton<SkinsManager>.Instance.SkinsLocked;
            Skin[] skinsRewardable = Singleton<SkinsManager>.Instance.SkinsRewardable;
            Skin skinToUnlock = null;
            if (m_CurrentGameLevelData.Attempts == 0)
            {
                if (m_UnlockSkinSceneCoolDownCounter <= 0)
                {
                    //Try to unlock the skin received from the previous levels - same level id
                    skinToUnlock =
                        skinsLocked.NullToEmpty().Where(skin => skin.SkinData.LevelID == previousLevelID)
                          .SingleOrDefault();
                    if (skinToUnlock == null && Singleton<DataManager>.Instance.GameData.TotalSceneLoaded > UnlockSkinMinimumSceneLoadedCounter)
                    {
                        skinToUnlock = skinsRewardable.Randomize();
                        // A second Randomize call is made when the first returns null; there is no
                        // further retry.
                        if (skinToUnlock == null)
                        {
                            //simple way to spread the skins that were not unclocked in the previous levels
                            skinToUnlock = skinsRewardable.Randomize();
                        }
                    }
                }
                else
                {
                    m_UnlockSkinSceneCoolDownCounter--;
                }
            }
            // Also reached when nothing was chosen or on repeat attempts; a null skin is ignored
            // by showSkinUnlockMsgBox.
            showSkinUnlockMsgBox(skinToUnlock);
        }
    }

    /// <summary>
    /// Shows the box only for a non-null skin that is still locked; the "No" callback logs the skin
    /// type with its video count as the event value.
    /// </summary>
    private void showSkinUnlockMsgBox(Skin i_SkinToUnlock)
    {
        if (i_SkinToUnlock != null && i_SkinToUnlock.SkinData.IsLocked)
        {
            Action noAction = () =>
            {
                Singleton<GameManager>.Instance.LogEvent("Impression",
                "UnlockSkin-No",
                i_SkinToUnlock.SkinData.SkinType, i_SkinToUnlock.SkinData.Videos);

            };
            Singleton<MessageBoxFactory>.Instance.ShowUnlockSkinMessageBox(
                "Unlock Skin?",
                i_SkinToUnlock,
                null,
                noAction);
            // Blocks the remaining checks for this load and restarts the spacing between skin
            // offers.
            m_IsAllowed = false;
            m_UnlockSkinSceneCoolDownCounter = UnlockSkinCoolDown;
        }
    }

}
