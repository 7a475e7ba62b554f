using System.Collections.Generic;
using UnityEngine;
using UnityEngine.EventSystems;
using UnityEngine.UI;
using Make = Host.Build;

namespace Host.Scenes
{
    // The boot scene's core: the managers, the seven menus, the transition and title animations, the intro panels,
    // the shared windows and the settings screen.
    public static partial class Boot
    {
        static partial void BuildCore()
        {
            // A fresh start of the player reads the saved state again (the statics outlive a boot in one process).
            GameController.Load();

            // Managers that keep themselves across scene loads; those that destroy a duplicate get their own object.
            NetworkManager = Make.Add<NetworkManagerTorrinex>(Make.Object("NetworkManager"));
            Make.Add<ObjectPoolManager>(Make.Object("ObjectPoolManager"), ("dontDestroyOnLoad", true));
            Make.Add<ColliderDictionaryManager>(Make.Object("ColliderDictionaryManager"), ("dontDestroyOnLoad", true));
            Make.Add<PersistentAudioListener>(Make.Object("AudioListener"));
            Make.Add<DebugWindow>(Make.Object("DebugWindow"));
            GameObject managers = Make.Object("Managers");
            AudioSource music = Make.Object("MenuMusic", managers).AddComponent<AudioSource>();
            music.volume = 0.3f;
            Make.Add<SoundManager>(managers,
                ("soundDict", new List<SoundManager.GameSoundEntry>()),
                ("audioSource2D", Make.Object("Audio2D", managers).AddComponent<AudioSource>()),
                ("menuMusic", music),
                ("music", new AudioClip()),
                ("wind", new AudioClip()),
                ("attenuationFalloffStart", 10f),
                ("attenuationFalloffEnd", 30f),
                ("attenuationFalloffCurve", new AnimationCurve(new Keyframe(0f, 1f), new Keyframe(1f, 0f))));
            Make.Add<AdController>(managers);
            Make.Add<AnalyticsManager>(managers);
            Make.Add<CaptureManager>(managers);
            // The effects that hits call for (art blank): the blunt melee impact and the short laser projectile.
            Make.Add<EffectsManager>(managers, ("dontDestroyOnLoad", true), ("effectPrefabs", new[]
            {
                new EffectsManager.EffectPrefab { type = E_EFFECTTYPE.MELEE_IMP_BLUNT, prefab = Asset("BluntImpact", () =>
                    Make.Add<ImpactEffect>(Make.Object("BluntImpact"), ("pooled", true)).gameObject) },
                new EffectsManager.EffectPrefab { type = E_EFFECTTYPE.PROJECTILE_LASERSHORT, prefab = Asset("LaserShort", () =>
                    Make.Add<Projectile>(Make.Object("LaserShort")).gameObject) },
            }));
            Make.Add<QualityControl>(managers, ("qualityPresets", new[]
            {
                new QualityControl.QualityPreset { name = "Low", lowQualityCanopies = true, lowQualityShaders = true, noShadows = true },
                new QualityControl.QualityPreset { name = "Medium", lowQualityCanopies = true },
                new QualityControl.QualityPreset { name = "High" },
            }));
            GameObject ar = Make.Object("ArSupport");
            ArSupport = Make.Add<ArSupportWrapper>(ar,
                ("arKitManager", Make.Object("ARKitManager", ar, false)),
                ("arCoreManager", Make.Object("ARCoreManager", ar, false)),
                ("arModeButton", Make.Object("ArModeButton", ar, false)));
            GameObject arena = Make.Object("MenuArena");
            Make.Add<MenuArena>(arena);
            Make.Object("Arena", arena);

            // MenusManager's object keeps itself; its children are the persistent root and the shared UI.
            GameObject root = Make.Object("MenusManager");
            Persistent = Make.Object("Persistent", root).transform;
            UI = Make.Object("UI", root).transform;
            Camera camera = Make.Object("MenuCamera", root).AddComponent<Camera>();
            camera.gameObject.tag = "MainCamera";
            GameObject light = Make.Object("MenuLight", root);
            light.AddComponent<Light>();
            GameObject events = Make.Object("EventSystem", Persistent);
            Make.Add<EventSystem>(events);
            Make.Add<DragThreshholdSetter>(events);

            Menu[] menus =
            {
                AddMenu<MenuStart>(MenuType.START, "StartMenu"),
                AddMenu<MenuCharacter>(MenuType.CHARACTER, "CharacterMenu"),
                AddMenu<MenuJoin>(MenuType.FRIENDS, "JoinMenu"),
                AddMenu<MenuLevelSelectSP>(MenuType.SP_LEVEL_SELECT, "LevelSelectSPMenu"),
                AddMenu<MenuLevelSelectMP>(MenuType.MP_JOIN, "LevelSelectMPMenu"),
                AddMenu<MenuMatchOverMP>(MenuType.MP_MATCH_OVER, "MatchOverMenu"),
                AddMenu<MenuArSetup>(MenuType.AR_SETUP, "ArSetupMenu"),
            };
            // The matchmaking panel opens over the start menu and closes with it when a match starts.
            MatchmakingPanel = Make.Object("MatchmakingPanel", Menus[MenuType.START], false);
            Make.Add<TipsManager>(MatchmakingPanel, ("animator", Animated(MatchmakingPanel, "TipIdle", "Reset", "Fade")),
                ("tipsText", Make.Label(MatchmakingPanel, "Tip")));
            Make.Add<MenusManager>(root, ("menuCamera", camera), ("menus", menus), ("menuLight", light),
                ("matchmakingPanelObj", MatchmakingPanel));

            GameObject transition = Make.Object("MenuTransition");
            Animator transitionAnimator = transition.AddComponent<Animator>();
            RuntimeAnimatorController transitionController = new RuntimeAnimatorController();
            transitionController.State("Idle", 0f);
            transitionController.State("Transition", 1f, "Idle").Event(0.5f, "OpenNewMenu");
            transitionController.OnTrigger(null, "go", "Transition");
            transitionAnimator.runtimeAnimatorController = transitionController;
            Make.Add<MenuTransition>(transition);

            BuildWindows();
            BuildStartMenu();
            BuildSettings();

            // The menus the start menu leads to have a button back to it; the character menu shows the menu arena too.
            foreach (MenuType type in new[] { MenuType.CHARACTER, MenuType.FRIENDS, MenuType.SP_LEVEL_SELECT, MenuType.MP_JOIN })
            {
                SwitchButton(Menus[type], MenuType.START);
            }
            Make.Add<ShowMenuArena>(Menus[MenuType.CHARACTER]);
        }

