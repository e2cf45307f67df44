/*
 * Holds the scene's level list and a selected index, and offers lookup by unique id and hiding of
 * every level.
 */
using System.Collections.Generic;
using UnityEngine;

public class Levels : Singleton<Levels>
{
    public List<LevelData> LevelsData;
    [HideInInspector]
    public int SelectedLevel;

    public void SetCurrentStartBrick(Brick i_Brick)
    {
        // SelectedLevel must be a valid index into LevelsData, otherwise this throws.
        LevelsData[SelectedLevel].StartBrick = i_Brick;
    }

    public LevelData GetLevelData(string i_UniqueLevelID)
    {
        // Returns null when no id matches; with duplicate ids the first entry in the list wins.
        return LevelsData.Find(
            levelData => levelData.UniqueID == i_UniqueLevelID
        );
    }

    public void HideAllLevels()
    {
        foreach (var level in LevelsData)
        {
            if (level != null)
            {
                level.gameObject.SetActive(false);
            }
        }
    }
}
