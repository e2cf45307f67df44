/*
 * Serializable level entry; the copy constructor copies the number and shares the same container
 * and start brick objects.
 */
using UnityEngine;

[System.Serializable]
public class Level
{
    public int Number;
    public GameObject LevelContainer;
    public Brick StartBrick;

    public Level(Level i_Level)
    {
        this.Number = i_Level.Number;
        this.LevelContainer = i_Level.LevelContainer;
        this.StartBrick = i_Level.StartBrick;
    }
}
