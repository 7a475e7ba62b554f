/*
 * Builds the economy half of the boot scene in code, creating objects and components and filling
 * their fields. BuildEconomy first calls BuildCatalogue. BuildCatalogue reads a JSON catalogue
 * into the static catalogue field, registers head, clothing, weapon, body and pickup prefabs as
 * assets, and adds a PrefabFactory that holds them. BuildEconomy then lays out the currency
 * counters, store, social links, timers, missions, reward box, crates, difficulty and mode choice,
 * perk prompt, pickers and soldier stand. Along the way it hands each component the objects and
 * other components it refers to. The small helpers Tap, Rect, Locked and BuildPicker give every
 * button and panel the same shape and click wiring.
 */
using System;
using System.IO;
using System.Linq;
using System.Text.Json;
using UnityEngine;
using UnityEngine.Events;
using UnityEngine.UI;
using UnityEditor.Events;
using B = Host.Build;

namespace Host.Scenes
{
    // The boot scene's economy: PrefabFactory and its catalogue (Data/catalogue.json), currency, missions, trophies,
    // the free reward box, costume crates, the match-start perk, difficulty and game-mode choice, the store, the
    // character and clothing pickers, the soldier stand and the social prizes.
    public static partial class Boot
    {
        static partial void BuildEconomy()
        {
            // This must run first: the catalogue field it fills is read below when the character
            // wheel gets its prize head.
            BuildCatalogue();
            // These are dictionary lookups into menus built elsewhere in the boot; a missing key
            // throws, so those menus must already exist.
            GameObject character = Menus[MenuType.CHARACTER];
            GameObject start = Menus[MenuType.START];
            MenuCharacter menuCharacter = (MenuCharacter)MenuComponents[MenuType.CHARACTER];
            MenuMatchOverMP deathMenu = (MenuMatchOverMP)MenuComponents[MenuType.MP_MATCH_OVER];

            // Currency: the counters, the flying coin and gem templates, and where they fly from and to.
            GameObject currency = B.Object("CurrencyUI");
            // The currency canvas is also handed to the perk prompt and the character picker,
            // which hide or show it.
            GameObject canvas = B.Object("Canvas", currency);
            // The coin and gem dinger templates are created inactive. Their origin is passed as a
            // one-element array because the field takes several origins.
            CurrencyUI currencyUI = B.Add<CurrencyUI>(currency, ("coinsText", B.Label(canvas, "Coins")), ("gemsText", B.Label(canvas, "Gems")),
                ("canvas", canvas), ("coinDingerObj", B.Add<CoinDinger>(B.Object("CoinDinger", canvas, false))),
                ("gemDingerObj", B.Add<CoinDinger>(B.Object("GemDinger", canvas, false))), ("coinDingerTarget", Rect(canvas, "CoinTarget")),
                ("gemDingerTarget", Rect(canvas, "GemTarget")), ("dingerOrigin", new[] { Rect(canvas, "DingerOrigin") }),
                ("startMenuUI", StartMenu));

            // Character and Instagram prizes, the store.
            GameObject wheel = B.Object("CharacterWheel", Persistent);
            // The Instagram prize head id comes from the freshly loaded catalogue, so it is null
            // if the JSON omits it.
            CharacterWheel characterWheel = B.Add<CharacterWheel>(wheel, ("wheel", B.Object("Wheel", wheel).transform), ("instaPrizeHeadId", catalogue.InstaPrizeHead));
            GameObject purchaserGo = B.Object("Purchaser");
            // The store canvas starts hidden; Purchaser shows it through ShowCanvas or ShowCoins.
            GameObject store = B.Object("Store", purchaserGo, false);
            // Two labels feed noAdsHeroPrice, one in the store list and one in the offer window,
            // so both show the same price.
            Purchaser purchaser = B.Add<Purchaser>(purchaserGo, ("coins1Text", B.Label(store, "GemsPackPrice")), ("beastPackPrice", B.Label(store, "BeastPackPrice")),
                ("heroPackPrice", B.Label(store, "SurvivorPackPrice")), ("noAdsPrice", B.Label(store, "NoAdsPrice")),
                ("noAdsHeroPrice", new[] { B.Label(store, "NoAdsHeroPrice"), B.Label(store, "OfferPrice") }),
                ("noAdsHeroStoreButton", B.Object("NoAdsHeroButton", store)), ("noAdsHeroOfferWindow", B.Object("NoAdsHeroOffer", store, false)),
                ("noAdsStoreButton", B.Object("NoAdsButton", store)), ("diamondMemPriceMonthly", B.Label(store, "DiamondMonthly")),
                ("diamondMemPriceYearly", B.Label(store, "DiamondYearly")), ("diamondWindow", B.Object("DiamondWindow", store, false)),
                ("diamondCoinsWindow", B.Object("DiamondCoinsWindow", store, false)), ("canvas", store), ("coinGroup", B.Object("CoinGroup", store, false)),
                ("settingsMenu", Settings), ("characterWheel", characterWheel));
            // Each Tap creates the named button under the store canvas and binds the purchase call
            // directly to that Purchaser instance.
            Tap(store, "Dismiss", purchaser.Dismiss);
            Tap(store, "GemsPack", purchaser.BuyGemsPack);
            Tap(store, "BeastPack", purchaser.BuyBeastPack);
            Tap(store, "SurvivorPack", purchaser.BuySurvivorPack);
            Tap(store, "DiamondMembership", purchaser.BuySubscription);
            // These two buttons were made as plain objects for Purchaser's fields above, so they
            // get their Button and click listener here instead of through Tap.
            purchaser.noAdsHeroStoreButton.AddComponent<Button>().onClick.AddListener(purchaser.BuyNoAdsAndHeroPack);
            purchaser.noAdsStoreButton.AddComponent<Button>().onClick.AddListener(purchaser.BuyNoAds);
            // The store is put on its own input layer, separate from the generic panels.
            Taps.Layer(store, (int)Layer.Store);
            // A fresh start of the player: the store statics outlive a boot in one process.
            B.Set(purchaser, "m_StoreController", null);
            // Both store handles are cleared; the existing comment gives the reason.
            B.Set(purchaser, "m_StoreExtensionProvider", null);
            // The loot panel button on the currency canvas opens the store's coin view, and
            // CurrencyUI keeps a reference to that button.
            B.Set(currencyUI, "lootPanelButton", Tap(canvas, "LootPanelButton", purchaser.ShowCoins));
            // The character menu reaches the store through its own button, which opens the full
            // store canvas.
            Tap(character, "StoreButton", purchaser.ShowCanvas);

            // The Instagram prize window starts hidden; the character menu's prize button and its
            // Close button toggle it.
            GameObject insta = B.Object("InstagramPrize", UI, false);
            SocialPrize social = B.Add<SocialPrize>(B.Object("SocialPrize", Persistent), ("characterWheel", characterWheel), ("instaWindow", insta),
                ("urlDiscord", "https://discord.example/sample_studio"), ("urlReddit", "https://reddit.example/r/sample_studio"));
            // The settings screen's links to the studio's pages.
            GameObject settingsFrame = B.Get<GameObject>(Settings, "mainFrame");
            Tap(settingsFrame, "Twitter", social.OpenTwitter);
            Tap(settingsFrame, "Facebook", social.OpenFacebook);
            Tap(settingsFrame, "Youtube", social.OpenYoutube);
            Tap(settingsFrame, "Discord", social.OpenDiscord);
            Tap(settingsFrame, "Reddit", social.OpenReddit);
            Tap(settingsFrame, "Instagram", social.OpenInstagram);
            // The follow button looks up the SocialPrize singleton when clicked rather than using
            // the local social reference.
            Tap(insta, "Follow", () => SocialPrize.Instance().OpenInstagramForPrize());
            Tap(insta, "Close", () => insta.SetActive(false));
            Tap(character, "InstagramPrizeButton", () => insta.SetActive(true));
            Taps.Layer(insta, (int)Layer.Panel);

            // Timers, the eight trophy tiers (HARD needs trophy 1, PRO trophy 4) and missions.
            B.Add<TorrinexTimer>(B.Object("TorrinexTimer", Persistent));
            // Eight ascending score thresholds starting at zero, one per trophy tier.
            B.Add<TrophiesManager>(B.Object("TrophiesManager", Persistent), ("trophyScoreReq", new[] { 0, 500, 1500, 3000, 6000, 10000, 15000, 25000 }));
            GameObject missionsGo = B.Object("MissionsManager");
            GameObject prompt = B.Object("NotificationPrompt", missionsGo, false);
            // The notification prompt is created hidden under the missions object and passed in so
            // MissionsManager can show it.
            MissionsManager missions = B.Add<MissionsManager>(missionsGo, ("notificationPrompt", prompt));
            // The reminders prompt: accepting schedules them; either button closes the prompt.
            Tap(prompt, "AcceptReminders", () => { missions.AcceptNotifications(); prompt.SetActive(false); });
            // Declining only hides the prompt and schedules nothing.
            Tap(prompt, "NotNow", () => prompt.SetActive(false));
            Taps.Layer(prompt, (int)Layer.Reminders);
            // Builds the missions panel and its start-menu button under the start menu.
            BuildMissionsUI(start);

            // The free reward box on the start menu; its animation events call DailyPrize.
            GameObject box = B.Object("RewardBox", start);
            // The controller arguments read as state name, length in seconds and optional next
            // state. Landing runs one second into Ready, Ready loops on itself, and Open runs 1.75
            // seconds back to Hidden.
            RuntimeAnimatorController boxController = new RuntimeAnimatorController();
            boxController.State("Hidden", 0f);
            // Landing fires its landing sound at 0.3 s and its bounce sound at 0.6 s, passing 0.5
            // as the event's argument.
            boxController.State("Landing", 1f, "Ready").Event(0.3f, "PlayLandingSound").Event(0.6f, "PlayBounceSound", 0.5f);
            boxController.State("Ready", 1f, "Ready");
            // Open plays its sound at 0.1 s, hides the particles at 1 s and plays the reset sound
            // at 1.7 s, just before its 1.75 s end.
            boxController.State("Open", 1.75f, "Hidden").Event(0.1f, "PlayOpenSound").Event(1f, "PlayHideParticles", 0).Event(1.7f, "PlayResetSound");
            // As the arguments read, the Ready bool set to true moves Hidden to Landing and set to
            // false moves Ready to Hidden. The Open trigger has a null source state, so it enters
            // Open from any state.
            boxController.OnBool("Hidden", "Ready", true, "Landing").OnBool("Ready", "Ready", false, "Hidden").OnTrigger(null, "Open", "Open");
            Animator boxAnim = box.AddComponent<Animator>();
            boxAnim.runtimeAnimatorController = boxController;
            // DailyPrize sits on the same object as the Animator, because animation events are
            // sent to components on the animated object.
            B.Add<DailyPrize>(box, ("hideParticles", new[] { B.Object("HideParticles", box).AddComponent<ParticleSystem>() }),
                ("iconAds", B.Object("IconAds", box)), ("iconNoAds", B.Object("IconNoAds", box, false)));
            // RewardBox is added bare and then filled field by field, so its OpenBox and CheckTime
            // methods can be bound to the buttons Tap creates.
            RewardBox rewardBox = box.AddComponent<RewardBox>();
            // Tap returns the button's GameObject, so GetComponent fetches the Button it added
            // before the field is set.
            B.Set(rewardBox, "prizeButton", Tap(box, "PrizeButton", rewardBox.OpenBox).GetComponent<Button>());
            B.Set(rewardBox, "timeButton", Tap(box, "TimeButton", rewardBox.CheckTime).GetComponent<Button>());
            B.Set(rewardBox, "anim", boxAnim);
            B.Set(rewardBox, "timeAnim", B.Object("Time", box).AddComponent<Animator>());
            B.Set(rewardBox, "availableAnim", B.Object("Available", box).AddComponent<Animator>());
            B.Set(rewardBox, "coinAmount", B.Object("CoinAmount", box).AddComponent<Animator>());
            B.Set(rewardBox, "availableText", B.Object("AvailableText", box));
            B.Set(rewardBox, "timerText", B.Label(box, "Timer"));
            B.Set(rewardBox, "fillTimer", B.Object("FillTimer", box).AddComponent<Image>());
            B.Set(rewardBox, "coinPrizeText", B.Label(box, "CoinPrize"));

            // Costume crates on the character menu: the crate button starts the spin, whose events stop it and open
            // the crate; the loot box's opening state reveals the prize.
            GameObject lootGo = B.Object("LootBox", character, false);
            // The loot box has three states: Closed, Opening (1.5 s, then Opened) and Opened. The
            // Reveal event fires at the very end of Opening.
            RuntimeAnimatorController lootController = new RuntimeAnimatorController();
            lootController.State("Closed", 0f);
            lootController.State("Opening", 1.5f, "Opened").Event(1.5f, "Reveal");
            lootController.State("Opened", 0f);
            // The Open trigger enters Opening from any state.
            lootController.OnTrigger(null, "Open", "Opening");
            Animator lootAnim = lootGo.AddComponent<Animator>();
            lootAnim.runtimeAnimatorController = lootController;
            LootBoxMenuController loot = B.Add<LootBoxMenuController>(lootGo, ("anim", lootAnim), ("prizeParent", B.Object("Prize", lootGo).transform),
                ("prizeText", B.Label(lootGo, "PrizeName")));
            // The close button is wired after LootBoxMenuController exists, since Close is an
            // instance method of it.
            B.Set(loot, "closeButton", Tap(lootGo, "Close", loot.Close));
            Taps.Layer(lootGo, (int)Layer.Panel);
            // The prize panel stays visible on the character menu and holds the spin animation and
            // the crate.
            GameObject prizeGo = B.Object("PrizePanel", character);
            Animation spin = prizeGo.AddComponent<Animation>();
            // The spin must not start on its own; the crate button starts it.
            spin.playAutomatically = false;
            // Over its two seconds the spin clip fires SpinStop at 1.5 s and then DoPrizeCrate at
            // 2 s.
            spin.AddClip(new AnimationClipData("PrizeSpin", 2f).Event(1.5f, "SpinStop").Event(2f, "DoPrizeCrate"));
            GameObject crate = B.Object("Crate", prizeGo);
            Animation crateReady = crate.AddComponent<Animation>();
            // The CrateReady clip is one second long and names itself as the next clip, so it
            // repeats.
            crateReady.AddClip(new AnimationClipData("CrateReady", 1f, "CrateReady"));
            GameObject alert = B.Object("Alert", prizeGo, false);
            // The ray blocker is created hidden under the shared UI root rather than under this
            // panel.
            PrizePanel prizePanel = B.Add<PrizePanel>(prizeGo, ("lootBox", loot), ("anim", crateReady), ("rayBlockers", new[] { B.Object("RayBlocker", UI, false) }),
                ("fill", B.Object("Fill", prizeGo).AddComponent<Image>()), ("sliderCoin", B.Object("SliderCoin", prizeGo)), ("coinNum", B.Label(prizeGo, "CoinNum")),
                ("alert", alert), ("alertNum", B.Label(alert, "AlertNum")), ("lootboxImage", crate.AddComponent<Image>()),
                ("godRays", B.Object("GodRays", prizeGo).AddComponent<Animator>()));
            // One click runs two listeners in order: first OpenPrizeCrate, then the start of the
            // spin.
            Tap(prizeGo, "OpenCrate", prizePanel.OpenPrizeCrate).GetComponent<Button>().onClick.AddListener(() => spin.Play("PrizeSpin"));
            // CurrencyUI is pointed at the prize panel here because the panel did not exist when
            // CurrencyUI was built.
            B.Set(currencyUI, "prizePanel", prizePanel);
            GameObject premium = B.Object("PremiumPrizePanel", character);
            B.Add<PremiumPrizePanel>(premium, ("blueButton", B.Object("Blue", premium).AddComponent<Button>()), ("blueDisabled", B.Object("BlueDisabled", premium, false)),
                ("purpleButton", B.Object("Purple", premium).AddComponent<Button>()), ("purpleDisabled", B.Object("PurpleDisabled", premium, false)));
            B.Set(menuCharacter, "lootBox", loot);
            // The rewarded-video button starts hidden, and the ad controller singleton is looked
            // up at click time.
            B.Set(menuCharacter, "vidButton", Tap(character, "VideoButton", () => AdController.Instance().ShowRewardedVideo(), false));
            B.Set(menuCharacter, "tutorialUpgrades", B.Object("TutorialUpgrades", character, false));
            B.Set(menuCharacter, "DisabledPrize", B.Object("DisabledPrize", character, false));
            B.Set(menuCharacter, "DisabledRare", B.Object("DisabledRare", character, false));
            B.Set(menuCharacter, "DisabledEpic", B.Object("DisabledEpic", character, false));

            // Difficulty and game-mode choice, and the perk offered before a match.
            GameObject difficultyGo = B.Object("DifficultySelect");
            GameObject difficultyCanvas = B.Object("Canvas", difficultyGo, false);
            // The two lock overlays are made by Locked before DifficultySelect stores them, so the
            // loop below can read them back.
            DifficultySelect difficulty = B.Add<DifficultySelect>(difficultyGo, ("canvas", difficultyCanvas), ("deathMenu", deathMenu),
                ("hardLockedButton", Locked(difficultyCanvas, "HardLocked")), ("proLockedButton", Locked(difficultyCanvas, "ProLocked")));
            // The locks are drawn over their buttons; the back button closes the panel.
            foreach (Difficulty d in Enum.GetValues(typeof(Difficulty)))
            {
                // Each iteration gets its own d, so each button passes its own difficulty's
                // integer value.
                GameObject button = Tap(difficultyCanvas, d.ToString(), () => difficulty.SelectDifficulty((int)d));
                B.Label(button, "Label").text = d.ToString();
                // This relies on enum order: every value at or above HARD gets a lock. HARD gets
                // the hard lock and any later value gets the pro lock.
                if (d >= Difficulty.HARD)
                {
                    Taps.Lock(B.Get<GameObject>(difficulty, d == Difficulty.HARD ? "hardLockedButton" : "proLockedButton"), button);
                }
            }
            Tap(difficultyCanvas, "Back", difficulty.Hide);
            Taps.Layer(difficultyCanvas, (int)Layer.Difficulty);
            // The mode selector lives under the persistent root with no fields set.
            GameModeSelect modes = B.Add<GameModeSelect>(B.Object("GameModeSelect", Persistent));
            // The single-player menu's play button: solo, then the difficulty choice.
            Tap(Menus[MenuType.SP_LEVEL_SELECT], "PlaySolo", () => modes.SelectGameMode((int)GameType.SOLO));
            // The perk prompt starts hidden under the shared UI root. Its Center child's
            // RectTransform is added on the child itself, because the name passed to Rect is null.
            GameObject bonus = B.Object("BonusPrompt", UI, false);
            GameObject center = B.Object("Center", bonus);
            PerkPrompt perk = B.Add<PerkPrompt>(B.Object("PerkPrompt", Persistent), ("bonusPrompt", bonus), ("bonusPrompt_centerTransform", Rect(center, null)),
                ("bonusPrompt_weaponParentTransform", Rect(bonus, "WeaponParent")), ("bonusPrompt_scalerTransform", Rect(bonus, "Scaler")),
                ("bonusPrompt_leftLimit", Rect(bonus, "LeftLimit")), ("bonusPrompt_rightLimit", Rect(bonus, "RightLimit")),
                ("bonusPrompt_bottomLimit", Rect(bonus, "BottomLimit")), ("bonusPrompt_topLimit", Rect(bonus, "TopLimit")),
                ("deathMenu", deathMenu), ("currencyCanvas", canvas));
            Tap(bonus, "Gems", perk.PressedGems);
            // Watching the video runs two listeners in order: the ad request and then
            // RewardWithBonusGun.
            Tap(bonus, "WatchVideo", () => AdController.Instance().ShowRewardedVideo()).GetComponent<Button>().onClick.AddListener(perk.RewardWithBonusGun);
            // Declining the perk goes straight to StartGame.
            Tap(bonus, "NoThanks", perk.StartGame);
            Taps.Layer(bonus, (int)Layer.Perk);

            // The pickers and the soldier on the stand. The character picker opens in place of the currency counters, which
            // its entries show again; the head and clothing pickers leave them up.
            BuildPicker<CharacterPanel, CharacterPanelEntry>(character, canvas, "Characters", (entry, panel, proto) =>
            {
                // The listener is persistent, so a copy of the prototype entry keeps its click
                // wiring; a runtime AddListener is not serialized and would be lost on copy.
                UnityEventTools.AddPersistentListener(proto.AddComponent<Button>().onClick, entry.OnButtonPressed);
                B.Set(entry, "bodyModelParent", B.Object("Model", proto).transform);
                B.Set(entry, "characterPanel", panel);
            });
            // A null currency canvas leaves the counters alone when this picker opens or closes.
            BuildPicker<HeadPanel, HeadPanelEntry>(character, null, "Heads", (entry, panel, proto) =>
            {
                UnityEventTools.AddPersistentListener(proto.AddComponent<Button>().onClick, entry.OnButtonPressed);
                B.Set(entry, "headModelParent", B.Object("Model", proto).transform);
                B.Set(entry, "headPanel", panel);
            });
            BuildPicker<ClothingPanel, ClothingPanelEntry>(character, null, "Clothing", (entry, panel, proto) =>
            {
                UnityEventTools.AddPersistentListener(proto.AddComponent<Button>().onClick, entry.OnButtonPressed);
                // The clothing panel is fixed to the head-armour type.
                B.Set(panel, "clothingType", Clothing.Type.HEAD_ARMOR);
                // The remove button is created beside the entry prototype under the viewport, not
                // inside the entry.
                B.Set(panel, "removeButton", B.Add<RemoveButton>(B.Object("RemoveButton", proto.transform.parent)).transform);
                B.Set(entry, "clothingPanel", panel);
                // The lock object was stored on the entry by BuildPicker before this callback ran,
                // so it can be read back here.
                GameObject locked = B.Get<GameObject>(entry, "lockObject");
                B.Object("LockIcon", locked).AddComponent<Image>();
                GameObject middle = B.Object("Middle", proto);
                B.Set(entry, "centerTransform", Rect(middle, "Center"));
                B.Set(entry, "clothingParentTransform", Rect(middle, "ClothingParent"));
                B.Set(entry, "scalerTransform", Rect(middle, "Scaler"));
                // The four limit rects are children of the prototype named after their own fields.
                foreach (string limit in new[] { "leftLimit", "rightLimit", "bottomLimit", "topLimit" })
                {
                    B.Set(entry, limit, Rect(proto, limit));
                }
                B.Set(entry, "rarityBackground", B.Object("RarityBackground", proto).AddComponent<Image>());
                B.Set(entry, "rarityForeground", B.Object("RarityForeground", proto).AddComponent<Image>());
                // Three rarity colours, in the order white, green, blue.
                B.Set(entry, "rarityColors", new[] { Color.white, Color.green, Color.blue });
                // Five hidden badge objects sit under the lock object, each stored in the entry
                // field of the same name.
                foreach (string badge in new[] { "locked_facebook", "locked_twitter", "locked_rate", "locked_youtube", "locked_share" })
                {
                    B.Set(entry, badge, B.Object(badge, locked, false));
                }
                B.Set(entry, "border", B.Object("Border", proto));
            });
            GameObject stand = B.Object("SoldierStand");
            // The stand gets only a body parent transform for the soldier model.
            B.Add<SoldierStand>(stand, ("bodyParent", B.Object("BodyParent", stand).transform));
        }

