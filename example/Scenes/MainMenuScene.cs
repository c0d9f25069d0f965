/*
 * Builds the main menu scene as a tree of objects under a "Canvas" object, filling each
 * component's Inspector fields and wiring each button's click through Kit. MainMenu first creates
 * MainMenuManager and VisualSettingsManager, then builds each panel, and only afterwards assigns
 * the finished panels to the manager's fields. Next come the navbar, daily reward, Escape overlay,
 * announcement, dropdown sample and account parts. LanguageSelector is created last, so it finds
 * every label's LocalizationText already present. The helper methods build the inventory card
 * prefab, fill dropdowns with options, find a button's label and attach English and Indonesian
 * strings to a text.
 */
using TMPro;
using UnityEngine;
using UnityEngine.UI;

public static partial class Scenes
{
    /// <summary>
    /// MainMenu: Canvas with MainMenuManager (main, play, inventory, profile, settings, leaderboard and
    /// loading panels), the navbar, the daily reward, language and visual settings, the Escape settings
    /// overlay, the timed announcement and the small displays. SceneCheckManager sits on the play panel,
    /// so a new player is sent to StoryMode when choosing Play, while the menu itself stays reachable.
    /// </summary>
    static void MainMenu()
    {
        // Kit.Obj only creates a bare GameObject named "Canvas"; no Canvas component is added to
        // it here.
        Transform canvas = Kit.Obj("Canvas").transform;
        // A single 0.2 s click clip is shared by the menu manager, the settings tabs and the
        // navbar.
        AudioClip click = AudioClip.Create("Click", 0.2f);

        // Managers that must wake with the scene (saved graphics are applied at start; the language at the end).
        var menu = Kit.Add<MainMenuManager>("MainMenu", canvas);
        menu.audioSource = menu.gameObject.AddComponent<AudioSource>();
        menu.clickSound = click;
        // The lambdas on the English, Indonesian and Confirm buttons capture this variable rather
        // than its current null value, so they use the selector assigned on the method's last
        // line.
        LanguageSelector language = null; // made last, see the end
        var visual = Kit.Add<VisualSettingsManager>("VisualSettings", canvas);

        // Main panel: navigation, a random tip and the version.
        Transform main = Kit.Obj("MainPanel", canvas).transform;
        MenuLoc(Kit.Text("Title", main), "MAIN MENU", "MENU UTAMA");
        // Kit.Button names its "Label" child text after the button; MenuLabel fetches that text
        // and MenuLoc gives it per-language strings, here "PLAY" and "MAIN".
        MenuLoc(MenuLabel(Kit.Button("Play", main, menu.OnPlayButtonClicked)), "PLAY", "MAIN");
        MenuLoc(MenuLabel(Kit.Button("Inventory", main, menu.OnInventoryButtonClicked)), "INVENTORY", "INVENTARIS");
        MenuLoc(MenuLabel(Kit.Button("Profile", main, menu.OnProfileButtonClicked)), "PROFILE", "PROFIL");
        MenuLoc(MenuLabel(Kit.Button("Settings", main, menu.OnSettingsButtonClicked)), "SETTINGS", "PENGATURAN");
        MenuLoc(MenuLabel(Kit.Button("Leaderboard", main, menu.OnLeaderboardButtonClicked)), "LEADERBOARD", "PAPAN PERINGKAT");
        MenuLoc(MenuLabel(Kit.Button("Shop", main, menu.OnShopButtonClicked)), "SHOP", "TOKO");
        var tip = Kit.Add<RandomTextDisplay>("Tip", main);
        // targetText is set through Kit.Set, which walks the type and its base types for a field
        // of any visibility; the text component goes on the Tip object itself.
        Kit.Set(tip, "targetText", tip.gameObject.AddComponent<TextMeshProUGUI>());
        // The third tip below is longer than this 120-character limit.
        tip.maxCharacterLimit = 120;
        tip.randomTexts = new[]
        {
            "Tap left and right in turn for a quick boost.",
            "A shield destroys the next fruit, rock or goat thrown at your boat.",
            "Mystery boxes on the river hold a random skill. Steer through them before your rivals do, and keep an eye on your energy bar: a tired crew paddles slowly.",
        };
        var version = Kit.Add<VersionDisplay>("Version", main);
        version.versionText = version.gameObject.AddComponent<TextMeshProUGUI>();

        // Play panel: the opponent preview and the race; SceneCheckManager checks the story flag when it opens.
        GameObject play = Kit.Obj("PlayPanel", canvas, false);
        play.AddComponent<SceneCheckManager>();
        var opponent = Kit.Add<RandomPlayerGenerator>("Opponent", play.transform);
        opponent.playerNameText = Kit.Text("Name", opponent.transform);
        opponent.playerLevelText = Kit.Text("Level", opponent.transform);
        // "GamePlay" must match the name registered in Scenes.Start.
        Kit.Button("Race", play.transform, () => menu.LoadGameSceneAsync("GamePlay"));
        Kit.Button("Back", play.transform, menu.OnBackButtonClicked);

        // Inventory panel: category buttons, the cards' content and the detail panel.
        GameObject inventory = Kit.Obj("InventoryPanel", canvas, false);
        var inventoryUI = inventory.AddComponent<InventoryUIManager>();
        // The card prefab is built once, and InventoryUIManager receives it as its prefab
        // reference.
        inventoryUI.cardInventoryPrefab = MenuInventoryCard();
        inventoryUI.contentParent = Kit.Obj("Content", inventory.transform).AddComponent<RectTransform>();
        // Items is the shared mapping built in Scenes.Start, so it has to exist before this scene
        // is built.
        inventoryUI.itemAssetMapping = Items;
        // The four category buttons pass the fixed numbers 1 to 4 (Boats, Outfits, Paddles,
        // RaceItems) straight to DisplayInventoryByCategory.
        Kit.Button("Boats", inventory.transform, () => inventoryUI.DisplayInventoryByCategory(1));
        Kit.Button("Outfits", inventory.transform, () => inventoryUI.DisplayInventoryByCategory(2));
        Kit.Button("Paddles", inventory.transform, () => inventoryUI.DisplayInventoryByCategory(3));
        Kit.Button("RaceItems", inventory.transform, () => inventoryUI.DisplayInventoryByCategory(4));
        var detail = Kit.Add<InventoryDetailPanel>("Detail", inventory.transform);
        detail.panelRoot = Kit.Obj("Panel", detail.transform);
        detail.nameText = Kit.Text("Name", detail.panelRoot.transform);
        detail.descriptionText = Kit.Text("Description", detail.panelRoot.transform);
        detail.useButton = Kit.Button("Use", detail.panelRoot.transform);
        // The Use button's label is the "Label" child that Kit.Button created.
        detail.useButtonText = MenuLabel(detail.useButton);
        // The 3D preview stage sits beside the panel, not in it: the model is spawned before the panel shows.
        detail.spawnPoint3D = Kit.Obj("Preview", detail.transform).transform;
        Kit.Button("Back", inventory.transform, menu.OnBackButtonClicked);

        // Apart from its title and Back button, this panel is filled by MainMenuAccount at the end
        // of the method.
        GameObject profile = Kit.Obj("ProfilePanel", canvas, false);
        MenuLoc(Kit.Text("Title", profile.transform), "PROFILE", "PROFIL");
        Kit.Button("Back", profile.transform, menu.OnBackButtonClicked);

        // Settings panel: General (language buttons) and Graphics (the four dropdowns) tabs.
        GameObject settings = Kit.Obj("SettingsPanel", canvas, false);
        MenuLoc(Kit.Text("Title", settings.transform), "SETTINGS", "PENGATURAN");
        var tabs = Kit.Add<MenuManager>("Tabs", settings.transform);
        tabs.audioSource = tabs.gameObject.AddComponent<AudioSource>();
        tabs.clickSound = click;
        tabs.defaultButtonSprite = Kit.Sprite("TabDefault");
        tabs.activeButtonSprite = Kit.Sprite("TabActive");
        tabs.useGlobalScaling = true;
        // The 1.05 scale is applied to the x and y axes only; z stays at 1.
        tabs.targetGlobalScale = new Vector3(1.05f, 1.05f, 1f);
        Transform general = Kit.Obj("GeneralTab", settings.transform).transform;
        MenuLoc(Kit.Text("LanguageLabel", general), "Language", "Bahasa");
        Kit.Button("English", general, () => language.SelectEnglish());
        Kit.Button("Indonesian", general, () => language.SelectIndonesian());
        MenuLoc(MenuLabel(Kit.Button("Confirm", general, () => language.ConfirmSelection())), "CONFIRM", "KONFIRMASI");
        // The Graphics tab starts inactive, so the General tab is the one shown first.
        Transform graphics = Kit.Obj("GraphicsTab", settings.transform, false).transform;
        // The quality options come from QualitySettings.names, so an option's index lines up with
        // a quality level index; each of the other three dropdowns has four fixed options.
        visual.qualityDropdown = MenuDropdown("Quality", graphics, QualitySettings.names);
        visual.antiAliasingDropdown = MenuDropdown("AntiAliasing", graphics, "Off", "2x", "4x", "8x");
        visual.shadowDropdown = MenuDropdown("Shadows", graphics, "Low", "Medium", "High", "Very High");
        visual.textureDropdown = MenuDropdown("Textures", graphics, "Full", "Half", "Quarter", "Eighth");
        // Each tuple gives a tab button name, the panel it opens, and its English and Indonesian
        // captions.
        foreach (var (name, panel, en, id) in new[] { ("TabGeneral", general, "GENERAL", "UMUM"), ("TabGraphics", graphics, "GRAPHICS", "GRAFIS") })
        {
            Button tab = Kit.Button(name, tabs.transform);
            // The menuText given to each MenuItem is the same localized label, which MenuLoc
            // returns for chaining.
            tabs.menuItems.Add(new MenuManager.MenuItem { menuButton = tab, menuPanel = panel.gameObject, menuText = MenuLoc(MenuLabel(tab), en, id) });
        }
        Kit.Button("Back", settings.transform, menu.OnBackButtonClicked);

        // Leaderboard overlay with one card.
        GameObject leaderboard = Kit.Obj("LeaderboardPanel", canvas, false);
        var card = Kit.Add<LeaderboardCard>("Card", leaderboard.transform);
        // The background and both sprites are set through Kit.Set, because Kit.Set also reaches
        // non-public serialized fields.
        Kit.Set(card, "background", card.gameObject.AddComponent<Image>());
        Kit.Set(card, "defaultSprite", Kit.Sprite("CardDefault"));
        Kit.Set(card, "highlightSprite", Kit.Sprite("CardHighlight"));
        card.rankText = Kit.Text("Rank", card.transform);
        card.usernameText = Kit.Text("Username", card.transform);
        card.levelText = Kit.Text("Level", card.transform);
        card.scoreText = Kit.Text("Score", card.transform);
        // This Close button calls CloseLeaderboardOverlay, not the OnBackButtonClicked handler the
        // other panels use.
        Kit.Button("Close", leaderboard.transform, menu.CloseLeaderboardOverlay);

        GameObject loading = Kit.Obj("LoadingPanel", canvas, false);
        MenuLoc(Kit.Text("Text", loading.transform, "Loading..."), "Loading...", "Memuat...");

        // The panels are handed to the manager only after every one of them has been built.
        menu.mainPanel = main.gameObject;
        menu.playPanel = play;
        menu.inventoryPanel = inventory;
        menu.profilePanel = profile;
        menu.settingsPanel = settings;
        menu.leaderboardPanel = leaderboard;
        menu.loadingPanel = loading;

        var navbar = Kit.Add<NavbarManager>("Navbar", canvas);
        navbar.audioSource = navbar.gameObject.AddComponent<AudioSource>();
        navbar.clickSound = click;
        // The navbar and the menu manager share this same loading panel.
        navbar.loadingPanel = loading;
        Kit.Button("Home", navbar.transform, navbar.NavigateToHome);
        Kit.Button("Profile", navbar.transform, navbar.NavigateToProfile);
        Kit.Button("Settings", navbar.transform, navbar.OpenSettings);
        Kit.Button("Shop", navbar.transform, navbar.NavigateToShop);

        // Daily reward: seven days with the server's rewards as display values.
        var daily = Kit.Add<DailyRewardManager>("DailyReward", canvas);
        daily.dailyRewardPanel = Kit.Obj("Panel", daily.transform);
        // The coins array is indexed by day minus one; for example, i = 2 makes Day3, whose reward
        // display is 200.
        int[] coins = { 100, 150, 200, 250, 300, 400, 500 };
        daily.dayButtons = new DailyRewardButton[7];
        for (int i = 0; i < 7; i++)
        {
            Button b = Kit.Button("Day" + (i + 1), daily.dailyRewardPanel.transform);
            var day = b.gameObject.AddComponent<DailyRewardButton>();
            day.dayNumber = i + 1;
            day.coinRewardDisplay = coins[i];
            // claimButton is the day's own Button, and the component is added to that same object.
            Kit.Set(day, "claimButton", b);
            Kit.Set(day, "dayText", Kit.Text("DayText", b.transform));
            Kit.Set(day, "rewardText", Kit.Text("RewardText", b.transform));
            // The highlight starts inactive.
            day.highlightVisual = Kit.Obj("Highlight", b.transform, false);
            daily.dayButtons[i] = day;
        }
        // The Close lambda captures this local copy of the panel.
        GameObject dailyPanel = daily.dailyRewardPanel;
        Kit.Button("Close", dailyPanel.transform, () => dailyPanel.SetActive(false));

        // Settings by Escape: a quick overlay with the language dropdown; time pauses while it is open.
        var esc = Kit.Add<SettingsEsc>("EscSettings", canvas);
        esc.settingsPanel = Kit.Obj("Panel", esc.transform, false);
        MenuLoc(Kit.Text("Title", esc.settingsPanel.transform), "SETTINGS", "PENGATURAN");
        // The options are added before SettingLanguageDropdown is attached, so index 0 is
        // "English" and index 1 is "Bahasa Indonesia".
        MenuDropdown("LanguageDropdown", esc.settingsPanel.transform, "English", "Bahasa Indonesia").gameObject.AddComponent<SettingLanguageDropdown>();
        esc.closeButton = Kit.Button("Close", esc.settingsPanel.transform);

        // An announcement shown at start that closes itself after its time plus the close clip.
        var timed = Kit.Add<TimedPanelController>("Announcement", canvas);
        timed.targetPanel = Kit.Obj("Panel", timed.transform);
        MenuLoc(Kit.Text("Text", timed.targetPanel.transform), "Race season is open!", "Musim balap dibuka!");
        timed.panelAnimator = timed.targetPanel.AddComponent<Animator>();
        // The controller holds the two clips: Panel_Open at 0.4 s and Panel_Close at 0.5 s.
        // closeAnimationStateName must match the second clip's name, and with activeDuration at 2
        // s the panel closes about 2.5 s after it is shown.
        timed.panelAnimator.runtimeAnimatorController = new RuntimeAnimatorController("AnnouncementPanel",
            new AnimationClip { name = "Panel_Open", length = 0.4f }, new AnimationClip { name = "Panel_Close", length = 0.5f });
        timed.closeAnimationStateName = "Panel_Close";
        timed.activeDuration = 2f;

        var sample = Kit.Add<DropdownSample>("DropdownSample", canvas);
        Kit.Set(sample, "text", Kit.Text("Text", sample.transform));
        Kit.Set(sample, "dropdownWithoutPlaceholder", MenuDropdown("Dropdown", sample.transform, "Option A", "Option B", "Option C"));
        TMP_Dropdown withPlaceholder = MenuDropdown("DropdownPlaceholder", sample.transform, "Option A", "Option B", "Option C");
        // Kit.Set writes -1 straight into the dropdown's "_value" field, so no option is selected
        // on the dropdown that has the placeholder, unlike the one above.
        Kit.Set(withPlaceholder, "_value", -1);
        Kit.Set(sample, "dropdownWithPlaceholder", withPlaceholder);
        Kit.Button("Show", sample.transform, sample.OnButtonClick);

        // MainMenuAccount receives the canvas and the profile and settings panels to add its own
        // parts to.
        MainMenuAccount(canvas, profile.transform, settings.transform);

        // LanguageSelector refreshes every active LocalizationText in its Awake, so it comes after the
        // labels (whose own Awake must have run first), like a later script execution order in Unity.
        language = Kit.Add<LanguageSelector>("Language", canvas);
    }

