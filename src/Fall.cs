/*
 * On start, lifts the object by FallHeight and tweens its local Y back down over Duration. It
 * blocks the MovementController's movement when the tween begins and calls its OnMovementFinish
 * when it lands. Pressing Y replays the drop.
 */
using UnityEngine;
using DG.Tweening;

public class Fall : MonoBehaviour
{
	public float FallHeight = 4;
	public float Duration = 1;
	public Ease  FallEase = Ease.Linear;

	MovementController m_MovementController;

	void Awake()
	{
		m_MovementController = GetComponent<MovementController>();
	}

	void Start()
	{
		// The height is read before the offset, so the tween ends at the starting height. With
		// FallHeight 4 and y = 1, it runs from 5 down to 1.
		float origPos = transform.localPosition.y;
		transform.localPosition += new Vector3(0, FallHeight, 0);
		transform.DOLocalMoveY(origPos, Duration).SetEase(FallEase).OnStart(OnStart).OnComplete(OnComplete);
	}

	void OnStart()
	{
		m_MovementController.IsMovementAllowed = false;
	}

	void OnComplete()
	{
		m_MovementController.OnMovementFinish();
	}

	void Update()
	{
		if (Input.GetKeyDown(KeyCode.Y))
		{
			Start();
		}
	}
}
