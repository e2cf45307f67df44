/*
 * Shows the loaded level's number in this object's Text. It subscribes to LevelManager's static
 * OnLevelLoaded event in Awake.
 */
using UnityEngine;
using UnityEngine.UI;

public class LevelNumberUpdater : MonoBehaviour
{
    private Text m_LevelNumber;

    public void Awake()
    {
        m_LevelNumber = GetComponent<Text>();
        LevelManager.OnLevelLoaded += OnLevelUpdate;
    }

    public void OnDestroy()
    {
        // Unsubscribing stops the static event from calling into a destroyed component.
        LevelManager.OnLevelLoaded -= OnLevelUpdate;
    }

    private void OnLevelUpdate(LevelData i_Level)
    {
        if (m_LevelNumber !=  null)
        {
            m_LevelNumber.text = i_Level.Number.ToString();    
        }
    }
}