        // The missions panel, opened from the start menu: three slots, one per mission slot.
        static void BuildMissionsUI(GameObject start)
        {
            // The panel starts hidden; the start menu's missions button shows it.
            GameObject panel = B.Object("Missions", start, false);
            Taps.Layer(panel, (int)Layer.Panel);
            Tap(start, "MissionsButton", () => panel.SetActive(true));
            Tap(panel, "Close", () => panel.SetActive(false));
            // Exactly three slots; each one learns its own index through the slot field.
            MissionSlot[] slots = new MissionSlot[3];
            for (int i = 0; i < slots.Length; i++)
            {
                GameObject go = B.Object("MissionSlot" + i, panel);
                slots[i] = B.Add<MissionSlot>(go, ("slot", i), ("description", B.Label(go, "Description")), ("progress", B.Label(go, "Progress")),
                    ("progressFill", B.Object("ProgressFill", go).AddComponent<Image>()), ("reward", B.Label(go, "Reward")),
                    ("coinIcon", B.Object("CoinIcon", go)), ("gemIcon", B.Object("GemIcon", go)), ("timer", B.Label(go, "Timer")),
                    ("claimedMark", B.Object("Claimed", go)));
                // Accept and Claim are bound to the slot instance created in this iteration, not
                // through a captured loop index.
                B.Set(slots[i], "acceptButton", Tap(go, "Accept", slots[i].Accept));
                B.Set(slots[i], "claimButton", Tap(go, "Claim", slots[i].Claim));
            }
            // MissionsUI receives the three slots in index order.
            B.Add<MissionsUI>(panel, ("missions", slots));
        }

