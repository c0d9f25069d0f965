// Main menu jobs (JOBS.md B, 13-23): the MainMenu scene of the example host, reached with a saved session
// (what a relaunch does) for players made and stocked through the server stand-in.
using System.Collections.Generic;
using System.Linq;
using TMPro;
using UnityEngine;
using UnityEngine.UI;
using Xunit;
using static Harness;

public class MainMenuTests : GameTest
{
    /// <summary>
    /// The inventory cards are spawned under this object. Cards returns their names in hierarchy
    /// order, which the tests compare as the display order.
    /// </summary>
    const string Content = "Canvas/InventoryPanel/Content";

    // --- hands and eyes ---

    static string[] Cards() => Find(Content).GetComponentsInChildren<InventoryCardDisplay>().Select(c => c.name).ToArray();
    /// <summary>
    /// Card names encode the item id and the skin category id; for example, Card(4, 2) gives
    /// ".../Content/Card_Item_4_SkinCat_2_Spawned".
    /// </summary>
    static string Card(int item, int skin) => $"{Content}/Card_Item_{item}_SkinCat_{skin}_Spawned";

    /// <summary>A registered player with extra coins and bought items, and a prefs file holding the saved session.</summary>
    static (int id, string prefs) Player(bool storyDone = true, int extraCoins = 0, params int[] coinItems)
    {
        // Every bought id needs a price in this table, or the lookup throws. Each purchase must
        // succeed, so the coins must cover the total: Player(true, 1500, 1, 2, 4) costs 300 + 1200
        // + 200 = 1700, against 500 starting coins + 1500 extra = 2000.
        var (id, prefs) = NewSession(storyDone, extraCoins);
        var prices = new Dictionary<int, int> { [1] = 300, [2] = 1200, [4] = 200, [6] = 400, [51] = 100 };
        foreach (int item in coinItems)
            Assert.True(Post("purchase_item.php", ("user_id", id), ("item_id", item), ("currency", "coin"), ("price", prices[item])).GetProperty("success").GetBoolean());
        return (id, prefs);
    }

    /// <summary>Launches from Splash and waits for MainMenu with the profile and the daily status loaded.</summary>
    static void ToMainMenu(string prefs)
    {
        Harness.Launch(prefs);
        // The first wait allows up to 6 s for Splash to hand over to MainMenu. The second ends
        // when the coin label has left "Loading...", which means the profile has arrived. The last
        // 0.3 s gives the daily status time to load.
        Until(() => Scene == "MainMenu" && Active("Canvas/MainPanel"), 6f);
        Until(() => Text("Canvas/TopBar/Coin") != "Loading...");
        Harness.Wait(0.3f);
    }

    // --- 13. Panel navigation ---

