/*
 * Keeps track of which level is being played by its unique ID and moves the player between levels.
 * Every scene load is counted and saved, the level timer restarts, and the current level is
 * loaded: it is made active, saved as the last level played, and announced through OnLevelLoaded.
 * On completion the run is logged, the next level is unlocked and saved, the player is frozen and
 * lifted, and NextLevel follows after a short delay. All Current, Next and Prev properties resolve
 * through CurrentUniqueLevelID, so that field must be set before a scene load reads it.
 */
using System;
using DG.Tweening;
using UnityEngine;
using UnityEngine.SceneManagement;

public class LevelManager : Singleton<LevelManager>
{
    #region PUBLIC_MEMBER

    public bool SetPlayerPosition;
    /// <summary>
    /// Raised from LoadLevel with the current level's data, after the level has been activated and
    /// saved as the last level played.
    /// </summary>
    public static Action<LevelData> OnLevelLoaded;
    /// <summary>
    /// Awake sets it from save data and processLevel changes it; the level properties below look it
    /// up on every access rather than caching a result.
    /// </summary>
    [HideInInspector] public string CurrentUniqueLevelID;
    /// <summary>
    /// Reset to false on every scene load and set to true inside LevelComplete, so it only holds
    /// for the run that has just been finished.
    /// </summary>
    public bool WasLevelPreviouslyCompleted;

    /// <summary>
    /// One-based: in the editor Awake reads LevelsData[StartLevel - 1], so 1 selects the first
    /// entry.
    /// </summary>
    public int StartLevel = 1;
    /// <summary>
    /// Cached once in Awake from LevelsData.Count and used as the upper bound of the index clamps;
    /// a later change to the list does not update it.
    /// </summary>
    [HideInInspector] public int m_LevelsCount;

    #endregion

    #region PRIVATE_MEMBER

    /// <summary>
    /// Set on each scene load and read by LevelComplete to measure how long the run took.
    /// </summary>
    private DateTime m_LevelStartTime;

    #endregion

    #region PROPERTIES

    public LevelData CurrentLevelData => Singleton<Levels>.Instance.GetLevelData(CurrentUniqueLevelID);

    public GameLevelData CurrentGameLevelData => Singleton<DataManager>.Instance.GameData.GetGameLevelData(CurrentUniqueLevelID);

    public LevelData NextUniqueLevel
    {
        get
        {
            int indexOf = Singleton<Levels>.Instance.LevelsData.IndexOf(CurrentLevelData);
            // At the end of the list the clamp keeps the current level: with 10 levels and the
            // current one at index 9, Clamp(10, 0, 9) is 9. If the current level is not in the
            // list, IndexOf gives -1 and the result is the first level.
            int levelIndex = Mathf.Clamp(indexOf + 1, 0, this.m_LevelsCount - 1);
            return Singleton<Levels>.Instance.LevelsData[levelIndex];
        }
    }

    public string PrevUniqueLevelID
    {
        get
        {
            int indexOf = Singleton<Levels>.Instance.LevelsData.IndexOf(CurrentLevelData);
            // On the first level Clamp(-1, 0, max) is 0, so the previous level is the current one.
            int levelIndex = Mathf.Clamp(indexOf - 1, 0, this.m_LevelsCount - 1);
            string uniqueID = Singleton<Levels>.Instance.LevelsData[levelIndex].UniqueID;
            return uniqueID;
        }
    }

    #endregion

    #region UNITY

    public override void Awake()
    {
        base.Awake();

        this.m_LevelsCount = Singleton<Levels>.Instance.LevelsData.Count;
        // Resumes the level saved by SaveLastLevelPlayed, which depends on DataManager's GameData
        // being loaded by now.
        this.CurrentUniqueLevelID = Singleton<DataManager>.Instance.GameData.LastLevelPlayed.LevelUniqueID;

        if (Application.isEditor)
        {
            // In the editor the saved level is overridden, so play mode starts at StartLevel.
            this.CurrentUniqueLevelID = Singleton<Levels>.Instance.LevelsData[this.StartLevel - 1].UniqueID;
        }
    }

    private void OnEnable()
    {
        // The handler is attached only while this component is enabled and detached again in
        // OnDisable.
        SceneManager.sceneLoaded += SceneManager_SceneLoaded;
    }