        // A Menu on its own root object (Menu keeps it across scene loads) with its closed menuObj as a child.
        static T AddMenu<T>(MenuType type, string name) where T : Menu
        {
            GameObject menuObj = Make.Object(name, Make.Object(typeof(T).Name), false);
            T menu = Make.Add<T>(menuObj.transform.parent.gameObject, ("menuType", type), ("menuObj", menuObj));
            Menus[type] = menuObj;
            MenuComponents[type] = menu;
            return menu;
        }

        static CanvasGroup alertGroup;

        static void BuildWindows()
        {
            GameObject alert = Make.Object("AlertWindow", UI);
            GameObject alertFrame = Make.Object("Window", alert, false);
            alertGroup = alertFrame.AddComponent<CanvasGroup>();
            Make.Add<AlertWindow>(alert, ("window", alertFrame), ("text", Make.Label(alertFrame, "Message")), ("titleText", Make.Label(alertFrame, "Title")));

            GameObject info = Make.Object("InfoBanner", UI);
            Animation infoAnim = info.AddComponent<Animation>();
            infoAnim.playAutomatically = false;
            infoAnim.AddClip(new AnimationClipData("InfoShow", 2f));
            Make.Add<InfoAnimController>(info, ("anim", infoAnim), ("text", Make.Label(info, "Text")));

            GameObject confirm = Make.Object("ConfirmationWindow", UI);
            GameObject confirmFrame = Make.Object("Window", confirm, false);
            Tap(confirmFrame, "OK", Make.Add<ConfirmationWindow>(confirm, ("window", confirmFrame), ("text", Make.Label(confirmFrame, "Message"))).Close);
            Taps.Layer(confirmFrame, (int)Layer.Window);

            GameObject overlay = Make.Object("ConnectionOverlay", UI);
            ConnectionOverlay = Make.Add<ConnectionOverlay>(overlay, ("panels", new[] { Make.Object("Connecting", overlay, false) }));

            // The intro panels: the panel buttons call DismissPanel, whose slide-out ends by moving to the next panel; the
            // fade-out hides them.
            GameObject panels = Make.Object("TutorialPanels", UI);
            Animation panelsAnim = panels.AddComponent<Animation>();
            panelsAnim.playAutomatically = false;
            panelsAnim.AddClip(new AnimationClipData("TutorialPanelsFadeIn", 0.5f));
            panelsAnim.AddClip(new AnimationClipData("TutorialPanelIn", 0.3f));
            panelsAnim.AddClip(new AnimationClipData("TutorialPanelOut", 0.3f).Event(0.3f, "NextPanel"));
            AnimationClipData fadeOut = new AnimationClipData("TutorialPanelsFadeOut", 0.5f);
            panelsAnim.AddClip(fadeOut);
            GameObject[] pages = new GameObject[3];
            TutorialPanels tutorialPanels = panels.AddComponent<TutorialPanels>();
            for (int i = 0; i < pages.Length; i++)
            {
                pages[i] = Tap(panels, "Panel" + (i + 1), tutorialPanels.DismissPanel, false);
                fadeOut.Active(0.5f, pages[i].name, false);
                Taps.Layer(pages[i], (int)Layer.Intro);
            }
            Make.Set(tutorialPanels, "tutorialPanels", pages);
        }

