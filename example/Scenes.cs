// The two scenes of the game, built in code the way their scene files hold them: every object and
// field is in place before any Awake, the buttons are wired as persistent listeners, and the levels
// have fixed UniqueIDs.
using System.Collections.Generic;
using DG.Tweening;
using UnityEditor.Events;
using UnityEngine;
using UnityEngine.Events;
using UnityEngine.Purchasing;
using UnityEngine.UI;

public static class Scenes
{
    #region Helpers

    static GameObject Obj(string name, Transform parent = null, bool ui = false)
    {
        // UI objects get a RectTransform at creation so layout components added later find one.
        // SetParent with worldPositionStays false keeps the new object's identity local transform
        // relative to its parent, rather than keeping its world position.
        var go = ui ? new GameObject(name, typeof(RectTransform)) : new GameObject(name);
        if (parent != null) go.transform.SetParent(parent, false);
        return go;
    }

    static Button Btn(string name, Transform parent, UnityAction onClick = null)
    {
        GameObject go = Obj(name, parent, true);
        go.AddComponent<Image>();
        var button = go.AddComponent<Button>();
        // A persistent listener is stored on the event the way a scene file stores an
        // inspector-wired call, unlike a runtime AddListener. The call is skipped when no action
        // is given, which leaves the button for the caller to wire.
        if (onClick != null) UnityEventTools.AddPersistentListener(button.onClick, onClick);
        return button;
    }

    static Text Txt(string name, Transform parent, string text = "")
    {
        var label = Obj(name, parent, true).AddComponent<Text>();
        label.text = text;
        return label;
    }

    static Toggle Tgl(string name, Transform parent, UnityAction<Toggle> onChange)
    {
        var toggle = Obj(name, parent, true).AddComponent<Toggle>();
        // The wrapper ignores the new isOn value and hands the handler the Toggle itself, so a
        // handler such as SetDebugPanelActive reads the state from the toggle.
        UnityEventTools.AddPersistentListener(toggle.onValueChanged, isOn => onChange(toggle));
        return toggle;
    }

    /// <summary>
    /// Position is local to the level object. The layer is looked up by name, and "Platform" is the
    /// default; Switch uses "Trigger" and the moving platforms use "MovingPlatform".
    /// </summary>
    static Brick Tile(Transform level, string name, float x, float y, float z, string layer = "Platform")
    {
        GameObject go = Obj(name, level);
        go.transform.localPosition = new Vector3(x, y, z);
        go.layer = LayerMask.NameToLayer(layer);
        go.AddComponent<MeshRenderer>();
        go.AddComponent<BoxCollider>();
        var brick = go.AddComponent<Brick>();
        // The ActionsManager is read from the same object rather than added here. The level
        // builders below use brick.ActionsManager directly, with no null check.
        brick.ActionsManager = go.GetComponent<ActionsManager>();
        return brick;
    }

    /// <summary>A switch: a thin plate set into a floor tile, pressed down when the cube lands.</summary>
    static Brick Switch(Transform level, string name, float x, float z, Enums.eRewindModes mode, Brick rewindTarget = null)
    {
        // Each switch is two bricks at the same X and Z: a full floor tile at height 0 and a plate
        // at height 0.5, scaled to 0.2 in Y, on the Trigger layer. Every switch gets a rewind time
        // of 1.5 seconds; its rewind target is null unless one is passed.
        Tile(level, name + "Floor", x, 0, z);
        Brick brick = Tile(level, name, x, 0.5f, z, "Trigger");
        brick.transform.localScale = new Vector3(1, 0.2f, 1);
        TriggerAction trigger = brick.ActionsManager.TriggerAction;
        trigger.Enabled = true;
        trigger.RewindMode = mode;
        trigger.RewindTarget = rewindTarget;
        trigger.RewindTime = 1.5f;
        return brick;
    }

    /// <summary>
    /// The generic return gives callers the concrete trigger type, so they can set type-specific
    /// fields such as StartRotated or Rotate afterwards. The direction defaults to Left when none
    /// is given.
    /// </summary>
    static T Link<T>(T trigger, Brick target, Enums.eDirection direction = Enums.eDirection.Left) where T : BrickTrigger
    {
        trigger.Enabled = true;
        trigger.Brick = target;
        trigger.Direction = direction;
        return trigger;
    }

    /// <summary>
    /// Players and obstacles share this shape: a Rigidbody, a BoxCollider and a MovementController
    /// whose CharacterType marks which one it is.
    /// </summary>
    static MovementController Mover(Transform parent, string name, Vector3 position, string layer, Enums.eCharacterType type)
    {
        GameObject go = Obj(name, parent);
        go.transform.localPosition = position;
        go.layer = LayerMask.NameToLayer(layer);
        go.AddComponent<Rigidbody>();
        go.AddComponent<BoxCollider>();
        var controller = go.AddComponent<MovementController>();
        controller.CharacterType = type;
        return controller;
    }