    [Fact]
    public void PanelsOpenAndGoBackOneStepWithClicksNamedPanelsLeaderboardAndShop()
    {
        ToMainMenu(Player().prefs);
        AudioSource sound = Get<AudioSource>("Canvas/MainMenu");
        // Four panels with one open click and one back click each give 8 one-shots. The last one
        // played must be the Click clip.
        int clicks = sound.oneShotCount;
        foreach (string panel in new[] { "Play", "Inventory", "Profile", "Settings" })
        {
            Do($"click Canvas/MainPanel/{panel}");
            Assert.True(Active($"Canvas/{panel}Panel"));
            Assert.False(Active("Canvas/MainPanel"));
            Do($"click Canvas/{panel}Panel/Back");
            Assert.True(Active("Canvas/MainPanel"));
        }
        Assert.Equal(clicks + 8, sound.oneShotCount);
        Assert.Equal("Click", sound.lastOneShot.name);

        // One step of history: profile -> settings -> back (profile) -> back (main, not settings).
        Do("click Canvas/MainPanel/Profile");
        // Opening Settings from the navbar while Profile is shown records Profile as the one
        // previous panel. Back returns to Profile, and Back again goes to MainPanel, not Settings,
        // because only one step is kept.
        Do("click Canvas/Navbar/Settings");
        Do("click Canvas/SettingsPanel/Back");
        Assert.True(Active("Canvas/ProfilePanel"));
        Assert.False(Active("Canvas/SettingsPanel"));
        Do("click Canvas/ProfilePanel/Back");
        Assert.True(Active("Canvas/MainPanel"));
        Assert.False(Active("Canvas/SettingsPanel"));

        // Named panels (any case); an unknown name warns and leaves every panel hidden; back then shows main.
        Do("call Canvas/MainMenu MainMenuManager.ActivateNamedPanel settings");
        Assert.True(Active("Canvas/SettingsPanel"));
        // An unknown name hides the current panel and shows nothing; Back afterwards falls back to
        // MainPanel.
        Do("call Canvas/MainMenu MainMenuManager.ActivateNamedPanel Garage");
        Assert.False(Active("Canvas/SettingsPanel") || Active("Canvas/MainPanel"));
        Do("call Canvas/MainMenu MainMenuManager.OnBackButtonClicked");
        Assert.True(Active("Canvas/MainPanel"));

        // The leaderboard overlays the current panel.
        Do("click Canvas/MainPanel/Leaderboard");
        // The leaderboard opens on top, so MainPanel stays active beneath it.
        Assert.True(Active("Canvas/LeaderboardPanel") && Active("Canvas/MainPanel"));
        Do("click Canvas/LeaderboardPanel/Close");
        Assert.False(Active("Canvas/LeaderboardPanel"));

        Do("click Canvas/MainPanel/Shop");
        // The Shop button shows LoadingPanel at once; the scene itself must load within 2 s.
        Assert.True(Active("Canvas/LoadingPanel"));
        Until(() => Scene == "Shop", 2f);
    }

    // --- 14. Navbar ---

    [Fact]
    public void NavbarOpensPanelsInMainMenuAndLoadsScenesFromShop()
    {
        ToMainMenu(Player().prefs);
        Do("click Canvas/Navbar/Profile");
        Assert.True(Active("Canvas/ProfilePanel"));
        Do("click Canvas/Navbar/Settings");
        Assert.True(Active("Canvas/SettingsPanel") && !Active("Canvas/ProfilePanel"));
        Do("click Canvas/Navbar/Home");
        Assert.True(Active("Canvas/MainPanel") && !Active("Canvas/SettingsPanel"));
        // Uses >= because the navbar's source may play more than one clip per click.
        Assert.True(Get<AudioSource>("Canvas/Navbar").oneShotCount >= 3);

        // From MainMenu the navbar's Shop loads a scene. Inside Shop, Settings opens a local
        // panel, while Profile goes back through LoadingPanel to MainMenu, which opens on
        // MainPanel and not on ProfilePanel.
        Do("click Canvas/Navbar/Shop");
        Assert.True(Active("Canvas/LoadingPanel"));
        Until(() => Scene == "Shop", 2f);
        Do("click Canvas/Navbar/Settings");
        Assert.True(Active("Canvas/SettingsPanel"));
        Do("click Canvas/SettingsPanel/Close");
        Assert.False(Active("Canvas/SettingsPanel"));
        Do("click Canvas/Navbar/Profile");
        Assert.True(Active("Canvas/LoadingPanel"));
        Until(() => Scene == "MainMenu", 2f);
        Harness.Wait(0.1f);
        Assert.True(Active("Canvas/MainPanel") && !Active("Canvas/ProfilePanel"));
    }

    // --- 15. Tab menu ---

