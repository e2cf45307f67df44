/*
 * Ties gameplay events to analytics, ads and scene reloads, and is reached by other code as a
 * singleton. Awake finds the level manager and analytics component by tag when they are not set in
 * the inspector, then subscribes OnLevelLoaded so each loaded level is logged, the player is
 * placed on its start brick and attempt achievements are checked. GameOver raises the attempt
 * counters, saves, logs three events, may show an ad and then reloads the "Game" scene behind a
 * fade. LoadSceneOnNextFrame fades the overlay in and loads the scene, and UnFade, hooked once
 * onto sceneLoaded, fades it back out. Analytics hits built here go through LogEvent, which tags
 * each one with the device identifier.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using DG.Tweening;
using UnityEngine;
using UnityEngine.SceneManagement;
using UnityEngine.UI;

public class GameManager : Singleton<GameManager>
{
    /// <summary>
    /// Found by the "LevelManager" tag in Awake when left empty; OnLevelLoaded is subscribed on
    /// this reference, while the level navigation and game-over code go through
    /// Singleton&lt;LevelManager&gt;.Instance instead.
    /// </summary>
    public LevelManager LevelManager;

    public GoogleAnalyticsV4 GA;

    /// <summary>
    /// Activated only while a fade runs; ImageFade's alpha goes from 0 to 1 before a scene load and
    /// from 1 to 0 after it.
    /// </summary>
    public Canvas CanvasFade;
    public Image ImageFade;
    /// <summary>
    /// In seconds: the fade-in runs before the scene load and the fade-out runs after it.
    /// </summary>
    public float FadeInDurationBetweenLevels = 0.25f;
    public float FadeOutDurationBetweenLevels = 0.75f;

    /// <summary>
    /// ShowInterstitial tries an ad only when TotalSessionAttempts is a multiple of this value;
    /// with 5 that means attempts 5, 10, 15 and so on.
    /// </summary>
    public int InterstitialCounter = 5; // 5
    public int InterstitialCrossPromotionCounter = 25;
    /// <summary>
    /// Extra divisor for the cross-promotion fallback, reset to 0 after an interstitial and set to
    /// InterstitialCrossPromotionCounter after a promotion; with 5 and 25 the next promotion needs
    /// a multiple of both 5 and 30, so attempt 30, 60 and so on.
    /// </summary>
    private int m_CrossPromotionCoolDown;

    public string AndroidStoreURL = "https://play.google.com/store/apps/details?id=YOUR_MAZIT_PACKAGE_ID";

    public string IOSStoreURL = "https://itunes.apple.com/us/app/mazit/idYOUR_MAZIT_APP_STORE_ID"; 

    private string m_StairzAndroidStoreURL = "https://play.google.com/store/apps/details?id=YOUR_STAIRZ_PACKAGE_ID";
    private string m_StairzIOSStoreURL = "https://itunes.apple.com/us/app/stairz-drop/idYOUR_STAIRZ_APP_STORE_ID";

    private string m_JumpyAndroidStoreURL = "https://play.google.com/store/apps/details?id=YOUR_JUMPY_PACKAGE_ID";
    private string m_JumpyIOSStoreURL = "https://itunes.apple.com/us/app/idYOUR_JUMPY_APP_STORE_ID";

    /// <summary>
    /// Keeps QuitApplication from logging the quit event and calling Application.Quit more than
    /// once.
    /// </summary>
    private bool m_IsQuitting = false;

    /// <summary>
    /// These three properties read ReferenceManager on every access and cache nothing here, so they
    /// follow whatever that singleton holds after a scene reload.
    /// </summary>
    public Camera Camera
    {
        get { return Singleton<ReferenceManager>.Instance.Camera; }
    }

    public Player Player
    {
        get { return Singleton<ReferenceManager>.Instance.Player; }
    }

    public MovementController PlayerMovementController
    {
        get { return Singleton<ReferenceManager>.Instance.PlayerMovementController; }
    }


    /// <summary>
    /// LevelManager must be resolved before the OnLevelLoaded subscription, and GA before
    /// SetUserIDOverride; if no object carries the tag, the GetComponent call on the null result
    /// throws.
    /// </summary>
    public override void Awake()
    {
        base.Awake();
        Application.targetFrameRate = 60;
        if (LevelManager == null)
        {
            LevelManager = GameObject.FindGameObjectWithTag("LevelManager").GetComponent<LevelManager>();
            Debug.LogWarning("FOUND LEVEL MANAGER - " + LevelManager);
        }

        if (GA == null)
        {
            GA = GameObject.FindGameObjectWithTag("GAv4").GetComponent<GoogleAnalyticsV4>();
            Debug.LogWarning("FOUND GoogleAnalytics - " + LevelManager);
        }

        // DOTween is initialised here, before any fade sequence is built in LoadSceneOnNextFrame.
        DOTween.Init();
        LevelManager.OnLevelLoaded += OnLevelLoaded;

        // The analytics user id is the same device identifier that LogEvent puts into custom
        // dimension 2.
        GA.SetUserIDOverride(SystemInfo.deviceUniqueIdentifier);
    }

    void Start()
    {
        // The launch is counted and saved before the summary is built, so the logged
        // TotalGameSessions already includes this launch.
        Singleton<DataManager>.Instance.GameData.TotalGameLaunch++;
        Singleton<DataManager>.Instance.Save();
        // The placeholders {0} to {11} must match the twelve arguments below in order, from
        // DateAdded through the system language.
        string s =
            @"Date {0}  TotalGameSessions {1}  TotalAttempts {2}  UnlockedSkins {3}  UnlockedLevels {4}  LastLevelPlayed {5}  SelectedSkin {6}  Hints {7}  TotalVideosWatched {8}  TotalInterstitialWatched {9}  DeviceName {10}  Language  {11}";
        string outputMessage = String.Format(s, Singleton<DataManager>.Instance.GameData.DateAdded,
            Singleton<DataManager>.Instance.GameData.TotalGameLaunch,
            Singleton<DataManager>.Instance.GameData.TotalAttemts,
            Singleton<DataManager>.Instance.GameData.UnlockedSkins,
            Singleton<DataManager>.Instance.GameData.UnlockedLevels,
            Singleton<DataManager>.Instance.GameData.LastLevelPlayed.LevelID,
            Singleton<DataManager>.Instance.GameData.SelectedSkin,
            Singleton<DataManager>.Instance.GameData.Hints,
            Singleton<DataManager>.Instance.GameData.TotalVideosWatched,
            Singleton<DataManager>.Instance.GameData.TotalInterstitialWatched,
            SystemInfo.deviceName, Application.systemLanguage);
        // The action slot carries the user's unique id and the label carries the summary text.
        LogEvent("AppLaunch-Summary", Singleton<DataManager>.Instance.GameData.UserUniqueID, outputMessage, 0);
    }

    /// <summary>
    /// Short overload: action and label both become "None" and the value is 0.
    /// </summary>
    internal void LogEvent(string eventCategroy)
    {
        LogEvent(eventCategroy, "None", "None", 0);
    }
    
    /// <summary>
    /// Builds one event hit per call and sends it through GA.
    /// </summary>
    public void LogEvent(string eventCategory, string eventAction, string eventLabel, long value = 0)
    {
        EventHitBuilder b = new EventHitBuilder()
            .SetCustomDimension(2, SystemInfo.deviceUniqueIdentifier)
            .SetEventCategory(eventCategory)
            .SetEventAction(eventAction)
            .SetEventLabel(eventLabel)
            .SetEventValue(value);
        GA.LogEvent(b);
    }

    public void SetPlayerPosition(Brick i_Brick)
    {
        PlayerMovementController.SetPosition(i_Brick);
    }

    /// <summary>
    /// Runs on every LevelManager.OnLevelLoaded; a level numbered 7 is logged as screen "Level-7".
    /// The player is placed and the Fall coroutine started only when LevelManager's
    /// SetPlayerPosition flag is set.
    /// </summary>
    private void OnLevelLoaded(LevelData i_Level)
    {
        GA.LogScreen(string.Format("Level-{0}", i_Level.Number));
        LogEvent("LevelStart", i_Level.Number.ToString(), "TotalSessionAttempts",
            Singleton<DataManager>.Instance.GameData.TotalSessionAttempts);
        if (Singleton<LevelManager>.Instance.SetPlayerPosition)
        {
            PlayerMovementController.SetPosition(i_Level.StartBrick);
            StartCoroutine(PlayerMovementController.Fall());
        }

        // Both thresholds are checked on every load independently, so at 100 or more session
        // attempts both unlock calls are made again each time.
        if (Singleton<DataManager>.Instance.GameData.TotalSessionAttempts >= 50)
        {
            Singleton<SocialManager>.Instance.AchievementUnlock("YOUR_NEVER_GIVE_UP_ACHIEVEMENT_ID",
                "Never_Give_Up");
        }

        if (Singleton<DataManager>.Instance.GameData.TotalSessionAttempts >= 100)
        {
            Singleton<SocialManager>.Instance.AchievementUnlock("YOUR_UNSTOPPABLE_ACHIEVEMENT_ID",
                "Unstoppable");
        }
    }

    public void NextLevel()
    {
        Singleton<LevelManager>.Instance.NextLevel();
    }

    public void PrevLevel()
    {
        Singleton<LevelManager>.Instance.PrevLevel();
    }

    /// <summary>
    /// Counters are raised and saved before logging so all three events carry the new values, and
    /// ShowInterstitial sees the incremented TotalSessionAttempts; the reload comes last.
    /// </summary>
    public void GameOver()
    {
        Singleton<DataManager>.Instance.GameData.TotalAttemts++;
        Singleton<DataManager>.Instance.GameData.TotalSessionAttempts++;
        Singleton<LevelManager>.Instance.CurrentGameLevelData.Attempts++;
        Singleton<DataManager>.Instance.Save();
        string levelId = Singleton<LevelManager>.Instance.CurrentGameLevelData.LevelID.ToString();
        LogEvent("GameOver",
            levelId,
            "LevelAttempts",
            Singleton<LevelManager>.Instance.CurrentGameLevelData.Attempts);

        LogEvent("GameOver",
            levelId,
            "TotalAttempts",
            Singleton<DataManager>.Instance.GameData.TotalAttemts);

        LogEvent("GameOver",
            levelId,
            "TotalSessionAttempts",
            Singleton<DataManager>.Instance.GameData.TotalSessionAttempts);
        
        ShowInterstitial();

        RestartGame();
    }

    public void ShowInterstitial()
    {
        try
        {
            // Example with counter 5: attempt 10 shows an interstitial if one is loaded and resets
            // the cooldown; if none is loaded and the cooldown is 0, 10 % 5 is 0, so a promotion
            // shows and the cooldown becomes 25.
            if (Singleton<DataManager>.Instance.GameData.TotalSessionAttempts % InterstitialCounter == 0)
            {
                if (Singleton<AdsManager>.Instance.Interstitial.IsLoaded())
                {
                    Singleton<AdsManager>.Instance.ShowInterstitial();
                    m_CrossPromotionCoolDown = 0;
                }
                else if (Singleton<DataManager>.Instance.GameData.TotalSessionAttempts % (InterstitialCounter + m_CrossPromotionCoolDown) ==
                    0)
                {
                   Singleton<AdsManager>.Instance.ShowCrossPromotionAd();
                   m_CrossPromotionCoolDown = InterstitialCrossPromotionCounter;
                }
            }
        }
        catch (Exception e)
        {
            Singleton<GameManager>.Instance.GA.LogEvent("Exception", "GameManager-ShowInterstitial", string.Format("{0}-{1}", e.Message, e.StackTrace), 0);
        }
        
    }

    public void RestartGame()
    {
        Singleton<SoundManager>.Instance.PlayUIClickSound();
        StartCoroutine(LoadSceneOnNextFrame());
    }

    /// <summary>
    /// Waits one fixed step, stops every running tween including any earlier fade, then chains:
    /// show canvas, fade to opaque, load "Game".
    /// </summary>
    public IEnumerator LoadSceneOnNextFrame()
    {
        yield return new WaitForFixedUpdate();
        DOTween.KillAll();
        var fadeSequence = DOTween.Sequence();
        // Starting from alpha 0 makes the fade-in always cover the full range.
        ImageFade.color = ImageFade.color.SetAlpha(0);
        fadeSequence
            .AppendCallback(() => { CanvasFade.gameObject.SetActive(true); })
            .Append(ImageFade.DOFade(1, FadeInDurationBetweenLevels))
            .AppendCallback(() => { SceneManager.LoadScene("Game"); });

        // Added now but fired at the next sceneLoaded, which follows the sequence's final callback
        // once the fade-in has finished.
        SceneManager.sceneLoaded += UnFade;
    }

    private void UnFade(Scene i_Scene, LoadSceneMode i_LoadMode)
    {
        // Removing itself first makes the handler run once per restart instead of piling up across
        // reloads.
        SceneManager.sceneLoaded -= UnFade;

        // The new scene starts fully covered, and the fade-out then reveals it.
        ImageFade.color = ImageFade.color.SetAlpha(1);
        Sequence fadeSequence = DOTween.Sequence();
        fadeSequence
            .Append(ImageFade.DOFade(0, FadeOutDurationBetweenLevels))
            .AppendCallback(() => { CanvasFade.gameObject.SetActive(false); });
    }

    /// <summary>
    /// Logs an "Impression" event labelled "Android" and opens AndroidStoreURL.
    /// </summary>
    public void OpenStoreURL()
    {
        Singleton<GameManager>.Instance.LogEvent("Impression",
            "OpenStoreURL",
            "Android",
            0);
        Application.OpenURL(AndroidStoreURL);
    }

    public void OpenFacebookUrl()
    {
        Singleton<GameManager>.Instance.LogEvent("Impression",
            "OpenFacebookUrl",
            "PelteNix",
            0);
        Application.OpenURL("https://www.facebook.com/peltenix");
    }

    /// <summary>
    /// Like OpenJumpyUrl below, logs an impression, opens the stored Android link and then hides
    /// the GameObject passed in.
    /// </summary>
    public void OpenStairzUrl(GameObject i_GO)
    {
        Singleton<GameManager>.Instance.LogEvent("Impression",
            "OpenStairzUrl",
            "Android",
            0);
        Application.OpenURL(m_StairzAndroidStoreURL);
        i_GO.SetActive(false);
    }

    public void OpenJumpyUrl(GameObject i_GO)
    {
        Singleton<GameManager>.Instance.LogEvent("Impression",
            "OpenJumpyUrl",
            "Android",
            0);
        Application.OpenURL(m_JumpyAndroidStoreURL);
        i_GO.SetActive(false);
    }

    void Update()
    {
    }

    /// <summary>
    /// Only the first call logs the session attempts and quits; later calls do nothing.
    /// </summary>
    public void QuitApplication()
    {
        if (!m_IsQuitting)
        {
            m_IsQuitting = true;
            LogEvent(
                "QuitApplication",
                "TotalSessionAttempts",
                Singleton<DataManager>.Instance.GameData.TotalSessionAttempts.ToString(),
                0);
           Application.Quit();
        }
    }
}
