/*
 * Shows a level label on a locked skin tile, hides its text when the parent Skin unlocks, and
 * recomputes visibility and text whenever the Skin raises its GUI update.
 */
using UnityEngine;
using UnityEngine.UI;

public class LevelTextUpdater : MonoBehaviour
{
    private Skin m_Skin;
    private Text m_Text;

    private void Awake()
    {
        m_Skin = GetComponentInParent<Skin>();
        m_Text = GetComponent<Text>();
        m_Skin.OnUnlock += OnUnlock;
        m_Skin.OnGUIUpdate += OnGUIUpdate;
    }

    private void OnUnlock()
    {
        m_Text.gameObject.SetActive(false);
    }

    private void Start()
    {
        var isLevel = m_Skin.SkinData.LevelID != 0;
        var isSocial = m_Skin.SkinData.Url != string.Empty;
        var isComplete = Singleton<DataManager>.Instance.GameData.IsLevelComplete(m_Skin.SkinData.LevelID);
        // Shown only while locked and either tied to an unfinished level or to a URL; e.g. LevelID
        // 3, not complete, Url empty, locked gives true.
        var isActive = (isLevel && !isComplete || isSocial) && m_Skin.SkinData.IsLocked;
        gameObject.SetActive(isActive);
        if (m_Skin.SkinData.Url == string.Empty)
        {
            m_Text.text = string.Format("Level {0}", m_Skin.SkinData.LevelID);
        }
    }

    private void OnGUIUpdate()
    {
        Start();
    }
}
