using UnityEngine;
using TMPro; // Wajib: Menggunakan TextMeshPro untuk UI teks
using UnityEngine.UI; // Wajib: Jika ada Image atau tombol standar
using System.Globalization; // Wajib: Diperlukan untuk formatting angka Rupiah (N0)
using System.Collections.Generic; // Wajib: Diperlukan untuk List<int>

public class ShopDetailPanel : MonoBehaviour
{
    // =======================================================
    // 0. SINGLETON & INITIALIZATION
    // =======================================================
    public static ShopDetailPanel Instance { get; private set; }

    // List Kategori yang boleh membeli berulang kali (7: Throw, 8: Consumable)
    private readonly List<int> categoryBolehBeliBerulang = new List<int>() { 7, 8 };


    // =======================================================
    // 1. DATA & REFERENCES
    // =======================================================
    
    [Header("Item Data")]
    // Variabel Penting: Menyimpan item yang sedang ditampilkan saat panel aktif
    private ItemData currentItemData;

    [Header("Basic UI")]
    public TextMeshProUGUI nameText; 
    public TextMeshProUGUI longDescriptionText; 
    public GameObject panelRoot; 
    
    [Header("Purchase Buttons (Buy Button is the Root)")]
    public GameObject coinBuyButtonRoot;
    public TextMeshProUGUI coinPriceText;
    
    public GameObject diamondBuyButtonRoot;
    public TextMeshProUGUI diamondPriceText;
    
    [Header("Rupiah Purchase Button (Special Price Logic)")]
    public GameObject rupiahBuyButtonRoot;
    public TextMeshProUGUI rupiahRegularPriceText;
    public TextMeshProUGUI rupiahSpecialPriceText;
    public GameObject rupiahSpecialIndicator;
    
    [Header("Item Value Display")]
    public GameObject itemValueRoot;
    public GameObject coinValueDisplay;
    public Image coinValueIcon;
    public TextMeshProUGUI coinValueText;
    
    public GameObject diamondValueDisplay;
    public Image diamondValueIcon;
    public TextMeshProUGUI diamondValueText;

    [Header("3D Object Display")]
    public Transform spawnPoint3D;
    private GameObject current3DObject;

    [Header("Asset References")]
    public Sprite coinSpriteIcon;
    public Sprite diamondSpriteIcon;

    // =======================================================
    // 2. UNITY LIFECYCLE METHODS
    // =======================================================

    void Awake()
    {
        // A second panel destroys itself so Instance keeps pointing at the first one; the rest of
        // Awake still runs on the copy being destroyed.
        if (Instance == null)
        {
            Instance = this;
        }
        else
        {
            Destroy(gameObject);
        }
        
        // The panel starts hidden and empty, so nothing shows until DisplayItemDetails is called.
        if (panelRoot != null) panelRoot.SetActive(false);
        ClearPanelContent();
    }
    
    void OnEnable()
    {
        // Berlangganan ke event InventoryDataManager saat panel diaktifkan
        if (InventoryDataManager.Instance != null)
        {
            // The handler is only attached if InventoryDataManager already exists when this is
            // enabled; a manager created later is never subscribed.
            InventoryDataManager.Instance.OnInventoryLoaded += OnInventoryDataRefreshed;
        }
    }
    
    void OnDisable()
    {
        // Berhenti berlangganan saat panel dinonaktifkan
        if (InventoryDataManager.Instance != null)
        {
            // Unsubscribing here keeps the manager from calling back into a disabled or destroyed
            // panel.
            InventoryDataManager.Instance.OnInventoryLoaded -= OnInventoryDataRefreshed;
        }

        // Panggil fungsi untuk reset panel
        HidePanel();
    }
    
    /// <summary>
    /// Dipanggil oleh InventoryDataManager setelah data inventaris diperbarui (setelah pembelian).
    /// </summary>
    private void OnInventoryDataRefreshed()
    {
        // Jika panel sedang terbuka dan menampilkan item, refresh tombol beli
        if (currentItemData != null)
        {
            // A refresh with no item shown is ignored, because currentItemData is null after
            // ClearPanelContent.
            Debug.Log($"[ShopDetailPanel] Menerima notifikasi update inventaris. Refresh tombol Beli untuk {currentItemData.name}.");
            // Only the buttons are rebuilt, so ownership changes after a purchase hide or show
            // buttons without respawning the 3D model.
            SetupPurchaseButtons(currentItemData);
        }
    }