    static LevelData Level(Transform levels, int number, string uniqueId)
    {
        // Each level object is named from its number, e.g. 2 gives "Level2". The UniqueID strings
        // are fixed here, not generated, so they stay the same from run to run.
        var level = Obj("Level" + number, levels).AddComponent<LevelData>();
        level.Number = number;
        level.UniqueID = uniqueId;
        return level;
    }

    static MovePlatformAction Platform(Brick brick, float destinationX, float delay, bool explodeOnContact)
    {
        // The tag is set here as well as the layer that Tile sets. Only the X component of the
        // destination is given a value, and the second vector has a 1 only in X; Level 3 zeroes
        // that vector for its crusher.
        brick.tag = "MovingPlatform";
        MovePlatformAction platform = brick.ActionsManager.MovePlatformAction;
        platform.Enabled = true;
        platform.Delay = delay;
        platform.ExplodeOnContact = explodeOnContact;
        platform.Destination = new Destination(new Vector3(destinationX, 0, 0), new Vector3(1, 0, 0));
        return platform;
    }

    #endregion

    #region Loader

    public static void BuildLoader()
    {
        // The splash loader is handed the loader scene's AudioListener, the canvas's CanvasGroup,
        // a separate CanvasGroup on the splash image, and the progress slider.
        var listener = Obj("LoaderCamera").AddComponent<AudioListener>();
        GameObject canvas = Obj("LoaderCanvas", null, true);
        canvas.AddComponent<Canvas>();
        var group = canvas.AddComponent<CanvasGroup>();
        GameObject splash = Obj("Splash", canvas.transform, true);
        splash.AddComponent<Image>();
        var slider = Obj("LoaderSlider", canvas.transform, true).AddComponent<Slider>();
        var loader = canvas.AddComponent<SplashLoader>();
        loader.CurrentAudioListener = listener;
        loader.CanvasGroup = group;
        loader.CanvasGroupSplash = splash.AddComponent<CanvasGroup>();
        loader.Slider = slider;
    }

    #endregion

    #region Game

    public static void BuildGame()
    {
        // Managers are built first, and BuildPlay receives their root.
        Transform managers = BuildManagers();
        BuildPlay(managers);
    }