    [Fact]
    public void FirstTabOpensAtStartAndAnotherTabSwapsPanelSpriteColourAndScale()
    {
        ToMainMenu(Player().prefs);
        Do("click Canvas/MainPanel/Settings");
        const string tabs = "Canvas/SettingsPanel/Tabs/";
        var menu = Get<MenuManager>("Canvas/SettingsPanel/Tabs");
        // At start, the first tab shows the TabActive sprite and a yellow label, and its panel is
        // scaled to 1.05.
        Assert.Equal("TabActive", Get<Image>(tabs + "TabGeneral").sprite.name);
        Assert.Equal(Color.yellow, Get<TMP_Text>(tabs + "TabGeneral/Label").color);
        Assert.True(Active("Canvas/SettingsPanel/GeneralTab") && !Active("Canvas/SettingsPanel/GraphicsTab"));
        Assert.Equal(1.05f, Find("Canvas/SettingsPanel/GeneralTab").transform.localScale.x, 3);

        Do("click " + tabs + "TabGraphics");
        Assert.True(Active("Canvas/SettingsPanel/GraphicsTab") && !Active("Canvas/SettingsPanel/GeneralTab"));
        Assert.Equal("TabActive", Get<Image>(tabs + "TabGraphics").sprite.name);
        Assert.Equal("TabDefault", Get<Image>(tabs + "TabGeneral").sprite.name);
        Assert.Equal(Color.white, Get<TMP_Text>(tabs + "TabGeneral/Label").color);
        Assert.Equal(Color.yellow, Get<TMP_Text>(tabs + "TabGraphics/Label").color);
        Transform graphicsTab = Find("Canvas/SettingsPanel/GraphicsTab").transform;
        Assert.Equal(1.05f, graphicsTab.localScale.x, 3);
        // menuItems[0] is the General tab, whose panel goes back to scale 1 once it is no longer
        // selected.
        Assert.Equal(1f, menu.menuItems[0].menuPanel.transform.localScale.x, 3);

        // The active tab again: no change and no sound.
        AudioSource sound = Get<AudioSource>("Canvas/SettingsPanel/Tabs");
        // Clicking the tab that is already active plays no sound. Switching back to General plays
        // exactly one and resets the Graphics panel's scale to 1.
        int clicks = sound.oneShotCount;
        Do("click " + tabs + "TabGraphics");
        Assert.Equal(clicks, sound.oneShotCount);
        Do("click " + tabs + "TabGeneral");
        Assert.Equal(1f, graphicsTab.localScale.x, 3);
        Assert.Equal(clicks + 1, sound.oneShotCount);
    }

    // --- 16. Daily reward ---

    [Fact]
    public void NewPlayerClaimsDayOneOnceAndTheSameDayRelaunchKeepsThePanelClosed()
    {
        string prefs = Player().prefs;
        ToMainMenu(prefs);
        const string days = "Canvas/DailyReward/Panel/Day";
        Assert.True(Active("Canvas/DailyReward/Panel"));
        // A new player can press only Day1. The label shows 100 COIN, and the balance is 500
        // before the claim.
        for (int d = 1; d <= 7; d++) Assert.Equal(d == 1, Get<Button>(days + d).interactable);
        Assert.Equal("100 COIN", Text(days + "1/RewardText"));
        Assert.True(Active(days + "1/Highlight"));
        Assert.Equal("500", Text("Canvas/TopBar/Coin"));

        Do("click " + days + "1");
        // 500 + 100 = 600 once the claim has been answered and the top bar has refreshed.
        Until(() => Text("Canvas/TopBar/Coin") == "600");
        Assert.Equal("Day 1 reward claimed: 100 coins, 0 diamonds.", Text(Popup));
        // Day2 becomes interactable only after the status reloads. Clicking the now disabled Day1
        // gets the host's refusal text instead of a click.
        Until(() => Get<Button>(days + "2").interactable);
        Assert.False(Get<Button>(days + "1").interactable);
        Assert.Equal("not clickable (inactive or not interactable)", Do("click " + days + "1"));

        // The server expects day 2 but refuses a second claim today; the button comes back.
        Do("click " + days + "2");
        // The server refuses a second claim on the same day. The client then enables Day2 again
        // and leaves the balance at 600.
        Until(() => Text(Popup) == "You have already claimed today's reward.");
        Assert.True(Get<Button>(days + "2").interactable);
        Assert.Equal("600", Text("Canvas/TopBar/Coin"));

        ToMainMenu(prefs);
        // The true argument includes inactive buttons, because the panel stays hidden on a
        // same-day relaunch; only the Day2 button may be interactable.
        var buttons = Find("Canvas/DailyReward").GetComponentsInChildren<DailyRewardButton>(true);
        Until(() => buttons.All(b => b.GetComponent<Button>().interactable == (b.dayNumber == 2)));
        Assert.False(Active("Canvas/DailyReward/Panel"));
    }

