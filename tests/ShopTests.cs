/*
 * Drives the Shop scene with Harness commands and checks the panels against data read back from
 * the server. OpenShop registers a fresh account and keeps its id in the user field, which Owned
 * and Profile then query, so each purchase is checked both on screen and on the server. Buy chains
 * the three clicks of a purchase and waits for the answer. Tests read the outcome from the
 * feedback popup, the top bar and the detail panel's buttons.
 */
using System.Linq;
using System.Text.Json;
using UnityEngine;
using Xunit;
using static Harness;

/// <summary>Shop scene (jobs 24, 25 and the ConfirmationPopup of job 12) against the server stand-in.</summary>
public class ShopTests : GameTest
{
    /// <summary>
    /// Path prefixes ending in a slash, so element names are appended directly.
    /// </summary>
    const string Detail = "Canvas/ShopDetail/Panel/", Confirm = "Canvas/ConfirmationPopup/Panel/";
    /// <summary>
    /// Set by OpenShop; Owned and Profile read this account, so they only mean something after
    /// OpenShop has run.
    /// </summary>
    int user;

    // Exceptions count only while the Shop scene is active, and the tests check them where they choose.
    public ShopTests() : base(checkAtEnd: false, onlyInScene: "Shop") { }

    /// <summary>
    /// A returning player opens the shop: registered and logged in on the server, the session saved as the
    /// game saves it (and the story done), relaunched into MainMenu, then the Shop scene.
    /// </summary>
    void OpenShop(int raceCoins = 0)
    {
        (user, string prefs) = NewSession(extraCoins: raceCoins);
        // The waits keep the steps in order: the launch gets time to reach MainMenu before the
        // scene command, and the Shop scene gets a pause before any test touches it.
        Harness.Launch(prefs);
        Harness.Wait(3.3f);
        Harness.Do("scene Shop");
        Harness.Wait(0.3f);
    }

    /// <summary>
    /// FirstOrDefault yields 0 when the inventory has no row for the item, so an item that was
    /// never bought reads as 0.
    /// </summary>
    int Owned(int item) => Post("get_inventory.php", ("user_id", user)).GetProperty("inventory").EnumerateArray()
        .Where(i => i.GetProperty("item_id").GetInt32() == item).Select(i => i.GetProperty("quantity").GetInt32()).FirstOrDefault();

    /// <summary>Detail on an entry, a buy button, then Confirm; the answer arrives.</summary>
    static void Buy(int item, string button)
    {
        // Each click must answer "clicked", so a hidden or missing button fails the test at that
        // step instead of later as a wrong popup text. The closing wait lets the server's answer
        // arrive before callers read the popup.
        Assert.Equal("clicked", Harness.Do($"click Canvas/ShopList/Content/Item_{item}/Detail"));
        Assert.Equal("clicked", Harness.Do("click " + Detail + button));
        Assert.Equal("clicked", Harness.Do("click " + Confirm + "Confirm"));
        Harness.Wait(0.3f);
    }

    [Fact]
    public void CatalogueListsTheServerItemsAndDetailShowsOne()
    {
        OpenShop();
        // The expected names come from the server catalogue, so every catalogue item needs a list
        // entry named Item_ plus its id_item that shows the same name.
        JsonElement[] items = JsonDocument.Parse(Http.GetStringAsync(Harness.ServerUrl + "get_all_shop_items.php").Result)
            .RootElement.GetProperty("data").EnumerateArray().ToArray();
        foreach (JsonElement item in items)
            Assert.Equal(item.GetProperty("name").GetString(), Text($"Canvas/ShopList/Content/Item_{item.GetProperty("id_item").GetInt32()}/Name"));
        Assert.False(Active(Detail));

        Assert.Equal("clicked", Harness.Do("click Canvas/ShopList/Content/Item_2/Detail"));
        Assert.Equal("Jalur Naga", Text(Detail + "Name"));
        Assert.Equal("A long boat carved with a dragon's head at the bow, now at a special price.", Text(Detail + "Description"));
        Assert.Equal("1200", Text(Detail + "CoinBuy/Price"));
        Assert.Equal("20", Text(Detail + "DiamondBuy/Price"));
        Assert.False(Active(Detail + "RupiahBuy"));
        Assert.Equal("600", Text(Detail + "ItemValue/CoinValue/Value"));
        Assert.Contains("sprite=CoinIcon", Harness.Do("show " + Detail + "ItemValue/CoinValue/Icon"));
        Assert.Equal("10", Text(Detail + "ItemValue/DiamondValue/Value"));
        // Opening a detail spawns the item's model under ModelSpawn, and Close must remove it
        // again, which the child count of zero checks.
        Assert.True(Active("ShopPreview/ModelSpawn/Model_2(Clone)"));

        Assert.Equal("clicked", Harness.Do("click " + Detail + "Close"));
        Assert.False(Active(Detail));
        Assert.Equal(0, Find("ShopPreview/ModelSpawn").transform.childCount);
        Assert.Empty(exceptions);
    }

