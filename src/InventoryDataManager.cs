using System.Collections.Generic;
using System.Collections;
using UnityEngine;
using UnityEngine.Networking;
using System;
using System.Linq;

/// <summary>
/// Singleton that owns the owned-item list; it survives scene loads and keeps userInventoryItemIds
/// and AllItems filled from the same source in the same pass.
/// </summary>
public class InventoryDataManager : MonoBehaviour
{
    public static InventoryDataManager Instance { get; private set; }

    [Header("Dependencies")]
    public GameDataManager gameDataManager;

    [Header("Data Asset")]
    public GameData activeGameDataAsset;

    /// <summary>
    /// Holds only item_id values for fast HasItem lookups; duplicate ids from the server collapse
    /// here but stay as separate entries in AllItems.
    /// </summary>
    public HashSet<int> userInventoryItemIds = new HashSet<int>();

    // Menyimpan daftar objek InventoryItem lengkap
    [HideInInspector]
    public List<InventoryItem> AllItems = new List<InventoryItem>();

    // Konstanta
    private const string GET_INVENTORY_PATH = "get_inventory.php";
    private const string INVENTORY_CACHE_KEY = "UserInventoryDataCache";

    // STATE
    public event Action OnInventoryLoaded;
    /// <summary>
    /// Set true after a cache load with at least one item or after any successful fetch, even an
    /// empty one; it is never reset to false.
    /// </summary>
    private bool isLoaded = false;
    private Coroutine fetchCoroutine;

    /// <summary>
    /// Only the first instance is kept and reads the cache at once, so cards can be drawn before
    /// any network call finishes.
    /// </summary>
    void Awake()
    {
        if (Instance == null)
        {
            Instance = this;
            DontDestroyOnLoad(this.gameObject);

            // 1. Dapatkan referensi GameDataManager
            if (gameDataManager == null)
            {
                gameDataManager = FindObjectOfType<GameDataManager>();
            }

            // The asset is copied once here; if GameDataManager is not ready yet,
            // activeGameDataAsset stays as set in the Inspector and fetches refuse to run.
            if (gameDataManager != null && gameDataManager.ActiveGameDataAsset != null)
            {
                activeGameDataAsset = gameDataManager.ActiveGameDataAsset;
            }
            else
            {
                Debug.LogWarning("[InventoryDataManager] Gagal mendapatkan Active Game Data Asset dari GameDataManager!");
            }

            // 2. Muat dari Cache saat Awake
            LoadInventoryFromCache();
        }
        else
        {
            Destroy(this.gameObject);
        }
    }

    public bool IsInventoryLoaded()
    {
        return isLoaded;
    }

    /// <summary>
    /// Memulai proses pengambilan data inventaris hanya jika belum dimuat dari memori/cache, atau forceRefresh = true.
    /// </summary>
    public void StartFetchInventory(bool forceRefresh = false)
    {
        // "DEFAULT_ID" is the user id before login; fetching with it is refused.
        if (activeGameDataAsset == null || activeGameDataAsset.id_user == "DEFAULT_ID")
        {
            Debug.LogError("[InventoryDataManager] Gagal Fetch: Data Asset tidak siap atau User belum login (ID masih DEFAULT_ID).");
            return;
        }

        // Hentikan coroutine lama jika ada
        if (fetchCoroutine != null && (forceRefresh || !isLoaded))
        {
            // Only one fetch runs at a time; a newer call that fetches cancels the older request
            // before its result can overwrite the lists. A call served from memory leaves it running.
            StopCoroutine(fetchCoroutine);
            fetchCoroutine = null;
        }

        // LAZY LOAD: Jika inventaris sudah dimuat dan tidak dipaksa refresh, langsung trigger event
        if (isLoaded && !forceRefresh)
        {
            Debug.Log("[InventoryDataManager] Inventaris sudah dimuat. Menggunakan data yang sudah ada (cache).");
            // With data already in memory the event fires at once, so a listener that subscribes
            // and then calls this method is drawn without waiting.
            OnInventoryLoaded?.Invoke();
            return;
        }

        // Mulai Fetch
        string userIdString = activeGameDataAsset.id_user;
        // The server form takes a numeric user_id; a non-numeric id logs an error and no fetch
        // starts.
        if (int.TryParse(userIdString, out int id))
        {
            fetchCoroutine = StartCoroutine(CoFetchInventory(id));
        }
        else
        {
            Debug.LogError($"[InventoryDataManager] Gagal Fetch: ID User '{userIdString}' tidak valid sebagai integer.");
        }
    }

