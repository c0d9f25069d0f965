/*
 * Sells three coin-priced consumables (full energy, a shield charge and a random throw item) and
 * applies them in play once a purchase request reports success. Each public Buy method passes its
 * configured ID, name and price to StartSkillPurchaseFlow, which checks the local coin balance and
 * shows a confirmation popup. When the player confirms, the supplied action starts a coroutine
 * that sends the request through PurchaseManager. That request's callback calls
 * OnPurchaseSuccessHandler on success, which matches the item ID to EnergySystem, SkillController
 * or ThrowLauncher, and then shows a localized notification. Energy and shield use the mechanic
 * request, while the throw item uses the general request with a locally built ItemData.
 */
using UnityEngine;
using System.Collections;
using System.Collections.Generic;
using System;

public class ShopSkillManager : MonoBehaviour
{
    [Header("Item Configuration & Server IDs")]
    // KONFIGURASI ID DI SINI HARUS SAMA DENGAN ID KEMBALIAN DARI SERVER
    public int energyFullItemID = 51; // ID untuk Energi Full
    public float energyFullAmount = 100f;
    public int energyFullPriceCoin = 100;

    public int shieldChargeItemID = 52; // ID untuk Shield Charge
    public int shieldChargeAmount = 1;
    public int shieldChargePriceCoin = 50;

    public int throwItemGenericID = 53; // ID Generik untuk item lemparan
    public int throwItemCount = 1;
    public int throwItemPriceCoin = 150;

    [Header("Referensi Controller")]
    public EnergySystem energySystem;
    public SkillController skillController;
    public ThrowLauncher throwLauncher;

    [Header("Popups")] 
    public FeedbackPopupSkill skillPopup; 
    
    void Start()
    {
        if (energySystem == null) Debug.LogError("[ShopSkillManager] EnergySystem TIDAK terhubung.");
        if (skillController == null) Debug.LogError("[ShopSkillManager] SkillController TIDAK terhubung.");
        if (throwLauncher == null) Debug.LogError("[ShopSkillManager] ThrowLauncher TIDAK terhubung.");
        if (skillPopup == null) Debug.LogError("[ShopSkillManager] FeedbackPopupSkill TIDAK terhubung.");
    }

    /// <summary>
    /// Returns 0 when GameDataManager is absent, so any positive price fails the balance check and
    /// the player sees "Insufficient balance".
    /// </summary>
    private int GetCurrentCoinBalance()
    {
        if (GameDataManager.Instance != null)
        {
            return GameDataManager.Instance.GetCurrentCoin();
        }
        return 0;
    }
    
    /// <summary>
    /// Any language value other than exactly "id" falls back to English.
    /// </summary>
    private string GetLocalizedMessage(string messageEN, string messageID)
    {
        return (LanguageSelector.CurrentLanguage == "id") ? messageID : messageEN;
    }
    
    // Pembuatan ItemData lokal untuk permintaan pembelian
    private ItemData CreateLocalItemData(int itemId, string name, int price, string currencyType)
    {
        // The currency is matched case-insensitively, and only "coin" or "diamond" fills a price.
        // For example, ("coin", 150) gives price_coin 150 and price_diamond 0, while any other
        // currency leaves both prices at 0.
        return new ItemData
        {
            id_item = itemId, 
            name = name, 
            price_coin = currencyType.Equals("coin", StringComparison.OrdinalIgnoreCase) ? price : 0,
            price_diamond = currencyType.Equals("diamond", StringComparison.OrdinalIgnoreCase) ? price : 0,
            item_value_coin = 0, 
            item_value_diamond = 0 
        }; 
    }

