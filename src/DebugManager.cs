/*
 * Holds the debug flags and an on-screen text panel. Awake switches Unity's logger off. Start
 * clears the panel text and matches the toggle to the static panel flag, and the toggle handler
 * shows or hides the panel. AddDebugText appends to the panel only while it is active and always
 * forwards the text to the Unity log.
 */
using UnityEngine;
using UnityEngine.UI;
using UnityEngine.EventSystems;
using UnityEngine.SceneManagement;
using DG.Tweening;

public class DebugManager : Singleton<DebugManager>
{

	#region Public Members
	
	[HideInInspector]
	public bool IsDebugEnabled;
	public bool DebugMovement = false;
	public bool DebugMovementCollisions = false;

	#endregion
	
	#region Private Members
	/// <summary>
	/// Static, so the state is shared across instances; Start copies it back into the toggle.
	/// </summary>
	public static bool IsDebugPanelActive = false;
	// UI
	public GameObject DebugPanel;
	public Text DebugText;
	public Toggle Toggle;
	
	#endregion
	
	#region MonoBehavior
	
	public override void Awake()
	{
		base.Awake();

		IsDebugEnabled = false;
		Debug.unityLogger.logEnabled = IsDebugEnabled;
	}	
	private void Start()
	{
		DebugText.text = string.Empty;
		Toggle.isOn = IsDebugPanelActive;
	}
	#endregion
	
	#region Public Methods
	public void AddDebugText(string i_Text)
	{
		if(IsDebugPanelActive == true)
		{
			DebugText.text += i_Text + "\n";
		}
		Debug.LogError(i_Text);
	}
	public void ClearDebugText()
	{
		DebugText.text = string.Empty;
	}
	public void SetDebugPanelActive(Toggle i_Toggle)
	{
		DebugPanel.SetActive(i_Toggle.isOn);
		IsDebugPanelActive = i_Toggle.isOn;
	}
	
	#endregion
}
