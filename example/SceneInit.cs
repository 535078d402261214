using UnityEngine;
using UnityEngine.Audio;
using UnityEngine.EventSystems;
using UnityEngine.UI;
using static Build;

// Loading (the splash with the crawling worm) and 0_Init (the controllers that stay for the whole game), as the scene files would hold them.
public static partial class Scenes
{
    static partial void BuildLoading()
    {
        Build.Camera("LoadingCamera", null, -6f, Color.black);
        GameObject canvas = Ui("LoadingCanvas", null);
        GameObject splash = Ui("Splash", canvas.transform);
        ((RectTransform)splash.transform).sizeDelta = new Vector2(1024f, 768f);
        splash.AddComponent<Image>().sprite = Art("Splash", 10.24f, 7.68f);
        Add<MenuSplashScreen>(splash, "iosTexture", Art("SplashIos", 10.24f, 7.68f));
        Build.Sprite(Go("Worm", null, -4f, -2.5f), "Worm", 1f, 0.4f).gameObject.AddComponent<Worm>();
        // No event system lives in this scene, and it goes before its fade ends: the fade must not hold the event system.
        FadePlane fade = Init.Fade(Ui("Fade", canvas.transform), "isEventSystemBlocking", false);
        Add<ProgressBar>(Go("ProgressBar"), "fadePlane", fade, "delay", 1f);
    }

    static partial void BuildInit()
    {
        Camera camera = Build.Camera("MainCamera", null, -6f, Color.black);
        MainCamera mainCamera = camera.gameObject.AddComponent<MainCamera>();
        FadePlane fade = Init.Fade(Go("FadePlane", null, 0f, 0f, -5.5f));
        Level[] levels = new Level[AnimalScenes.Length];
        for (int i = 0; i < levels.Length; i++)
            levels[i] = Add<Level>(Prefab(Go(AnimalScenes[i])), "SceneName", AnimalScenes[i], "isLockByDefault", LockedByDefault[i],
                "puzzlesForLevel", 9, "puzzleTex", Picture(AnimalScenes[i] + "Puzzle"));
        Add<GameController>(Go("GameController"), "animalLevels", levels, "loadingScene", First, "menuScene", Menu, "fadePlane", fade,
            "baterflyPrefabs", new[] { Init.Butterfly() }, "mainCamera", mainCamera);
        Add<PlayerInfo>(Go("PlayerInfo"), "backArrows", new[] { Art("BackArrow1"), Art("BackArrow2"), Art("BackArrow3") });
        Init.Sounds();
        Go("CommercialController").AddComponent<CommercialController>();
        Add<TapController>(Go("TapController"), "myCamera", camera);
        Go("LocalizationController").AddComponent<LocalizationController>();
        Go("InApp").AddComponent<InApp>();
        Go("Notification").AddComponent<Notification>();
        Init.PopUps();
        Init.Gui();
        Init.Puzzles();
    }

    // The parts of 0_Init, built as the scene file holds them.
    static class Init
    {
        // A black fade, hidden until the game fades with it: a UI image, else a sprite in front of the main camera.
        internal static FadePlane Fade(GameObject go, params object[] fields)
        {
            if (go.transform is RectTransform)
                go.AddComponent<Image>().color = Color.clear;
            else
                Build.Sprite(go, "Fade", 20f, 12f);
            go.SetActive(false);
            return Set(Add<FadePlane>(go, "fadeColor", Color.black), fields);
        }

        internal static Baterfly Butterfly()
        {
            GameObject go = Prefab(Go("Butterfly"));
            Build.Sprite(go, "Butterfly", 0.5f, 0.5f);
            Animator animator = Animate(go, S("Idle", 0.5f).Loop(), S("Action1"), S("Land", 0.5f).NoParameter(), S("Rise", 0.5f).NoParameter());
            Add<Animal>(go, "myCollider", Box(go, 0.5f, 0.5f), "canRunSameAnim", true);
            go.AddComponent<ScaleToDirection>();
            return Add<Baterfly>(go, "myAnimator", animator);
        }

        static AudioSource Source(GameObject go, AudioMixerGroup group, bool loop = false)
        {
            AudioSource source = go.AddComponent<AudioSource>();
            source.outputAudioMixerGroup = group;
            source.loop = loop;
            return source;
        }