    /// <summary>
    /// Mengembalikan panel ke status awal dan menghancurkan objek 3D yang mungkin ada.
    /// </summary>
    private void ClearPanelContent()
    {
        if (nameText != null) nameText.text = "Pilih Item";
        if (longDescriptionText != null) longDescriptionText.text = "Klik salah satu item di list untuk melihat detail.";
        
        // Sembunyikan semua tombol pembelian
        if (coinBuyButtonRoot != null) coinBuyButtonRoot.SetActive(false);
        if (diamondBuyButtonRoot != null) diamondBuyButtonRoot.SetActive(false);
        if (rupiahBuyButtonRoot != null) rupiahBuyButtonRoot.SetActive(false);
        if (rupiahSpecialIndicator != null) rupiahSpecialIndicator.SetActive(false);
        
        // Sembunyikan blok Item Value
        if (itemValueRoot != null) itemValueRoot.SetActive(false);
        
        // Hancurkan objek 3D saat panel ditutup
        if (current3DObject != null)
        {
            // Destroy takes effect at the end of the frame, so the reference is cleared at once to
            // stop it being reused.
            Destroy(current3DObject);
            current3DObject = null;
        }
        
        // Clearing the item last marks the panel as empty, which makes OnInventoryDataRefreshed do
        // nothing.
        currentItemData = null;
    }

    // =======================================================
    // 3. DATA POPULATION & SETUP
    // =======================================================

    /// <summary>
    /// Dipanggil oleh ShopManagerPanel ketika tombol Detail ditekan.
    /// </summary>
    public void DisplayItemDetails(ItemData data)
    {
        // This is stored first so an inventory refresh that arrives during setup refers to this
        // item.
        currentItemData = data;
        
        // --- A. Basic Info ---
        if (nameText != null) nameText.text = data.name;
        if (longDescriptionText != null) 
             longDescriptionText.text = string.IsNullOrEmpty(data.long_description) ? "(Tidak ada deskripsi tersedia)" : data.long_description;

        // --- B. Purchase Logic ---
        SetupPurchaseButtons(data);
        
        // --- C. Value Display Logic ---
        SetupItemValueDisplay(data);

        // --- D. 3D Object & Skin Logic ---
        Spawn3DObject(data);

        // --- E. Aktifkan Panel ---
        if (panelRoot != null) panelRoot.SetActive(true);
    }
    