    // --- LOGIKA PEMBERIAN ITEM (GRANT) ---
    private void OnPurchaseSuccessHandler(int itemId)
    {
        // Logika mekanik permainan berdasarkan ID item dari server
        if (itemId == energyFullItemID) 
        {
            // ID 51 Energi Penuh
            if (energySystem != null)
            {
                energySystem.AddEnergy(energyFullAmount); 
                Debug.Log($"[GRANT SUCCESS] Item diberikan: Energy Full (+{energyFullAmount} Energy).");
            }
        }
        else if (itemId == shieldChargeItemID) 
        {
            // ID 52 Shield Charge
            if (skillController != null)
            {
                skillController.AddShieldCharge(shieldChargeAmount); 
                Debug.Log($"[GRANT SUCCESS] Item diberikan: Shield Charge (+{shieldChargeAmount} Shield).");
            }
        }
        else if (itemId == throwItemGenericID) 
        {
            // ID 53 Item Lempar Generik
            // Logika pemilihan item acak diimplementasikan di BuyRandomItemLogic
            BuyRandomItemLogic(throwItemCount);
        }
    }
    
    // --- Logika Helper ---
    private void BuyRandomItemLogic(int count)
    {
        // With no launcher the grant is skipped without a log, but the caller still shows the
        // success notification.
        if (throwLauncher == null) return;
        
        // Pilih item secara acak dari list yang tersedia
        GameObject[] availablePrefabs = new GameObject[] { throwLauncher.fruitPrefab, throwLauncher.rockPrefab, throwLauncher.goatPrefab };
        // Unassigned prefabs are dropped so that the random pick only lands on real ones. For
        // example, if rockPrefab is null the list holds two entries and the index is 0 or 1.
        List<GameObject> validPrefabs = new List<GameObject>();
        foreach (var prefab in availablePrefabs) { if (prefab != null) validPrefabs.Add(prefab); }

        if (validPrefabs.Count > 0)
        {
            // The integer overload of Random.Range excludes the maximum, so the index is always
            // within the list.
            int randomIndex = UnityEngine.Random.Range(0, validPrefabs.Count);
            GameObject itemToAdd = validPrefabs[randomIndex];
            throwLauncher.AddItem(itemToAdd, count);
        }
        else
        {
            Debug.LogError("[ShopSkillManager] Tidak ada Throw Prefab yang valid di ThrowLauncher.");
        }
    }
    
    
    // --- FUNGSI PEMBELIAN MEKANIS (COROUTINES) ---

    // CoSendMechanicPurchase (Menggunakan PurchaseManager.SendMechanicPurchaseRequest)
    private IEnumerator CoSendMechanicPurchase(int itemId, string itemName, string currencyType, int price)
    {
        // The second test uses Unity's overloaded bool operator, which also catches an instance
        // that has been destroyed but is not yet a null reference. Either case ends the coroutine
        // with no popup.
        if (PurchaseManager.Instance == null || !PurchaseManager.Instance)
        {
            yield break;
        }
        
        // 1. LOG MEKANIS: Mencatat ID server yang akan dikirim
        Debug.Log($"[MEKANIS REQUEST] Mengirim permintaan: ID {itemId} ({itemName}) dengan harga {price} {currencyType}.");
        
        // 2. Panggil Coroutine di PurchaseManager dan teruskan ID yang benar
        yield return PurchaseManager.Instance.SendMechanicPurchaseRequest(
            itemId, 
            itemName, 
            currencyType, 
            price, 
            (success, message) => 
            {
                if (success)
                {
                    // The item is granted before the notification is shown. skillPopup is not
                    // null-checked here because StartSkillPurchaseFlow returns early when it is
                    // null, so it was set when the purchase was confirmed.
                    OnPurchaseSuccessHandler(itemId);
                    skillPopup.ShowNotification(GetLocalizedMessage("Purchase successful!", "Pembelian berhasil!"));
                }
                else
                {
                    skillPopup.ShowNotification(GetLocalizedMessage("Purchase failed: " + message, "Pembelian gagal: " + message));
                }
            }
        );
    }
    
    // CoSendPurchaseByID (Menggunakan PurchaseManager.SendPurchaseRequest)
    private IEnumerator CoSendPurchaseByID(ItemData item, string currencyType, int price)
    {
        if (PurchaseManager.Instance == null || !PurchaseManager.Instance)
        {
             yield break;
        }
        
        // 1. LOG MEKANIS
        Debug.Log($"[ID REQUEST] Mengirim permintaan pembelian item: ID {item.id_item} ({item.name}) dengan harga {price} {currencyType}.");
        
        // 2. Panggil Coroutine di PurchaseManager untuk semua jenis item lainnya
        yield return PurchaseManager.Instance.SendPurchaseRequest(
            item,
            currencyType,
            price,
            (success, message) => 
            {
                if (success)
                {
                    // For the throw item, id_item equals throwItemGenericID, so this routes to
                    // BuyRandomItemLogic with throwItemCount.
                    OnPurchaseSuccessHandler(item.id_item);
                    skillPopup.ShowNotification(GetLocalizedMessage("Purchase successful!", "Pembelian berhasil!"));
                }
                else
                {
                    skillPopup.ShowNotification(GetLocalizedMessage("Purchase failed: " + message, "Pembelian gagal: " + message));
                }
            }
        );
    }

