/*
 * Holds shared string constants, such as the camera and player tags and the main scene's name, so
 * every user reads one definition.
 */
using UnityEngine;

public class Constants
{
    public const string k_FallId = "Fall";
    public const string k_JumpId = "Jump";

    public const string k_CameraTag = "MainCamera";
    public const string k_PlayerTag = "Player";
    public const string k_LevelManager = "LevelManager";

    public const string k_GAv4 = "GAv4";
    public const string k_Managers = "Managers";

    public const string k_MainScene = "Game";
}
