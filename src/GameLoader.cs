/*
 * Loads the Game scene asynchronously and copies the load progress, from 0 to 1, onto the slider
 * once per frame until the operation is done.
 */
using UnityEngine;
using UnityEngine.UI;
using UnityEngine.SceneManagement;
using System.Collections;

public class GameLoader : MonoBehaviour
{
	public Slider Slider;
	public float  Duration = 2;

	IEnumerator Start()
	{
		AsyncOperation async = SceneManager.LoadSceneAsync("Game");
		while (!async.isDone)
		{
			Debug.LogError("Loading... " + async.progress);
			Slider.value = async.progress;
			yield return null;
		}
		Debug.LogError("Loading complete");
	}
}