    private void OnDisable()
    {
        SceneManager.sceneLoaded -= SceneManager_SceneLoaded;
    }

    /// <summary>
    /// Runs for every scene load in any mode and always re-enters CurrentUniqueLevelID, so setting
    /// that field before a load chooses the level to play.
    /// </summary>
    private void SceneManager_SceneLoaded(Scene i_Scene, LoadSceneMode i_LoadSceneMode)
    {
        Singleton<DataManager>.Instance.GameData.TotalSceneLoaded++;
        Singleton<DataManager>.Instance.Save();

        this.WasLevelPreviouslyCompleted = false;
        // Timing starts at scene load, so any time spent before the player's first move counts
        // toward the completion duration.
        this.m_LevelStartTime = DateTime.Now;
        this.LoadLevel(CurrentUniqueLevelID);
    }

    #endregion

    #region PUBLIC_METHODS

    public void LoadLevel(string i_UniqueLevelID)
    {
        Singleton<Levels>.Instance.HideAllLevels();

        // Activation is based on CurrentLevelData, which comes from CurrentUniqueLevelID.
        this.CurrentLevelData.gameObject.SetActive(true);

        this.SaveLastLevelPlayed(this.CurrentLevelData);

        OnLevelLoaded.InvokeSafe(this.CurrentLevelData);

        // The skip offer needs a loaded video, more than 10 attempts on this level, and a positive
        // session attempt count that divides by 7. For example, 12 attempts with 14 session
        // attempts shows the offer, 15 does not, and 0 is excluded by the > 0 test.
        if (Singleton<AdsManager>.Instance.Video.IsLoaded())
        {
            if (CurrentGameLevelData.Attempts > 10 && Singleton<DataManager>.Instance.GameData.TotalSessionAttempts > 0 && Singleton<DataManager>.Instance.GameData.TotalSessionAttempts % 7 == 0)
            {
                OfferToSkipLevel();
            }
        }
    }

    public void LevelComplete()
    {
        // Whole seconds, at least 1: a run of 0.4 s casts to 0 and is raised to 1.
        int timeToComplete = Mathf.Clamp((int)(DateTime.Now - m_LevelStartTime).TotalSeconds, 1, int.MaxValue); // min of 1 sec
        Singleton<GameManager>.Instance.LogEvent("LevelComplete", this.CurrentLevelData.Number.ToString(), "CompleteDuration", timeToComplete);
        Singleton<GameManager>.Instance.LogEvent("LevelComplete", this.CurrentLevelData.Number.ToString(), "Attempts", this.CurrentGameLevelData.Attempts);
        this.CurrentGameLevelData.CompletionTime = timeToComplete;

        // Called before UnlockNextLevel, so the unlocked count it reports is read before this
        // completion's unlock.
        this.SocialReport();

        //export completed level data to more simple model
        UnlockNextLevel();
        // The completed-level snapshot keeps only the level ID, the unique ID and UnlockVideos
        // from the current level's save data.
        Singleton<DataManager>.Instance.GameData.LastCompletedLevel = new GameLevelData(this.CurrentGameLevelData.LevelID, this.CurrentGameLevelData.LevelUniqueID, this.CurrentGameLevelData.UnlockVideos);
        Singleton<DataManager>.Instance.Save();

        this.WasLevelPreviouslyCompleted = true;
        // The body is frozen so the scripted lift of 25 units over 1.25 s is not disturbed by
        // physics. NextLevel is scheduled at 0.9 s, before the lift ends.
        Singleton<GameManager>.Instance.PlayerMovementController.RigidBody.constraints = RigidbodyConstraints.FreezeAll;
        Singleton<GameManager>.Instance.Player.transform.DOLocalMoveY(25f, 1.25f);
        DOVirtual.DelayedCall(0.9f, this.NextLevel);
    }

    /// <summary>
    /// On the last level NextUniqueLevel clamps to the current level, so that level is unlocked
    /// again and its number is returned.
    /// </summary>
    public int UnlockNextLevel()
    {
        Singleton<DataManager>.Instance.GameData.UnlockLevel(NextUniqueLevel.UniqueID);
        return this.NextUniqueLevel.Number;
    }

