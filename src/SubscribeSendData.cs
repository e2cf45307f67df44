/*
 * Clears the email field each time the panel is enabled and logs the entered address, if any, when
 * it is disabled.
 */
using UnityEngine;
using UnityEngine.UI;

public class SubscribeSendData : MonoBehaviour
{
    public InputField EmailAddressText;
    public MessageBox MessageBox;

    public void OnEnable()
    {
        EmailAddressText.text = string.Empty;
    }

    public void OnDisable()
    {
        if (EmailAddressText.text != string.Empty) {
            Singleton<GameManager>.Instance.LogEvent("Subscribe", EmailAddressText.text, "None");
        }
    } 
}
