using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;
using System;

/// <summary>
/// Spawns a card for each owned item of one skin category and tracks which card is selected for the
/// detail panel.
/// </summary>
public class InventoryUIManager : MonoBehaviour
{
    [Header("UI References")]
    [Tooltip("Prefab CardInventory (GameObject) yang akan di-spawn.")]
    public GameObject cardInventoryPrefab;

    [Tooltip("Game Object Content (parent) di mana kartu inventaris akan ditempatkan.")]
    public RectTransform contentParent;

    [Header("Asset Mapping")]
    [Tooltip("Aset ScriptableObject ItemAssetMapping yang memuat semua aset visual.")]
    public ItemAssetMapping itemAssetMapping;

    // Daftar referensi kartu yang sudah di-spawn (jika diperlukan untuk cleanup)
    private List<GameObject> spawnedCards = new List<GameObject>();

    // Status Card yang sedang dipilih
    private InventoryCardDisplay currentlySelectedCard;

    // --- UNITY LIFECYCLE METHODS ---

    void OnEnable()
    {
        // Pendaftaran Listener dan Action
        if (InventoryDataManager.Instance != null)
        {
            // Subscribe before StartFetchInventory, because with loaded data that call fires the
            // event at once.
            InventoryDataManager.Instance.OnInventoryLoaded += HandleInventoryLoaded;
            Debug.Log("🔔 [UIManager] Event Handler Didaftarkan di OnEnable.");

            // LAZY LOAD: Panggil StartFetchInventory() yang akan menggunakan Cache
            // Jika data sudah ada dari Awake() (Cache), event akan di-trigger sekarang.
            InventoryDataManager.Instance.StartFetchInventory();
        }
        else
        {
            Debug.LogError("[UIManager] InventoryDataManager Instance NULL. Pastikan sudah ada dan aktif.");
        }
    }

    void OnDisable()
    {
        // Penghapusan Listener dan Action
        if (InventoryDataManager.Instance != null)
        {
            InventoryDataManager.Instance.OnInventoryLoaded -= HandleInventoryLoaded;
            Debug.Log("🔕 [UIManager] Event Handler Dibatalkan di OnDisable.");
        }
        // Cards are destroyed on disable; OnEnable rebuilds them through the event.
        ClearInventoryUI(); // Bersihkan UI saat panel dinonaktifkan
    }

    // --- METODE PUBLIK (dipanggil oleh InventoryMenu) ---

    /// <summary>
    /// Metode publik untuk memuat dan menampilkan item berdasarkan ID Skin Category (dipanggil oleh InventoryMenu).
    /// </summary>
    public void DisplayInventoryByCategory(int skinCategoryId)
    {
        // Tampilkan data untuk kategori spesifik
        DrawInventoryUI(skinCategoryId);
    }

    // --- LOGIKA INTERNAL UI ---

    private void HandleInventoryLoaded()
    {
        Debug.Log("🎉 [UIManager] Data Inventaris BERHASIL dimuat. Menampilkan kategori/skin default (ID 1)...");

        // Saat load pertama kali, tampilkan saja kategori/skin ID 1 (Wallet) sebagai default.
        DrawInventoryUI(1); // SKIN_CATEGORY_WALLET = 1
    }

