using UnityEngine;
using UnityEngine.UI;

namespace Host.Scenes
{
    // The boot scene's networking parts: the network manager's wiring and the lobby manager, the join prompts, the
    // connection retry, the create-game prompt, the online/offline markers, the tutorial prompt and the game modes.
    public static partial class Boot
    {
        static partial void BuildNetworking()
        {
            NetworkManager.gameObject.AddComponent<LobbyManager>();
            Host.Build.Set(NetworkManager, "connectingPanel", Host.Build.Get<GameObject[]>(ConnectionOverlay, "panels")[0]);

            // The prompts find their controller with GetComponentInParent, so they are its children.
            GameObject prompts = Host.Build.Object("JoinGamePromptController");
            Host.Build.Add<JoinGamePromptController>(prompts,
                ("startPrompt", JoinPrompt(prompts, "StartPrompt", "SideMessage", null)),
                ("deathPrompt", JoinPrompt(prompts, "DeathPrompt", "SideMessage", (MenuMatchOverMP)MenuComponents[MenuType.MP_MATCH_OVER])),
                ("bottomPrompt", JoinPrompt(prompts, "BottomPrompt", "BottomMessage", null)));
            Taps.Layer(prompts, (int)Layer.Prompts, false);

            // The retry button is on the menus that play online; the no-connection prompt shows until the first connection.
            foreach (MenuType type in new[] { MenuType.START, MenuType.FRIENDS })
            {
                GameObject retry = Host.Build.Object("PhotonConnectButton", Menus[type]);
                retry.AddComponent<Button>().onClick.AddListener(Host.Build.Add<PhotonConnectButton>(retry,
                    ("connectivityPrompt", Host.Build.Object("ConnectivityPrompt", retry)), ("connectingPrompt", Host.Build.Object("ConnectingPrompt", retry, false))).OnClick);
            }

            // Single-player play is offline; the start, join and online menus go back online.
            Menus[MenuType.SP_LEVEL_SELECT].AddComponent<OfflineMode>();
            foreach (MenuType type in new[] { MenuType.START, MenuType.FRIENDS, MenuType.MP_JOIN })
            {
                Menus[type].AddComponent<OnlineMode>();
            }
            Host.Build.Object("OnlineOnly", Menus[MenuType.MP_MATCH_OVER]).AddComponent<DestroyInOfflineMode>();

            // The create-game prompt: the game's name (an empty one draws a random name), public or private, launch.
            GameObject create = Host.Build.Object("CreateGamePrompt", Menus[MenuType.FRIENDS]);
            Toggle publicToggle = Host.Build.Object("PublicToggle", create).AddComponent<Toggle>();
            CreateGamePrompt createPrompt = Host.Build.Add<CreateGamePrompt>(create, ("promptText", Host.Build.Label(create, "Prompt")),
                ("publicPrivateToggle", publicToggle), ("privateGameMessage", Host.Build.Object("PrivateGameMessage", create, false)),
                ("capacityDropDown", Host.Build.Object("Capacity", create).AddComponent<Dropdown>()),
                ("killsDropDown", Host.Build.Object("Kills", create).AddComponent<Dropdown>()));
            publicToggle.onValueChanged.AddListener(createPrompt.SetPublicPrivate);
            Host.Build.Object("GameName", create).AddComponent<InputField>().onEndEdit.AddListener(createPrompt.SetGameName);
            Tap(create, "Launch", createPrompt.Launch);

            GameObject tutorial = Host.Build.Object("TutorialPrompt", Menus[MenuType.START]);
            Host.Build.Add<DestroyIfDoneTutorial>(tutorial);
            TutBut tutBut = Host.Build.Add<TutBut>(tutorial, ("perkPrompt", Persistent.parent.GetComponentInChildren<PerkPrompt>(true)),
                ("matchmakingPanel", MatchmakingPanel));
            Tap(tutorial, "PlayTutorial", () => tutBut.OnPressed(true));
            Tap(tutorial, "SkipTutorial", () => tutBut.OnPressed(false));

            // The start menu's button that opens the matchmaking panel, and the panel's game modes and close button.
            Tap(Menus[MenuType.START], "MatchmakingButton", () => MenusManager.Instance().OpenMatchmakingMenu());
            Tap(MatchmakingPanel, "Close", () => MatchmakingPanel.SetActive(false));
            GameObject solos = Host.Build.Object("SolosButton", MatchmakingPanel);
            solos.AddComponent<Button>().onClick.AddListener(() => GameModeSelect.Instance().SelectGameMode((int)GameType.SOLO));
            solos.AddComponent<SolosButton>();
            Tap(MatchmakingPanel, "DuosButton", () => GameModeSelect.Instance().SelectGameMode((int)GameType.DUO));
            Tap(MatchmakingPanel, "SquadsButton", () => GameModeSelect.Instance().SelectGameMode((int)GameType.SQUAD));
            Taps.Layer(MatchmakingPanel, (int)Layer.Panel);
        }

        // A join prompt whose animator slides it on with "NewGame" and off with "Reset" (the slide-off ends in End).
        static JoinGamePrompt JoinPrompt(GameObject parent, string name, string style, MenuMatchOverMP deathMenu)
        {
            GameObject go = Host.Build.Object(name, parent);
            RuntimeAnimatorController controller = new RuntimeAnimatorController();
            // The join button is on screen while the prompt is slid on.
            controller.State(style + "_Idle", 0f).Active(0f, "JoinButton", false);
            controller.State(style + "_SlideOn", 0.5f).Active(0f, "JoinButton", true);
            controller.State(style + "_SlideOff", 0.5f, style + "_Idle").Event(0.5f, "End").Active(0f, "JoinButton", false);
            controller.OnTrigger(null, "QuickClear", style + "_Idle").OnTrigger(null, "NewGame", style + "_SlideOn")
                .OnTrigger(style + "_SlideOn", "Reset", style + "_SlideOff");
            Animator animator = go.AddComponent<Animator>();
            animator.runtimeAnimatorController = controller;
            Text message = Host.Build.Label(go, "Message");
            message.gameObject.AddComponent<Outline>();
            GameObject join = Host.Build.Object("JoinButton", go);
            JoinGamePrompt prompt = Host.Build.Add<JoinGamePrompt>(go, ("deathMenu", deathMenu), ("animator", animator),
                ("playerName", Host.Build.Label(go, "PlayerName")), ("messageText", message), ("hideObjs", new GameObject[0]),
                ("buttonImage", join.AddComponent<Image>()), ("iconImage", Host.Build.Object("Icon", go).AddComponent<Image>()));
            join.AddComponent<Button>().onClick.AddListener(prompt.Join);
            return prompt;
        }
    }
}
