/*
 * Checks game rules on objects built without a running scene. Swipe vectors map to diagonal
 * directions. The input lock is released per owner. Saved level progress is merged with the level
 * list in scene order. Each test creates its own objects and destroys them at its end.
 */
using System.Collections.Generic;
using UnityEngine;
using Xunit;

/// <summary>Rules the jobs rest on that need no running scene.</summary>
public class RuleTests
{
    [Fact]
    public void SwipesGiveOnlyDiagonals()
    {
        // Each vector maps by the signs of its components: (3, 1) has x and y above zero, so it
        // gives UpRight. A vector with y of zero, like (5, 0), gives None, so a purely horizontal
        // swipe picks no diagonal.
        var swipe = new GameObject("Swipe").AddComponent<SwipeManager>();
        Assert.Equal(Swipe.UpRight, swipe.GetSwipeDirByTouch(new Vector2(3, 1)));
        Assert.Equal(Swipe.DownRight, swipe.GetSwipeDirByTouch(new Vector2(1, -3)));
        Assert.Equal(Swipe.UpLeft, swipe.GetSwipeDirByTouch(new Vector2(-1, 3)));
        Assert.Equal(Swipe.DownLeft, swipe.GetSwipeDirByTouch(new Vector2(-3, -1)));
        Assert.Equal(Swipe.None, swipe.GetSwipeDirByTouch(new Vector2(5, 0)));
        Object.DestroyImmediate(swipe.gameObject);
    }

    [Fact]
    public void OnlyTheOwnerOfTheInputLockReleasesIt()
    {
        var input = new GameObject("Input").AddComponent<InputManager>();
        // Two owners now hold the lock. Releasing only "Boxes" leaves input off, because "Skins"
        // still holds it.
        input.SetInputEnable(false, "Skins");
        input.SetInputEnable(false, "Boxes");
        input.SetInputEnable(true, "Boxes");
        Assert.False(input.InputEnabled);
        input.SetInputEnable(true, "Skins");
        Assert.True(input.InputEnabled);
        Object.DestroyImmediate(input.gameObject);
    }

    /// <summary>
    /// Index i in ids becomes the child at position i + 1 with Number i + 1. So the order of the
    /// ids alone sets each level's place in the list.
    /// </summary>
    static GameObject LevelList(params string[] ids)
    {
        var root = new GameObject("Levels");
        var levels = root.AddComponent<Levels>();
        levels.LevelsData = new List<LevelData>();
        for (int i = 0; i < ids.Length; i++)
        {
            var level = new GameObject("Level" + (i + 1)).AddComponent<LevelData>();
            level.transform.SetParent(root.transform);
            level.Number = i + 1;
            level.UniqueID = ids[i];
            levels.LevelsData.Add(level);
        }
        return root;
    }

    [Fact]
    public void NewLevelsAreUnlockedOnlyAfterACompletedSavedLevel()
    {
        // The list order is a, new-1, new-2, b, new-3. In the saved data only "a" is completed (it
        // has a CompletionTime), "b" is unlocked but not completed, and "gone" is not in the list.
        GameObject root = LevelList("a", "new-1", "new-2", "b", "new-3");
        var data = new GameData { LevelsDataDic = new Dictionary<string, GameLevelData>
        {
            { "a", new GameLevelData(1, "a") { IsLocked = false, CompletionTime = 12 } },
            { "b", new GameLevelData(2, "b") { IsLocked = false } },
            { "gone", new GameLevelData(3, "gone") },
        } };
        // new-1 comes after the completed "a", so it opens. new-2 comes after the unfinished
        // new-1, and new-3 after the unfinished "b", so both stay locked. "b" takes LevelID 4 from
        // its list position, and "gone" is dropped.
        data.UpdateLevelsDic();
        Assert.False(data.LevelsDataDic["new-1"].IsLocked);
        Assert.True(data.LevelsDataDic["new-2"].IsLocked);
        Assert.True(data.LevelsDataDic["new-3"].IsLocked);
        Assert.Equal(4, data.LevelsDataDic["b"].LevelID);
        Assert.False(data.LevelsDataDic.ContainsKey("gone"));
        Object.DestroyImmediate(root);
    }

    [Fact]
    public void UnlockStateOfKnownUnknownAndAllLevels()
    {
        // A saved level with default fields counts as locked and not complete. An id missing from
        // the dictionary counts as locked but complete. AllLevelsUnlocked opens both kinds.
        var data = new GameData { LevelsDataDic = new Dictionary<string, GameLevelData> { { "a", new GameLevelData(1, "a") } } };
        Assert.False(data.IsLevelUnlocked("a"));
        Assert.False(data.IsLevelUnlocked("unknown"));
        Assert.True(data.IsLevelComplete("unknown"));
        Assert.False(data.IsLevelComplete("a"));
        data.AllLevelsUnlocked = true;
        Assert.True(data.IsLevelUnlocked("a"));
        Assert.True(data.IsLevelUnlocked("unknown"));
    }
}