    private void SocialReport()
    {
        // Social: Achievements
        int unlockedLevels = Singleton<DataManager>.Instance.GameData.UnlockedLevelsCount;
        // The thresholds add up: with 30 unlocked levels both the first and second achievements
        // are requested on every completion, and SocialAndroid skips any that are already
        // unlocked.
        if (unlockedLevels >= 15)
        {
            Singleton<SocialManager>.Instance.AchievementUnlock("YOUR_ACHIEVEMENT_PUZZLE_SOLVER_ID", "Puzzle_Solver");
        }
        if (unlockedLevels >= 30)
        {
            Singleton<SocialManager>.Instance.AchievementUnlock("YOUR_ACHIEVEMENT_PUZZLE_MASTER_ID", "Puzzle_Master");
        }
        if (unlockedLevels >= 50) // 50 Is the final noted reported version. Onward it will not be reported...
        {
            Singleton<SocialManager>.Instance.AchievementUnlock("YOUR_ACHIEVEMENT_PUZZLE_CONQUEROR_ID", "Puzzle_Conqueror");
        }

        // Social: Leaderboards
        Singleton<SocialManager>.Instance.LeaderboardReportScore(unlockedLevels, "YOUR_LEADERBOARD_LEVELBOARD_ID");
    }

    public void NextLevel()
    {
        var indexOf = Singleton<Levels>.Instance.LevelsData.IndexOf(CurrentLevelData);
        // Past the last index the game does not clamp. It shows the subscribe box instead, and its
        // callback sends the player back to the first level.
        if (indexOf + 1 >= this.m_LevelsCount)
        {
            Singleton<MessageBoxFactory>.Instance.ShowSubscribeMessageBox(null, () =>
            {
                this.processLevel(Singleton<Levels>.Instance.LevelsData[0].UniqueID);
            });
        }
        else
        {
            this.processLevel(NextUniqueLevel.UniqueID);
        }
    }

    public void PrevLevel()
    {
        this.processLevel(PrevUniqueLevelID);
    }

    private void processLevel(string i_UniqueLevelID)
    {
        var isLevelUnlocked = Singleton<DataManager>.Instance.GameData.IsLevelUnlocked(i_UniqueLevelID);

        if (isLevelUnlocked)
        {
            // The ID has to be set before RestartGame, because the scene-load handler reads it to
            // decide which level to enter.
            this.CurrentUniqueLevelID = i_UniqueLevelID;
            Singleton<GameManager>.Instance.RestartGame();
        }
        else
        {
            this.OfferToSkipLevel();
        }
    }

    public void OfferToSkipLevel()
    {
        // Looks at the level after the current one, not the level passed to processLevel, and asks
        // only while that level is still locked.
        if (!Singleton<DataManager>.Instance.GameData.IsLevelUnlocked(NextUniqueLevel.UniqueID))
        {
            Singleton<MessageBoxFactory>.Instance.ShowUnlockLevelMessageBox("Skip Level?");
        }
    }

    private void SaveLastLevelPlayed(LevelData i_LevelData)
    {
        // Stores the level's Number and UniqueID, then saves right away.
        Singleton<DataManager>.Instance.GameData.LastLevelPlayed = new GameLevelData(i_LevelData.Number, i_LevelData.UniqueID);
        Singleton<DataManager>.Instance.Save();
    }

    private void SaveLastCompletedLevel(LevelData i_LevelData)
    {
        Singleton<DataManager>.Instance.GameData.LastCompletedLevel = new GameLevelData(i_LevelData.Number, i_LevelData.UniqueID);
        Singleton<DataManager>.Instance.Save();
    }

    public bool IsCurrentLevelComplete()
    {
        return IsLevelComplete(CurrentLevelData.UniqueID);
    }

    public bool IsLevelComplete(string i_UniqueLevelID)
    {
        return Singleton<DataManager>.Instance.GameData.IsLevelComplete(i_UniqueLevelID);
    }

    /// <summary>
    /// An overload that looks completion up by numeric level ID instead of unique string ID.
    /// </summary>
    public bool IsLevelComplete(int i_LevelID)
    {
        return Singleton<DataManager>.Instance.GameData.IsLevelComplete(i_LevelID);
    }

    #endregion
}
