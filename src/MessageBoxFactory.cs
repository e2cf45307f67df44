/*
 * Singleton that owns every dialog on one shared canvas and opens them through typed Show methods.
 * Each Show enables the canvas and background with a click sound while disabling game input, then
 * configures buttons and callbacks on the chosen MessageBox. Awake wires each box's Yes and No
 * events to close that box, and each close reports to OnClosed, which hides the canvas once no box
 * is active and then fires and clears the accumulated close actions.
 */
using System;
using DG.Tweening;
using UnityEngine;

public class MessageBoxFactory : Singleton<MessageBoxFactory>
{
    private MessageBox[] MessageBoxs;
    public Canvas Canvas;
    public GameObject PanelBackground;
    public MessageBox InfoMessageBox;
    public MessageBox RateMessageBox;
    public MessageBox SubscribeMessageBox;
    public MessageBox QuitMessageBox;
    public MessageBox SkinUnlockMessageBox;
    public MessageBox LevelUnlockMessageBox;
    public MessageBox AllLevelsUnlockMessageBox;

    private Action m_OnCloseEvent;
    private bool m_IsRated;

    /// <summary>
    /// Built fresh on each read; Awake caches it in MessageBoxs so the loops work on one fixed set
    /// of seven boxes.
    /// </summary>
    private MessageBox[] m_MessageBoxs
    {
        get { return new[] { InfoMessageBox, RateMessageBox, SubscribeMessageBox, QuitMessageBox, SkinUnlockMessageBox, LevelUnlockMessageBox, AllLevelsUnlockMessageBox }; }
    }

    public override void Awake()
    {
        base.Awake();
        MessageBoxs = m_MessageBoxs;
        // Deactivates the whole hierarchy first so no box starts visible when the canvas is later
        // shown.
        Canvas.gameObject.SetActiveRecursivelyF(false);
        Canvas.gameObject.SetActive(false);
        foreach (var messageBox in MessageBoxs)
        {
            // Each lambda captures its own loop variable, so every box closes itself; these
            // listeners sit on the UnityEvents, not the buttons, so RestorYesClickedEvent leaves
            // them in place.
            messageBox.OnNoClicked.AddListener(() => Close(messageBox));
            messageBox.OnYesClicked.AddListener(() => Close(messageBox));
        }
    }

    public void ShowCanvas(bool i_Show)
    {
        // Input is disabled while a dialog is up and re-enabled when the canvas hides, keyed by
        // this object's name.
        Singleton<InputManager>.Instance.SetInputEnable(!i_Show, name);
        if (i_Show)
        {
            Singleton<SoundManager>.Instance.PlayUIClickSound();
        }
        Canvas.gameObject.SetActive(i_Show);
        PanelBackground.SetActive(i_Show);
    }

    public void ShowInfoMessageBox(string i_InfoMsg)
    {
        ShowCanvas(true);
        InfoMessageBox.Show(i_InfoMsg);
    }

    public void ShowYesNoMessageBox(string i_InfoMsg, Action i_Yes = null, Action i_No = null)
    {
        ShowCanvas(true);
        // A button is shown only when its callback is given, e.g. passing just i_Yes shows Yes
        // alone.
        InfoMessageBox.SetButtonsActive(i_Yes != null, i_No != null);
        InfoMessageBox.Show(i_InfoMsg, i_Yes, i_No);
    }

    public void ShowUnlockSkinMessageBox(string i_InfoMsg, Skin i_Skin, Action i_Yes = null, Action i_No = null)
    {
        ShowCanvas(true);
        SkinUnlockMessageBox.SetButtonsActive(true, true);
        var updater = SkinUnlockMessageBox.GetComponent<UnlockSkinUpdater>();
        // Shown only when the box carries an UnlockSkinUpdater, which receives the skin before the
        // box appears.
        if (updater != null)
        {
            updater.Skin = i_Skin;
            SkinUnlockMessageBox.Show(i_InfoMsg, i_Yes, i_No);
        }
    }

    public void ShowUnlockLevelMessageBox(string i_InfoMsg, Action i_Yes = null, Action i_No = null)
    {
        ShowCanvas(true);
        LevelUnlockMessageBox.SetButtonsActive(false, true);
        LevelUnlockMessageBox.Show(i_InfoMsg, null, i_No);
    }

    public void ShowAllLevelsUnlockMessageBox()
    {
        Singleton<GameManager>.Instance.LogEvent("Impression", "AllLevelsUnlockMessageBox", Singleton<LevelManager>.Instance.CurrentGameLevelData.LevelID.ToString(), Singleton<DataManager>.Instance.GameData.Hints);
        // Removes the runtime Yes listeners, including the close listener added in Awake, before
        // the new callbacks are set.
        AllLevelsUnlockMessageBox.OnYesClicked.RemoveAllListeners();
        ShowCanvas(true);
        Action i_Yes = () => Singleton<GameManager>.Instance.LogEvent("Impression", "AllLevelsUnlockMessageBox-Yes", Singleton<LevelManager>.Instance.CurrentGameLevelData.LevelID.ToString(), Singleton<DataManager>.Instance.GameData.Hints);
        Action i_No = () => Singleton<GameManager>.Instance.LogEvent("Impression", "AllLevelsUnlockMessageBox-No", Singleton<LevelManager>.Instance.CurrentGameLevelData.LevelID.ToString(), Singleton<DataManager>.Instance.GameData.Hints);
        AllLevelsUnlockMessageBox.SetButtonsActive(true, true);
        AllLevelsUnlockMessageBox.Show(null, i_Yes, i_No);
    }

