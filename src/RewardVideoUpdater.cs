/*
 * Shows a skin's remaining reward-video count while it is locked and needs videos, recomputing on
 * each Skin GUI update.
 */
using UnityEngine;
using UnityEngine.UI;

public class RewardVideoUpdater : MonoBehaviour
{
    private Skin m_Skin;
    private Text m_Text;

    private void Awake()
    {
        m_Skin = GetComponentInParent<Skin>();
        m_Text = GetComponentInChildren<Text>();
        m_Skin.OnUnlock += OnUnlock;
        m_Skin.OnGUIUpdate += OnGUIUpdate;
    }

    private void Start()
    {
        var isRewardable = m_Skin.SkinData.Videos > 0;
        var isActive = isRewardable && m_Skin.SkinData.IsLocked;
        gameObject.SetActive(isActive);
        m_Text.text = m_Skin.SkinData.Videos.ToString();
    }

    private void OnGUIUpdate()
    {
        Start();
    }

    private void OnUnlock()
    {
        // Hides only the text; a later GUI refresh deactivates the whole object since the skin is
        // no longer locked.
        m_Text.gameObject.SetActive(false);
    }
}
