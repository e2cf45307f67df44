/*
 * Holds the saved player progress: counters, skin and level lock state keyed by string IDs, and
 * the user identity. Create builds fresh dictionaries from the SkinsManager and Levels singletons,
 * unlocking the first entry of each. UpdateSkins and UpdateLevelsDic later bring the stored
 * dictionaries in line with those lists. The derived properties build new collections on every
 * access.
 */
using UnityEngine;
using System;
using System.Collections.Generic;
using System.Linq;

[System.Serializable]
public class GameLevelData
{
	public      string LevelUniqueID = string.Empty;
	public      int    LevelID    = 0;
	public      bool   IsLocked   = true;
	public      int    CompletionTime;
	public      int    Attempts;
	public      int    UnlockVideos;
	public      int    UnlockVideosWatched;

	public GameLevelData()
	{
	}

	/// <summary>
	/// Unlike the three-argument form, this constructor sets UnlockVideos to 5. IsLocked stays true
	/// from its field initializer.
	/// </summary>
	public GameLevelData(int i_LevelID, string i_LevelUniqueID)
	{
		LevelID = i_LevelID;
		LevelUniqueID = i_LevelUniqueID;
		UnlockVideos = 5;
		UnlockVideosWatched = 0;
	}

	public GameLevelData(int i_LevelID, string i_LevelUniqueID, int i_UnlockVideos)
	{
		LevelID = i_LevelID;
		LevelUniqueID = i_LevelUniqueID;
		UnlockVideos = i_UnlockVideos;
		UnlockVideosWatched = 0;
	}
}

[System.Serializable]
public class GameData
{
	public                  int                                  TotalGameLaunch;
	public                  int                                  TotalSceneLoaded;
	public                  int                                  TotalAttemts;
	public                  int                                  TotalSessionAttempts;
	public                  int                                  TotalVideosWatched;
	public                  int                                  TotalInterstitialWatched;
	public                  bool                                 AllLevelsUnlocked;
	public 					string 								 SelectedSkin;
	public                  Dictionary<string, SkinData>         SkinsDic;
	public                  int                                  Hints = 0;
	public                  Dictionary<string, GameLevelData>    LevelsDataDic;
	public                  int                                  UnlockedLevelsByReward;
	public                  GameLevelData                        LastLevelPlayed    = null;
	[SerializeField] public bool                                 IsDataInit         = false;
	public                  string                               UserName = string.Empty;
	public                  string                               UserUniqueID = string.Empty;
	public                  DateTime                             DateAdded;
	/// <summary>
	/// Starts as a level record with ID 0 and an empty unique ID rather than null.
	/// </summary>
	public                  GameLevelData                        LastCompletedLevel = new GameLevelData(0, string.Empty);

	public int UnlockedSkinsCount
	{
		// Requires SkinsDic to be set, as Create does. A null dictionary makes the LINQ call
		// throw.
		get { return SkinsDic.Where((kv) => kv.Value.IsLocked == false).Select((kv) => kv.Key.ToString()).ToArray().Length; }
	}

	public string UnlockedSkins
	{
		get
		{
			return string.Join(", ", SkinsDic.Where((kv) => kv.Value.IsLocked == false).Select((kv) => kv.Key.ToString()).ToArray());
		}
	}

	public Dictionary<int, GameLevelData> LevelsDataDicID
	{
		// Builds a new dictionary keyed by LevelID on every read. ToDictionary throws if two
		// levels share a LevelID.
		get { return LevelsDataDic.ToDictionary((x) => x.Value.LevelID, (x) => x.Value); }
	}

	public int UnlockedLevelsCount
	{
		get { return LevelsDataDic.Where((kv) => kv.Value.IsLocked == false).Select((kv) => kv.Value.LevelID.ToString()).ToArray().Length; }
	}

	public string UnlockedLevels
	{
		get
		{
			return string.Join(", ", LevelsDataDic.Where((kv) => kv.Value.IsLocked == false).Select((kv) => kv.Value.LevelID.ToString()).ToArray());
		}
	}

	/// <summary>
	/// Resets all progress and stamps the record with the device identifier and the current local
	/// time. The singletons must already hold their skin and level lists.
	/// </summary>
	public void Create()
	{
		IsDataInit = true;
		UserUniqueID = SystemInfo.deviceUniqueIdentifier;
		DateAdded = DateTime.Now;
		AllLevelsUnlocked = false;
		SkinsDic = new Dictionary<string, SkinData>();
		for (int i = 0; i < SkinsManager.Instance.SkinsUI.Count; i++)
		{
			Skin uiSkin = SkinsManager.Instance.SkinsUI[i];
			// Every skin is locked except index 0, which is unlocked and becomes the selected
			// skin.
			uiSkin.SkinData.IsLocked = true;
			if (i == 0)
			{
				uiSkin.SkinData.IsLocked = false;
				SelectedSkin = uiSkin.SkinData.SkinType;
			}
			// Add throws if two UI skins share a SkinType.
			SkinsDic.Add(uiSkin.SkinData.SkinType, uiSkin.SkinData);
		}
		Hints = 0;
		LevelsDataDic = new Dictionary<string, GameLevelData>();

		for (int i = 0; i < Levels.Instance.LevelsData.Count; i++)
		{
			LevelData levelData = Levels.Instance.LevelsData[i];
			GameLevelData data = new GameLevelData(levelData.Number, levelData.UniqueID, levelData.UnlockVideos);

			// Only the first level in the list starts unlocked and is recorded as the last level
			// played.
			if (i == 0)
			{
				data.IsLocked = false;
				LastLevelPlayed = data;
			}

			LevelsDataDic.Add(levelData.UniqueID, data);
		}
	}

