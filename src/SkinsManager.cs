/*
 * Runs the skin selection panel and the set of skins. Awake fills in missing references by
 * searching the hierarchy, hides the panel, initializes each skin, and keys them by skin type;
 * each scene load then reselects the saved skin. Show refreshes every skin's GUI, scrolls to the
 * focused or saved skin, slides the tweens in, fades the modal up and blocks input. Hide reverses
 * these steps and re-enables input. The rewardable and locked lists leave out the Facebook,
 * Instagram and Twitter skin types.
 */
using DG.Tweening;
using System.Collections.Generic;
using System.Linq;
using UnityEngine;
using UnityEngine.SceneManagement;
using UnityEngine.UI;

/// <summary>
/// Manages the selection menu.
/// </summary>
public class SkinsManager : Singleton<SkinsManager>
{
    public GameObject SkinsSelection;
    public Image SkinSelectionModal;
    public GameObject SkinSelectionContainer;
    public ScrollRect SkinSelectionScrollRect;

    public List<Skin> SkinsUI = new List<Skin>();
    public Dictionary<string, Skin> SkinsDic;
    /// <summary>
    /// Skins still needing videos (Videos above zero), with the three social types excluded. A new
    /// array is built on every read.
    /// </summary>
    public Skin[] SkinsRewardable { get { return SkinsDic.NullToEmpty().Where(skin => skin.Value.SkinData.Videos > 0).Where(skin => skin.Value.SkinData.SkinType != "Facebook").Where(skin => skin.Value.SkinData.SkinType != "Instagram").Where(skin => skin.Value.SkinData.SkinType != "Twitter").Select(x => x.Value).ToArray(); } }
    /// <summary>
    /// Locked skins, with the same three social types excluded; also rebuilt on every read.
    /// </summary>
    public Skin[] SkinsLocked { get { return SkinsDic.NullToEmpty().Where(skin => skin.Value.SkinData.IsLocked).Where(skin => skin.Value.SkinData.SkinType != "Facebook").Where(skin => skin.Value.SkinData.SkinType != "Instagram").Where(skin => skin.Value.SkinData.SkinType != "Twitter").Select(x => x.Value).ToArray(); } }
    public MyTween[] MyTween;
    public System.Action OnUnSelect;
    /// <summary>
    /// Captured in Start so that Show can fade the modal back to its Inspector alpha after Hide has
    /// faded it to zero.
    /// </summary>
    private float m_OrginalModalAlpha;

    private void OnValidate()
    {
        // Editor-time check: the list count must equal the Skin components found under the
        // container, and inactive children are not counted.
        if (SkinSelectionContainer != null && SkinSelectionContainer.GetComponentsInChildren<Skin>() != null)
        {
            if (SkinsUI.Count != SkinSelectionContainer.GetComponentsInChildren<Skin>().Length)
            {
                Debug.LogError("SkinsManager: SkinsUI List is not correct, add the new skins to the list");
            }
        }
    }

    public override void Awake()
    {
        base.Awake();

        if (SkinsSelection == null)
        {
            // The lookups depend on one another: the modal comes from SkinsSelection, the scroll
            // rect from the modal, and the container from SkinsSelection, so SkinsSelection must
            // resolve first.
            SkinsSelection = transform.root.gameObject.FindObject("SkinsSelection");
        }

        if (SkinSelectionModal == null)
        {
            SkinSelectionModal = SkinsSelection.GetComponent<Image>();
        }

        if (SkinSelectionScrollRect == null)
        {
            SkinSelectionScrollRect = SkinSelectionModal.transform.GetComponentInChildren<ScrollRect>(true);
        }

        if (SkinSelectionContainer == null)
        {
            SkinSelectionContainer = SkinsSelection.gameObject.FindObject("SkinsContainer");
        }

        SkinsSelection.SetActive(false);

        for (int i = 0; i < SkinsUI.Count; i++)
        {
            Skin skin = SkinsUI[i];
            // Every skin is initialized before the dictionary below reads its SkinData.SkinType.
            skin.Init();
        }

        // Distinct drops repeated references to the same Skin object, but two different skins
        // sharing a SkinType make ToDictionary throw.
        SkinsDic = SkinsUI.Distinct().ToDictionary(skin => skin.SkinData.SkinType, skin => skin);
        SceneManager.sceneLoaded += SceneManager_SceneLoaded;
    }

