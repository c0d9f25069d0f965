using UnityEngine;
using System;
using System.Collections.Generic;
using System.Linq;

/// <summary>
/// Throws prefabs at the object tagged "Player": automatically on a cooldown while within range, or
/// on demand from a skill inventory filled by AddItem.
/// </summary>
public class EnemyThrowLauncher : MonoBehaviour
{
    // --- VARIABEL DEPENDENSI DAN REFERENSI ---
    private ProgressGameplayStartFinish gameManager;
    private EnemyAIController enemyAI;
    private Transform playerTarget; 

    [Header("Setup")]
    [Tooltip("Titik dari mana objek akan muncul (di kepala/depan kapal musuh).")]
    public Transform launchPoint; 

    [Header("Throwable Prefabs Pool")]
    [Tooltip("Daftar Prefab item yang bisa dilempar oleh musuh (Buah, Batu, Kambing, dll).")]
    public GameObject[] throwablePrefabs;
    
    // Dictionary untuk menyimpan jumlah item yang didapatkan dari skill
    private Dictionary<GameObject, int> itemInventory = new Dictionary<GameObject, int>();

    [Header("Automated Throw Settings")]
    [Tooltip("Interval minimum antar lemparan (cooldown) untuk lemparan otomatis.")]
    public float throwInterval = 20f; 
    [Tooltip("Jarak maksimum musuh dapat mendeteksi dan menembak Player.")]
    public float detectionRange = 50f;
    /// <summary>
    /// Absolute Time.time of the next allowed automatic throw; the first throw waits one full
    /// interval after Start.
    /// </summary>
    private float nextThrowTime; 
    
    [Header("Skill Throw Settings")]
    public float skillThrowSpeedMultiplier = 1.5f; 
    // ------------------------------------


    void Start()
    {
        enemyAI = GetComponent<EnemyAIController>();
        gameManager = FindObjectOfType<ProgressGameplayStartFinish>();
        
        if (gameManager == null)
        {
            Debug.LogError($"[{gameObject.name}]: ProgressGameplayStartFinish Manager tidak ditemukan di scene!");
        }

        if (launchPoint == null)
        {
            Debug.LogError($"[{gameObject.name}]: Launch Point AI belum diatur.");
            // Disabling stops Update, so no automatic throws happen; ThrowItemSkill can still be
            // called from outside.
            enabled = false; 
            return;
        }
        if (throwablePrefabs.Length == 0)
        {
             Debug.LogError($"[{gameObject.name}]: Daftar Throwable Prefabs kosong!");
        }
        
        // Cari Player
        GameObject playerObj = GameObject.FindGameObjectWithTag("Player");
        if (playerObj != null)
        {
            playerTarget = playerObj.transform;
        }
        else
        {
             Debug.LogError($"[{gameObject.name}]: Objek Player tidak ditemukan (Pastikan Player bertag 'Player').");
        }
        
        // With throwInterval 20 and Start at time 3, the first automatic throw can happen at time
        // 23.
        nextThrowTime = Time.time + throwInterval;
    }

    void Update()
    {
        // Cek: Game berjalan DAN musuh belum finish
        bool isGameActive = (gameManager != null && gameManager.isGameActive);
        bool isFinished = (enemyAI != null && enemyAI.hasFinished);
        
        // Both checks treat a missing manager as not active and a missing AI controller as not
        // finished.
        if (!isGameActive || isFinished) return;

        HandleAutomaticThrow();
    }
    
    /// <summary>
    /// Logika untuk menembak otomatis; item skill dari inventori dilempar lebih dulu.
    /// </summary>
    private void HandleAutomaticThrow()
    {
        // Out of range does not reset the cooldown, so the throw fires on the first frame the
        // player comes within range.
        if (playerTarget == null || Time.time < nextThrowTime || launchPoint == null) return;

        float distance = Vector3.Distance(transform.position, playerTarget.position);

        if (distance <= detectionRange)
        {
            // Items from a mystery box are thrown first, on the same cooldown.
            if (itemInventory.Any(kv => kv.Value > 0))
            {
                nextThrowTime = Time.time + throwInterval;
                ThrowItemSkill();
            }
            else TryAutomaticThrow();
        }
    }
    
    /// <summary>
    /// Menembakkan item yang dipilih secara acak dari pool saat cooldown sudah habis.
    /// </summary>
    private void TryAutomaticThrow()
    {
        // The cooldown is set before launching, so a failed launch still waits a full interval.
        if (throwablePrefabs.Length == 0) return;

        // Atur cooldown segera
        nextThrowTime = Time.time + throwInterval;
        
        // Pilih Prefab acak dari pool
        int randomIndex = UnityEngine.Random.Range(0, throwablePrefabs.Length);
        GameObject prefabToThrow = throwablePrefabs[randomIndex];

        // Panggil logika peluncuran standar
        LaunchItem(prefabToThrow, 1.0f);
        
        Debug.Log($"[{gameObject.name}]: Musuh meluncurkan otomatis {prefabToThrow.name}. Next throw: {throwInterval}s.");
    }


