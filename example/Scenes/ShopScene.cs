using TMPro;
using UnityEngine;

public static partial class Scenes
{
    /// <summary>
    /// Shop: the coin/diamond balance, the catalogue list (Canvas/ShopList/Content/Item_ID/Detail), the detail
    /// panel (Canvas/ShopDetail/Panel with CoinBuy, DiamondBuy, RupiahBuy, ItemValue, Close; the model under
    /// ShopPreview/ModelSpawn),
    /// the purchase confirmation, FeedbackPopup, the navbar with its local settings and loading panels.
    /// </summary>
    static void Shop()
    {
        Transform canvas = Kit.Obj("Canvas").transform;

        Transform top = Kit.Obj("TopBar", canvas).transform;
        ShopBalance("Coin", top, DataType.Coin);
        ShopBalance("Diamond", top, DataType.Diamond);

        // The catalogue list; each entry's Detail button is wired by ShopManagerPanel at runtime.
        var list = Kit.Add<ShopManagerPanel>("ShopList", canvas);
        list.contentParent = Kit.Obj("Content", list.transform).transform;
        GameObject entry = Kit.Obj("ItemEntry");
        Kit.Text("Name", entry.transform);
        Kit.Button("Detail", entry.transform);
        list.itemEntryPrefab = EngineHost.MakePrefab(entry);

        // The detail panel: the component stays on an active object, panelRoot is shown and hidden.
        var detail = Kit.Add<ShopDetailPanel>("ShopDetail", canvas);
        Transform panel = Kit.Obj("Panel", detail.transform).transform;
        detail.panelRoot = panel.gameObject;
        detail.nameText = Kit.Text("Name", panel);
        detail.longDescriptionText = Kit.Text("Description", panel);
        detail.coinBuyButtonRoot = Kit.Button("CoinBuy", panel).gameObject;
        detail.coinPriceText = Kit.Text("Price", detail.coinBuyButtonRoot.transform);
        detail.diamondBuyButtonRoot = Kit.Button("DiamondBuy", panel).gameObject;
        detail.diamondPriceText = Kit.Text("Price", detail.diamondBuyButtonRoot.transform);
        Transform rupiah = Kit.Button("RupiahBuy", panel).transform;
        detail.rupiahBuyButtonRoot = rupiah.gameObject;
        detail.rupiahRegularPriceText = Kit.Text("RegularPrice", rupiah);
        detail.rupiahSpecialPriceText = Kit.Text("SpecialPrice", rupiah);
        detail.rupiahSpecialIndicator = Kit.Obj("SpecialIndicator", rupiah);
        Transform value = Kit.Obj("ItemValue", panel).transform;
        detail.itemValueRoot = value.gameObject;
        detail.coinValueDisplay = Kit.Obj("CoinValue", value);
        detail.coinValueIcon = Kit.Image("Icon", detail.coinValueDisplay.transform);
        detail.coinValueText = Kit.Text("Value", detail.coinValueDisplay.transform);
        detail.diamondValueDisplay = Kit.Obj("DiamondValue", value);
        detail.diamondValueIcon = Kit.Image("Icon", detail.diamondValueDisplay.transform);
        detail.diamondValueText = Kit.Text("Value", detail.diamondValueDisplay.transform);
        // The 3D preview stands in the world, outside the hidden panel (a model spawned under an inactive
        // parent would have no active Renderer for the skin material).
        detail.spawnPoint3D = Kit.Obj("ModelSpawn", Kit.Obj("ShopPreview").transform).transform;
        detail.coinSpriteIcon = Kit.Sprite("CoinIcon");
        detail.diamondSpriteIcon = Kit.Sprite("DiamondIcon");
        Kit.Button("Close", panel, detail.HidePanel);

        Kit.Add<ShopAssetManager>("ShopAssets").assetMapping = Items;

        // ConfirmationPopup wires its own Confirm and Cancel buttons in Start.
        var confirm = Kit.Add<ConfirmationPopup>("ConfirmationPopup", canvas);
        confirm.rootPanel = Kit.Obj("Panel", confirm.transform);
        confirm.messageText = Kit.Text("Message", confirm.rootPanel.transform);
        confirm.confirmButton = Kit.Button("Confirm", confirm.rootPanel.transform);
        confirm.cancelButton = Kit.Button("Cancel", confirm.rootPanel.transform);
        Kit.Add<PurchaseManager>("PurchaseManager").confirmationPopup = confirm;

        FeedbackPopupUI(canvas);

        var navbar = Kit.Add<NavbarManager>("Navbar", canvas);
        navbar.audioSource = navbar.gameObject.AddComponent<AudioSource>();
        navbar.clickSound = AudioClip.Create("NavbarClick", 0.2f);
        navbar.localSettingsPanel = Kit.Obj("SettingsPanel", canvas, active: false);
        Kit.Text("Title", navbar.localSettingsPanel.transform, "Settings");
        Kit.Button("Close", navbar.localSettingsPanel.transform, navbar.CloseLocalSettings);
        navbar.loadingPanel = Kit.Obj("LoadingPanel", canvas);
        Kit.Text("Text", navbar.loadingPanel.transform, "Loading...");
        Kit.Button("Home", navbar.transform, navbar.NavigateToHome);
        Kit.Button("Profile", navbar.transform, navbar.NavigateToProfile);
        Kit.Button("Settings", navbar.transform, navbar.OpenSettings);
        Kit.Button("Shop", navbar.transform, navbar.NavigateToShop);
    }

    /// <summary>A balance text the player sees, kept up to date by DataDisplayManager from the profile.</summary>
    static void ShopBalance(string name, Transform parent, DataType type)
    {
        TextMeshProUGUI text = Kit.Text(name, parent);
        var display = text.gameObject.AddComponent<DataDisplayManager>();
        display.dataType = type;
        display.targetText = text;
    }
}
