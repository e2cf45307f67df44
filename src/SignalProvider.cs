/*
 * Holds static events for input direction and player movement start and finish; each Awake clears
 * all of them, dropping every handler subscribed before it.
 */
using System;
using UnityEngine;

public class SignalProvider : MonoBehaviour
{
    #region STATIC

    public static Action<Enums.eDirection> OnInputReceived;
    public static Action OnPlayerMovementStart;
    public static Action OnPlayerMovementFinish;

    #endregion

    #region UNITY

    private void Awake()
    {
        OnInputReceived = null;
        OnPlayerMovementStart = null;
        OnPlayerMovementFinish = null;
    }

    #endregion
}