    static Transform BuildManagers()
    {
        GameObject root = Obj("Managers");
        // Everything built under this root carries the DontDestroyOnLoad component on the root,
        // unlike the objects BuildPlay creates.
        root.AddComponent<DontDestroyOnLoad>();
        Transform r = root.transform;

        var data = Obj("DataManager", r).AddComponent<DataManager>();
        GameObject analyticsObject = Obj("GAv4", r);
        // The analytics object and the level manager get tags equal to their names.
        analyticsObject.tag = "GAv4";
        var analytics = analyticsObject.AddComponent<GoogleAnalyticsV4>();
        GameObject levelManagerObject = Obj("LevelManager", r);
        levelManagerObject.tag = "LevelManager";
        var levelManager = levelManagerObject.AddComponent<LevelManager>();
        levelManager.SetPlayerPosition = true;

        var game = Obj("GameManager", r).AddComponent<GameManager>();
        game.LevelManager = levelManager;
        game.GA = analytics;
        GameObject fade = Obj("CanvasFade", r, true);
        game.CanvasFade = fade.AddComponent<Canvas>();
        game.ImageFade = Obj("ImageFade", fade.transform, true).AddComponent<Image>();
        // The fade image starts fully transparent (alpha 0) and its canvas starts inactive.
        game.ImageFade.color = new Color(0, 0, 0, 0);
        fade.SetActive(false);

        GameObject inputObject = Obj("InputManager", r);
        var input = inputObject.AddComponent<InputManager>();
        input.SwipeManager = inputObject.AddComponent<SwipeManager>();

        GameObject soundObject = Obj("SoundManager", r);
        var sound = soundObject.AddComponent<SoundManager>();
        // Two AudioSources sit on one object, music first and effects second. "show SoundManager"
        // prints one mute flag per source, comma separated. Each clip is an empty AudioClip that
        // carries only a name.
        sound.MusicSource = soundObject.AddComponent<AudioSource>();
        sound.SoundSource = soundObject.AddComponent<AudioSource>();
        sound.MainMusic = new AudioClip { name = "MainMusic" };
        sound.CubeRotateSound = new AudioClip { name = "CubeRotate" };
        sound.TriggerClickSound = new AudioClip { name = "TriggerClick" };
        sound.MoveObstacleSound = new AudioClip { name = "MoveObstacle" };
        sound.ClickSound = new AudioClip { name = "Click" };
        sound.RewardSound = new AudioClip { name = "Reward" };
        sound.SkinClickSound = new AudioClip { name = "SkinClick" };
        sound.EndLevelSound = new AudioClip { name = "EndLevel" };

        Obj("ConfigManager", r).AddComponent<ConfigManager>();
        Obj("TestRunManager", r).AddComponent<TestRunManager>();
        Obj("ExceptionHandlerManager", r).AddComponent<ExceptionHandlerManager>();
        Obj("InteractionManager", r).AddComponent<InteractionManager>();

        // The HUD.
        GameObject hud = Obj("HUD", r, true);
        var hudCanvas = hud.AddComponent<Canvas>();
        // The four move buttons call the same InputManager methods, so a click reaches the same
        // movement code as keys or swipes.
        Btn("MoveLeft", hud.transform, input.MoveLeft);
        Btn("MoveRight", hud.transform, input.MoveRight);
        Btn("MoveUp", hud.transform, input.MoveUp);
        Btn("MoveDown", hud.transform, input.MoveDown);
        Btn("NextLevel", hud.transform, game.NextLevel);
        Btn("PrevLevel", hud.transform, game.PrevLevel);
        Txt("LevelNumber", hud.transform).gameObject.AddComponent<LevelNumberUpdater>();
        var timer = Obj("LevelTimer", hud.transform).AddComponent<TextMesh>();
        // The timer draws through a TextMesh on its own object, so "show LevelTimer" finds its
        // text through the TextMesh branch.
        timer.gameObject.AddComponent<LevelTimer>().Text = timer;
        var tutorial = Obj("Tutorial", hud.transform, true).AddComponent<Tutorial>();
        tutorial.Levels = new[] { Txt("Tutorial1", tutorial.transform, "Swipe or press W A S D to roll the cube to the end").gameObject };

        // The skins menu, one entry per skin of each unlock kind.
        var skins = Obj("SkinsManager", r).AddComponent<SkinsManager>();
        GameObject skinSelect = Obj("SkinSelect", hud.transform, true);
        GameObject selection = Obj("SkinsSelection", r, true);
        skins.SkinsSelection = selection;
        skins.SkinSelectionModal = selection.AddComponent<Image>();
        skins.SkinSelectionModal.color = new Color(0, 0, 0, 0.6f);
        GameObject panel = Obj("SkinsPanel", selection.transform, true);
        var slide = panel.AddComponent<MyTween>();
        slide.Side = eSide.Left;
        slide.Duration = 0.5f;
        slide.Canvas = hudCanvas;
        skins.MyTween = new[] { slide };
        skins.SkinSelectionScrollRect = Obj("SkinsScroll", panel.transform, true).AddComponent<ScrollRect>();
        GameObject container = Obj("SkinsContainer", skins.SkinSelectionScrollRect.transform, true);
        skins.SkinSelectionContainer = container;
        Btn("SkinsClose", panel.transform, skins.Hide);
        // Each tuple holds the skin type, an unlock level, a video count and a link. Every type
        // here matches one of the player models that BuildPlay creates, and in the same order.
        var skinList = new (string Type, int Level, int Videos, string Url)[]
        {
            ("Default", 0, 0, ""), ("Facebook", 0, 0, "https://www.facebook.com/peltenix"), ("Burger", 1, 2, ""), ("Rubik", 2, 0, ""), ("Tv", 0, 0, ""),
        };
        foreach (var entry in skinList)
        {
            // Each skin gets two objects with the same name: this entry in the scroll container,
            // and a HUD button under SkinSelect that opens the skins menu.
            GameObject skinObject = Obj(entry.Type, container.transform, true);
            var skin = skinObject.AddComponent<Skin>();
            skin.SkinData.SkinType = entry.Type;
            skin.SkinData.LevelID = entry.Level;
            skin.SkinData.Videos = entry.Videos;
            skin.SkinData.Url = entry.Url;
            skin.Image = skinObject.AddComponent<Image>();
            // The sprite is named after the skin type, so "show" prints that name for the entry.
            skin.Image.sprite = new Sprite { name = entry.Type };
            skinObject.AddComponent<Button>();
            skin.SkinsManager = skins;
            // A locked skin is drawn in near-black, RGB 20,20,20 at full alpha.
            skin.LockedColor = new Color32(20, 20, 20, 255);
            skin.SkinButton = Btn(entry.Type, skinSelect.transform, skins.Show);
            GameObject frame = Obj(entry.Type + "Selection", skinObject.transform, true);
            frame.AddComponent<SelectionUpdater>();
            // The child is created with a prefixed name and then renamed, so every skin's frame
            // has a child named exactly "Selected".
            Obj(entry.Type + "Selected", frame.transform, true).name = "Selected";
            // The text object sits inside a "Reward" object, and RewardVideoUpdater is added to
            // that parent object, not to the text itself.
            Txt(entry.Type + "Videos", Obj(entry.Type + "Reward", skinObject.transform, true).transform).transform.parent.gameObject.AddComponent<RewardVideoUpdater>();
            Txt(entry.Type + "Level", skinObject.transform).gameObject.AddComponent<LevelTextUpdater>();
            skins.SkinsUI.Add(skin);
        }

        // The message boxes on their shared canvas.
        var boxes = Obj("MessageBoxFactory", r).AddComponent<MessageBoxFactory>();
        GameObject boxCanvas = Obj("MessageBoxCanvas", r, true);
        boxes.Canvas = boxCanvas.AddComponent<Canvas>();
        boxes.PanelBackground = Obj("PanelBackground", boxCanvas.transform, true);
        // Every box gets a text and Yes and No buttons, all named with the box's prefix. The
        // buttons get no listener here; the code below wires the ones that need one.
        MessageBox Box(string name)
        {
            var box = Obj(name + "MessageBox", boxCanvas.transform, true).AddComponent<MessageBox>();
            box.Text = Txt(name + "Text", box.transform);
            box.Yes = Btn(name + "Yes", box.transform);
            box.No = Btn(name + "No", box.transform);
            return box;
        }
        boxes.InfoMessageBox = Box("Info");
        boxes.QuitMessageBox = Box("Quit");
        boxes.QuitMessageBox.Text.text = "Quit?";

        boxes.RateMessageBox = Box("Rate");
        boxes.RateMessageBox.Text.text = "Rate the game";
        var rate = boxes.RateMessageBox.gameObject.AddComponent<RateSendData>();
        rate.MessageBox = boxes.RateMessageBox;
        rate.RatingText = Obj("RateInput", boxes.RateMessageBox.transform, true).AddComponent<InputField>();
        rate.StarsRate = Obj("RateStars", boxes.RateMessageBox.transform, true).AddComponent<StarsRate>();
        rate.StarsRate.NormalColor = new Color(1f, 0.8f, 0f);
        var stars = new List<Button>();
        for (int i = 1; i <= 5; i++)
        {
            // A copy is taken for each pass of the loop. A lambda that captured i itself would
            // share one variable, and every star would pass 6 once the loop ends. With the copy,
            // Star1 through Star5 pass 1 through 5.
            int rating = i;
            stars.Add(Btn("Star" + i, rate.StarsRate.transform, () => rate.StarsRate.SetRating(rating)));
        }
        rate.StarsRate.Stars = stars.ToArray();
        // Only the Rate box's Yes button sends the rating. Its No button, like the No buttons on
        // the other boxes, keeps no listener.
        UnityEventTools.AddPersistentListener(boxes.RateMessageBox.Yes.onClick, rate.SendData);

        boxes.SubscribeMessageBox = Box("Subscribe");
        // This text holds a newline, which status prints escaped as \n.
        boxes.SubscribeMessageBox.Text.text = "You finished every level!\nSubscribe for new ones";
        var subscribe = boxes.SubscribeMessageBox.gameObject.AddComponent<SubscribeSendData>();
        subscribe.MessageBox = boxes.SubscribeMessageBox;
        subscribe.EmailAddressText = Obj("SubscribeInput", boxes.SubscribeMessageBox.transform, true).AddComponent<InputField>();

        boxes.SkinUnlockMessageBox = Box("SkinUnlock");
        var skinUnlock = boxes.SkinUnlockMessageBox.gameObject.AddComponent<UnlockSkinUpdater>();
        skinUnlock.MessageBox = boxes.SkinUnlockMessageBox;
        skinUnlock.VideoContainer = Obj("SkinUnlockVideos", boxes.SkinUnlockMessageBox.transform, true);
        skinUnlock.VideosLeftText = Txt("SkinUnlockVideosLeft", skinUnlock.VideoContainer.transform);
        skinUnlock.SkinImage = Obj("SkinUnlockImage", boxes.SkinUnlockMessageBox.transform, true).AddComponent<Image>();

        boxes.LevelUnlockMessageBox = Box("LevelUnlock");
        var levelUnlock = boxes.LevelUnlockMessageBox.gameObject.AddComponent<UnlockNextLevel>();
        levelUnlock.Button = Btn("LevelUnlockVideo", boxes.LevelUnlockMessageBox.transform);
        levelUnlock.VideosCounterText = Txt("LevelUnlockVideos", boxes.LevelUnlockMessageBox.transform);

        boxes.AllLevelsUnlockMessageBox = Box("AllLevels");
        boxes.AllLevelsUnlockMessageBox.Text.text = "Unlock all levels?";

        // Ads, purchase, social, debug and settings.
        var ads = Obj("AdsManager", r).AddComponent<AdsManager>();
        ads.CrossPromotionAd = Obj("CrossPromotionAd", r, true);
        Obj("CrossPromotionImage", ads.CrossPromotionAd.transform, true).AddComponent<Image>();
        ads.CrossPromotionAd.SetActive(false);

        var iap = Obj("IAPManager", r).AddComponent<IAPManager>();
        // Both purchase buttons share one product id, and both report completion and failure to
        // the same IAPManager methods.
        IAPButton Buy(Button button)
        {
            var buy = button.gameObject.AddComponent<IAPButton>();
            buy.productId = "unlock_all_levels";
            UnityEventTools.AddPersistentListener(buy.onPurchaseComplete, iap.OnPurchaseComplete);
            UnityEventTools.AddPersistentListener(buy.onPurchaseFailed, iap.OnPurchaseFailed);
            return buy;
        }
        // The HUD buy button is stored on the IAPManager. The AllLevels box's Yes button carries
        // the same purchase but is not stored.
        iap.BuyAllLevelsUnlockButton = Buy(Btn("BuyAllLevels", hud.transform)).GetComponent<Button>();
        Buy(boxes.AllLevelsUnlockMessageBox.Yes);
        Btn("AllLevelsUnlock", hud.transform, boxes.ShowAllLevelsUnlockMessageBox);
        Btn("Hints", hud.transform, boxes.ShowHintsMessageBox);

        var social = Obj("SocialManager", r).AddComponent<SocialManager>();
        var debug = Obj("DebugManager", r).AddComponent<DebugManager>();
        debug.DebugPanel = Obj("DebugPanel", hud.transform, true);
        debug.DebugText = Txt("DebugText", debug.DebugPanel.transform);
        Btn("DebugClear", debug.DebugPanel.transform, debug.ClearDebugText);
        // The debug panel starts hidden. The DebugToggle in settings, wired further down, calls
        // SetDebugPanelActive with that toggle.
        debug.DebugPanel.SetActive(false);

        var settings = Obj("SettingsManager", r).AddComponent<SettingsManager>();
        settings.Settings = Obj("SettingsPanel", hud.transform, true);
        // This sets a world position, not a local one, for the settings panel.
        settings.Settings.transform.position = new Vector3(120, 960, 0);
        Transform s = settings.Settings.transform;
        Btn("SettingsButton", hud.transform, settings.ToggleSetting);
        Button musicButton = Btn("MusicToggle", s);
        var music = musicButton.gameObject.AddComponent<MusicToggle>();
        music.Icon = musicButton.GetComponent<Image>();
        music.MusicOn = new Sprite { name = "MusicOn" };
        music.MusicOff = new Sprite { name = "MusicOff" };
        UnityEventTools.AddPersistentListener(musicButton.onClick, music.Toggle);
        Btn("Restore", s, iap.RestorePurchases).gameObject.AddComponent<IAPButtonRestore>();
        Btn("SignIn", s, social.ToggleLogin);
        social.ImageSignedIn = Obj("ImageSignedIn", s, true);
        social.ImageSignedOut = Obj("ImageSignedOut", s, true);
        Btn("Achievements", s, social.ShowAchievementsUI);
        Btn("Leaderboard", s, social.ShowLeaderboardUI);
        Btn("StoreLink", s, game.OpenStoreURL);
        Btn("FacebookLink", s, game.OpenFacebookUrl);
        Button stairz = Btn("StairzLink", s);
        // Each link button hands its own GameObject to the handler. The lambda captures the local
        // button variable, which is assigned before the listener is added.
        UnityEventTools.AddPersistentListener(stairz.onClick, () => game.OpenStairzUrl(stairz.gameObject));
        Button jumpy = Btn("JumpyLink", s);
        UnityEventTools.AddPersistentListener(jumpy.onClick, () => game.OpenJumpyUrl(jumpy.gameObject));
        debug.Toggle = Tgl("DebugToggle", s, debug.SetDebugPanelActive);
        return r;
    }

