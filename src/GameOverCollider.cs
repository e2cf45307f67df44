/*
 * Calls GameOver on the GameManager singleton when any collider enters this trigger.
 */
using UnityEngine;

public class GameOverCollider : MonoBehaviour
{ 
	void OnTriggerEnter(Collider other)
	{
		Singleton<GameManager>.Instance.GameOver();
	}
}
