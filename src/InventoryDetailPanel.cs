using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;
using UnityEngine.Networking;
using TMPro;
using System;
using System.Linq;

/// <summary>
/// Detail view for one selected item: shows its text and 3D model and sends the equip/unequip
/// toggle to the server.
/// </summary>
public class InventoryDetailPanel : MonoBehaviour
{
    public static InventoryDetailPanel Instance { get; private set; }

    [Header("UI References")]
    public GameObject panelRoot;
    public TextMeshProUGUI nameText;
    public TextMeshProUGUI descriptionText;
    public Button useButton;
    public TextMeshProUGUI useButtonText;

    [Header("3D Spawn References")]
    [Tooltip("Transform parent tempat model 3D akan di-spawn.")]
    public Transform spawnPoint3D;

    [Header("API Settings")]
    [Tooltip("Nama file PHP API untuk aksi Equip/Unequip.")]
    private const string EQUIP_ITEM_PATH = "equip_item.php";

    // Global Data
    private InventoryItem currentItem;
    private GameObject currentSpawnedObject;
    private ItemAssetMapping assetMapping;

    // Constants (Asumsi Skin Category ID yang dianggap sebagai Skin Karakter Fisik/Wallet/Watch)
    private const int SKIN_CATEGORY_ID = 2;

    void Awake()
    {
        if (Instance == null)
        {
            Instance = this;
        }
        else
        {
            // A second instance is destroyed, but the rest of Awake still runs on it this frame.
            Destroy(this.gameObject);
        }

        // Sembunyikan panel pada start
        panelRoot.SetActive(false);

        // Setup Listener Tombol
        useButton.onClick.RemoveAllListeners();
        useButton.onClick.AddListener(OnUseButtonClicked);
    }

    /// <summary>
    /// Method yang dipanggil oleh InventoryUIManager untuk menampilkan detail.
    /// </summary>
    public void DisplayDetails(InventoryItem item, ItemAssetMapping mapping)
    {
        this.currentItem = item;
        this.assetMapping = mapping;

        // --- LOGIKA PENGAMBILAN ASET DARI MAPPING ---
        ItemAssetMapping.ItemMapping asset = mapping.GetMapping(item.item_object_id);

        if (asset == null)
        {
            Debug.LogError($"[DetailPanel] Item Mapping tidak ditemukan untuk Object ID: {item.item_object_id}");
            // Closing also removes any model left from the previous item.
            ClosePanel();
            return;
        }
        // --- END LOGIKA ---

        // Update Teks Detail
        nameText.text = item.item_name;
        descriptionText.text = currentItem.long_description;

        // Logika Spawn 3D Model
        // Kirim objek ItemAssetMapping.ItemMapping
        Handle3DAssetDisplay(asset);

        // Update Tombol
        UpdateUseButtonState();

        // Tampilkan Panel
        panelRoot.SetActive(true);
    }

    public void ClosePanel()
    {
        panelRoot.SetActive(false);
        DestroyCurrentSpawnedObject();
    }

