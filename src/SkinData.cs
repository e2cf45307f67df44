/*
 * Saved unlock requirements and state for one skin; new entries start locked.
 */
using System;
using UnityEngine;
using UnityEngine.UI;

[Serializable]
public class SkinData
{
    public string SkinType;
    public int LevelID;
    public int Videos;
    public string Url = string.Empty;
    public bool IsLocked = true;
}