    public void ShowHintsMessageBox()
    {
        Singleton<GameManager>.Instance.LogEvent("Impression", "MessageBoxHints", Singleton<LevelManager>.Instance.CurrentGameLevelData.LevelID.ToString(), Singleton<DataManager>.Instance.GameData.Hints);
        ShowCanvas(true);
        InfoMessageBox.Show("Hints\nComing Soon!");
    }

    public void ShowMustCompleteLevelMessageBox(int i_Level)
    {
        Singleton<GameManager>.Instance.LogEvent("MessageMustCompleteLevel", "LastCompletedLevel", Singleton<DataManager>.Instance.GameData.LastCompletedLevel.LevelID.ToString());
        ShowCanvas(true);
        InfoMessageBox.Show(string.Format("Must complete level {0}", i_Level));
    }

    public void ShowRateMessageBox(string i_Text = null, Action i_OnClose = null, Action i_Yes = null, Action i_No = null)
    {
        // The flag starts false per display and is set by whichever button runs; the appended
        // close action reads it when the last box closes, logging whether Yes was chosen.
        m_IsRated = false;
        i_Yes += () =>
        {
            m_IsRated = true;
        };
        i_No += () =>
        {
            m_IsRated = false;
        };
        i_OnClose += () =>
        {
            Singleton<GameManager>.Instance.LogEvent("Impression", "MessageBoxRateGame", m_IsRated.ToString());
			Debug.LogError("Impression-MessageBoxRateGame " + m_IsRated.ToString());
		};
        if (i_OnClose != null)
        {
            // Close actions accumulate across calls and are invoked once, then cleared, when every
            // box is closed.
            m_OnCloseEvent += i_OnClose;
        }
        ShowCanvas(true);
        RateMessageBox.Show(i_Text, i_Yes, i_No);
    }

    public void ShowSubscribeMessageBox(string i_Text = null, Action i_OnClose = null, Action i_Yes = null)
    {
        if (i_OnClose != null)
        {
            m_OnCloseEvent += i_OnClose;
        }
        Singleton<GameManager>.Instance.LogEvent("Impression", "MessageBoxSubscribe", "None");
        ShowCanvas(true);
        SubscribeMessageBox.Show(i_Text, i_Yes);
    }

    public void ShowQuitMessageBox()
    {
        Singleton<GameManager>.Instance.LogEvent("MessageBoxQuitGame", "TotalSessionAttempts", Singleton<DataManager>.Instance.GameData.TotalSessionAttempts.ToString());
        ShowCanvas(true);
        // Removing before adding keeps exactly one quit listener however often this box is shown.
        QuitMessageBox.OnYesClicked.RemoveListener(Singleton<GameManager>.Instance.QuitApplication);
        QuitMessageBox.OnYesClicked.AddListener(Singleton<GameManager>.Instance.QuitApplication);
        QuitMessageBox.Show();
    }

    public void Close(MessageBox i_MessageBox)
    {
        // OnClosed runs after the shrink tween and its deactivation callback have finished.
        i_MessageBox.Close(OnClosed);
    }

    public void CloseAll()
    {
        foreach (var messageBox in MessageBoxs)
        {
            messageBox.Close(OnClosed);
        }
    }

    private void OnClosed()
    {
        var isAllClose = true;
        foreach (var messageBox in MessageBoxs)
        {
            // A box just deactivated by its tween reads false here, so the last closing box
            // triggers the cleanup.
            if (messageBox.isActiveAndEnabled)
            {
                isAllClose = false;
                break;
            }
        }
        if (isAllClose)
        {
            ShowCanvas(false);
            m_OnCloseEvent.InvokeSafe();
            m_OnCloseEvent = null;
        }
    }

    private void Update()
    {
        // Escape is handled in priority order: open dialogs, then the skins selection, then the
        // cross-promotion ad, and only with nothing open is the quit dialog shown.
        if (Input.GetKeyDown(KeyCode.Escape))
        {
            if (Canvas.isActiveAndEnabled)
            {
                CloseAll();
            }
            else if (Singleton<SkinsManager>.Instance.SkinsSelection.activeSelf)
            {
                Singleton<SkinsManager>.Instance.Hide();
            }
            else if (Singleton<AdsManager>.Instance.CrossPromotionAd.activeSelf)
            {
                Singleton<AdsManager>.Instance.CrossPromotionAd.SetActive(false);
            }
            else
            {
                ShowQuitMessageBox();
            }
        }
    }
}
