/*
 * Keeps a skin tile's selection marker in step with its Skin: the object stays hidden until
 * unlock, and the child named Selected turns on when this skin is selected and off when the
 * manager broadcasts an unselect.
 */
using UnityEngine;

public class SelectionUpdater : MonoBehaviour
{
    private Skin m_Skin;
    private GameObject m_Selected;

    private void Awake()
    {
        m_Skin = GetComponentInParent<Skin>();
        m_Selected = gameObject.FindObject("Selected", true);
        m_Selected.SetActive(false);
        m_Skin.OnSelect += OnSelect;
        m_Skin.SkinsManager.OnUnSelect += OnUnSelect;
        m_Skin.OnUnlock += OnUnlock;
        gameObject.SetActive(false);
    }

    private void OnUnlock()
    {
        gameObject.SetActive(true);
    }

    private void OnUnSelect()
    {
        if (m_Selected.activeSelf)
        {
            m_Selected.SetActive(false);
        }
    }

    private void OnSelect()
    {
        if (!m_Selected.activeSelf)
        {
            m_Selected.SetActive(true);
        }
    }
}