    // --- FUNGSI PUBLIC BUTTONS ---
    
    public void BuyEnergyFull()
    {
        // Energy and shield pass their ID and name straight to the mechanic request. The currency
        // is fixed to "coin" to match the balance check.
        StartSkillPurchaseFlow(energyFullItemID, "Energy Full", "coin", energyFullPriceCoin, 
                               "Energy Full", "Isi Penuh Energi",
                               (id, name, currency, price) => StartCoroutine(CoSendMechanicPurchase(id, name, currency, price)));
    }

    public void BuyShieldCharge()
    {
        StartSkillPurchaseFlow(shieldChargeItemID, "Shield Charge", "coin", shieldChargePriceCoin,
                               "Shield Charge", "Perisai Serbu",
                               (id, name, currency, price) => StartCoroutine(CoSendMechanicPurchase(id, name, currency, price)));
    }

    public void BuyRandomThrowItem()
    {
        // The ItemData is built before the popup and captured by the lambda below. That lambda
        // ignores its id and name arguments and uses the item's own values.
        ItemData itemToBuy = CreateLocalItemData(throwItemGenericID, "Random Throw Item", throwItemPriceCoin, "coin");
        
        StartSkillPurchaseFlow(throwItemGenericID, "Random Throw Item", "coin", throwItemPriceCoin,
                               "Random Throw Item", "Item Lempar Acak",
                               (id, name, currency, price) => StartCoroutine(CoSendPurchaseByID(itemToBuy, currency, price)));
    }

    // --- FUNGSI GATE UTAMA DAN KONFIRMASI ---
    
    // Parameter dan Action menampung ID server mekanis
    private void StartSkillPurchaseFlow(
        int itemId, 
        string itemName, 
        string currencyType, 
        int price, 
        string localizedItemNameEN,
        string localizedItemNameID,
        Action<int, string, string, int> purchaseAction) 
    {
        // Without a popup the flow stops before the balance check, so nothing is requested.
        if (skillPopup == null)
        {
            Debug.LogError("[ShopSkillManager] FeedbackPopupSkill belum terhubung.");
            return;
        }
        
        // 1. Validasi Saldo Lokal
        if (GetCurrentCoinBalance() < price)
        {
            // This is only a local check against the cached coin count. The final outcome comes
            // from the request callback and its message.
            skillPopup.ShowNotification(GetLocalizedMessage("Insufficient balance.", "Saldo tidak cukup."));
            return;
        }

        // 2. Siapkan Pesan Konfirmasi
        string itemTitleEN = $"{localizedItemNameEN} ({price} Coin)";
        // The title always names Coin/Koin whatever currencyType is, which matches all three
        // callers because they pass "coin".
        string itemTitleID = $"{localizedItemNameID} ({price} Koin)";
        string itemTitle = GetLocalizedMessage(itemTitleEN, itemTitleID);
        
        string messageConfirmEN = "Are you sure you want to purchase this item?";
        string messageConfirmID = "Apakah Anda yakin ingin membeli item ini?";
        string message = GetLocalizedMessage(messageConfirmEN, messageConfirmID);

        // 3. Tampilkan Konfirmasi
        skillPopup.ShowConfirmation(
            message,
            itemTitle, 
            (isConfirmed) => 
            {
                // Declining closes the flow with no request and no message.
                if (isConfirmed)
                {
                    // Jika dikonfirmasi, jalankan aksi pembelian dengan ID ASLI dari server
                    purchaseAction?.Invoke(itemId, itemName, currencyType, price);
                }
            }
        );
    }
}