    // Item 3 diamond-only, 4 a skin (category 2), 5 rupiah; null = hidden.
    [Theory]
    [InlineData(3, null, "50", null, null, "25")]
    [InlineData(4, "200", null, null, null, null)]
    [InlineData(5, null, null, "Rp 150.000", null, null)]
    public void DetailShowsTheButtonsValuesAndModelTheItemAllows(int item, string coin, string diamond, string rupiah, string valueCoin, string valueDiamond)
    {
        OpenShop();
        Harness.Do($"click Canvas/ShopList/Content/Item_{item}/Detail");
        Assert.Equal(coin, Text(Detail + "CoinBuy/Price"));
        Assert.Equal(diamond, Text(Detail + "DiamondBuy/Price"));
        Assert.Equal(rupiah, Text(Detail + "RupiahBuy/SpecialPrice"));
        // When there is no special price, the regular rupiah price is blank rather than hidden.
        if (rupiah != null) Assert.Equal("", Text(Detail + "RupiahBuy/RegularPrice"));
        Assert.False(Active(Detail + "RupiahBuy/SpecialIndicator"));
        Assert.Equal(valueCoin, Text(Detail + "ItemValue/CoinValue/Value"));
        Assert.Equal(valueDiamond, Text(Detail + "ItemValue/DiamondValue/Value"));
        Assert.True(Active(Detail + "ItemValue")); // categories 1-4, skins included

        // Slot 0 of the model: the skin material for category 2, the model's own otherwise.
        ItemData data = ShopDataManager.Instance.GetItemById(item);
        ItemAssetMapping.ItemMapping mapping = Scenes.Items.GetMapping(data.item_object_id);
        Material slot0 = Find("ShopPreview/ModelSpawn").GetComponentInChildren<MeshRenderer>().sharedMaterials[0];
        // Assert.Same compares references, so the renderer must hold the exact mapped skin
        // material. Other categories only need a material name that starts with ModelMaterial_
        // followed by the object id.
        if (data.category_id == 2) Assert.Same(mapping.skinMaterial, slot0);
        else Assert.StartsWith("ModelMaterial_" + data.item_object_id, slot0.name);
        Assert.Empty(exceptions);
    }

    [Fact]
    public void SpecialRupiahPriceStrikesTheRegularOneUntilAnotherItemIsShown()
    {
        OpenShop();
        // Id 99 is not in the list, so the panel is fed directly. A special price of 99000 below
        // the regular 150000 is what strikes the regular price and shows the indicator.
        var sale = new ItemData { id_item = 99, name = "Songket Sale", price_rupiah = 150000, special_price_rupiah = 99000, can_buy_rupiah = 1, is_purchasable = 1, item_object_id = 5, category_id = 2 };
        ShopDetailPanel.Instance.DisplayItemDetails(sale);
        Assert.Equal("<strikethrough><color=#808080>Rp 150.000</color></strikethrough>", Text(Detail + "RupiahBuy/RegularPrice"));
        Assert.Equal("Rp 99.000", Text(Detail + "RupiahBuy/SpecialPrice"));
        Assert.True(Active(Detail + "RupiahBuy/SpecialIndicator"));

        // Item 5 has no special price, so the strike and the indicator must clear. This means the
        // panel resets them for every item instead of keeping the last item's state.
        Harness.Do("click Canvas/ShopList/Content/Item_5/Detail");
        Assert.Equal("", Text(Detail + "RupiahBuy/RegularPrice"));
        Assert.False(Active(Detail + "RupiahBuy/SpecialIndicator"));
    }