    /// <summary>
    /// Menyimpan data inventaris di memori ke cache setelah aksi berhasil.
    /// </summary>
    public void SaveLocalInventory()
    {
        SaveInventoryToCache(); // Simpan state terbaru ke PlayerPrefs
    }

    /// <summary>
    /// Mengecek apakah item tertentu sudah dimiliki pengguna.
    /// </summary>
    public bool HasItem(int itemId)
    {
        return userInventoryItemIds.Contains(itemId);
    }

    /// <summary>
    /// Mendapatkan detail lengkap dari item yang dimiliki berdasarkan ID.
    /// </summary>
    public InventoryItem GetInventoryItemDetails(int itemId)
    {
        // Returns default(InventoryItem) when not found, which is null only if InventoryItem is a
        // class.
        return AllItems.FirstOrDefault(item => item.item_id == itemId);
    }

    /// <summary>
    /// Mendapatkan semua item yang dimiliki pengguna berdasarkan ID Kategori Game.
    /// </summary>
    public List<InventoryItem> GetItemsByCategory(int categoryId)
    {
        // An empty list is returned instead of null so callers can loop without checks.
        if (AllItems == null || AllItems.Count == 0)
        {
            return new List<InventoryItem>();
        }

        // Filter item berdasarkan category_id
        return AllItems.Where(item => item.category_id == categoryId).ToList();
    }

    public List<InventoryItem> GetItemsBySkinCategory(int skinCategoryId)
    {
        if (AllItems == null || AllItems.Count == 0)
        {
            return new List<InventoryItem>();
        }

        // Filter item berdasarkan skin_category_id
        return AllItems.Where(item => item.skin_category_id == skinCategoryId).ToList();
    }

    // --- HELPER FUNCTION UNTUK UI ---

    /// <summary>
    /// Memanggil event OnInventoryLoaded secara paksa untuk menyegarkan UI.
    /// Digunakan setelah operasi UI yang memblokir interaksi (misalnya equip/unequip).
    /// </summary>
    public void TriggerInventoryLoaded()
    {
        OnInventoryLoaded?.Invoke();
    }

    // --- Cache Functions ---
    private void LoadInventoryFromCache()
    {
        // A cache holding zero items is read but leaves isLoaded false, so the next
        // StartFetchInventory still goes to the server.
        if (PlayerPrefs.HasKey(INVENTORY_CACHE_KEY))
        {
            string json = PlayerPrefs.GetString(INVENTORY_CACHE_KEY);
            try
            {
                InventoryDataContainer container = JsonUtility.FromJson<InventoryDataContainer>(json);
                if (container != null && container.items != null && container.items.Count > 0)
                {
                    UpdateInventoryData(container.items.ToArray());
                    isLoaded = true;
                    Debug.Log($"[InventoryDataManager] Inventaris BERHASIL dimuat dari CACHE. Total item: {AllItems.Count}");
                }
            }
            catch (Exception ex)
            {
                Debug.LogError($"[CACHE ERROR] Gagal parse JSON inventaris dari PlayerPrefs: {ex.Message}");
                // An unreadable cache is deleted so the same parse error does not happen again on
                // every start.
                PlayerPrefs.DeleteKey(INVENTORY_CACHE_KEY);
            }
        }
    }