    /// <summary>The part reloaded with every scene load: camera, player and levels.</summary>
    static void BuildPlay(Transform managers)
    {
        GameObject cameraObject = Obj("MainCamera");
        // The camera is tagged MainCamera, the tag that Unity's Camera.main looks for.
        cameraObject.tag = "MainCamera";
        cameraObject.transform.position = new Vector3(3, 12, -6);
        var camera = cameraObject.AddComponent<Camera>();
        Obj("SignalProvider").AddComponent<SignalProvider>();
        var references = Obj("ReferenceManager").AddComponent<ReferenceManager>();

        // The player starts one unit above the origin, at the height of Level 1's start tile at
        // (0, 0, 0). ListenToInput sets it apart from the obstacle movers built the same way.
        MovementController player = Mover(null, "Player", new Vector3(0, 1, 0), "Player", Enums.eCharacterType.Player);
        player.tag = "Player";
        player.ListenToInput = true;
        var playerComponent = player.gameObject.AddComponent<Player>();
        playerComponent.MovementController = player;
        var models = new List<GameObject>();
        // One model child per skin, named and ordered like the skin list in BuildManagers.
        foreach (string skin in new[] { "Default", "Facebook", "Burger", "Rubik", "Tv" })
        {
            GameObject model = Obj(skin, player.transform);
            model.AddComponent<MeshRenderer>();
            models.Add(model);
        }
        playerComponent.Skins = models.ToArray();
        references.Camera = camera;
        references.Player = playerComponent;
        references.PlayerMovementController = player;

        var levels = Obj("Levels").AddComponent<Levels>();
        // The list order sets the level order: index 0 holds level 1 and index 2 holds level 3.
        levels.LevelsData = new List<LevelData> { BuildLevel1(levels.transform), BuildLevel2(levels.transform), BuildLevel3(levels.transform) };

        GameObject killZone = Obj("KillZone");
        killZone.transform.position = new Vector3(0, -10, 0);
        var zone = killZone.AddComponent<BoxCollider>();
        zone.isTrigger = true;
        // A trigger 200 by 1 by 200 units, centered at height -10, lies under all three levels, so
        // anything that falls off lands in its GameOverCollider.
        zone.size = new Vector3(200, 1, 200);
        killZone.AddComponent<GameOverCollider>();
    }

