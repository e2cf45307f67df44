/*
 * Drives one selectable skin tile: Init swaps in the saved SkinData for this skin type and hooks
 * click and unselect handling, and Start paints the tile locked or unlocked and reselects the
 * saved skin. Select tries to unlock a locked skin by opening a URL, playing reward videos or
 * checking a required level; for an unlocked skin it broadcasts unselect to all tiles, shows this
 * skin's button and player model, saves the choice and points the movement controller at its
 * renderer. OnUnlock, OnSelect and OnGUIUpdate let child updaters react.
 */
using System;
using UnityEngine;
using UnityEngine.UI;

public class Skin : MonoBehaviour
{
    public SkinData SkinData;
    public Button SkinButton;
    public GameObject SkinPlayer;
    public Image Image;
    public SkinsManager SkinsManager;
    public Color LockedColor;

    public Action OnUnlock;
    public Action OnSelect;
    public Action OnGUIUpdate;

    private Button m_Button;
    private Color m_OrginalColor;
    private bool m_IsInit;

    private void Awake()
    {
        Init();
    }

    private void OnValidate()
    {
        // In the editor the GameObject name becomes the key used to look up saved data.
        SkinData.SkinType = name;
    }

    public void Init()
    {
        // Guarded so a repeated Init cannot add duplicate click listeners or unselect handlers.
        if (!m_IsInit)
        {
            if (Singleton<DataManager>.Instance.GameData.SkinsDic.ContainsKey(SkinData.SkinType))
            {
                // Replaces the inspector defaults with the saved entry, so the saved lock state
                // and video count win.
                SkinData = Singleton<DataManager>.Instance.GameData.SkinsDic[SkinData.SkinType];
            }
            if (SkinsManager == null)
            {
                SkinsManager = GetComponentInParent<SkinsManager>();
            }
            if (Image == null)
            {
                Image = GetComponent<Image>();
            }
            if (m_Button == null)
            {
                m_Button = GetComponent<Button>();
            }
            if (SkinButton == null)
            {
                SkinButton = GameObject.Find("SkinSelect").FindObject(SkinData.SkinType.ToString(), true).GetComponent<Button>();
            }
            m_OrginalColor = Image.color;
            m_Button.onClick.AddListener(Select);
            m_Button.onClick.AddListener(() =>  Singleton<SoundManager>.Instance.PlaySkinClickSound());
            SkinsManager.OnUnSelect += OnUnSelect;
        }
        m_IsInit = true;
    }

    public void Start()
    {
        if (SkinData.IsLocked)
        {
            Lock();
        }
        else
        {
            Unlock();
        }
        if (SkinData.SkinType == Singleton<DataManager>.Instance.GameData.SelectedSkin)
        {
            Select();
        }
    }

    public void Select()
    {
        // A locked skin tries unlock routes in order: URL, then remaining videos, then required
        // level, else it unlocks immediately and selects.
        if (SkinData.IsLocked)
        {
			// check if social
			if (SkinData.Url != string.Empty)
			{
				// Opening the link alone counts as meeting the social requirement.
				Application.OpenURL(SkinData.Url);
				Unlock();
				Singleton<SocialManager>.Instance.UnlockSocial();
			}
			// check if hint video
			else if (SkinData.Videos > 0)
			{
				Debug.LogError("Showing Reward Video");
				Singleton<GameManager>.Instance.LogEvent("SkinRewardVideoStart", "SkinType", SkinData.SkinType, SkinData.Videos);
				Singleton<AdsManager>.Instance.Video.ShowReward((MediationAdapterClassName) =>
				{
					// Each finished video lowers the count, e.g. 2 left becomes 1 and the box
					// reports one video left.
					SkinData.Videos--;
					Singleton<SoundManager>.Instance.PlayRewardSound();
					Singleton<GameManager>.Instance.LogEvent("SkinRewardVideoFinish", "SkinType", SkinData.SkinType, SkinData.Videos);
					MediationAdapterClassName = string.Empty;
					if (SkinData.Videos == 0 && Singleton<LevelManager>.Instance.IsLevelComplete(SkinData.LevelID))
					{
						Unlock();
						UpdateAchievements();
						Singleton<MessageBoxFactory>.Instance.ShowInfoMessageBox(string.Format("Reward Complete\nSkin Unlocked{0}", MediationAdapterClassName));
					}
					else
					{
						Singleton<MessageBoxFactory>.Instance.ShowInfoMessageBox(string.Format("Reward Complete\nVideos left: {0}{1}", SkinData.Videos, MediationAdapterClassName));
					}
					// Saved after every video so partial progress persists, and the GUI refresh
					// updates the tile's counters.
					UpdateGameData();
					OnGUIUpdate.InvokeSafe();
				});
			}
			// check if last level is completed
			else if (SkinData.LevelID != 0)
			{
				if (Singleton<LevelManager>.Instance.IsLevelComplete(SkinData.LevelID) && SkinData.Videos == 0)
				{
					Unlock();
					UpdateAchievements();
					// The recursive call now takes the unlocked branch and selects.
					Select();
				}
				else
				{
					Singleton<MessageBoxFactory>.Instance.ShowMustCompleteLevelMessageBox(SkinData.LevelID);
				}
			}
			else
			{
				Unlock();
				Select();
			}
		}
		else
		{
			if (SkinData.SkinType != Singleton<DataManager>.Instance.GameData.SelectedSkin)
			{
				Singleton<GameManager>.Instance.LogEvent("SkinChange", "SkinType", SkinData.SkinType.ToString());
			}
			// Every tile listening on the manager hides its button and player model before this
			// tile shows its own.
			SkinsManager.OnUnSelect.InvokeSafe();
			OnSelect.InvokeSafe();
			SkinButton.gameObject.SetActive(true);
			SkinPlayer.SetActive(true);
			Singleton<DataManager>.Instance.GameData.SelectedSkin = SkinData.SkinType;
			Singleton<DataManager>.Instance.Save();
			Singleton<ReferenceManager>.Instance.PlayerMovementController.Renderer = Singleton<ReferenceManager>.Instance.Player.GetSkin(SkinData.SkinType).GetComponentInChildren<Renderer>();
			UpdateAchievements();
		}
	}