        // A scrolling picker panel on the character menu with its (inactive) entry prototype; the menu's button named
        // after it opens it, hiding the currency counters if given, and its dismiss button closes it.
        static void BuildPicker<TPanel, TEntry>(GameObject menu, GameObject currencyCanvas, string name, Action<TEntry, TPanel, GameObject> wire)
            where TPanel : MonoBehaviour where TEntry : MonoBehaviour
        {
            // The panel starts hidden. The viewport's RectTransform serves as both the entries'
            // parent and the entry's scrollRect field.
            GameObject go = B.Object(name + "Panel", menu, false);
            RectTransform view = Rect(go, "Viewport");
            GameObject proto = B.Object(name + "Entry", view);
            TPanel panel = go.AddComponent<TPanel>();
            // B.Add fills these shared entry fields on the prototype first. The wire callback then
            // adds the fields that are specific to the picker.
            TEntry entry = B.Add<TEntry>(proto, ("lockObject", B.Object("Lock", proto)), ("lockText", B.Label(proto, "LockText")),
                ("selectedImage", B.Object("Selected", proto, false)), ("scrollRect", view), ("contents", B.Object("Contents", proto)),
                ("mainImage", proto.AddComponent<Image>()));
            // The wire callback runs after the shared fields are set, so it may read them, as the
            // clothing picker does with lockObject.
            wire(entry, panel, proto);
            B.Set(panel, "entryParent", view.transform);
            B.Set(panel, "entryProto", entry);
            // Dismiss hides the panel and, if a currency canvas was given, shows the counters
            // again.
            B.Set(panel, "dismissButton", Tap(go, "Dismiss", () => { go.SetActive(false); currencyCanvas?.SetActive(true); }).GetComponent<Button>());
            B.Set(panel, "scrollRect", go.AddComponent<ScrollRect>());
            B.Set(panel, "loadingBar", B.Object("LoadingBar", go).AddComponent<Image>());
            B.Set(panel, "loadingCover", B.Object("LoadingCover", go, false));
            Taps.Layer(go, (int)Layer.Panel);
            // The loading cover is read back from the panel field set just above, and it gets a
            // layer above the panel's.
            Taps.Layer(B.Get<GameObject>(panel, "loadingCover"), (int)Layer.LoadingCover);
            // The opening button is named after the picker, for example CharactersButton for
            // "Characters", and lives on the menu rather than on the panel.
            Tap(menu, name + "Button", () => { go.SetActive(true); currencyCanvas?.SetActive(false); });
        }

