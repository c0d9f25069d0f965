/*
 * Keeps a count for each throwable prefab and tracks one active prefab, which TryThrow spawns at
 * launchPoint and launches forward. AddItem checks a prefab, adds to its count and makes it
 * active. Each throw uses one, and when the active count reaches zero the entry is removed and
 * FindNextAvailableItem picks another prefab with stock or clears the active slot. Other scripts
 * read HasThrowableItem, GetItemCount and GetCurrentItemSprite to show the current item.
 */
using System.Collections.Generic;
using UnityEngine;

/// <summary>
/// Mengelola inventory item yang dapat dilempar dan meluncurkannya.
/// </summary>
public class ThrowLauncher : MonoBehaviour
{
    [Header("Setup")]
    public Transform launchPoint;
    public float launchSpeed = 10f;

    [Header("Throw Object Prefabs")]
    public GameObject fruitPrefab;
    public GameObject rockPrefab;
    public GameObject goatPrefab;

    // --- VARIABEL STATE INVENTORY ---
    private GameObject currentThrowablePrefab;
    private ThrowableItemData currentItemData;
    /// <summary>
    /// Entries are keyed by prefab reference, and each value is the number of throws left.
    /// </summary>
    private Dictionary<GameObject, int> itemInventory = new Dictionary<GameObject, int>();

    // --- FUNGSI INVENTORY & UI ---

    public bool HasThrowableItem()
    {
        return currentThrowablePrefab != null && GetActiveItemCount() > 0;
    }

    public int GetItemCount()
    {
        return GetActiveItemCount();
    }

    private int GetActiveItemCount()
    {
        // Returns 0 when nothing is active or the active prefab has no entry, so callers never
        // read a missing key.
        if (currentThrowablePrefab != null && itemInventory.ContainsKey(currentThrowablePrefab))
        {
            return itemInventory[currentThrowablePrefab];
        }
        return 0;
    }
    
    public Sprite GetCurrentItemSprite()
    {
        return currentItemData != null ? currentItemData.uiSprite : null;
    }

    // --- FUNGSI LIFECYCLE DAN MANAJEMEN ITEM ---

    void Start()
    {
        if (launchPoint == null)
        {
            Debug.LogError("[ThrowLauncher]: Launch Point belum diatur. Melempar tidak akan berfungsi.");
        }
        Debug.Log("[ThrowLauncher]: Inisialisasi selesai. Inventory Throw dimulai dari kosong.");
    }

    /// <summary>
    /// Mengatur item yang saat ini aktif untuk dilempar dan menyimpan datanya.
    /// </summary>
    private void SetCurrentActiveItem(GameObject itemPrefab)
    {
        currentThrowablePrefab = itemPrefab;
        // Without this component the prefab is rejected as active and currentItemData stays null,
        // so GetCurrentItemSprite returns null.
        currentItemData = itemPrefab.GetComponent<ThrowableItemData>();

        if (currentItemData == null)
        {
            Debug.LogError($"[ThrowLauncher]: Prefab {itemPrefab.name} tidak memiliki ThrowableItemData!");
            currentThrowablePrefab = null;
        }
    }

    private void FindNextAvailableItem()
    {
        // Takes the first entry with stock in the dictionary's enumeration order, which this code
        // does not control.
        foreach (var pair in itemInventory)
        {
            if (pair.Value > 0)
            {
                SetCurrentActiveItem(pair.Key);
                Debug.Log($"[ThrowLauncher]: Otomatis mengganti item aktif ke: {pair.Key.name}");
                return;
            }
        }
        
        // Reached when no entry has stock. Clearing both fields makes HasThrowableItem return
        // false.
        currentThrowablePrefab = null;
        currentItemData = null;
        Debug.Log("[ThrowLauncher]: Inventory Throw kosong.");
    }

    /// <summary>
    /// Melempar objek yang saat ini aktif dan mengurangi jumlahnya di inventory.
    /// </summary>
    public void TryThrow()
    {
        if (!HasThrowableItem() || launchPoint == null)
        {
            Debug.LogWarning("[ThrowLauncher]: Tidak ada item aktif yang tersisa untuk dilempar.");
            return;
        }

        // Meluncurkan objek dan inisialisasi skripnya
        GameObject thrownObjectInstance = Instantiate(
            currentThrowablePrefab,
            launchPoint.position,
            transform.rotation
        );

        // The copy is spawned with the launcher's own rotation, not launchPoint's. With
        // launchSpeed 10, the vector passed to Launch has length 10 along transform.forward.
        ThrowableObject projectile = thrownObjectInstance.GetComponent<ThrowableObject>();

        if (projectile != null)
        {
            projectile.launcherObject = gameObject; // Inisialisasi Pelempar
            List<string> targetTags = new List<string> { "Enemy", "EnemyAI" };
            projectile.Launch(transform.forward * launchSpeed, targetTags); // Launch terpusat
            // The count is decremented only after this log, so it subtracts one to report what
            // will remain: 3 in stock logs 2.
            Debug.Log($"[ThrowLauncher]: Item '{currentThrowablePrefab.name}' diluncurkan. Sisa: {GetActiveItemCount() - 1}");
        }
        else
        {
             Debug.LogError($"[ThrowLauncher]: Prefab {currentThrowablePrefab.name} TIDAK memiliki skrip ThrowableObject!");
        }

        // Kurangi count item
        itemInventory[currentThrowablePrefab]--;

        // LOGIKA OTOMATIS LEPAS & GANTI
        if (itemInventory[currentThrowablePrefab] <= 0)
        {
            // One item is used up even if the prefab lacks ThrowableObject. At zero the entry is
            // removed before the search so the empty prefab cannot be picked again. For example,
            // with one left, a throw removes the entry and the next prefab with stock becomes
            // active.
            Debug.Log($"[ThrowLauncher]: Item {currentThrowablePrefab.name} habis.");
            itemInventory.Remove(currentThrowablePrefab);
            
            FindNextAvailableItem(); 
        }
    }

    /// <summary>
    /// Menambahkan jenis item baru ke inventory.
    /// </summary>
    public void AddItem(GameObject newThrowablePrefab, int count = 1)
    {
        if (newThrowablePrefab == null)
        {
            Debug.LogError("[ThrowLauncher]: Prefab yang ditambahkan adalah NULL.");
            return;
        }
        
        if (newThrowablePrefab.GetComponent<ThrowableItemData>() == null)
        {
            Debug.LogError("[ThrowLauncher]: Prefab item baru tidak memiliki komponen ThrowableItemData!");
            return;
        }

        if (itemInventory.ContainsKey(newThrowablePrefab))
        {
            // Adding to an existing entry sums the counts: 2 in stock plus a count of 3 gives 5.
            itemInventory[newThrowablePrefab] += count;
            Debug.Log($"[ThrowLauncher]: Menambah {count}x '{newThrowablePrefab.name}'. Total: {itemInventory[newThrowablePrefab]}");
        }
        else
        {
            itemInventory.Add(newThrowablePrefab, count);
            Debug.Log($"[ThrowLauncher]: Item baru '{newThrowablePrefab.name}' ditambahkan. Jumlah: {count}");
        }

        // Langsung jadikan item baru sebagai item aktif
        if (currentThrowablePrefab != newThrowablePrefab)
        {
            // The added prefab always becomes active, replacing the previous selection even if it
            // still has stock.
            SetCurrentActiveItem(newThrowablePrefab);
            Debug.Log($"[ThrowLauncher]: Slot aktif diubah ke: {newThrowablePrefab.name}");
        }
    }
}