	private void OnUnSelect()
	{
		SkinButton.gameObject.SetActive(false);
		SkinPlayer.SetActive(false);
	}

	private void UpdateAchievements()
	{
		if (SkinData.SkinType == "Burger")
		{
			Singleton<SocialManager>.Instance.AchievementUnlock("ACHIEVEMENT_ID_BURGER_UNLOCKED", "Burger_Unlocked");
		}
		if (SkinData.SkinType == "Rubik")
		{
			Singleton<SocialManager>.Instance.AchievementUnlock("ACHIEVEMENT_ID_RUBIK_UNLOCKED", "Rubik_Unlocked");
		}
		if (SkinData.SkinType == "Tv")
		{
			Singleton<SocialManager>.Instance.AchievementUnlock("ACHIEVEMENT_ID_TV_UNLOCKED", "Tv_Unlocked");
		}
		if (SkinData.SkinType == "Oven")
		{
			Singleton<SocialManager>.Instance.AchievementUnlock("ACHIEVEMENT_ID_OVEN_UNLOCKED", "Oven_Unlocked");
		}
		var skinsUnlocked = Singleton<DataManager>.Instance.GameData.UnlockedSkinsCount;
		// The thresholds are cumulative: with 10 unlocked skins both achievements are requested.
		if (skinsUnlocked >= 6)
		{
			Singleton<SocialManager>.Instance.AchievementUnlock("ACHIEVEMENT_ID_CUBES_LOVER", "Cubes_Lover");
		}
		if (skinsUnlocked >= 10)
		{
			Singleton<SocialManager>.Instance.AchievementUnlock("ACHIEVEMENT_ID_WANT_EM_ALL", "Want_Em_All");
		}
	}

    public void Lock()
    {
        Image.color = LockedColor;
    }

    public void Unlock()
    {
        SkinData.IsLocked = false;
		UpdateGameData();
        // Restores the colour captured in Init, so Init must have run before Unlock.
        Image.color = m_OrginalColor;    
        SkinData.IsLocked = false;
        OnUnlock.InvokeSafe();
    }

    public void UpdateGameData()
    {
		// Overwrites or adds the entry for this skin type, then persists the whole data set.
		Singleton<DataManager>.Instance.GameData.SkinsDic[SkinData.SkinType] = SkinData;
        Singleton<DataManager>.Instance.Save();
    }

    private void Reset()
    {
        // Runs when the component is added or reset in the editor, clearing unlock requirements
        // and using a near-black locked tint.
        SkinData.LevelID = 0;
        SkinData.Videos = 0;
        LockedColor = new Color32(20, 20, 20, 255);
        if (SkinsManager == null)
        {
            SkinsManager = GameObject.Find("SkinsManager").GetComponent<SkinsManager>();
        }
        if (Image == null)
        {
            Image = GetComponent<Image>();
        }
    }
}
