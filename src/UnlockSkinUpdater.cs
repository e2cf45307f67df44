/*
 * Fills an unlock-skin message box for one Skin with its videos left and sprite, and shows the
 * video container only while the skin is locked and needs videos. While enabled, both its button
 * and the box's Yes button call skinSelect, and it refreshes whenever the skin raises OnGUIUpdate.
 */
using UnityEngine;
using UnityEngine.UI;

public class UnlockSkinUpdater : MonoBehaviour
{

    public GameObject VideoContainer;
    public Text VideosLeftText;
    public Image SkinImage;
    public Button Button;
    public MessageBox MessageBox;
    public Skin Skin;

    private void Awake()
    {
        if (MessageBox == null)
        {
            MessageBox = GetComponent<MessageBox>();
        }
    }

    private void OnEnable()
    {
        if (Skin != null)
        {
            Skin.OnGUIUpdate += updateGUI;

            if (Button != null)
            {
                Button.onClick.AddListener(skinSelect);
            }

            if (MessageBox != null)
            {
                // All existing Yes listeners are cleared so that only skinSelect runs while this
                // is enabled; OnDisable hands Yes back through RestorYesClickedEvent.
                MessageBox.Yes.onClick.RemoveAllListeners();

                MessageBox.Yes.onClick.AddListener(skinSelect);
            }

            updateGUI();
        }
    }

    private void OnDisable()
    {
        if (Skin != null)
        {
            Skin.OnGUIUpdate -= updateGUI;

            if (Button != null)
            {
                Button.onClick.RemoveListener(skinSelect);
            }

            MessageBox.RestorYesClickedEvent();
        }
    }

    void skinSelect()
    {
        Singleton<GameManager>.Instance.LogEvent("Impression", "UnlockSkin-Yes", Skin.SkinData.SkinType, Skin.SkinData.Videos);
        // With zero videos, RestorYesClickedEvent runs and Yes's listeners are invoked before the
        // skin is selected.
        if (Skin.SkinData.Videos == 0)
        {
            MessageBox.RestorYesClickedEvent();
            MessageBox.Yes.onClick.InvokeSafe();
        }

        Skin.Select();
    }

    void updateGUI()
    {
        bool skinRewardable = Skin.SkinData.Videos > 0;
        bool unlockSkinVideos = skinRewardable && Skin.SkinData.IsLocked;

        VideosLeftText.text = Skin.SkinData.Videos.ToString();
        SkinImage.sprite = Skin.Image.sprite;

        VideoContainer.SetActive(unlockSkinVideos);

        // The text is set only when no video unlock applies; otherwise it is left as it was.
        if (!unlockSkinVideos)
        {
            MessageBox.Text.text = "Select Skin";
        }
    }
}