        // A lock overlay over a button.
        static GameObject Locked(GameObject parent, string name)
        {
            GameObject go = B.Object(name, parent);
            // The overlay only carries a "Locked" label; Taps.Lock places it over its button.
            B.Label(go, "Label").text = "Locked";
            return go;
        }

        // A button that the scene wires to a handler.
        static GameObject Tap(GameObject parent, string name, UnityAction onClick, bool active = true)
        {
            // The active flag lets a button start hidden, as the rewarded-video button does.
            GameObject go = B.Object(name, parent, active);
            go.AddComponent<Button>().onClick.AddListener(onClick);
            return go;
        }

        // A UI object's RectTransform (on the parent itself when name is null).
        static RectTransform Rect(GameObject parent, string name)
        {
            // When name is null the RectTransform goes on the parent itself, and no child is
            // created.
            return (name == null ? parent : B.Object(name, parent)).AddComponent<RectTransform>();
        }

        // ---- PrefabFactory and its catalogue ----

        sealed class CatalogueData
        {
            /// <summary>
            /// Names the weapon id that PrefabFactory uses as the default; it must match a weapon
            /// entry or the lookup at the end of BuildCatalogue throws.
            /// </summary>
            public string DefaultWeapon;
            public string InstaPrizeHead;
            public HeadData[] Heads;
            public ItemData[] Clothing;
            public ItemData[] Weapons;
        }