    // --- 17. Inventory ---

    [Fact]
    public void CardsPerSkinCategoryDetailWithPreviewAndEquipKeepsOnePerCategory()
    {
        // 1500 extra coins pay for items 1, 2 and 4 (see Player). Boats is the category shown
        // first, so only items 1 and 2, both of skin category 1, have cards.
        var (id, prefs) = Player(true, 1500, 1, 2, 4);
        ToMainMenu(prefs);
        Do("click Canvas/MainPanel/Inventory");
        Assert.Equal(new[] { "Card_Item_1_SkinCat_1_Spawned", "Card_Item_2_SkinCat_1_Spawned" }, Cards());
        Assert.Equal("Jalur Kuantan", Text(Card(1, 1) + "/Name"));
        Assert.Equal("ItemSprite_1", Get<Image>(Card(1, 1) + "/Icon").sprite.name);

        // Category 2: the skin material goes onto the preview model; a second selection closes the detail.
        Do("click Canvas/InventoryPanel/Outfits");
        Assert.Equal(new[] { "Card_Item_4_SkinCat_2_Spawned" }, Cards());
        Do("click " + Card(4, 2));
        Assert.Equal("Baju Merah", Text("Canvas/InventoryPanel/Detail/Panel/Name"));
        Assert.Equal("A bright red outfit for the whole rowing crew.", Text("Canvas/InventoryPanel/Detail/Panel/Description"));
        Renderer model = Get<Renderer>("Canvas/InventoryPanel/Detail/Preview/Model_4(Clone)");
        // Assert.Same requires the exact skin material from the item mapping on the preview model,
        // not a copy.
        Assert.Same(Scenes.Items.GetMapping(4).skinMaterial, model.sharedMaterial);
        // The selected card is enlarged to 1.1.
        Assert.Equal(1.1f, Find(Card(4, 2)).transform.localScale.x, 3);
        // Selecting the same card again hides the detail panel and the preview model.
        Do("click " + Card(4, 2));
        Assert.False(Active("Canvas/InventoryPanel/Detail/Panel"));
        Assert.False(Active("Canvas/InventoryPanel/Detail/Preview/Model_4(Clone)"));

        // A boat keeps its own material. EQUIP item 1, then item 2 of the same skin category unequips it.
        Do("click Canvas/InventoryPanel/Boats");
        Do("click " + Card(1, 1));
        // A boat preview keeps its model's own material instead of taking a skin material.
        Assert.Equal("ModelMaterial_1", Get<Renderer>("Canvas/InventoryPanel/Detail/Preview/Model_1(Clone)").sharedMaterial.name);
        // EQUIP item 1 and at once open item 2: the answer marks item 1.
        UIHost.Click(Find("Canvas/InventoryPanel/Detail/Panel/Use"));
        // UIHost.Click does not wait between the clicks, so card 2 is opened while item 1's equip
        // request is still pending. The answer must still mark item 1, not the item now on show.
        UIHost.Click(Find(Card(2, 1)));
        Until(() => !Active("Canvas/InventoryPanel/Detail/Panel"));
        Assert.True(Active(Card(1, 1) + "/Equipped"));
        Assert.False(Active(Card(2, 1) + "/Equipped"));
        // Equipping item 2 in the same skin category clears item 1. The server must then report
        // item 2 as the only equipped item.
        Equip(2, 1, "EQUIP");
        Assert.True(Active(Card(2, 1) + "/Equipped"));
        Assert.False(Active(Card(1, 1) + "/Equipped"));
        var equipped = Post("get_inventory.php", ("user_id", id)).GetProperty("inventory").EnumerateArray()
            .Where(i => i.GetProperty("is_equipped").GetInt32() == 1).Select(i => i.GetProperty("item_id").GetInt32());
        Assert.Equal(new[] { 2 }, equipped);
        // The label reads UNEQUIP for an equipped item; after the click the server reports no
        // equipped items at all.
        Equip(2, 1, "UNEQUIP");
        Assert.False(Active(Card(2, 1) + "/Equipped"));
        Assert.DoesNotContain(Post("get_inventory.php", ("user_id", id)).GetProperty("inventory").EnumerateArray(),
            i => i.GetProperty("is_equipped").GetInt32() == 1);
    }