        static void BuildStartMenu()
        {
            GameObject start = Menus[MenuType.START];
            StartMenu = (MenuStart)MenuComponents[MenuType.START];
            Make.Set(StartMenu, "spendNotification", Make.Object("SpendNotification", start, false));
            Make.Add<ShowMenuArena>(start);
            Make.Add<QuitBack>(start);
            // The AR setup opens through the AR mode button, which is hidden on a device without AR (Boot.Ar.cs).
            foreach (MenuType type in new[] { MenuType.CHARACTER, MenuType.FRIENDS, MenuType.SP_LEVEL_SELECT, MenuType.MP_JOIN })
            {
                SwitchButton(start, type);
            }

            // The rate-us prompt counts the launch when the title animation first activates it.
            GameObject rate = Make.Object("RateUsPrompt", UI, false);
            GameObject ratePrompt = Make.Object("Prompt", rate, false);
            RateUsPrompt rateUs = Make.Add<RateUsPrompt>(rate, ("appStoreLinkAnd", "https://store.example/app"), ("prompt", ratePrompt));
            Make.Label(ratePrompt, "Label").text = "Rate us?";
            Tap(ratePrompt, "Yes", rateUs.PressedYes);
            Tap(ratePrompt, "No", rateUs.PressedNo);
            Taps.Layer(ratePrompt, (int)Layer.RateUs);

            // The title plays each time the start menu opens; its clip's events call the TitleAnim methods.
            GameObject title = Make.Object("Title", start);
            Animation titleAnim = title.AddComponent<Animation>();
            titleAnim.AddClip(new AnimationClipData("TitleAnim", 2.5f)
                .Event(0.3f, "PlayMusic").Event(0.8f, "ShotgunBang").Event(1.2f, "RoarAudio")
                .Event(1.8f, "AlertWindowOn").Event(2f, "RateUsPrompt").Event(2.5f, "DoStartStuff"));
            GameObject update = Make.Object("UpdateWindow", UI, false);
            Make.Add<TitleAnim>(title, ("startMenu", StartMenu), ("ratePrompt", rate),
                ("alertWindow", alertGroup), ("updateWindow", update.AddComponent<CanvasGroup>()));
        }