    /// <summary>Rolling, a wall, an obstacle cube to push, and the end.</summary>
    static LevelData BuildLevel1(Transform levels)
    {
        LevelData level = Level(levels, 1, "level-0001");
        Transform t = level.transform;
        // A 4 by 2 grid: X from 0 to 3 and Z from 0 to 1. The start is (0,0) and only (3,1) is the
        // end, so the end sits in the far corner.
        for (int x = 0; x <= 3; x++)
        {
            for (int z = 0; z <= 1; z++)
            {
                Brick brick = Tile(t, $"L1_{x}_{z}", x, 0, z);
                if (x == 0 && z == 0) level.StartBrick = brick;
                brick.ActionsManager.IsEndLevel = x == 3 && z == 1;
            }
        }
        // The wall stands one unit up on tile (0,1), beside the start.
        Tile(t, "L1_Wall", 0, 1, 1);
        // The obstacle stands on tile (2,0), in the row along Z 0, where the player is pushing. It
        // is flagged RePositionOnFinish.
        MovementController obstacle = Mover(t, "L1_Obstacle", new Vector3(2, 1, 0), "Obstacle", Enums.eCharacterType.Obstacle);
        obstacle.RePositionOnFinish = true;
        Obj("L1_ObstacleModel", obstacle.transform).AddComponent<MeshRenderer>();
        return level;
    }

