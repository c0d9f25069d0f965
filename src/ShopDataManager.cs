using UnityEngine;
using UnityEngine.Networking;
using System.Collections.Generic;
using System.Collections;

/// <summary>
/// Singleton untuk mengambil data definisi item shop (nama, harga, rarity, object_id) 
/// dari API sekali saja saat game startup. Data ini dijadikan cache dan 
/// digabungkan dengan view PlayerCosmeticView untuk memetakan API Id ke Local Data.
/// </summary>
public class ShopDataManager : MonoBehaviour
{
    public static ShopDataManager Instance { get; private set; }

    // Endpoint untuk mendapatkan semua item tanpa filter user/type
    private const string ALL_ITEMS_ENDPOINT = "get_all_shop_items.php";

    // Cache data semua item shop
    private List<ItemData> allShopItemsCache = new List<ItemData>();

    private void Awake()
    {
        if (Instance == null)
        {
            Instance = this;
            // Kept across scene loads so the cache is fetched only once.
            DontDestroyOnLoad(gameObject);
        }
        else
        {
            Destroy(gameObject);
        }
    }

    /// <summary>
    /// Mengembalikan daftar data item yang telah dicache.
    /// </summary>
    public List<ItemData> GetAllItems()
    {
        // Returns the live cache list, not a copy, so changes by the caller alter it. It stays
        // empty until the fetch succeeds.
        return allShopItemsCache;
    }

    /// <summary>
    /// Mengambil data item berdasarkan API Id-nya.
    /// </summary>
    public ItemData GetItemById(int itemId)
    {
        // Returns the first item with this id, or null if none matches or the cache is not loaded
        // yet.
        return allShopItemsCache.Find(item => item.id_item == itemId);
    }

    private void Start()
    {
        // Without ApiConfig the fetch never starts and the cache stays empty.
        if (ApiConfig.Instance == null)
        {
            Debug.LogError("ApiConfig tidak ditemukan.");
            return;
        }

        StartCoroutine(FetchAllShopItems());
    }

    public IEnumerator FetchAllShopItems()
    {
        string url = ApiConfig.Instance.GetEndpointUrl(ALL_ITEMS_ENDPOINT);

        Debug.Log("Memulai pengambilan semua data item...");

        using (UnityWebRequest www = UnityWebRequest.Get(url))
        {
            yield return www.SendWebRequest();

            // On a network failure the old cache is kept unchanged.
            if (www.result != UnityWebRequest.Result.Success)
            {
                Debug.LogError("Gagal mengambil semua item: " + www.error);
                yield break;
            }

            string jsonResponse = www.downloadHandler.text;
            ItemsResponse response = JsonUtility.FromJson<ItemsResponse>(jsonResponse);

            if (response.success && response.data != null)
            {
                // Update cache
                allShopItemsCache.Clear();
                // Clearing before adding replaces the cache, so a repeated fetch does not
                // duplicate items.
                allShopItemsCache.AddRange(response.data);
                Debug.Log($"Berhasil memuat {allShopItemsCache.Count} item ke Shop Data Cache.");
            }
            else
            {
                Debug.LogError($"API Error (All Items): {response.message_id}");
            }
        }
    }
}
