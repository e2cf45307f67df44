/*
 * Holds a level's number, its video unlock count, its start brick and a hash id that can be
 * regenerated.
 */
using UnityEngine;

public class LevelData : MonoBehaviour
{
    public string UniqueID = ExtensionMethods.GetUniqueHash();
    public int Number;
    public int UnlockVideos = 5;
    public Brick StartBrick;

    public void UpdateUniqueID()
    {
        UniqueID = ExtensionMethods.GetUniqueHash();
    }
}