    /// <summary>
    /// Opens the card only if the detail is not already showing, then asserts the button label so
    /// that the expected equip state is checked before clicking. Closing of the detail panel is
    /// taken as the sign that the server has answered.
    /// </summary>
    static void Equip(int item, int skin, string label)
    {
        if (!Active("Canvas/InventoryPanel/Detail/Panel")) Do("click " + Card(item, skin));
        Assert.Equal(label, Text("Canvas/InventoryPanel/Detail/Panel/Use/Label"));
        Do("click Canvas/InventoryPanel/Detail/Panel/Use");
        Until(() => !Active("Canvas/InventoryPanel/Detail/Panel"));
    }

    [Fact]
    public void NextLaunchDrawsCardsFromTheCacheWithoutFetching()
    {
        var (id, prefs) = Player(true, 0, 1);
        ToMainMenu(prefs);
        Do("click Canvas/MainPanel/Inventory");
        Equip(1, 1, "EQUIP");
        // The equip round trip leaves the inventory cache in PlayerPrefs holding item 1's name.
        Assert.Contains("Jalur Kuantan", PlayerPrefs.GetString("UserInventoryDataCache"));

        // Bought elsewhere after this session: the next launch shows the cached items only.
        Post("purchase_item.php", ("user_id", id), ("item_id", 4), ("currency", "coin"), ("price", 200));
        // The relaunch loads the inventory from that cache without fetching, so item 4, bought
        // after the cache was written, is missing.
        ToMainMenu(prefs);
        Assert.True(InventoryDataManager.Instance.IsInventoryLoaded());
        Do("click Canvas/MainPanel/Inventory");
        Assert.Equal(new[] { "Card_Item_1_SkinCat_1_Spawned" }, Cards());
        Assert.True(Active(Card(1, 1) + "/Equipped"));
        Do("click Canvas/InventoryPanel/Outfits");
        Assert.Empty(Cards());
        Assert.False(InventoryDataManager.Instance.HasItem(4));

        // A refresh (as a purchase forces) is on its way when the panel asks again: it still lands.
        InventoryDataManager.Instance.StartFetchInventory(true);
        // This second call, without force, comes while the forced fetch is still running; item 4
        // must still turn up.
        InventoryDataManager.Instance.StartFetchInventory();
        Until(() => InventoryDataManager.Instance.HasItem(4));
    }

    // --- 18. Language ---