	public void UpdateSkins()
	{
		// Runs only when the stored dictionary has fewer entries than the UI list. It adds missing
		// skin types as locked and leaves existing entries untouched.
		if (SkinsDic.Count < SkinsManager.Instance.SkinsUI.Count)
		{
			Debug.LogError(string.Format("Need to update SkinsDic, SkinsUI: {0}  SkinsDic: {1}", SkinsManager.Instance.SkinsUI.Count, SkinsDic.Count));
			for (int i = 0; i < SkinsManager.Instance.SkinsUI.Count; i++)
			{
				Skin uiSkin = SkinsManager.Instance.SkinsUI[i];
				if (!SkinsDic.ContainsKey(uiSkin.SkinData.SkinType))
				{
					uiSkin.SkinData.IsLocked = true;
					SkinsDic.Add(uiSkin.SkinData.SkinType, uiSkin.SkinData);
				}
			}
		}
	}

	public void UpdateLevelsDic()
	{
		var allLevels = Levels.Instance.LevelsData;
		// isLock carries over from the previous list entry. A newly added level is unlocked only
		// when the level just before it is already stored and complete. Example: A is stored with
		// CompletionTime > 0 and B is new, so B is added unlocked. isLock then resets, so a new C
		// after B is locked.
		bool isLock = true;

		for (int i = 0; i < allLevels.Count; i++)
		{
			LevelData levelData = allLevels[i];
			if (LevelsDataDic.ContainsKey(levelData.UniqueID))
			{
				// Stored entries keep their lock state and progress. Only their number is
				// refreshed from the current list.
				LevelsDataDic[levelData.UniqueID].LevelID = levelData.Number;
				isLock = (!IsLevelComplete(levelData.UniqueID));
			}
			else
			{
				GameLevelData data = new GameLevelData(levelData.Number, levelData.UniqueID);
				data.IsLocked = isLock;
				LevelsDataDic.Add(levelData.UniqueID, data);
				isLock = true;
			}
		}

		List<string> uniqueListIDs = allLevels.Select(levelData => levelData.UniqueID).ToList();
		// Drops stored levels whose unique ID no longer appears in the level list.
		LevelsDataDic = LevelsDataDic.Where(gameLevelDataKvPair => uniqueListIDs.Contains(gameLevelDataKvPair.Key)).ToDictionary(dicItem => dicItem.Key, dicItem => dicItem.Value);
	}

	public bool IsLevelUnlocked(string i_UniqueLevelID)
	{
		// AllLevelsUnlocked overrides per-level state. Otherwise an unknown ID reads as locked.
		bool returnValue = AllLevelsUnlocked;
		if (returnValue)
		{
			return true;
		}

		LevelsDataDic.TryGetValue(i_UniqueLevelID, out GameLevelData data);
		if (data != null)
		{
			returnValue = !data.IsLocked;
		}
		return returnValue;
	}

	public void UnlockLevel(string i_UniqueLevelID)
	{
		LevelsDataDic.TryGetValue(i_UniqueLevelID, out GameLevelData data);
		if (data != null)
		{
			data.IsLocked = false;
		}
		else
		{
			// An unknown ID only logs an error. No entry is created.
			Debug.LogError("Error in UnlockLevel(): couldn't find GameLevelData");
		}
	}

	public bool IsLevelComplete(int i_LevelID)
	{
		var dict = LevelsDataDicID;
		// A level counts as complete when CompletionTime > 0. Unknown IDs return true. This
		// overload rebuilds the LevelID dictionary on each call.
		bool returnValue = dict.ContainsKey(i_LevelID) ? dict[i_LevelID].CompletionTime > 0 : true;
		return returnValue;
	}

	public bool IsLevelComplete(string i_UniqueLevelID)
	{
		bool returnValue = LevelsDataDic.ContainsKey(i_UniqueLevelID) ? LevelsDataDic[i_UniqueLevelID].CompletionTime > 0 : true;
		return returnValue;
	}

	public int GetLevelID(string i_UniqueLevelID)
	{
		// Returns -1 when the unique ID is not stored.
		int returnValue = LevelsDataDic.ContainsKey(i_UniqueLevelID) ? LevelsDataDic[i_UniqueLevelID].LevelID : -1;
		return returnValue;
	}

	public GameLevelData GetGameLevelData(string i_UniqueLevelID)
	{
		GameLevelData returnValue = LevelsDataDic.ContainsKey(i_UniqueLevelID) ? LevelsDataDic[i_UniqueLevelID] : null;
		return returnValue;
	}

	public void SetGameLevelData(GameLevelData i_GameLevelData)
	{
		// Replaces only an existing entry. An unknown unique ID is ignored without a log.
		if (LevelsDataDic.ContainsKey(i_GameLevelData.LevelUniqueID))
		{
			LevelsDataDic[i_GameLevelData.LevelUniqueID] = i_GameLevelData;
		}
	}

	public bool IsSkinUnlocked(string i_Skin)
	{
		// An unknown skin name reads as locked.
		bool returnValue = false;
		SkinsDic.TryGetValue(i_Skin, out SkinData data);

		if (data != null)
		{
			returnValue = !data.IsLocked;
		}
		return returnValue;
	}

	public void UnlockSkin(string i_Skin)
	{
		// An unknown skin name is ignored silently, unlike UnlockLevel, which logs an error.
		SkinsDic.TryGetValue(i_Skin, out SkinData data);
		if (data != null)
		{
			data.IsLocked = false;
		}
	}
}