    /// <summary>
    /// Mengurus display 3D Model berdasarkan tipe item (Skin atau Non-Skin).
    /// </summary>
    private void Handle3DAssetDisplay(ItemAssetMapping.ItemMapping itemAsset)
    {
        // The previous model is removed first so only one preview exists under spawnPoint3D.
        DestroyCurrentSpawnedObject();

        GameObject prefabToSpawn = itemAsset.item3DPrefab;

        if (prefabToSpawn == null)
        {
            Debug.LogError("[DetailPanel] Gagal menampilkan aset: item3DPrefab NULL dalam Mapping.");
            return;
        }

        if (spawnPoint3D != null)
        {
            currentSpawnedObject = Instantiate(prefabToSpawn, spawnPoint3D);
            // Reset to the spawn point's origin so any offset stored in the prefab does not move
            // the preview.
            currentSpawnedObject.transform.localPosition = Vector3.zero;
            currentSpawnedObject.transform.localRotation = Quaternion.identity;

            // Gunakan currentItem.category_id untuk cek apakah ini Skin Fisik yang butuh material
            if (currentItem.category_id == SKIN_CATEGORY_ID)
            {
                // Item SKIN (Misal: Jam, Wallet)
                Material skinMat = itemAsset.skinMaterial;

                if (skinMat != null)
                {
                    // Only the first Renderer found in the hierarchy gets the material; other
                    // renderers keep their own.
                    Renderer renderer = currentSpawnedObject.GetComponentInChildren<Renderer>();
                    if (renderer != null)
                    {
                        renderer.material = skinMat; // TERAPKAN MATERIAL SKIN
                        Debug.Log($"[DetailPanel] Skin di-spawn: {prefabToSpawn.name}. Material {skinMat.name} diterapkan.");
                    }
                    else
                    {
                        Debug.LogWarning("Model Skin tidak memiliki komponen Renderer. Tidak dapat menerapkan material.");
                    }
                }
                else
                {
                    Debug.LogWarning("[DetailPanel] Item Skin tidak memiliki Skin Material yang ditentukan.");
                }
            }
            else
            {
                // Item NON-SKIN (Koin, dsb.)
                Debug.Log($"[DetailPanel] Item Non-Skin di-spawn: {prefabToSpawn.name}.");
            }
        }
    }

    private void DestroyCurrentSpawnedObject()
    {
        if (currentSpawnedObject != null)
        {
            Destroy(currentSpawnedObject);
            currentSpawnedObject = null;
        }
    }

    private void UpdateUseButtonState()
    {
        if (useButtonText == null)
        {
            Debug.LogError("[DetailPanel] useButtonText NULL. Gagal update teks tombol.");
            return;
        }

        // Cek status is_equipped
        bool isEquipped = currentItem.is_equipped == 1;
        string action;

        // Logika Pergantian Teks dengan LanguageSelector
        if (LanguageSelector.CurrentLanguage == "id")
        {
            action = isEquipped ? "LEPAS" : "PASANG";
        }
        else
        {
            // Default English
            action = isEquipped ? "UNEQUIP" : "EQUIP";
        }

        // HANYA TAMPILKAN AKSI (LEPAS/PASANG/UNEQUIP/EQUIP)
        useButtonText.text = action;
    }

    /// <summary>
    /// Handler saat tombol Pasang/Lepas diklik.
    /// </summary>
    private void OnUseButtonClicked()
    {
        // 1. Tentukan status equip yang diminta (Toggle)
        int newStatus = (currentItem.is_equipped == 1) ? 0 : 1;

        Debug.Log($"[DetailPanel] Tombol Use diklik. Item ID: {currentItem.item_id}. Status baru: {newStatus}");

        // 2. Panggil API
        StartCoroutine(CoSendEquipStatus(currentItem.item_id, currentItem.category_id, newStatus));
    }