    [Theory]
    [InlineData(false)]
    [InlineData(true)]
    public void IndonesianByButtonsOrDropdownChangesLabelsPopupsAndEquipAndIsKept(bool dropdown)
    {
        string prefs = Player(true, 0, 1).prefs;
        ToMainMenu(prefs);
        if (dropdown)
        {
            // Escape opens the settings overlay. Dropdown value 1 selects Indonesian and takes
            // effect at once, unlike the buttons in the other branch, which wait for Confirm.
            Do("key Escape");
            Do("call Canvas/EscSettings/Panel/LanguageDropdown TMP_Dropdown.set_value 1");
            Assert.Equal("PENGATURAN", Text("Canvas/EscSettings/Panel/Title"));
            Assert.Equal("MAIN", Text("Canvas/MainPanel/Play/Label"));
            Do("key Escape");
        }
        else
        {
            Do("click Canvas/MainPanel/Settings");
            Do("click Canvas/SettingsPanel/GeneralTab/Indonesian");
            Assert.Equal("SETTINGS", Text("Canvas/SettingsPanel/Title")); // not before Confirm
            Do("click Canvas/SettingsPanel/GeneralTab/Confirm");
            Assert.Equal("PENGATURAN", Text("Canvas/SettingsPanel/Title"));
            Assert.Equal("Bahasa", Text("Canvas/SettingsPanel/GeneralTab/LanguageLabel"));
            Assert.Equal("UMUM", Text("Canvas/SettingsPanel/Tabs/TabGeneral/Label"));
            Do("click Canvas/SettingsPanel/Back");
        }
        Assert.Equal("MENU UTAMA", Text("Canvas/MainPanel/Title")); // hidden behind Settings, refreshed when shown
        // The choice is saved under CurrentLanguage, which the relaunch below reads.
        Assert.Equal("id", PlayerPrefs.GetString("CurrentLanguage"));
        Do("click Canvas/MainPanel/Inventory");
        Do("click " + Card(1, 1));
        Assert.Equal("PASANG", Text("Canvas/InventoryPanel/Detail/Panel/Use/Label"));
        Do("click Canvas/DailyReward/Panel/Day1");
        // Daily reward popups are written in the selected language.
        Until(() => Text(Popup) == "Hadiah hari ke-1 diklaim: 100 koin, 0 diamond.");

        // The static is reset to English before relaunching, so an Indonesian label afterwards can
        // only come from the saved preference.
        LanguageSelector.CurrentLanguage = "en";
        ToMainMenu(prefs);
        Assert.Equal("id", LanguageSelector.CurrentLanguage);
        Assert.Equal("MAIN", Text("Canvas/MainPanel/Play/Label"));
        Assert.Equal("MENU UTAMA", Text("Canvas/MainPanel/Title"));
    }

    // --- 19. Visual settings ---

    [Fact]
    public void GraphicsDropdownsSetQualityAndAreRestoredAtTheNextStart()
    {
        string prefs = Player().prefs;
        ToMainMenu(prefs);
        Do("click Canvas/MainPanel/Settings");
        Do("click Canvas/SettingsPanel/Tabs/TabGraphics");
        const string graphics = "call Canvas/SettingsPanel/GraphicsTab/";
        // Each dropdown index maps to a value, as the asserts trace: quality 1 gives level 1,
        // anti-aliasing 3 gives 8 samples, shadows 3 gives VeryHigh and textures 2 gives a mipmap
        // limit of 2.
        Do(graphics + "Quality TMP_Dropdown.set_value 1");
        Assert.Equal(1, QualitySettings.GetQualityLevel());
        Do(graphics + "AntiAliasing TMP_Dropdown.set_value 3");
        Do(graphics + "Shadows TMP_Dropdown.set_value 3");
        Do(graphics + "Textures TMP_Dropdown.set_value 2");
        Assert.Equal(8, QualitySettings.antiAliasing);
        Assert.Equal(ShadowResolution.VeryHigh, QualitySettings.shadowResolution);
        Assert.Equal(2, QualitySettings.globalTextureMipmapLimit);

        ToMainMenu(prefs); // the engine starts again at its defaults (Ultra)
        Assert.Equal(1, QualitySettings.GetQualityLevel());
        Assert.Equal(8, QualitySettings.antiAliasing);
        Assert.Equal(ShadowResolution.VeryHigh, QualitySettings.shadowResolution);
        Assert.Equal(2, QualitySettings.globalTextureMipmapLimit);
        Do("click Canvas/MainPanel/Settings");
        Do("click Canvas/SettingsPanel/Tabs/TabGraphics");
        // On the next start the quality dropdown shows the restored value.
        Assert.Equal(1, Get<TMP_Dropdown>("Canvas/SettingsPanel/GraphicsTab/Quality").value);

        // A manager with a dropdown left unassigned still listens to the others.
        TMP_Dropdown shadows = null;
        // A manager built with only its shadow dropdown must still react to that dropdown's
        // change; value 0 gives Low.
        EngineHost.Build(() =>
        {
            var visual = Kit.Add<VisualSettingsManager>("Graphics");
            visual.shadowDropdown = shadows = Kit.Add<TMP_Dropdown>("Shadows", visual.transform);
        });
        shadows.value = 0;
        Assert.Equal(ShadowResolution.Low, QualitySettings.shadowResolution);
    }

