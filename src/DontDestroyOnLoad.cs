/*
 * Keeps the first instance alive across scene loads and destroys every later copy.
 */
using UnityEngine;

public class DontDestroyOnLoad : MonoBehaviour
{
	static bool s_Created = false;

	void Awake()
	{
		gameObject.SetActive(false);
		if (!s_Created)
		{
			DontDestroyOnLoad(this);
			s_Created = true;
			gameObject.SetActive(true);
		}
		else
		{
			Destroy(gameObject);
		}
	}
}