    /// <summary>A corridor along +X through a switch and every other brick action.</summary>
    static LevelData BuildLevel2(Transform levels)
    {
        LevelData level = Level(levels, 2, "level-0002");
        Transform t = level.transform;
        level.StartBrick = Tile(t, "L2_Start", 0, 0, 0);

        // The platform starts at Z -2 with a destination X of 2, the same X as the rotating tile
        // beside it. It has no delay and does not explode.
        Brick platform = Tile(t, "L2_Platform", 0, 0, -2, "MovingPlatform");
        Platform(platform, 2, 0, false);
        Brick rotating = Tile(t, "L2_Rotating", 2, 0, -2);
        rotating.ActionsManager.Rotate.Duration = 0.5f;
        Tile(t, "L2_ObstacleFloor", 2, 0, 2);
        Tile(t, "L2_ObstacleFloor2", 2, 0, 3);
        MovementController obstacle = Mover(t, "L2_Obstacle", new Vector3(2, 1, 2), "Obstacle", Enums.eCharacterType.Obstacle);
        Obj("L2_ObstacleModel", obstacle.transform).AddComponent<MeshRenderer>();
        // A Brick is added to the obstacle so it can be the target of a MoveObstacleTrigger, since
        // Link takes a Brick.
        Brick obstacleBrick = obstacle.gameObject.AddComponent<Brick>();

        // All three triggers, and the EnableTrigger added later, go into this one BrickTriggers
        // object, so a single switch at (1,0) fires them all.
        BrickTriggers triggers = Switch(t, "L2_Switch", 1, 0, Enums.eRewindModes.Exit).ActionsManager.TriggerAction.BrickTriggers;
        triggers.MovePlatformTrigger = new[] { Link(new MovePlatformTrigger(), platform) };
        triggers.RotateTrigger = new[] { Link(new RotateTrigger(), rotating, Enums.eDirection.Up) };
        triggers.MoveObstacleTrigger = new[] { Link(new MoveObstacleTrigger(), obstacleBrick, Enums.eDirection.Forward) };

        Brick lift = Tile(t, "L2_Lift", 2, 0, -1);
        MoveAction move = Tile(t, "L2_Mover", 2, 0, 0).ActionsManager.MoveAction;
        move.Enabled = true;
        move.RunOnce = true;
        // The destination is relative, so the lift at (2,0,-1) rises one unit from where it stands
        // when the mover tile at (2,0,0) fires. RunOnce marks it as a single run.
        var rise = new MoveTarget { Target = lift, Destination = new Destination(new Vector3(0, 1, 0), new Vector3(0, 1, 0)) };
        rise.Destination.IsRelative = true;
        move.MoveTargets.Add(rise);

        // This changer sets the movement type to Move with drag 1. The landing tile later sets it
        // back to Rotate.
        GamePlayChangerAction slide = Tile(t, "L2_Changer", 3, 0, 0).ActionsManager.GamePlayChanger;
        slide.Enabled = true;
        slide.MovementType = Enums.eMovementType.Move;
        slide.Drag = 1;
        slide.AngularDrag = 1;

        ForbiddenDirectionsAction forbidden = Tile(t, "L2_Forbidden", 4, 0, 0).ActionsManager.ForbiddenDirections;
        forbidden.Enabled = true;
        // Up and Down are forbidden on the tile at X 4, while the corridor runs along X.
        forbidden.Directions.Up = true;
        forbidden.Directions.Down = true;

        Brick landing = Tile(t, "L2_Landing", 7, 0, 0);
        // Nothing is built at X 6, so the jump from X 5 to the landing at X 7 crosses a gap.
        // ShakeOnLand is set and the jump lasts one second.
        JumpAction jump = Tile(t, "L2_Jump", 5, 0, 0).ActionsManager.JumpAction;
        jump.Enabled = true;
        jump.Target = landing;
        jump.ShakeOnLand = true;
        jump.Duration = 1f;
        GamePlayChangerAction roll = landing.ActionsManager.GamePlayChanger;
        roll.Enabled = true;
        roll.MovementType = Enums.eMovementType.Rotate;

        Brick flyOut = Tile(t, "L2_FlyOut", 8, 0, 0);
        flyOut.SpriteRenderer = Obj("L2_FlyOutSprite", flyOut.transform).AddComponent<SpriteRenderer>();
        flyOut.ActionsManager.FlyOut.Enabled = true;
        // The fly-out destination is 20 units up, with 1 only in Y of the second vector. The brick
        // also gets a SpriteRenderer child.
        flyOut.ActionsManager.FlyOut.Destination = new Destination(new Vector3(0, 20, 0), new Vector3(0, 1, 0));

        SpawnBrickAction spawn = Tile(t, "L2_Spawner", 9, 0, 0).ActionsManager.SpawnBrick;
        spawn.Enabled = true;
        // The two spawned bricks are ordinary tiles at X 10 and 11, listed as the spawner's
        // targets.
        spawn.TargetSpawnBricks = new[] { Tile(t, "L2_Spawned1", 10, 0, 0), Tile(t, "L2_Spawned2", 11, 0, 0) };

        ExplodeAction explode = Tile(t, "L2_Exploder", 12, 0, 0).ActionsManager.Explode;
        explode.Enabled = true;
        // The exploder at (12,0,0) targets the tile beside it at (12,0,1), off the corridor.
        explode.ExplodeTarget = Tile(t, "L2_Doomed", 12, 0, 1);

        Brick flipper = Tile(t, "L2_Flipper", 13, 0, 0);
        flipper.ActionsManager.Rotate.InteractType = Enums.eInteractType.Exit;
        // The child tile is built under the flipper, one unit below it in local space, so it moves
        // with the flipper.
        Tile(flipper.transform, "L2_FlipperChild", 0, -1, 0);
        // The EnablerTrigger sets Rotate on the flipper, and its InteractType is Exit. It is added
        // to the same switch as the earlier triggers.
        var enable = Link(new EnablerTrigger(), flipper);
        enable.Rotate = true;
        triggers.EnableTrigger = new[] { enable };

        Tile(t, "L2_End", 14, 0, 0).ActionsManager.IsEndLevel = true;
        return level;
    }