    // --- 20. Settings by Escape ---

    [Fact]
    public void EscapeTogglesSettingsAndPausesTimeAndTheCursor()
    {
        ToMainMenu(Player().prefs);
        Do("key Escape");
        Assert.True(Active("Canvas/EscSettings/Panel"));
        // Opening the overlay pauses time and frees the cursor. Game time then stays still through
        // 0.5 s of waiting.
        Assert.Equal(0f, Time.timeScale);
        Assert.True(Cursor.visible);
        Assert.Equal(CursorLockMode.None, Cursor.lockState);
        float before = Time.time;
        Harness.Wait(0.5f);
        Assert.Equal(before, Time.time);

        // A second Escape undoes the pause and hides and locks the cursor again.
        Do("key Escape");
        Assert.False(Active("Canvas/EscSettings/Panel"));
        Assert.Equal(1f, Time.timeScale);
        Assert.False(Cursor.visible);
        Assert.Equal(CursorLockMode.Locked, Cursor.lockState);

        Do("key Escape");
        // Closing with the button also unpauses, and the next Escape opens the overlay again
        // rather than closing it.
        Do("click Canvas/EscSettings/Panel/Close");
        Assert.False(Active("Canvas/EscSettings/Panel"));
        Assert.Equal(1f, Time.timeScale);
        Do("key Escape");
        Assert.True(Active("Canvas/EscSettings/Panel"));
    }

    // --- 21, 22. Leaderboard card and small displays ---

    [Fact]
    public void LeaderboardCardShowsRankNameLevelGroupedScoreAndHighlight()
    {
        ToMainMenu(Player().prefs);
        Do("click Canvas/MainPanel/Leaderboard");
        var card = Get<LeaderboardCard>("Canvas/LeaderboardPanel/Card");
        card.SetData(3, "Dara", 12, 1234567);
        // The score is grouped with N0 in the current culture, for example "1,234,567" in an
        // English culture, so the expected text is formatted the same way.
        Assert.Equal(new[] { "3", "Dara", "Lv.12", 1234567.ToString("N0") },
            new[] { "Rank", "Username", "Level", "Score" }.Select(t => Text("Canvas/LeaderboardPanel/Card/" + t)));
        card.SetHighlight(true);
        // The card swaps between a highlight sprite and a default sprite.
        Assert.Equal("CardHighlight", Get<Image>("Canvas/LeaderboardPanel/Card").sprite.name);
        card.SetHighlight(false);
        Assert.Equal("CardDefault", Get<Image>("Canvas/LeaderboardPanel/Card").sprite.name);
    }