        // The settings screen, opened from the start menu's settings button: its main frame's buttons, the info and help
        // pages that open in its place, and the dismiss button that closes one level at a time.
        static void BuildSettings()
        {
            GameObject settings = Make.Object("Settings", UI);
            GameObject bg = Make.Object("SettingsBG", settings, false);
            GameObject frame = Make.Object("MainFrame", bg);
            GameObject info = Make.Object("Info", bg, false);
            GameObject help = Make.Object("Help", bg, false);
            Taps.Layer(bg, (int)Layer.Settings);
            // The info and help buttons open their page in place of the main frame, as the scene wires them.
            foreach (GameObject page in new[] { info, help })
            {
                Tap(frame, page.name + "Button", () => { Settings.MenuForward(); page.SetActive(true); frame.SetActive(false); });
            }
            GameObject slider = Make.Object("MotionSmoothing", frame);
            slider.AddComponent<Slider>();
            MotionSmoothing smoothing = slider.AddComponent<MotionSmoothing>();
            slider.GetComponent<Slider>().onValueChanged.AddListener(smoothing.OnValueChange);
            GameObject support = Make.Object("Support", frame);
            support.AddComponent<Button>().onClick.AddListener(Make.Add<Emailer>(support, ("subject", "Support"), ("body", "")).SendEmail);
            Settings = Make.Add<SettingsMenu>(settings, ("settingsBG", bg), ("info", info), ("help", help), ("mainFrame", frame),
                ("soundToggleAnim", Toggle(frame, "Sound", () => Settings.ToggleSound())),
                ("hapticsToggleAnim", Toggle(frame, "Haptics", () => Settings.ToggleHaptics())),
                ("aimAssistToggleAnim", Toggle(frame, "AimAssist", () => Settings.ToggleAimAssist())),
                ("inviteToggleAnim", Toggle(frame, "Invites", () => Settings.ToggleInvites())),
                ("noAdButton", Tap(frame, "NoAdsButton", () => Purchaser.Instance().BuyNoAds())));
            Tap(frame, "Privacy", Settings.ShowPrivacyPolicy);
            Tap(frame, "Terms", Settings.ShowTOS);
            Tap(frame, "Restore", Settings.RestorePurchases);
            Tap(bg, "Dismiss", Settings.Dismiss);
            Tap(Menus[MenuType.START], "SettingsButton", Settings.Toggle).GetComponent<Button>().onClick.AddListener(Settings.CheckNoAds);
        }

        // A slide toggle that a tap flips; it starts on, and its slides show "on" or "off".
        static Animation Toggle(GameObject parent, string name, UnityEngine.Events.UnityAction flip)
        {
            GameObject toggle = Tap(parent, name + "Toggle", flip);
            Make.Label(toggle, "On").text = "on";
            Text off = Make.Label(toggle, "Off");
            off.text = "off";
            off.gameObject.SetActive(false);
            Animation anim = toggle.AddComponent<Animation>();
            anim.playAutomatically = false;
            anim.AddClip(new AnimationClipData("toggleSlideOff", 0.2f).Active(0.2f, "On", false).Active(0.2f, "Off", true));
            anim.AddClip(new AnimationClipData("toggleSlideOn", 0.2f).Active(0.2f, "Off", false).Active(0.2f, "On", true));
            return anim;
        }

        // A menu button named after its target menu, so `press CHARACTER` taps it.
        static void SwitchButton(GameObject parent, MenuType target)
        {
            GameObject go = Make.Object(target.ToString(), parent);
            go.AddComponent<Button>().onClick.AddListener(Make.Add<MenuSwitchButton>(go, ("menuType", target)).OnClick);
        }

        // An Animator whose default state goes on each trigger to a state of that name, then back.
        static Animator Animated(GameObject go, string idle, params string[] triggers)
        {
            RuntimeAnimatorController controller = new RuntimeAnimatorController();
            controller.State(idle, 0f);
            foreach (string trigger in triggers)
            {
                controller.State(trigger, 0.5f, idle);
                controller.OnTrigger(null, trigger, trigger);
            }
            Animator animator = go.AddComponent<Animator>();
            animator.runtimeAnimatorController = controller;
            return animator;
        }
    }
}