        sealed class HeadData
        {
            public string Id;
            public bool Male;
            public bool Starter;
            /// <summary>
            /// Defaults to empty so a head with no products in the JSON still maps to an empty
            /// product list.
            /// </summary>
            public string[] Products = new string[0];
        }

        sealed class ItemData
        {
            public string Id, Type, Rarity, Unlock;
            public float Armor, Speed, Damage, RateOfFire, Accuracy, Reach, CloseBreadth, FarBreadth;
            public int Capacity;
            /// <summary>
            /// Defaults to one shot per trigger when the JSON leaves it out.
            /// </summary>
            public int SpreadShots = 1;
            /// <summary>
            /// Weapons are loot unless the JSON sets false; only loot weapons go into the rarity
            /// lists.
            /// </summary>
            public bool Loot = true;
        }

        /// <summary>
        /// Filled by BuildCatalogue and read later in BuildEconomy, so it is null until
        /// BuildCatalogue has run.
        /// </summary>
        static CatalogueData catalogue;

        // The catalogue names store products by the part after the prefix the store's ids share.
        static readonly string ProductPrefix = Purchaser.kProductIDGemsPack.Substring(0, Purchaser.kProductIDGemsPack.LastIndexOf('_') + 1);

        static void BuildCatalogue()
        {
            // The file is read from the Data folder beside the running program; a missing file
            // throws here.
            string json = File.ReadAllText(Path.Combine(AppContext.BaseDirectory, "Data", "catalogue.json"));
            // IncludeFields is needed because the data classes use public fields. Case-insensitive
            // matching lets JSON keys such as "heads" fill Heads.
            catalogue = JsonSerializer.Deserialize<CatalogueData>(json, new JsonSerializerOptions { IncludeFields = true, PropertyNameCaseInsensitive = true });
            // One shared world model asset is given to every clothing item.
            GameObject worldModel = Asset("WorldModel", () => B.Object("WorldModel"));

            // Heads carry no descriptor, so their entries get null.
            PrefabFactory.PrefabEntry[] heads = catalogue.Heads.Select(h => Entry(h.Id, Asset(h.Id, () =>
            {
                GameObject go = B.Object(h.Id);
                // Each short product name becomes a full store id; for example, a product "x"
                // becomes ProductPrefix + "x".
                B.Add<Head>(go, ("id", h.Id), ("male", h.Male), ("unlockedAtStart", h.Starter), ("productIds", h.Products.Select(p => ProductPrefix + p).ToArray()),
                    ("normalLook", B.Object("Normal", go)), ("shootingLook", B.Object("Shooting", go, false)));
                return go;
            }), null)).ToArray();

            PrefabFactory.PrefabEntry[] clothing = catalogue.Clothing.Select(c =>
            {
                Clothing item = Asset(c.Id, () =>
                {
                    GameObject go = B.Object(c.Id);
                    // Enum.Parse is case-sensitive, and an unknown type, rarity or unlock name
                    // throws. The id doubles as the sort string.
                    Clothing added = B.Add<Clothing>(go, ("id", c.Id), ("type", Enum.Parse<Clothing.Type>(c.Type)), ("rarity", Enum.Parse<Rarity>(c.Rarity)),
                        ("unlockType", Enum.Parse<Clothing.UnlockType>(c.Unlock)), ("worldModel", worldModel), ("baseArmorStat", c.Armor),
                        ("baseSpeedStat", c.Speed), ("sortString", c.Id));
                    // All seven part lists start empty, so the lists are never null.
                    foreach (string parts in new[] { "bodyParts", "rightArmParts", "leftArmParts", "rightLegParts", "leftLegParts", "headParts_A", "headParts_B" })
                    {
                        B.Set(added, parts, new ClothingPart[0]);
                    }
                    return go;
                }).GetComponent<Clothing>();
                // Generate runs before the descriptor is serialized, so the entry's descriptor
                // reflects the generated combination.
                item.Generate();
                return Entry(c.Id, item.gameObject, JsonUtility.ToJson(item.comboDescriptor));
            }).ToArray();

            PrefabFactory.PrefabEntry[] weapons = catalogue.Weapons.Select(w => Entry(w.Id, Asset(w.Id, () =>
            {
                GameObject go = B.Object(w.Id);
                Weapon.Type type = Enum.Parse<Weapon.Type>(w.Type);
                // Melee weapons get no fire sound and a blunt impact effect. Ranged weapons get
                // the menu gunshot and no impact effect.
                bool melee = type == Weapon.Type.MELEE;
                B.Add<Weapon>(go, ("id", w.Id), ("type", type), ("rarity", Enum.Parse<Rarity>(w.Rarity)), ("baseDamageStat", w.Damage),
                    ("baseRateOfFireStat", w.RateOfFire), ("baseAccuracyStat", w.Accuracy), ("baseCapacity", w.Capacity), ("baseMeleeReachStat", w.Reach),
                    ("baseMeleeCloseBreadthStat", w.CloseBreadth), ("baseMeleeFarBreadthStat", w.FarBreadth), ("spreadShots", w.SpreadShots),
                    ("fireSound", melee ? default(GameSound) : GameSound.Menu_gunshot), ("meleeImpactEffect", melee ? E_EFFECTTYPE.MELEE_IMP_BLUNT : E_EFFECTTYPE.NONE),
                    ("menuMuzzle", B.Object("Muzzle", go).AddComponent<ParticleSystem>()), ("icon", B.Object("Icon", go, false)));
                return go;
            }), null)).ToArray();
            // Weapon entries were built with a null descriptor. It is filled here from each
            // prefab's Weapon component once every entry exists.
            foreach (PrefabFactory.PrefabEntry e in weapons)
            {
                e.descriptor = JsonUtility.ToJson(e.gameObject.GetComponent<Weapon>().GetDescriptor());
            }

            // Armour by type, then by rarity; the base-item lists are the same. Every loot weapon is under each rarity.
            PrefabFactory.OrganizedEntries.ClothingList[] armor = Enumerable.Range(0, (int)Clothing.Type.COUNT).Select(t => new PrefabFactory.OrganizedEntries.ClothingList
            {
                rarityList = Enumerable.Range(0, (int)Rarity.COUNT).Select(r => new PrefabFactory.OrganizedEntries.RarityList
                {
                    ids = catalogue.Clothing.Where(c => (int)Enum.Parse<Clothing.Type>(c.Type) == t && (int)Enum.Parse<Rarity>(c.Rarity) == r).Select(c => c.Id).ToArray(),
                }).ToArray(),
            }).ToArray();
            // The same loot list is later used for all three weapon rarities, so every loot weapon
            // appears under each one.
            string[] loot = catalogue.Weapons.Where(w => w.Loot).Select(w => w.Id).ToArray();
            // Matches the JSON type string exactly, so "MELEE" finds only weapons typed with that
            // exact spelling.
            Func<string, string[]> ofType = type => catalogue.Weapons.Where(w => w.Type == type).Select(w => w.Id).ToArray();
            PrefabFactory.OrganizedEntries organized = new PrefabFactory.OrganizedEntries
            {
                armorList = armor, baseArmorList = armor, meleeIds = ofType("MELEE"), lightIds = ofType("LIGHT"), mediumIds = ofType("MEDIUM"),
                heavyIds = ofType("HEAVY"), weaponIds_common = loot, weaponIds_uncommon = loot, weaponIds_rare = loot, lootBoxBlacklist = new string[0],
            };

            // First throws if no weapon id equals DefaultWeapon, so the factory is never created
            // without a default weapon.
            B.Add<PrefabFactory>(B.Object("PrefabFactory"), ("pickupUI", AmmoPickupUIAsset()), ("maleBody", BodyAsset(true)), ("femaleBody", BodyAsset(false)),
                ("headEntries", heads), ("clothingEntries", clothing), ("weaponEntries", weapons), ("ragdollPrefab", Asset("Ragdoll", () => B.Object("Ragdoll"))),
                ("organizedEntries", organized), ("defaultWeapon", weapons.First(e => e.id == catalogue.DefaultWeapon).gameObject.GetComponent<Weapon>()));
        }