    private void SceneManager_SceneLoaded(Scene i_Scene, LoadSceneMode i_LoadSceneMode)
    {
        SelectSkin(Singleton<DataManager>.Instance.GameData.SelectedSkin);
    }

    private void Start()
    {
        m_OrginalModalAlpha = SkinSelectionModal.color.a;
    }

    /// <summary>
    /// Selects the given skin UI.
    /// </summary>
    /// <param name="i_SkinType">The skin to select.</param>
    public void SelectSkin(string i_SkinType)
    {
        for (int i = 0; i < SkinsUI.Count; i++)
        {
            Skin skin = SkinsUI[i];

            // The matching skin is selected and every other skin's button and player are
            // deactivated; an unknown type hides them all.
            if (skin.SkinData.SkinType == i_SkinType)
            {
                skin.Select();
            }
            else
            {
                skin.SkinButton.gameObject.SetActive(false);
                skin.SkinPlayer.SetActive(false);
            }
        }
    }

    /// <summary>
    /// Shows the skins selection.
    /// </summary>
    public void Show()
    {
        // Only this parameterless overload plays the click sound before delegating with no focus
        // skin.
        Singleton<SoundManager>.Instance.PlayUIClickSound();
        Show(null);
    }

    /// <summary>
    /// Shows the skins selection.
    /// </summary>
    /// <param name="i_FocusOnSkin">The skin to focus on.</param>
    public void Show(Skin i_FocusOnSkin = null)
    {
        Singleton<GameManager>.Instance.LogEvent("Impression", "SkinSelectionImpression", string.Format("Unlocked: {0}", Singleton<DataManager>.Instance.GameData.UnlockedSkins));
        // Input is disabled under this object's name, and Hide re-enables it with the same name.
        Singleton<InputManager>.Instance.SetInputEnable(false, name);

        Skin selectedSkin = i_FocusOnSkin;

        for (int i = 0; i < SkinsUI.Count; i++)
        {
            Skin skin = SkinsUI[i];
            skin.OnGUIUpdate.InvokeSafe();

            // A passed focus skin wins; otherwise the first skin whose type equals the saved
            // selection is used.
            if (skin.SkinData.SkinType == Singleton<DataManager>.Instance.GameData.SelectedSkin && selectedSkin == null)
            {
                selectedSkin = skin;
            }
        }

        // Example: the sibling index is 3 of 8 children, so the position is 3 / 7; the last child
        // gives 1. A null selectedSkin throws here.
        float scrollPos = (float)selectedSkin.transform.GetSiblingIndex() / Mathf.Max(1, SkinSelectionContainer.transform.childCount - 1);

        SkinsSelection.SetActive(true);
        // Set after the panel is activated, so the scroll rect takes the position while active.
        SkinSelectionScrollRect.horizontalNormalizedPosition = scrollPos;

        for (int i = 0; i < MyTween.Length; i++)
        {
            MyTween myTween = MyTween[i];
            myTween.Show();
        }

        if (MyTween.Length > 0)
        {
            SkinSelectionModal.raycastTarget = true;
            // The fade takes half of the first tween's duration. With no tweens, the modal neither
            // fades nor starts blocking raycasts.
            SkinSelectionModal.DOFade(m_OrginalModalAlpha, MyTween[0].Duration * .5f);
        }
    }

    /// <summary>
    /// Hides the skins selection.
    /// </summary>
    public void Hide()
    {
        Singleton<SoundManager>.Instance.PlayUIClickSound();

        for (int i = 0; i < MyTween.Length; i++)
        {
            MyTween myTween = MyTween[i];
            // Each tween deactivates the panel on completion, so with several tweens the first one
            // to finish hides it.
            myTween.Hide(() =>
            {
                SkinsSelection.SetActive(false);
            });
        }

        if (MyTween.Length > 0)
        {
            SkinSelectionModal.raycastTarget = false;
            SkinSelectionModal.DOFade(0, MyTween[0].Duration * .5f);
        }

        // Input comes back at once, before the slide-out tweens have finished.
        Singleton<InputManager>.Instance.SetInputEnable(true, name);
    }
}