    [Fact]
    public void BuyWithCoinsConfirmsPaysTheSpecialPriceAndShowsTheMessage()
    {
        OpenShop(raceCoins: 1000);
        // The race coins raise the start balance from 500 to 1500. N0 adds the current culture's
        // group separator.
        Assert.Equal(1500.ToString("N0"), Text("Canvas/TopBar/Coin"));
        Harness.Do("click Canvas/ShopList/Content/Item_2/Detail");
        Harness.Do("click " + Detail + "CoinBuy");
        Assert.Equal("Buy Jalur Naga for 1200 coin?", Text(Confirm + "Message"));
        Harness.Do("click " + Confirm + "Confirm");
        // The popup closes as soon as Confirm is clicked, before the answer arrives. 1500 minus
        // the 1200 price leaves 300, which is then checked on the top bar, on the server profile
        // and as one owned copy.
        Assert.False(Active(Confirm));
        Harness.Wait(0.3f);

        Assert.Equal("You bought Jalur Naga.", Text(Popup));
        Assert.Equal("300", Text("Canvas/TopBar/Coin"));
        Assert.Equal(300, Profile(user).GetProperty("coin").GetInt32());
        Assert.Equal(1, Owned(2));
        Assert.Empty(exceptions);
    }

    [Fact]
    public void BoughtItemLosesItsBuyButtons()
    {
        OpenShop();
        // Paying with diamonds takes the balance from 10 to 2. Both buy buttons disappear at once
        // and stay hidden when the item is opened again.
        Buy(6, "DiamondBuy");
        Assert.Equal("You bought Dayung Ukir.", Text(Popup));
        Assert.Equal("2", Text("Canvas/TopBar/Diamond"));
        Assert.False(Active(Detail + "CoinBuy"));
        Assert.False(Active(Detail + "DiamondBuy"));
        Harness.Do("click Canvas/ShopList/Content/Item_6/Detail");
        Assert.False(Active(Detail + "CoinBuy"));
        Assert.Equal("Dayung Ukir", Text(Detail + "Name"));
    }

    [Fact]
    public void ConsumablesAndThrowablesCanBeBoughtAgain()
    {
        OpenShop();
        // Items 51 and 53 keep their coin button after a purchase. Together they cost 250 of the
        // 500 coins, and the server shows one copy of each.
        Buy(51, "CoinBuy");
        Assert.True(Active(Detail + "CoinBuy"));
        Buy(53, "CoinBuy");
        Assert.Equal("You bought Random Throw Item.", Text(Popup));
        Assert.True(Active(Detail + "CoinBuy"));
        Assert.Equal("250", Text("Canvas/TopBar/Coin"));
        Assert.Equal(1, Owned(51));
        Assert.Equal(1, Owned(53));
        Assert.Empty(exceptions);
    }

    [Fact]
    public void CancelHidesTheConfirmationAndBuysNothing()
    {
        OpenShop();
        Harness.Do("click Canvas/ShopList/Content/Item_1/Detail");
        Harness.Do("click " + Detail + "CoinBuy");
        Assert.Equal("Buy Jalur Kuantan for 300 coin?", Text(Confirm + "Message"));
        // After Cancel and the wait, no feedback popup appears, and the coins, the inventory and
        // the buy button are unchanged.
        Assert.Equal("clicked", Harness.Do("click " + Confirm + "Cancel"));
        Assert.False(Active(Confirm));
        Harness.Wait(0.3f);

        Assert.False(Active("Canvas/FeedbackPopup/Panel"));
        Assert.Equal("500", Text("Canvas/TopBar/Coin"));
        Assert.Equal(500, Profile(user).GetProperty("coin").GetInt32());
        Assert.Equal(0, Owned(1));
        Assert.True(Active(Detail + "CoinBuy"));
    }

    [Theory]
    [InlineData(2, "CoinBuy", "Not enough coins.")]
    [InlineData(5, "RupiahBuy", "Payment has not been completed.")]
    public void RefusedPurchaseShowsTheServersMessageAndChangesNothing(int item, string button, string message)
    {
        // Item 2 costs 1200 against 500 coins, and the rupiah purchase is refused. Either way the
        // popup shows the server's text, both balances keep their start values and the button used
        // stays visible.
        OpenShop();
        Buy(item, button);
        Assert.Equal(message, Text(Popup));
        Assert.Equal("500", Text("Canvas/TopBar/Coin"));
        Assert.Equal("10", Text("Canvas/TopBar/Diamond"));
        Assert.Equal(0, Owned(item));
        Assert.True(Active(Detail + button));
        Assert.Empty(exceptions);
    }
}