        static PrefabFactory.PrefabEntry Entry(string id, GameObject prefab, string descriptor)
        {
            // The descriptor may be null, as it is for heads and, at first, for weapons.
            return new PrefabFactory.PrefabEntry { id = id, gameObject = prefab, descriptor = descriptor };
        }

        // A prefab asset (not in the scene), as the catalogue's prefabs are in Unity.
        static GameObject Asset(string name, Func<GameObject> build)
        {
            // Each asset is keyed as "Catalogue/" plus its name. The build delegate is registered
            // under that path, and the returned object comes from loading the same path.
            string path = "Catalogue/" + name;
            Resources.Register(path, build);
            return (GameObject)Resources.Load(path);
        }

        // A character rig: legs and upper body pivots, the bones that clothing, head and weapon attach to.
        static Body BodyAsset(bool male)
        {
            // Male and female bodies are separate assets with the same rig; only the name and the
            // male flag differ.
            return Asset(male ? "MaleBody" : "FemaleBody", () =>
            {
                GameObject go = B.Object(male ? "MaleBody" : "FemaleBody");
                go.AddComponent<Animator>();
                // The hierarchy is: Legs and UpperBody under the root, Torso under UpperBody, then
                // Neck, Head and RightArm under Torso, and AimUp under RightArm.
                Transform legs = Bone("Legs", go.transform), upper = Bone("UpperBody", go.transform), torso = Bone("Torso", upper);
                Transform neck = Bone("Neck", torso), head = Bone("Head", neck), rightArm = Bone("RightArm", torso), aimUp = Bone("AimUp", rightArm);
                // The head has two extra attach points, A and B. The weapon hangs from a Hand bone
                // under the right arm, and the backpack from the torso.
                B.Add<Body>(go, ("male", male), ("bodyPivot", upper), ("headPivot", neck), ("legsPivot", legs), ("headParent", head),
                    ("headParent_A", Bone("HeadA", head)), ("headParent_B", Bone("HeadB", head)), ("bodyParent", torso), ("rightArmParent", rightArm),
                    ("leftArmParent", Bone("LeftArm", torso)), ("rightLegParent", Bone("RightLeg", legs)), ("leftLegParent", Bone("LeftLeg", legs)),
                    ("weaponParent", Bone("Hand", rightArm)), ("backpackParent", Bone("Back", torso)), ("aimUpPivot", aimUp));
                return go;
            }).GetComponent<Body>();
        }

        static Transform Bone(string name, Transform parent)
        {
            // Creates a child object under the given transform and returns its transform.
            return B.Object(name, parent).transform;
        }

        // The "+N" marker over a picked-up item: one indicator per kind, each with its amount text.
        static AmmoPickupUI AmmoPickupUIAsset()
        {
            // There are five indicators (health, grenade, SMG, shotgun and rifle).
            return Asset("AmmoPickupUI", () =>
            {
                GameObject go = B.Object("AmmoPickupUI");
                go.AddComponent<Animator>();
                Func<string, GameObject> indicator = name =>
                {
                    // Each indicator starts hidden and carries a Text component for its amount.
                    GameObject i = B.Object(name, go, false);
                    i.AddComponent<Text>();
                    return i;
                };
                B.Add<AmmoPickupUI>(go, ("health", indicator("Health")), ("grenade", indicator("Grenade")), ("smg", indicator("Smg")),
                    ("shotgun", indicator("Shotgun")), ("rifle", indicator("Rifle")));
                return go;
            }).GetComponent<AmmoPickupUI>();
        }
    }
}
