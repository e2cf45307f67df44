/*
 * Keeps a restore-purchases button disabled from Awake until it is enabled, either by the IAP
 * manager's ready event or by Start.
 */
using UnityEngine;
using UnityEngine.UI;

[RequireComponent(typeof(Button))]
public class IAPButtonRestore : MonoBehaviour
{

    private Button m_Button;

    private void Awake()
    {
        m_Button = GetComponent<Button>();
        if (m_Button != null)
        {
            m_Button.interactable = false;
        }

        // Subscribed in Awake, so the handler is attached before Start runs.
        Singleton<IAPManager>.Instance.IAPManagerReadyEvent += enableRestoreButton;
    }

    private void Start()
    {
        enableRestoreButton();
    }

    void enableRestoreButton()
    {
        Debug.LogError("IAP Enabled Restore Button");
        if (m_Button != null)
        {
            m_Button.interactable = true;
        }
    }
}