    [Fact]
    public void SmallDisplaysShowVersionTipOpponentTimedPanelAndDropdownValues()
    {
        string version = Application.version;
        // The version is changed only for the launch and restored in finally even if the launch
        // fails. The label keeps the "v2.4.0" it was given at start.
        Application.version = "2.4.0";
        try { ToMainMenu(Player().prefs); }
        finally { Application.version = version; }
        Assert.Equal("v2.4.0", Text("Canvas/MainPanel/Version"));

        var tip = Get<RandomTextDisplay>("Canvas/MainPanel/Tip");
        // Tips longer than 120 characters are cut to 117 characters plus "...", giving 120 in all;
        // a 130-character tip shows 117 a's and the dots.
        Assert.Contains(Text("Canvas/MainPanel/Tip"), tip.randomTexts.Select(t => t.Length > 120 ? t.Substring(0, 117) + "..." : t));
        tip.randomTexts = new[] { new string('a', 130) };
        tip.DisplayNewRandomText();
        Assert.Equal(new string('a', 117) + "...", Text("Canvas/MainPanel/Tip"));

        Do("click Canvas/MainPanel/Play");
        Assert.False(string.IsNullOrEmpty(Text("Canvas/PlayPanel/Opponent/Name")));
        // The random opponent's level must lie between 1 and 49 inclusive.
        Assert.InRange(int.Parse(Text("Canvas/PlayPanel/Opponent/Level")), 1, 49);

        // Shown at start, closed after activeDuration 2 s, then the 0.5 s close clip plus 0.5 s.
        var timed = Get<TimedPanelController>("Canvas/Announcement");
        Assert.True(Active("Canvas/Announcement/Panel"));
        // ShowPanel restarts the timer. IsClose is still false at 1.9 s and true at 2.1 s while
        // the panel is still shown. By 3.15 s the panel is hidden, after 2 + 0.5 + 0.5 = 3 s.
        timed.ShowPanel();
        Harness.Wait(1.9f);
        Assert.False(timed.panelAnimator.GetBool("IsClose"));
        Harness.Wait(0.2f);
        Assert.True(timed.panelAnimator.GetBool("IsClose") && Active("Canvas/Announcement/Panel"));
        Harness.Wait(1.05f);
        Assert.False(Active("Canvas/Announcement/Panel"));

        Do("click Canvas/DropdownSample/Show");
        // With nothing selected, Show writes an error. After values 1 and 2 are set, it lists them
        // as "1 - 2".
        Assert.Equal("Error: Please make a selection", Text("Canvas/DropdownSample/Text"));
        Do("call Canvas/DropdownSample/Dropdown TMP_Dropdown.set_value 1");
        Do("call Canvas/DropdownSample/DropdownPlaceholder TMP_Dropdown.set_value 2");
        Do("click Canvas/DropdownSample/Show");
        Assert.Equal("Selected values:\n1 - 2", Text("Canvas/DropdownSample/Text"));
    }

    // --- 23. New-player redirect ---

    [Theory]
    [InlineData(false, "StoryMode")]
    [InlineData(true, "MainMenu")]
    public void PlayIsRedirectedToStoryModeUntilTheStoryIsDone(bool storyDone, string scene)
    {
        // Without the story flag in the saved session, Play loads StoryMode instead of opening the
        // Play panel.
        ToMainMenu(Player(storyDone).prefs);
        Do("click Canvas/MainPanel/Play");
        Harness.Wait(0.1f);
        Assert.Equal(scene, Scene);
        if (!storyDone) return;
        Assert.True(Active("Canvas/PlayPanel"));
        var check = Get<SceneCheckManager>("Canvas/PlayPanel");
        // ResetProgress writes SudahStoryMode as 0, and the static SetStoryModeCompleted writes it
        // back as 1.
        check.ResetProgress();
        Assert.Equal(0, PlayerPrefs.GetInt("SudahStoryMode"));
        SceneCheckManager.SetStoryModeCompleted();
        Assert.Equal(1, PlayerPrefs.GetInt("SudahStoryMode"));
    }
}