        internal static void Sounds()
        {
            AudioMixer mixer = new AudioMixer { name = "MainMixer" };
            AudioMixerGroup gui = new AudioMixerGroup(mixer, "GUI"), env = new AudioMixerGroup(mixer, "Env"), animal = new AudioMixerGroup(mixer, "Animal");
            GameObject voice = Prefab(Go("AnimalVoice"));
            GameObject go = Go("SoundController");
            Add<SoundController>(go, "GuiMixer", gui, "EnvMixer", env, "AnimalMixer", animal, "mainMixer", mixer,
                "GuiSource", Source(Go("GuiSource", go.transform), gui), "EnvSource", Source(Go("EnvSource", go.transform), env, true),
                "EnvNextSource", Source(Go("EnvNextSource", go.transform), env, true), "AnimalSource", Source(Go("AnimalSource", go.transform), animal),
                "audioSourceWithBlendPrefab", Add<AudioSourceWithBlend>(voice, "mainSource", Source(voice, animal), "otherSource", Source(voice, animal),
                    "outPutMixer", animal),
                "multiSourceWithBlendPrefab", Prefab(Go("AnimalVoices")).AddComponent<AudioMultiSourceWithBlend>(), "clickSound", Sound("Click", 0.2f));
        }

        static Text Label(string name, Transform parent, string text)
        {
            Text label = Ui(name, parent).AddComponent<Text>();
            label.text = text;
            return label;
        }

        static Image Icon(string name, Transform parent, Sprite sprite = null)
        {
            Image image = Ui(name, parent).AddComponent<Image>();
            image.sprite = sprite;
            return image;
        }

        static Button Btn(string name, Transform parent, string text)
        {
            Button button = Icon(name, parent).gameObject.AddComponent<Button>();
            Label("Text", button.transform, text);
            return button;
        }

        // A popup panel with its Open and Close animations; the buttons in it call the popup's methods.
        static GameObject Panel(string name, Transform parent)
        {
            GameObject go = parent == null ? Prefab(Ui(name, null)) : Ui(name, parent);
            go.AddComponent<Image>();
            Clips(go, 0.3f, "Open", "Close");
            return go;
        }

        static PopUp Note(string name, string text)
        {
            GameObject go = Panel(name, null);
            Label("Message", go.transform, text);
            return go.AddComponent<PopUp>();
        }

        static DefaultPopUp Dialog(string name)
        {
            GameObject go = Panel(name, null);
            return Add<DefaultPopUp>(go, "contentText", Label("Content", go.transform, string.Empty));
        }

        internal static void PopUps()
        {
            GameObject root = Ui("PopUpController", null);
            FadePlane fade = Fade(Ui("FadePanel", root.transform));
            GameObject check = Panel("ParrentProtection", root.transform);
            ParentProtectionPopUp parents = Add<ParentProtectionPopUp>(check, "hintTextField", Label("Hint", check.transform, string.Empty));
            Transform o = Panel("OptionPopUp", root.transform).transform;
            Sprite on = Art("On"), off = Art("Off");
            Slider tapFreeze = Ui("TapFreeze", o).AddComponent<Slider>();
            OptionPopUp options = Add<OptionPopUp>(o.gameObject, "musicBtn", Icon("MusicBtn", o, on), "soundBtn", Icon("SoundBtn", o, on), "autoPlayBtn", Icon("AutoPlayBtn", o, on),
                "lockedPause", Icon("LockedPauseBtn", o, off), "tapFreeze", tapFreeze, "onSprite", on, "offSprite", off,
                "arrowPickBack", (RectTransform)Icon("ArrowPickBack", o).transform);
            tapFreeze.onValueChanged.AddPersistentListener(options, "OnTapFreezeSlider");
            Transform r = Panel("PuzzleRewardPopUp", null).transform;
            r.gameObject.AddComponent<GraphicRaycaster>();
            PuzzleRewardPopUp reward = Add<PuzzleRewardPopUp>(r.gameObject, "adsAwailableColor", Color.white, "adsUnawailableColor", Color.gray,
                "freeBtn", Btn("FreeBtn", r, string.Empty), "shareBtn", Btn("ShareBtn", r, string.Empty),
                "fullGameText", Btn("FullGameBtn", r, string.Empty).GetComponentInChildren<Text>(),
                "levelText", Btn("LevelBtn", r, string.Empty).GetComponentInChildren<Text>(), "restoreBtn", Btn("RestoreBtn", r, "Restore"));
            DefaultPopUp dialog = Dialog("DefaultPopUp");
            PopUp[] prefabs = { reward, Note("ErrorPopUp", "Something went wrong. Try again later."), Note("CollectPopUp", "New puzzle pieces!"), Dialog("Transaction"), dialog };
            Add<PopUpController>(root, "PopUpPrefabs", prefabs, "defaultPopUpPrefab", dialog, "fadePanel", fade, "scenePopUps", new PopUp[] { parents, options });
        }