    /// <summary>The inventory card prefab: a button root with the name, icon and equipped mark.</summary>
    static GameObject MenuInventoryCard()
    {
        // The card root carries the RectTransform, Image, InventoryCardDisplay and Button
        // together, so selectButton is the root's own Button.
        GameObject root = Kit.Obj("CardInventory");
        root.AddComponent<RectTransform>();
        root.AddComponent<Image>();
        var display = root.AddComponent<InventoryCardDisplay>();
        display.selectButton = root.AddComponent<Button>();
        display.itemNameText = Kit.Text("Name", root.transform);
        display.itemImage = Kit.Image("Icon", root.transform);
        // The equipped mark starts hidden.
        display.equippedMark = Kit.Obj("Equipped", root.transform, false);
        // MakePrefab's return value is what the inventory manager spawns its cards from.
        return EngineHost.MakePrefab(root);
    }

    static TMP_Dropdown MenuDropdown(string name, Transform parent, params string[] options)
    {
        var dropdown = Kit.Add<TMP_Dropdown>(name, parent);
        // Options are added in argument order, so each option's index is its position in the list.
        foreach (string option in options) dropdown.options.Add(new TMP_Dropdown.OptionData(option));
        return dropdown;
    }

    /// <summary>
    /// This relies on the "Label" child that Kit.Button creates. For a button without such a child,
    /// Find returns null and the GetComponent call throws.
    /// </summary>
    static TextMeshProUGUI MenuLabel(Button button) => button.transform.Find("Label").GetComponent<TextMeshProUGUI>();

    static TMP_Text MenuLoc(TMP_Text text, string english, string indonesian)
    {
        // LocalizationText goes on the text's own object, and the same text is returned so calls
        // can be chained.
        var loc = text.gameObject.AddComponent<LocalizationText>();
        loc.EnglishText = english;
        loc.IndonesianText = indonesian;
        return text;
    }
}