    /// <summary>
    /// Mengontrol penampilan dan fungsi tombol pembelian berdasarkan data item dan status kepemilikan.
    /// </summary>
    private void SetupPurchaseButtons(ItemData data)
    {
        // 1. Sembunyikan semua tombol sebagai default reset
        if (coinBuyButtonRoot != null) coinBuyButtonRoot.SetActive(false);
        // Every button is hidden before any checks so that an early return leaves no buttons from
        // the previous item visible.
        if (diamondBuyButtonRoot != null) diamondBuyButtonRoot.SetActive(false);
        if (rupiahBuyButtonRoot != null) rupiahBuyButtonRoot.SetActive(false);
        if (rupiahSpecialIndicator != null) rupiahSpecialIndicator.SetActive(false);

        // 2. Cek Inventaris (Status Kepemilikan)
        bool playerAlreadyHasItem = false;
        if (InventoryDataManager.Instance != null)
        {
            // If the manager is missing, the item is treated as not owned, so buy buttons may
            // appear for an item the player already has.
            playerAlreadyHasItem = InventoryDataManager.Instance.HasItem(data.id_item); 
        } else {
             Debug.LogWarning("[ShopDetailPanel] InventoryDataManager tidak ditemukan, tidak dapat mengecek kepemilikan.");
        }

        // Cek apakah kategori item ini termasuk yang boleh dibeli berulang
        bool bolehBeliBerulang = categoryBolehBeliBerulang.Contains(data.category_id);

        // JIKA item SUDAH ada di inventaris DAN TIDAK termasuk kategori yang boleh dibeli berulang,
        // maka TIDAK MENAMPILKAN tombol pembelian sama sekali.
        if (playerAlreadyHasItem && !bolehBeliBerulang) 
        {
            // An owned item outside categories 7 and 8 gets no buy buttons at all.
            Debug.Log($"Item {data.name} sudah dimiliki dan tidak boleh dibeli berulang (Category ID: {data.category_id}). Menghilangkan tombol beli.");
            return; // Lewati sisa logika jika item sudah dimiliki dan tidak boleh dibeli lagi
        }
        
        // 3. Tombol COIN (Murni Koin)
        // Diaktifkan jika item bisa dibeli, dan harganya (regular/special) > 0
        if (data.is_purchasable == 1 && coinBuyButtonRoot != null)
        {
            // A special price above zero overrides the regular price; for example special 0 and
            // regular 120 gives 120, and special 80 gives 80.
            int finalCoinPrice = data.special_price_coin > 0 ? data.special_price_coin : data.price_coin;
            // A zero or negative final price hides the coin button, so an item can be sold for
            // diamonds only.
            if (finalCoinPrice > 0) {
                coinBuyButtonRoot.SetActive(true);
                if (coinPriceText != null) coinPriceText.text = finalCoinPrice.ToString();

                // Old listeners are removed first; otherwise each refresh would add another
                // handler and one click would buy more than once.
                coinBuyButtonRoot.GetComponent<Button>()?.onClick.RemoveAllListeners();
                // The lambda captures this data object, so a click buys the item that was shown
                // when the buttons were last built.
                coinBuyButtonRoot.GetComponent<Button>()?.onClick.AddListener(() => OnBuyClicked(data, "coin"));
            }
        }

        // 4. Tombol DIAMOND (Murni Diamond)
        // Diaktifkan jika item bisa dibeli, dan harganya (regular/special) > 0
        if (data.is_purchasable == 1 && diamondBuyButtonRoot != null)
        {
            int finalDiamondPrice = data.special_price_diamond > 0 ? data.special_price_diamond : data.price_diamond;
            if (finalDiamondPrice > 0) {
                diamondBuyButtonRoot.SetActive(true);
                if (diamondPriceText != null) diamondPriceText.text = finalDiamondPrice.ToString();

                diamondBuyButtonRoot.GetComponent<Button>()?.onClick.RemoveAllListeners();
                diamondBuyButtonRoot.GetComponent<Button>()?.onClick.AddListener(() => OnBuyClicked(data, "diamond"));
            }
        }

        // 5. Tombol RUPIAH (Special Price Logic)
        // Diaktifkan jika can_buy_rupiah == 1, is_purchasable == 1, DAN salah satu harga Rupiah (regular/special) > 0
        if (data.can_buy_rupiah == 1 && data.is_purchasable == 1 && rupiahBuyButtonRoot != null)
        {
            int priceRupiah = data.price_rupiah;
            int specialPriceRupiah = data.special_price_rupiah;

            // The button shows if either rupiah price is positive, so a special price alone is
            // enough even when the regular price is 0.
            if (priceRupiah > 0 || specialPriceRupiah > 0)
            {
                rupiahBuyButtonRoot.SetActive(true);
                
                // The id-ID culture uses dots as group separators, so 150000 is shown as 150.000.
                string regularFormatted = priceRupiah.ToString("N0", new CultureInfo("id-ID"));

                if (specialPriceRupiah > 0)
                {
                    // Harga spesial aktif: Tampilkan regular price Strikethrough, special price Bold
                    string specialFormatted = specialPriceRupiah.ToString("N0", new CultureInfo("id-ID"));
                    
                    // Tampilkan regular price Strikethrough (teks sudah pakai tag <strikethrough> di script)
                    if (rupiahRegularPriceText != null)
                    {
                        // The regular price is struck through and greyed with TextMeshPro
                        // rich-text tags only while a special price is active.
                        rupiahRegularPriceText.text = $"<strikethrough><color=#808080>Rp {regularFormatted}</color></strikethrough>";
                    }
                    
                    // Tampilkan special price Bold (tampilan dari properti UI Text component yang sudah di-set Bold)
                    if (rupiahSpecialPriceText != null)
                    {
                        rupiahSpecialPriceText.text = $"Rp {specialFormatted}"; 
                    }
                    
                    if (rupiahSpecialIndicator != null)
                    {
                        rupiahSpecialIndicator.SetActive(true);
                    }
                }
                else
                {
                    // Harga normal: Tampilkan regular price (bold) dan kosongkan special price
                    if (rupiahRegularPriceText != null)
                    {
                        // With no special price, the regular price goes into the special text
                        // field and the strikethrough field is left empty.
                        rupiahRegularPriceText.text = ""; 
                    }
                    
                    if (rupiahSpecialPriceText != null)
                    {
                         rupiahSpecialPriceText.text = $"Rp {regularFormatted}";
                    }
                    
                    if (rupiahSpecialIndicator != null)
                    {
                        rupiahSpecialIndicator.SetActive(false);
                    }
                }

                // As with coin, listeners are cleared before one is added so repeated refreshes do
                // not stack purchases.
                rupiahBuyButtonRoot.GetComponent<Button>()?.onClick.RemoveAllListeners();
                rupiahBuyButtonRoot.GetComponent<Button>()?.onClick.AddListener(() => OnBuyClicked(data, "rupiah"));
            }
        }
    }