    private void SaveInventoryToCache()
    {
        if (AllItems == null)
        {
            PlayerPrefs.DeleteKey(INVENTORY_CACHE_KEY);
            return;
        }

        // Wrapped in a container because JsonUtility cannot serialize a bare list at the top
        // level.
        var container = new InventoryDataContainer(AllItems);
        string json = JsonUtility.ToJson(container);

        PlayerPrefs.SetString(INVENTORY_CACHE_KEY, json);
        PlayerPrefs.Save(); // Pastikan disimpan segera
        Debug.Log("[InventoryDataManager] Inventaris BERHASIL disimpan ke cache PlayerPrefs.");
    }

    // --- API Functions ---
    private IEnumerator CoFetchInventory(int userId)
    {
        if (ApiConfig.Instance == null)
        {
            Debug.LogError("[InventoryDataManager] Gagal Fetch: ApiConfig Instance belum tersedia.");
            yield break;
        }

        string url = ApiConfig.Instance.GetEndpointUrl(GET_INVENTORY_PATH);

        WWWForm form = new WWWForm();
        form.AddField("user_id", userId.ToString());

        Debug.Log($"[InventoryDataManager] Memulai fetch inventaris untuk User ID: {userId}...");

        using UnityWebRequest www = UnityWebRequest.Post(url, form);
        // Seconds; a request slower than this ends as a failed result and the old data stays.
        www.timeout = 10;

        yield return www.SendWebRequest();

        // On network failure nothing changes and fetchCoroutine is not cleared; the next
        // StartFetchInventory stops the finished coroutine harmlessly.
        if (www.result != UnityWebRequest.Result.Success)
        {
            Debug.LogError($"[INVENTORY FETCH ERROR] Network Error: {www.error}");
        }
        else
        {
            string responseText = www.downloadHandler.text;

            try
            {
                InventoryResponse response = JsonUtility.FromJson<InventoryResponse>(responseText);

                // The lists are replaced, cached, and only then the event fires, so listeners and
                // the cache see the same data.
                if (response.success)
                {
                    // Bersihkan data lama dan isi dengan data baru dari server
                    UpdateInventoryData(response.inventory);

                    // MENYIMPAN HASIL FETCH KE CACHE
                    SaveInventoryToCache();

                    isLoaded = true; // Tandai sudah dimuat (bahkan jika kosong)

                    Debug.Log($"[InventoryDataManager] Inventaris BERHASIL dimuat. Total item unik: {userInventoryItemIds.Count}");

                    // Trigger event agar UI spawning kartu bisa dimulai
                    OnInventoryLoaded?.Invoke();
                }
                else
                {
                    Debug.LogError($"[INVENTORY FETCH ERROR] Server: {response.message_en}. Pesan: {responseText}");
                }
            }
            catch (Exception e)
            {
                Debug.LogError($"[JSON PARSE ERROR] Gagal parse inventaris. Error: {e.Message}. Response: {responseText}");
            }
            finally
            {
                // Cleared in finally so a parse error does not leave a stale handle behind.
                fetchCoroutine = null;
            }
        }
    }

    /// <summary>
    /// Always clears both collections first, so a null or empty server array leaves the inventory
    /// empty instead of keeping old items.
    /// </summary>
    private void UpdateInventoryData(InventoryItem[] serverInventory)
    {
        // Bersihkan HashSet dan List lama
        userInventoryItemIds.Clear();
        AllItems.Clear();

        if (serverInventory == null || serverInventory.Length == 0)
        {
            Debug.Log("[InventoryDataManager] Inventaris kosong.");
            return;
        }

        foreach (InventoryItem item in serverInventory)
        {
            userInventoryItemIds.Add(item.item_id); // Tambahkan ID ke HashSet
            AllItems.Add(item); // Simpan seluruh objek InventoryItem
        }
    }
}