        // The debug objects of a menu: hidden at start by DebugEnabler; the debug buttons write into these texts.
        static Transform DebugPanel(Transform menu, params string[] texts)
        {
            GameObject panel = Ui("Debug", menu);
            panel.AddComponent<DebugEnabler>();
            foreach (string text in texts)
                Label(text, panel.transform, string.Empty);
            return panel.transform;
        }

        internal static void Gui()
        {
            EventSystem events = Go("EventSystem").AddComponent<EventSystem>();
            GameObject gui = Ui("GUIController", null);
            IdlePlay autoPlay = Go("AutoPlay", gui.transform).AddComponent<IdlePlay>();
            GameObject main = Ui("MainMenu", gui.transform);
            Add<MainMenu>(main, "menuListID", AbstractMenu.MenuListID.MAIN, "backBtn", Icon("BackBtn", main.transform));
            DebugPanel(main.transform, "RewardOrderText");
            GameObject game = Ui("GameMenu", gui.transform);
            GameObject holder = Ui("CircleHolder", game.transform);
            Image circle = Icon("Circle", holder.transform);
            Add<GameMenu>(game, "menuListID", AbstractMenu.MenuListID.GAME, "backBtn", Icon("BackBtn", game.transform), "circleIndicateHolder", holder,
                "bindCircleForImage", Add<BindCircleForImage>(circle.gameObject, "CircleImage", circle, "start", Color.white, "end", Color.green));
            Btn("ReloadSoundsBtn", DebugPanel(game.transform, "SoundSetText", "OrderText", "SFXText"), "Reload").gameObject.AddComponent<SoundDebugEnabler>();
            main.SetActive(false);
            game.SetActive(false);
            Add<GUIController>(gui, "eventSystem", events, "autoPlay", autoPlay);
        }

        // Puzzle pieces: one for each shape of the four sides (-1 in, 0 flat, 1 out).
        internal static void Puzzles()
        {
            Material material = Mat("Puzzle", null, "Kids/Puzzle");
            ParticleSystem sparks = Prefab(Go("UncoverParticles")).AddComponent<ParticleSystem>();
            AnimationCurve spin = new AnimationCurve(new Keyframe(0f, 0f), new Keyframe(1f, 360f));
            PuzzlePart[] parts = new PuzzlePart[81];
            for (int i = 0; i < parts.Length; i++)
            {
                PuzzlePart.PuzzleSides s = new PuzzlePart.PuzzleSides { left = i % 3 - 1, bottom = i / 3 % 3 - 1, up = i / 9 % 3 - 1, right = i / 27 - 1 };
                GameObject go = Prefab(Go("PuzzlePart L" + s.left + " B" + s.bottom + " U" + s.up + " R" + s.right));
                Build.Mesh(go, material);
                parts[i] = Add<PuzzlePart>(go, "_puzzleSides", s, "unlockRotateCurve", spin, "uncoverParticleSystemPrefab", sparks);
            }
            Add<PuzzleLevel>(Go("PuzzleLevel"), "puzzlePartPrefabs", parts, "puzzleShader", Shader.Find("Kids/Puzzle"),
                "puzzleBlowUpShader", Shader.Find("Kids/PuzzleBlowUp"), "puzzleUncoverShader", Shader.Find("Kids/PuzzleUncover"));
        }
    }
}