    /// <summary>
    /// Mengontrol tampilan item_value_coin dan item_value_diamond.
    /// </summary>
    private void SetupItemValueDisplay(ItemData data)
    {
        if (itemValueRoot == null) return;

        // Tampilkan Item Value hanya jika Category ID menunjukkan item yang bisa memiliki nilai koleksi (Weapon, Skin, Ornament).
        // Utility (5), Ticket (6), Throw, Consumable (7, 8), Booster (9), Card (10) DILEWATKAN.
        bool shouldShowValue = (data.category_id == 1 || data.category_id == 2 || data.category_id == 3 || data.category_id == 4);
        
        // The parent is set on every call so that a previous item's value block does not stay
        // visible.
        itemValueRoot.SetActive(shouldShowValue);
        
        if (!shouldShowValue) return;

        // Hide both value displays initially if we are showing the parent
        if (coinValueDisplay != null) coinValueDisplay.SetActive(false);
        if (diamondValueDisplay != null) diamondValueDisplay.SetActive(false);
        
        // --- Tampilkan Coin Value ---
        if (data.item_value_coin > 0 && coinValueIcon != null && coinSpriteIcon != null && coinValueDisplay != null)
        {
            coinValueDisplay.SetActive(true);
            // N0 here uses the current culture, unlike the rupiah price, which is fixed to id-ID.
            if (coinValueText != null) coinValueText.text = data.item_value_coin.ToString("N0");
            coinValueIcon.sprite = coinSpriteIcon;
        }

        // --- Tampilkan Diamond Value ---
        if (data.item_value_diamond > 0 && diamondValueIcon != null && diamondSpriteIcon != null && diamondValueDisplay != null)
        {
            diamondValueDisplay.SetActive(true);
            if (diamondValueText != null) diamondValueText.text = data.item_value_diamond.ToString("N0");
            diamondValueIcon.sprite = diamondSpriteIcon;
        }
    }
    