    /// <summary>A path along +Z through the rewind modes, a carrying platform and an exploding one.</summary>
    static LevelData BuildLevel3(Transform levels)
    {
        LevelData level = Level(levels, 3, "level-0003");
        Transform t = level.transform;
        level.StartBrick = Tile(t, "L3_Start", 0, 0, 0);
        Tile(t, "L3_Side", -1, 0, 0);
        // The crusher's destination X is -2, its own X. It explodes on contact, and its second
        // destination vector is zeroed after Platform sets it.
        Platform(Tile(t, "L3_Crusher", -2, 0, 0, "MovingPlatform"), -2, 0, true).Destination.AxisBool = Vector3.zero;

        Brick checkpoint = Tile(t, "L3_Checkpoint", 0, 0, 4);
        // The checkpoint at Z 4 is flagged SetParent. It lifts itself half a unit, relative to its
        // position, once.
        checkpoint.ActionsManager.SetParent = true;
        MoveAction lift = checkpoint.ActionsManager.MoveAction;
        lift.Enabled = true;
        lift.RunOnce = true;
        var rise = new MoveTarget { Target = checkpoint, Destination = new Destination(new Vector3(0, 0.5f, 0), new Vector3(0, 1, 0)) };
        rise.Destination.IsRelative = true;
        lift.MoveTargets.Add(rise);
        Brick bridge = Tile(t, "L3_Bridge", 1, 0, 1);
        Brick spinner = Tile(t, "L3_Spinner", 1, 0, 3);
        Tile(t, "L3_ObstacleFloor", -1, 0, 2);
        Tile(t, "L3_ObstacleFloor2", -2, 0, 2);
        MovementController obstacle = Mover(t, "L3_Obstacle", new Vector3(-1, 1, 2), "Obstacle", Enums.eCharacterType.Obstacle);
        Obj("L3_ObstacleModel", obstacle.transform).AddComponent<MeshRenderer>();

        // The bridge at (1,0,1) starts rotated and is flagged KillOnFinish; the switch at Z 1
        // rotates it Right.
        var bridgeTrigger = Link(new RotateTrigger(), bridge, Enums.eDirection.Right);
        bridgeTrigger.StartRotated = true;
        bridgeTrigger.KillOnFinish = true;
        // Four of the switches sit along X 0, at Z 1, 2, 3 and 5; Z 4 holds the checkpoint. The
        // TimeOrTarget and Target switches both name the checkpoint as their rewind target.
        Switch(t, "L3_SwitchTime", 0, 1, Enums.eRewindModes.TimeOrTarget, checkpoint).ActionsManager.TriggerAction.BrickTriggers.RotateTrigger = new[] { bridgeTrigger };
        // The Target switch pushes the obstacle at (-1,1,2) to the Left, toward its second floor
        // tile at X -2.
        Switch(t, "L3_SwitchTarget", 0, 2, Enums.eRewindModes.Target, checkpoint).ActionsManager.TriggerAction.BrickTriggers.MoveObstacleTrigger =
            new[] { Link(new MoveObstacleTrigger(), obstacle.gameObject.AddComponent<Brick>(), Enums.eDirection.Left) };
        Switch(t, "L3_SwitchRepeat", 0, 3, Enums.eRewindModes.RewindTriggerOnly).ActionsManager.TriggerAction.BrickTriggers.RotateTrigger =
            new[] { Link(new RotateTrigger(), spinner, Enums.eDirection.Up) };

        Brick platform = Tile(t, "L3_Platform", 0, 0, 7, "MovingPlatform");
        // The platform waits one second (delay 1). Its destination X of 3 lines up with the end
        // tile at (3, 0, 8), one step along +Z. AttachedRigidBody is set on it.
        Platform(platform, 3, 1, false);
        platform.ActionsManager.AttachedRigidBody = true;
        var enable = Link(new EnablerTrigger(), spinner);
        enable.Rotate = true;
        // The None switch enables rotation on the spinner, the same brick the RewindTriggerOnly
        // switch rotates.
        Brick switchNone = Switch(t, "L3_SwitchNone", 0, 5, Enums.eRewindModes.None);
        switchNone.ActionsManager.TriggerAction.BrickTriggers.EnableTrigger = new[] { enable };
        // The switch at Z 6 names the None switch as its rewind target and sends the platform at Z
        // 7 moving.
        Switch(t, "L3_SwitchTargetOnly", 0, 6, Enums.eRewindModes.RewindTargetOnly, switchNone).ActionsManager.TriggerAction.BrickTriggers.MovePlatformTrigger =
            new[] { Link(new MovePlatformTrigger(), platform) };

        Tile(t, "L3_End", 3, 0, 8).ActionsManager.IsEndLevel = true;
        return level;
    }

    #endregion
}