    private void DrawInventoryUI(int skinCategoryId) // FILTER MENGGUNAKAN SKIN CATEGORY ID
    {
        Debug.Log($"[UIManager] Mulai proses spawning untuk ID Skin: {skinCategoryId}...");
        // Old cards go first so switching categories never mixes cards.
        ClearInventoryUI();

        if (itemAssetMapping == null)
        {
            Debug.LogError("[UIManager] ERROR: ItemAssetMapping belum diset di Inspector!");
            return;
        }

        // 1. Ambil item SESUAI SKIN CATEGORY ID yang diminta
        List<InventoryItem> itemsToSpawn = InventoryDataManager.Instance.GetItemsBySkinCategory(skinCategoryId);

        if (cardInventoryPrefab == null || contentParent == null)
        {
            Debug.LogError("[UIManager] Setup ERROR: Prefab atau Parent NULL.");
            return;
        }

        if (itemsToSpawn == null || itemsToSpawn.Count == 0)
        {
            Debug.Log($"[UIManager] Inventaris kosong untuk ID Skin {skinCategoryId}. Tidak ada kartu yang di-spawn.");
            return;
        }

        Debug.Log($"[UIManager] Mulai INSTANTIATE {itemsToSpawn.Count} kartu untuk ID Skin {skinCategoryId}.");

        // 4. Instantiate (Spawn)
        foreach (InventoryItem item in itemsToSpawn)
        {
            GameObject cardGO = Instantiate(cardInventoryPrefab, contentParent.transform);
            // Reset because parenting under a scaled layout can change the card's scale.
            cardGO.transform.localScale = Vector3.one;
            spawnedCards.Add(cardGO);

            cardGO.name = $"Card_Item_{item.item_id}_SkinCat_{item.skin_category_id}_Spawned";

            InventoryCardDisplay cardDisplay = cardGO.GetComponent<InventoryCardDisplay>();

            if (cardDisplay != null)
            {
                cardDisplay.SetData(item, itemAssetMapping, this);

                bool isEquipped = item.is_equipped == 1;
                cardDisplay.SetEquippedState(isEquipped);
            }
            else
            {
                Debug.LogError($"[UIManager] Prefab '{cardInventoryPrefab.name}' tidak memiliki script InventoryCardDisplay!");
            }
        }

        // 5. Rebuild Layout
        LayoutRebuilder.ForceRebuildLayoutImmediate(contentParent);
        Debug.Log("[UIManager] Selesai spawning kartu inventaris.");
    }

    private void ClearInventoryUI()
    {
        if (spawnedCards.Count > 0)
        {
            // Entries may already be destroyed by Unity, so null ones are skipped.
            for (int i = spawnedCards.Count - 1; i >= 0; i--)
            {
                if (spawnedCards[i] != null)
                {
                    Destroy(spawnedCards[i]);
                }
            }
            spawnedCards.Clear();
            Debug.Log("[UIManager] Kartu inventaris lama berhasil dibersihkan.");
        }
    }

    // --- LOGIKA SELEKSI (Dipanggil oleh InventoryCardDisplay) ---

    /// <summary>
    /// Handler saat kartu inventaris dipilih atau dibatalkan pilihannya.
    /// </summary>
    public void HandleCardSelected(InventoryCardDisplay clickedCard, InventoryItem item)
    {
        // 1. Tangani kartu yang sebelumnya dipilih
        if (currentlySelectedCard != null && currentlySelectedCard != clickedCard)
        {
            // Nonaktifkan skala pada kartu yang sebelumnya aktif
            currentlySelectedCard.SetSelectedState(false);

            // Tutup panel detail karena pilihan berubah
            if (InventoryDetailPanel.Instance != null)
            {
                InventoryDetailPanel.Instance.ClosePanel();
            }
        }

        // 2. Cek status kartu yang diklik
        bool isNowSelected = (currentlySelectedCard != clickedCard); // Jika kartu yang diklik BUKAN yang sebelumnya

        // Atur status visual pada kartu yang diklik
        clickedCard.SetSelectedState(isNowSelected);

        // Perbarui referensi kartu yang aktif
        currentlySelectedCard = isNowSelected ? clickedCard : null;

        // 3. Buka/Tutup Panel Detail
        if (isNowSelected)
        {
            // Klik pertama pada kartu baru: Buka panel
            Debug.Log($"[UIManager] Item {item.item_name} (ID: {item.item_id}, Object ID: {item.item_object_id}) dipilih. Membuka panel detail.");

            if (InventoryDetailPanel.Instance != null)
            {
                InventoryDetailPanel.Instance.DisplayDetails(item, this.itemAssetMapping);
            }
        }
        else
        {
            // Klik kedua pada kartu yang sama: Tutup panel
            Debug.Log("[UIManager] Item dibatalkan pemilihannya. Menutup panel detail.");

            if (InventoryDetailPanel.Instance != null)
            {
                InventoryDetailPanel.Instance.ClosePanel();
            }
        }
    }
}