    // --- FUNGSI INVENTORI DAN SKILL ---

    /// <summary>
    /// @param amount: Jumlah item yang didapatkan.
    /// Menambahkan item yang dipilih secara acak dari pool ke inventaris musuh.
    /// </summary>
    public void AddItem(int amount)
    {
        if (throwablePrefabs.Length == 0) return;
        
        // Pilih Prefab acak dari pool
        int randomIndex = UnityEngine.Random.Range(0, throwablePrefabs.Length);
        GameObject itemKey = throwablePrefabs[randomIndex];
        
        // Keys are prefab references, so two entries of the same prefab in throwablePrefabs share
        // one count. Amount is not checked and may be zero or negative.
        if (itemInventory.ContainsKey(itemKey))
        {
            itemInventory[itemKey] += amount;
        }
        else
        {
            itemInventory.Add(itemKey, amount);
        }
        
        Debug.Log($"[{gameObject.name}]: Menambahkan {amount}x {itemKey.name}. Total item skill: {itemInventory.Sum(kv => kv.Value)}");
    }
    
    /// <summary>
    /// Menggunakan item dari inventaris untuk melakukan lemparan cepat (Skill).
    /// </summary>
    public void ThrowItemSkill()
    {
        if (playerTarget == null) return;
        
        // Cek apakah inventaris kosong
        if (itemInventory.Count == 0 || itemInventory.All(kv => kv.Value == 0))
        {
             Debug.Log($"[{gameObject.name}]: Inventaris skill throw kosong. Tidak bisa melempar.");
             return;
        }

        // 1. Pilih item acak yang tersedia dari inventaris
        GameObject prefabToThrow = GetRandomAvailableItemFromInventory();

        // Entries with a negative count are neither chosen nor treated as available, so this can
        // be null and nothing is thrown.
        if (prefabToThrow != null)
        {
            // 2. Kurangi inventaris SEBELUM menembak
            itemInventory[prefabToThrow]--;

            // 3. Panggil logika peluncuran standar dengan multiplier skill
            LaunchItem(prefabToThrow, skillThrowSpeedMultiplier);

            Debug.Log($"[{gameObject.name}]: Musuh menggunakan Throw Skill ({prefabToThrow.name}). Sisa: {itemInventory[prefabToThrow]}");
        }
    }
    
    /// <summary>
    /// Helper: Memilih Prefab acak yang jumlahnya lebih dari 0 di inventaris.
    /// </summary>
    private GameObject GetRandomAvailableItemFromInventory()
    {
        // Ambil semua kunci (Prefab) yang memiliki jumlah > 0
        List<GameObject> availableKeys = itemInventory.Where(kv => kv.Value > 0).Select(kv => kv.Key).ToList();
        
        if (availableKeys.Count == 0) return null;

        // Pilih kunci acak
        int randomIndex = UnityEngine.Random.Range(0, availableKeys.Count);
        return availableKeys[randomIndex];
    }


    /// <summary>
    /// Logika inti untuk instansiasi dan peluncuran item.
    /// </summary>
    /// <param name="prefab">Prefab objek yang akan dilempar.</param>
    /// <param name="speedMultiplier">Pengali kecepatan lemparan.</param>
    private void LaunchItem(GameObject prefab, float speedMultiplier)
    {
        // 1. Tentukan arah lemparan
        // Mengarahkan lemparan sepenuhnya ke Player tanpa homing.
        Vector3 baseDirection = (playerTarget.position - launchPoint.position).normalized;
        // Aimed at the player's position at launch time; the item does not follow the player
        // afterwards.
        
        // 2. Buat instance objek
        GameObject thrownObj = Instantiate(prefab, launchPoint.position, Quaternion.LookRotation(baseDirection));
        // The launcher reference lets ThrowableObject identify who threw it; only the "Player" tag
        // is passed as a target.
        ThrowableObject throwable = thrownObj.GetComponent<ThrowableObject>(); 
        
        if (throwable != null)
        {
            // Set launcherObject
            throwable.launcherObject = gameObject; 
            
            List<string> targetTags = new List<string> { "Player" };
            // Mengirimkan vektor arah lurus tanpa homing
            throwable.Launch(baseDirection * speedMultiplier, targetTags); 
        }
        else
        {
             // Objects without ThrowableObject are removed at once, but an automatic throw still
             // used up its cooldown and a skill throw still used up its item.
             Destroy(thrownObj);
             Debug.LogError($"[{gameObject.name}]: Prefab {prefab.name} TIDAK memiliki skrip ThrowableObject!");
        }
    }
}