    /// <summary>
    /// Menggunakan ShopAssetManager untuk memuat prefab 3D dan menerapkan material jika item adalah SKIN.
    /// </summary>
    private void Spawn3DObject(ItemData data)
    {
        // Without a spawn point or asset manager the old model is not destroyed and stays on
        // screen.
        if (spawnPoint3D == null || ShopAssetManager.Instance == null)
        {
            Debug.LogError("Spawn Point 3D atau Shop Asset Manager belum diset di Inspector.");
            return;
        }

        if (current3DObject != null)
        {
            Destroy(current3DObject);
            current3DObject = null;
        }
        
        // 1. Konversi Object ID ke fungsi pencarian di Asset Manager
        int objectId = data.item_object_id;
        
        // 2. Dapatkan Prefab Utama
        GameObject prefabToSpawn = ShopAssetManager.Instance.GetPrefabByObjectId(objectId);
        Material skinMaterial = null;

        // 3. Cari Skin Material (jika Category ID = 2 yaitu Skins)
        if (data.category_id == 2) 
        {
            // Skins use the same object id to find both the base prefab and the material placed on
            // it.
            skinMaterial = ShopAssetManager.Instance.GetSkinMaterialByObjectId(objectId);
        }

        // 4. Proses Spawning dan Penerapan Material
        if (prefabToSpawn != null)
        {
            // Instantiate sebagai child dari spawnPoint3D
            current3DObject = Instantiate(prefabToSpawn, spawnPoint3D);
            
            // The position and rotation are reset so the model sits exactly on the spawn point
            // whatever the prefab's own offset.
            current3DObject.transform.localPosition = Vector3.zero;
            current3DObject.transform.localRotation = Quaternion.identity;
            
            // 5. Terapkan Material Skin (jika ditemukan)
            if (skinMaterial != null)
            {
                ApplyMaterialToModel(current3DObject, skinMaterial);
            }
        }
        else
        {
            // Log ini penting jika Asset References kosong (Prefab tidak ditemukan)
            Debug.LogWarning($"Prefab 3D tidak ditemukan di Asset Mapping untuk Item: {data.name} (Object ID: {data.item_object_id}).");
        }
    }
    
    /// <summary>
    /// Menerapkan material yang diberikan pada model 3D instance.
    /// </summary>
    private void ApplyMaterialToModel(GameObject modelRoot, Material material)
    {
        // Asumsi: Kita hanya mengganti material utama (Element 0) pada Renderer pertama
        Renderer targetRenderer = modelRoot.GetComponentInChildren<Renderer>();

        if (targetRenderer != null)
        {
            // sharedMaterials: no instanced copies are made, so none is left behind when the model goes.
            Material[] newMaterials = targetRenderer.sharedMaterials;
            // Only slot 0 of the first Renderer found in the hierarchy is replaced; other
            // renderers and slots keep their materials.
            newMaterials[0] = material;
            // The materials array has to be assigned back, because changing the returned copy
            // alone does not affect the renderer.
            targetRenderer.sharedMaterials = newMaterials;
        }
        else
        {
            Debug.LogWarning("Renderer tidak ditemukan pada model. Material Skin tidak dapat diaplikasikan.");
        }
    }
    
    /// <summary>
    /// Fungsi yang dipanggil saat tombol BELI ditekan.
    /// </summary>
    private void OnBuyClicked(ItemData item, string currencyType)
    {
        if (PurchaseManager.Instance == null)
        {
            Debug.LogError("PurchaseManager Instance belum ditemukan. Pembelian dibatalkan.");
            return; 
        }

        // Tentukan harga yang benar-benar akan ditransaksikan (kirim special_price jika ada)
        int pricePaid = 0;
        switch (currencyType)
        {
            case "coin":
                // The price is worked out again with the same rule used for the label, so the
                // amount charged matches what the button shows.
                pricePaid = item.special_price_coin > 0 ? item.special_price_coin : item.price_coin;
                break;
            case "diamond":
                pricePaid = item.special_price_diamond > 0 ? item.special_price_diamond : item.price_diamond;
                break;
            case "rupiah":
                int specialPriceRupiah = item.special_price_rupiah;
                int priceRupiah = item.price_rupiah;
                pricePaid = specialPriceRupiah > 0 ? specialPriceRupiah : priceRupiah;
                break;
        }

        Debug.Log($"Proses Beli dimulai untuk {item.name} menggunakan {currencyType}. Harga Final: {pricePaid}.");
        
        // An unknown currency string reaches here with pricePaid still 0.
        PurchaseManager.Instance.StartPurchaseFlow(item, currencyType, pricePaid); 
    }
    
    /// <summary>
    /// Fungsi publik untuk menutup panel dan membersihkan memory 3D.
    /// </summary>
    public void HidePanel()
    {
        if (panelRoot != null) panelRoot.SetActive(false);
        
        ClearPanelContent();
    }
}
