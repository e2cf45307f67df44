/*
 * Reveals hidden bricks when the player interacts. Awake deactivates every target. On interaction,
 * each target is dropped 5 units, activated and tweened back up to where it was, with each later
 * brick taking longer. The action then switches itself off.
 */
using System;
using DG.Tweening;
using UnityEngine;

[Serializable]
public class SpawnBrickAction : Actions, ITween
{
    public Ease Ease { get { return m_Ease; } set { m_Ease = value; } }
    public float Duration { get { return m_Duration; } set { m_Duration = value; } }
    public Brick[] TargetSpawnBricks;
    public float SpawnDuration = 0.5f;
    public float SpawnIterationDelayPrecentage = 30.0f;
    [SerializeField] Ease m_Ease = Ease.OutQuad;
    [SerializeField] float m_Duration = 1.5f;

    protected override void OnAwake()
    {
        base.OnAwake();
        if (TargetSpawnBricks != null)
        {
            foreach (var brick in TargetSpawnBricks)
            {
                // Targets stay hidden until the interaction spawns them.
                brick.gameObject.SetActive(false);
            }
        }
    }
    protected override void OnInteractEnter(MovementController i_MovementController)
    {

    }
    protected override void OnInteractExit(MovementController i_MovementController)
    {

    }
    protected override void OnInteract(MovementController i_MovementController)
    {
        if (TargetSpawnBricks != null)
        {
            foreach (var brick in TargetSpawnBricks)
            {
                int distanceToMove = 5;
                // The brick is lowered first so the rise ends at its original local y.
                brick.transform.SetLocalY(brick.transform.localPosition.y - distanceToMove);
                brick.gameObject.SetActive(true);
                brick.transform.DOLocalMoveY(brick.transform.localPosition.y + distanceToMove, SpawnDuration);
                // This is cleared inside the loop, so an empty array leaves the action enabled.
                Enabled = false;
                // Each brick rises slower than the one before by SpawnIterationDelayPrecentage
                // percent: 0.5 s, then 0.5 + 0.005 × 30 = 0.65 s, then 0.845 s. The field itself
                // keeps the grown value.
                SpawnDuration += (SpawnDuration / 100) * SpawnIterationDelayPrecentage;
            }
        }
    }
}
