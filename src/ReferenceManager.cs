/*
 * Holds the main camera, the player and the player's movement controller. Any of them not set in
 * the Inspector is found by tag in Awake. Each skin UI entry is then given the player's skin that
 * matches its type.
 */
using UnityEngine;

public class ReferenceManager : Singleton<ReferenceManager>
{
    #region PUBLIC_MEMBERS

    public Camera Camera;

    public Player Player;

    public MovementController PlayerMovementController;

    #endregion

    #region UNITY

    public override void Awake()
    {
        base.Awake();

        // A reference set in the Inspector wins; the tag lookup runs only when a field is null. If
        // no object has the tag, GetComponent is called on null and throws.
        if (Camera == null)
        {
            Camera = GameObject.FindGameObjectWithTag("MainCamera").GetComponent<Camera>();
            Debug.LogWarning("FOUND CAMERA - " + Camera);
        }

        if (Player == null)
        {
            Player = GameObject.FindGameObjectWithTag("Player").GetComponent<Player>();
            Debug.LogWarning("FOUND Player - " + Player);
        }

        if (PlayerMovementController == null)
        {
            // Reads the same Player-tagged object as the Player lookup, taking a different
            // component from it.
            PlayerMovementController = GameObject.FindGameObjectWithTag("Player").GetComponent<MovementController>();
            Debug.LogWarning("FOUND PlayerMovementController - " + PlayerMovementController);
        }

        // Needs Player to be resolved and the SkinsManager instance to exist when this Awake runs.
        for (int i = 0; i < Singleton<SkinsManager>.Instance.SkinsUI.Count; i++)
        {
            Singleton<SkinsManager>.Instance.SkinsUI[i].SkinPlayer = Player.GetSkin(Singleton<SkinsManager>.Instance.SkinsUI[i].SkinData.SkinType);
        }
    }

    #endregion
}
