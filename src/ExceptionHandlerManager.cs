/*
 * Listens to Unity's log stream while enabled. For each exception entry it builds a context line
 * with the current level ID, the player's current bricks, the movement direction and the session
 * attempt count. It appends that line and the stack to the Log string and sends both to
 * GameManager's event logger.
 */
using System;
using UnityEngine;
using UnityEngine.UI;
using UnityEngine.EventSystems;
using UnityEngine.SceneManagement;
using DG.Tweening;

public class ExceptionHandlerManager : Singleton<ExceptionHandlerManager>
{	
	#region Private Members
	
	private string m_Output;
	private string m_Stack;
	
	#endregion
	
	#region Public Members
	
	[HideInInspector]
	public string Log;
	
	#endregion
	
	#region Private Methods
	
	private void OnEnable()
	{
		// Paired with OnDisable, so the handler is removed when the component is disabled or
		// destroyed.
		Application.logMessageReceived += HandleLog;
	}
	private void OnDisable()
	{
		Application.logMessageReceived -= HandleLog;		
	}
	
	private void HandleLog(string i_LogString, string i_StackTrace, LogType i_Type)
	{
		if(i_Type == LogType.Exception)
		{
			int levelID = Singleton<LevelManager>.Instance.CurrentGameLevelData.LevelID;
			MovementController movementController = Singleton<GameManager>.Instance.Player.MovementController;
			string bricks = string.Empty;
			foreach (Brick brick in movementController.CurrentBricks)
			{
				// Names are joined without a separator; for example, bricks A and B give "Brick:
				// ABrick: B".
				bricks += string.Format("Brick: {0}", brick.name);
			}
			string direction = movementController.CurrentDirection.ToString();
			int totalSessionAttempts = Singleton<DataManager>.Instance.GameData.TotalSessionAttempts;
			m_Output = string.Format("LevelID: {0}, Bricks: {1}, Direction: {2}, TotalSessionAttempts: {3}, ErrorLog: {4}", levelID, bricks, direction, totalSessionAttempts, i_LogString);
			m_Stack = i_StackTrace;
			Log += string.Format("Type: {0}\n Output: {1}\n Stack: {2}\n", i_Type, m_Output, m_Stack);
			Singleton<GameManager>.Instance.LogEvent("Exception", m_Output, m_Stack);
		}
	}
	#endregion
}