    private IEnumerator CoSendEquipStatus(int itemId, int categoryId, int newStatus)
    {
        if (ApiConfig.Instance == null || InventoryDataManager.Instance == null || InventoryDataManager.Instance.activeGameDataAsset == null)
        {
            Debug.LogError("[EquipAPI] Config atau GameData belum siap.");
            yield break;
        }

        string userIdString = InventoryDataManager.Instance.activeGameDataAsset.id_user;
        if (!int.TryParse(userIdString, out int userId))
        {
            Debug.LogError($"[EquipAPI] User ID tidak valid: {userIdString}");
            yield break;
        }

        string url = ApiConfig.Instance.GetEndpointUrl(EQUIP_ITEM_PATH);
        // Kept for the answer: another item may be shown by the time it arrives.
        int skinCategoryId = currentItem.skin_category_id;

        WWWForm form = new WWWForm();
        form.AddField("user_id", userId.ToString());
        form.AddField("item_id", itemId);
        form.AddField("category_id", categoryId);
        form.AddField("new_status", newStatus); // Kirim status baru (toggle: 1 atau 0)
        // Sent so the server can unequip other items of the same skin category when this one is
        // equipped.
        form.AddField("skin_category_id", skinCategoryId); // Kirim Skin Category ID untuk unequip skin lain

        // Disable tombol sementara agar tidak spam klik
        useButton.interactable = false;

        using UnityWebRequest www = UnityWebRequest.Post(url, form);
        www.timeout = 10;

        yield return www.SendWebRequest();

        // Aktifkan kembali tombol
        useButton.interactable = true;

        if (www.result != UnityWebRequest.Result.Success)
        {
            Debug.LogError($"[EQUIP API ERROR] Network: {www.error}");
        }
        else
        {
            string responseText = www.downloadHandler.text;
            try
            {
                EquipResponse response = JsonUtility.FromJson<EquipResponse>(responseText);

                if (response.success)
                {
                    Debug.Log($"[EquipAPI] Berhasil: {response.message_en}");

                    // LANGKAH CRITICAL: Update data lokal dan simpan ke cache
                    UpdateLocalInventoryStatus(itemId, skinCategoryId, newStatus);
                    InventoryDataManager.Instance.SaveLocalInventory();

                    // Panggil event di InventoryDataManager agar UIManager merefresh tampilan kartu
                    InventoryDataManager.Instance.TriggerInventoryLoaded();

                    // Perbarui state tombol di panel detail (agar teksnya berubah LEPAS/PASANG)
                    UpdateUseButtonState();

                    // Tutup panel detail
                    ClosePanel();
                }
                else
                {
                    Debug.LogError($"[EquipAPI] Server Error: {response.message_en}");
                }
            }
            catch (Exception e)
            {
                Debug.LogError($"[EquipAPI] JSON Parse Error: {e.Message}. Response: {responseText}");
            }
        }
    }

    /// <summary>
    /// Mirrors the server rule locally: at most one equipped item per skin_category_id.
    /// </summary>
    private void UpdateLocalInventoryStatus(int targetItemId, int skinCategoryId, int newStatus)
    {
        if (InventoryDataManager.Instance == null || InventoryDataManager.Instance.AllItems == null)
        {
            return;
        }

        // PENTING: Metode ini mengedit data di list lokal
        List<InventoryItem> allItems = InventoryDataManager.Instance.AllItems;

        // 1. Jika PASANG, pastikan item lain di Skin Category yang sama DILEPAS
        if (newStatus == 1)
        {
            var itemsInSameCategory = allItems
                .Where(item => item.skin_category_id == skinCategoryId && item.is_equipped == 1)
                .ToList();

            foreach (var item in itemsInSameCategory)
            {
                // Only the first entry with that item_id is updated if the list holds duplicates.
                int index = allItems.FindIndex(i => i.item_id == item.item_id);
                if (index != -1)
                {
                    // Ganti status item lama yang dipasang menjadi 0 (unequip)
                    InventoryItem tempItem = allItems[index];
                    tempItem.is_equipped = 0;
                    // Written back by index so the change reaches the list even if InventoryItem
                    // is a struct, where tempItem is a copy.
                    allItems[index] = tempItem;
                    Debug.Log($"[Local Update] Item {item.item_name} di UNEQUIP (Skin Category Conflict).");
                }
            }
        }

        // 2. Terapkan status baru (PASANG atau LEPAS) pada item yang dipilih
        int targetIndex = allItems.FindIndex(i => i.item_id == targetItemId);
        if (targetIndex != -1)
        {
            InventoryItem targetItem = allItems[targetIndex];
            targetItem.is_equipped = newStatus;
            allItems[targetIndex] = targetItem;

            // Update currentItem di panel detail agar cocok dengan data baru
            this.currentItem = targetItem;

            Debug.Log($"[Local Update] Item {targetItem.item_name} di set status: {newStatus}.");
        }
    }
}
