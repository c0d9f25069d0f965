/*
 * Keeps the player's profile in a shared GameData asset in step with a PHP backend, and relays
 * inventory signals to other scripts. One persistent instance survives scene loads. Start (for a
 * stored session) or InitializeData (after login) runs a first profile fetch; on success it asks
 * InventoryDataManager to fetch the inventory, then starts a loop that fetches again every
 * fetchIntervalSeconds. Profile reads, profile edits and reward posts are each a form POST to a
 * URL built by ApiConfig. After a successful edit or reward post, another profile fetch runs so
 * the asset ends up holding the server's values.
 */
using UnityEngine;
using System.Collections;
using TMPro;
using System;
using UnityEngine.Networking;

/// <summary>
/// Singleton MonoBehaviour. The GameData asset is the shared state, and every fetch writes into it.
/// </summary>
public class GameDataManager : MonoBehaviour
{
    // --- SINGLETON PATTERN ---
    public static GameDataManager Instance { get; private set; }

    // --- ASSET CUSTOM RUNTIME (SCRIPTABLE OBJECT) ---
    [Header("Game Data Asset")]
    [Tooltip("Drag ScriptableObject GameData (file .asset) di sini.")]
    public GameData ActiveGameDataAsset;
    /// <summary>
    /// These are relative endpoint names. ApiConfig.Instance.GetEndpointUrl turns each one into the
    /// full request URL.
    /// </summary>
    private const string GET_PROFILE_PATH = "get_profile.php";
    private const string UPDATE_PROFILE_PATH = "update_profile.php";
    private const string UPDATE_REWARDS_PATH = "update_rewards.php";

    public event System.Action OnInventoryUpdated;
    /// <summary>
    /// This is only assigned through SetCurrentProfile. The profile fetches in this class write to
    /// the GameData asset instead and leave this property untouched.
    /// </summary>
    public ProfileData CurrentProfile { get; private set; } // Menyimpan data statistik yang belum ada di GameData
    public event System.Action OnProfileDataUpdated;
    /// <summary>
    /// The value is cast to int before use, so 10.9 becomes a 10-second timeout. A value of 0 gives
    /// UnityWebRequest no timeout at all.
    /// </summary>
    public float responseTimeout = 10f;

    [Header("UI Feedback")]
    [SerializeField] private TextMeshProUGUI feedbackText;

    // Properti untuk mendapatkan User ID (sesuai ScriptableObject GameData)
    public int CurrentUserID
    {
        // Parses the asset's id_user string. For example, "42" gives 42, while "abc", a null
        // string or a missing asset gives 0, and callers treat 0 as "no user".
        get
        {
            if (ActiveGameDataAsset != null && int.TryParse(ActiveGameDataAsset.id_user, out int userId))
            {
                return userId;
            }
            return 0;
        }
    }

    // Metode untuk mendapatkan Koin dan Diamond saat ini
    public int GetCurrentCoin() { return ActiveGameDataAsset != null ? ActiveGameDataAsset.coin : 0; }
    /// <summary>
    /// Both getters return 0 when the asset is missing, so a zero result cannot be told apart from
    /// an empty balance.
    /// </summary>
    public int GetCurrentDiamond() { return ActiveGameDataAsset != null ? ActiveGameDataAsset.diamond : 0; }

    // Variabel penyimpanan data sementara (Internal)
    private int currentUserId;

    /// <summary>
    /// Only InitializeData sets this. When the first sync comes from Start, an empty string is what
    /// gets passed to UpdateDataFromProfile.
    /// </summary>
    private string currentUserEmail = "";

    // --- Periodic Fetch Variables ---
    [Header("Periodic Fetch")]
    [Tooltip("Interval (detik) untuk mengambil data profil dari server secara berkala.")]
    public float fetchIntervalSeconds = 60f;
    /// <summary>
    /// Holds the handle of the running refresh loop so it can be stopped before a new loop starts.
    /// This keeps a second timer from running alongside the first when InitializeData follows
    /// Start.
    /// </summary>
    private Coroutine periodicFetchCoroutine;

    private void Start()
    {
        // After a relaunch the asset holds no id yet, so the session saved at login supplies it.
        int initialUserId = CurrentUserID > 0 ? CurrentUserID : AuthCheckManager.GetCurrentUserId();

        // Both the asset and a positive id are required. Otherwise nothing is fetched until
        // InitializeData is called.
        if (ActiveGameDataAsset != null && initialUserId > 0)
        {
            Debug.Log($"[INIT] User ID {initialUserId} ditemukan di data lokal. Memulai sinkronisasi awal...");
            // The initial fetch shows status text in feedbackText. Here the inventory fetch gets
            // false, while the login path in InitializeData passes true.
            StartCoroutine(FetchUserProfile(initialUserId, true, (success) =>
            {
                if (success && InventoryDataManager.Instance != null)
                {
                    InventoryDataManager.Instance.StartFetchInventory(false);
                }
            }));

            // **MULAI TIMER BERKALA**
            if (periodicFetchCoroutine != null) StopCoroutine(periodicFetchCoroutine);
            periodicFetchCoroutine = StartCoroutine(StartPeriodicFetch(initialUserId));
        }
        else
        {
            Debug.Log("[INIT] User ID tidak valid (0). Menunggu panggilan InitializeData dari AuthManager.");
        }
    }

    /// <summary>
    /// Awake runs before Start, so a duplicate manager in a newly loaded scene destroys itself
    /// before it can start any fetch or loop.
    /// </summary>
    private void Awake()
    {
        // Cek dan Terapkan Singleton
        if (Instance != null && Instance != this)
        {
            Destroy(gameObject);
            // Returning here stops the duplicate from also subscribing to the inventory event
            // below.
            return;
        }
        else
        {
            Instance = this;
            DontDestroyOnLoad(gameObject);
        }
        // The subscription is made only if InventoryDataManager already exists when this Awake
        // runs. If it does not, OnInventoryUpdated fires only through TriggerInventoryUpdate.
        if (InventoryDataManager.Instance != null)
        {
            // Langganan Signal dari InventoryDataManager
            InventoryDataManager.Instance.OnInventoryLoaded += PropagateInventoryUpdateEvent;
            Debug.Log("Delegate event OnInventoryUpdated ke InventoryDataManager.");
        }
    }

    /// <summary>
    /// Dipanggil dari Login Manager/Auth Manager setelah user berhasil login/validasi untuk memuat data.
    /// </summary>
    public void InitializeData(int userId, string email)
    {
        // Returns before the id and email are stored, so a missing asset leaves the previous
        // values in place and starts no fetch.
        if (ActiveGameDataAsset == null)
        {
            Debug.LogError("ActiveGameDataAsset (ScriptableObject) belum di-assign! Memaksa Logout.");
            return;
        }

        // Panggilan pertama: Ambil profil yang sangat penting untuk inisialisasi
        currentUserId = userId;
        currentUserEmail = email;
        // The fetch and the loop below are both started without waiting. The loop's first fetch
        // happens one full interval later.
        StartCoroutine(FetchUserProfile(userId, true, (success) =>
        {
            if (success && InventoryDataManager.Instance != null)
            {
                InventoryDataManager.Instance.StartFetchInventory(true);
            }
        }));

        // **MULAI TIMER BERKALA**
        if (periodicFetchCoroutine != null) StopCoroutine(periodicFetchCoroutine);
        periodicFetchCoroutine = StartCoroutine(StartPeriodicFetch(userId));
    }

    // Dipanggil untuk menghentikan coroutine saat object dihancurkan
    private void OnDestroy()
    {
        // Stops the refresh loop and removes the handler so InventoryDataManager keeps no
        // reference to a destroyed object.
        if (periodicFetchCoroutine != null) StopCoroutine(periodicFetchCoroutine);
        if (InventoryDataManager.Instance != null)
        {
            // Unsubscribe
            InventoryDataManager.Instance.OnInventoryLoaded -= PropagateInventoryUpdateEvent;
        }
    }

    /// <summary>
    /// Re-raises the inventory signal under this singleton's event, so listeners only need to
    /// subscribe here.
    /// </summary>
    private void PropagateInventoryUpdateEvent()
    {
        // Panggil event di GameDataManager sendiri, 
        // sekarang InGameManager bisa Subscribe ke GameDataManager.OnInventoryUpdated
        OnInventoryUpdated?.Invoke();
    }



    #region 2. Metode Periodic & Sinkronisasi Data

    /// <summary>
    /// The userId is captured when the loop starts. A later login with another id only changes the
    /// loop when the caller stops it and starts a new one.
    /// </summary>
    private IEnumerator StartPeriodicFetch(int userId)
    {
        // The loop never exits by itself. It ends through StopCoroutine or when this object is
        // destroyed.
        while (true)
        {
            // Coroutine menunggu selama interval
            yield return new WaitForSeconds(fetchIntervalSeconds);

            // Setelah jeda, lakukan pengambilan data secara diam-diam
            if (userId > 0)
            {
                Debug.Log($"[PERIODIC FETCH] Mengambil data profil user {userId}...");
                // Yielding the nested coroutine waits for the request to finish before the next
                // wait starts. With a 60-second interval and a 2-second request, fetches come
                // about 62 seconds apart.
                yield return FetchUserProfile(userId, false, (success) =>
                {
                    // Dipanggil dengan isInitialFetch=false
                    if (success && InventoryDataManager.Instance != null)
                    {
                        InventoryDataManager.Instance.StartFetchInventory(false);
                    }
                });
            }
        }
    }

    // Metode Fetch untuk mengambil coin dan high score dari server (Menggunakan Form-Urlencoded)
    IEnumerator FetchUserProfile(int userId, bool isInitialFetch, System.Action<bool> onComplete)
    {
        // Only the initial fetch touches feedbackText. Periodic and manual refreshes run without
        // visible text.
        if (isInitialFetch && feedbackText != null) feedbackText.text = "Mengambil data profil...";
        // This stays false unless the request, the parsing and the server's success flag all pass.
        // It is what the single onComplete call at the end reports.
        bool fetchSuccess = false;

        // Pengecekan ApiConfig terpusat
        if (ApiConfig.Instance == null)
        {
            Debug.LogError("ApiConfig Instance belum tersedia.");
            if (isInitialFetch && feedbackText != null) feedbackText.text = "Error konfigurasi API.";
            // The early exit still reports failure, so callers waiting on onComplete always get an
            // answer.
            onComplete?.Invoke(false);
            yield break;
        }

        // Buat URL dari konfigurasi terpusat
        string url = ApiConfig.Instance.GetEndpointUrl(GET_PROFILE_PATH);

        // Buat form data sederhana
        WWWForm formData = new WWWForm();
        formData.AddField("user_id", userId);

        // The using block disposes the request once the response has been read, whatever the
        // outcome.
        using (UnityWebRequest www = UnityWebRequest.Post(url, formData))
        {
            www.timeout = (int)responseTimeout;
            yield return www.SendWebRequest();

            // The status text is cleared as soon as any response or error arrives, before the
            // result is checked.
            if (isInitialFetch && feedbackText != null) feedbackText.text = "";

            if (www.result != UnityWebRequest.Result.Success)
            {
                Debug.LogError("[PROFILE FETCH ERROR] Network: " + www.error);
            }
            else
            {
                string jsonResponse = www.downloadHandler.text;
                if (isInitialFetch) Debug.Log("[PROFILE DEBUG] Raw Response: " + jsonResponse);

                try
                {
                    // JsonUtility throws on malformed JSON. That exception is caught below and
                    // leaves fetchSuccess false.
                    GetProfileResponse response = JsonUtility.FromJson<GetProfileResponse>(jsonResponse);

                    // A reply whose success flag is true but which has no data object is treated
                    // as a server error, and the asset is not changed.
                    if (response.success && response.data != null)
                    {
                        // Update ScriptableObject secara terpusat
                        ActiveGameDataAsset.UpdateDataFromProfile(userId, currentUserEmail, response.data);
                        fetchSuccess = true;

                        if (isInitialFetch)
                            Debug.Log($"[DATA MANAGER] Sinkronisasi awal profil BERHASIL.");
                        else
                        {
                            Debug.Log("[DATA MANAGER] Sinkronisasi berkala profil BERHASIL.");
                        }
                    }
                    else
                    {
                        Debug.LogError("[PROFILE FETCH ERROR] Server: " + response.message_id);
                    }
                }
                catch (Exception e)
                {
                    Debug.LogError("[JSON ERROR] Gagal parse JSON profil. Error: " + e.Message);
                }
            }
        }

        // Invoke callback on completion
        onComplete?.Invoke(fetchSuccess);
    }
    #endregion

    #region 3. Metode Inventory

    // Dipanggil saat user submit form
    public IEnumerator SendUpdateProfileRequest(string newUsername, string newEmail, bool isUsernameChange, Action<bool, string> onComplete)
    {
        // Fails immediately, with a readable message for the caller's UI, when either dependency
        // is missing.
        if (ActiveGameDataAsset == null || ApiConfig.Instance == null)
        {
            onComplete?.Invoke(false, "System Error: GameData asset or ApiConfig is missing.");
            yield break;
        }

        string url = ApiConfig.Instance.GetEndpointUrl(UPDATE_PROFILE_PATH);

        WWWForm formData = new WWWForm();
        // The id comes from the asset's id_user through CurrentUserID, so an id that cannot be
        // parsed is sent as 0.
        formData.AddField("user_id", CurrentUserID);

        // Hanya tambahkan field yang berubah
        if (!string.IsNullOrEmpty(newUsername)) formData.AddField("username", newUsername);
        // Empty or null values are left out of the form, so the server only receives the fields
        // being changed.
        if (!string.IsNullOrEmpty(newEmail)) formData.AddField("email", newEmail);
        // The flag is sent as the literal strings "true" or "false", not as a number.
        formData.AddField("is_username_change", isUsernameChange ? "true" : "false");

        using (UnityWebRequest www = UnityWebRequest.Post(url, formData))
        {
            www.timeout = (int)responseTimeout;
            yield return www.SendWebRequest();

            if (www.result != UnityWebRequest.Result.Success)
            {
                Debug.LogError($"[UPDATE ERROR] Network: {www.error}");
                // A network failure reports the Unity error text and skips parsing.
                onComplete?.Invoke(false, $"Network Error: {www.error}");
                yield break;
            }

            string jsonResponse = www.downloadHandler.text;
            Debug.Log($"[UPDATE DEBUG] Raw Response: {jsonResponse}");

            try
            {
                UpdateProfileResponse response = JsonUtility.FromJson<UpdateProfileResponse>(jsonResponse);

                // On success the new values are applied locally right away, before the confirming
                // profile fetch has run.
                if (response.success)
                {
                    // 1. Update Username dan Email secara terpusat
                    ActiveGameDataAsset.UpdateUsernameAndEmail(newUsername, newEmail);

                    // 2. Jika Diamond diupdate, update Diamond juga
                    if (response.new_diamond.HasValue)
                    {
                        ActiveGameDataAsset.UpdateDiamondBalance(response.new_diamond.Value);
                        Debug.Log($"[DEBUG DIAMOND] Nilai di GameData Asset setelah update: {ActiveGameDataAsset.diamond}");
                    }

                    Debug.Log("[GameDataManager] Data lokal berhasil diperbarui.");
                    // The caller is notified before the follow-up profile and inventory refresh
                    // has even started, so the UI may briefly show only the locally applied
                    // values.
                    onComplete?.Invoke(true, response.message_id);

                    // Panggil FetchUserProfile() untuk sinkronisasi total dan update ProfilePanel
                    StartCoroutine(FetchUserProfile(CurrentUserID, false, (success) =>
                    {
                        if (success && InventoryDataManager.Instance != null)
                        {
                            InventoryDataManager.Instance.StartFetchInventory(false);
                        }
                    }));
                }
                else
                {
                    // A server rejection passes the server's message_id back to the caller
                    // unchanged.
                    onComplete?.Invoke(false, response.message_id);
                }
            }
            catch (ArgumentException e)
            {
                // This handler catches ArgumentException, which is what JsonUtility.FromJson
                // throws on malformed JSON.
                Debug.LogError($"[JSON ERROR] Failed to parse update JSON. Error: {e.Message}");
                onComplete?.Invoke(false, "Gagal memproses data server. Respon tidak valid.");
            }
        }
    }

    // --- LOGIKA ITEM ---
    public bool IsItemInInventory(int itemId)
    {
        // Panggil metode Singleton dan periksa koleksi internalnya (daftar item)
        if (InventoryDataManager.Instance == null)
        {
            Debug.LogError("[DATA MANAGER] InventoryDataManager belum tersedia. Tidak dapat mengecek inventaris.");
            return false;
        }
        // Ownership is answered by InventoryDataManager. This method only guards against it not
        // existing yet.
        return InventoryDataManager.Instance.HasItem(itemId);
    }

    public void SetCurrentProfile(ProfileData data)
    {
        // Replaces the stored profile and tells listeners. No server request is made here.
        CurrentProfile = data;
        // Event ini yang akan dipanggil oleh ProfilePanel untuk memperbarui statistik
        OnProfileDataUpdated?.Invoke();
    }

    /// <summary>
    /// Changes the coin balance only on the asset. Nothing is sent to the server from this method.
    /// </summary>
    public void UpdateCoin(int amount)
    {
        if (ActiveGameDataAsset != null)
        {
            ActiveGameDataAsset.ChangeCoin(amount);
            Debug.Log($"Koin diperbarui di klien: {ActiveGameDataAsset.coin}");
        }
    }
    #endregion

    /// <summary>
    /// Fire-and-forget variant that returns at once. Use the coroutine version below when the
    /// caller must wait for the profile to load.
    /// </summary>
    public void LoadUserProfileManually()
    {
        int userId = CurrentUserID;

        if (userId > 0)
        {
            Debug.Log("[DATA MANAGER] Panggilan manual untuk mengambil profil setelah klaim/transaksi.");
            StartCoroutine(FetchUserProfile(userId, false, (success) =>
            {
                // Dipanggil dengan isInitialFetch=false
                if (success && InventoryDataManager.Instance != null)
                {
                    // Panggil fetch inventory saat profile fetch sukses
                    InventoryDataManager.Instance.StartFetchInventory(false);
                }
            }));
        }
        else
        {
            Debug.LogError("Gagal memuat profil secara manual: User ID tidak valid.");
        }
    }

    public IEnumerator LoadUserProfileManuallyCoroutine()
    {
        int userId = CurrentUserID;

        if (userId > 0)
        {
            Debug.Log("[DATA MANAGER] Panggilan manual untuk mengambil profil setelah klaim/transaksi.");
            // Waits for the profile fetch only. The inventory fetch it triggers runs on its own
            // and may still be in progress when this coroutine finishes.
            yield return FetchUserProfile(userId, false, (success) =>
            {
                // Dipanggil dengan isInitialFetch=false
                if (success && InventoryDataManager.Instance != null)
                {
                    // Panggil fetch inventory saat profile fetch sukses
                    InventoryDataManager.Instance.StartFetchInventory(false);
                }
            });
        }
        else
        {
            Debug.LogError("Gagal memuat profil secara manual: User ID tidak valid.");
        }
    }
    #region 5. Metode Update Reward (Dipanggil In-Game)

    /// <summary>
    /// Mengirim reward (coin dan score) ke server setelah permainan berakhir atau klaim reward.
    /// </summary>
    public void SyncCoinAndHighScoreChangeToServer(int userId, int coinReward, int highScoreCandidate)
    {
        // A request is sent if either value is positive. For example, coin 0 with score 150 is
        // sent, while 0 and 0, or a negative coin with score 0, only logs.
        if (coinReward > 0 || highScoreCandidate > 0)
        {
            StartCoroutine(SendRewardsToServer(userId, coinReward, highScoreCandidate));
        }
        else
        {
            Debug.Log("[SYNC] Tidak ada Coin atau Score yang perlu disinkronkan ke server.");
        }
    }


    /// <summary>
    /// Posts the coin delta and a candidate high score. On success it starts a full profile refresh
    /// and then reports true without waiting for that refresh.
    /// </summary>
    public IEnumerator SendRewardsToServer(int userId, int coinReward, int highScoreCandidate, Action<bool> onComplete = null)
    {
        if (ApiConfig.Instance == null)
        {
            Debug.LogError("ApiConfig Instance belum tersedia.");
            onComplete?.Invoke(false);
            yield break;
        }

        string url = ApiConfig.Instance.GetEndpointUrl(UPDATE_REWARDS_PATH);

        WWWForm formData = new WWWForm();
        formData.AddField("user_id", userId);
        formData.AddField("coin_reward", coinReward); // Hanya Coin DELTA
        formData.AddField("high_score_candidate", highScoreCandidate);

        Debug.Log($"[API] Mengirim Rewards: User={userId}, Coin Reward={coinReward}, Score={highScoreCandidate}");

        using (UnityWebRequest www = UnityWebRequest.Post(url, formData))
        {
            www.timeout = (int)responseTimeout;
            yield return www.SendWebRequest();

            if (www.result != UnityWebRequest.Result.Success)
            {
                Debug.LogError($"[REWARDS UPDATE ERROR] Network: {www.error}");
                onComplete?.Invoke(false);
                yield break;
            }

            string jsonResponse = www.downloadHandler.text;
            Debug.Log($"[REWARDS UPDATE DEBUG] Raw Response: {jsonResponse}");

            try
            {
                RewardUpdateResponse response = JsonUtility.FromJson<RewardUpdateResponse>(jsonResponse);

                if (response.success)
                {
                    // The new values are only logged, and only when both are present. The asset is
                    // updated by the profile fetch below.
                    if (response.new_coin.HasValue && response.new_high_score.HasValue)
                    {
                        Debug.Log($"[REWARDS UPDATE] Server konfirmasi. Coin Baru: {response.new_coin.Value}, HS Baru: {response.new_high_score.Value}");
                    }

                    // Panggil FetchUserProfile untuk memperbarui UI (Coin Label dan HighScore Label di Main Menu)
                    StartCoroutine(FetchUserProfile(userId, false, (success) =>
                    {
                        if (success && InventoryDataManager.Instance != null)
                        {
                            InventoryDataManager.Instance.StartFetchInventory(false);
                        }
                    }));

                    // Success is reported as soon as the server confirms, while the profile
                    // refresh started above is still running.
                    onComplete?.Invoke(true);
                }
                else
                {
                    Debug.LogError($"[REWARDS UPDATE ERROR] Server: {response.message_id}");
                    onComplete?.Invoke(false);
                }
            }
            catch (Exception e)
            {
                Debug.LogError($"[JSON ERROR] Gagal parse JSON reward update. Error: {e.Message}");
                onComplete?.Invoke(false);
            }
        }
    }

    #endregion

    // Metode untuk memaksa pemanggilan event di Main Menu
    public void TriggerInventoryUpdate()
    {
        // Lets other scripts raise the inventory signal directly, for example when the
        // subscription in Awake was not made.
        OnInventoryUpdated?.Invoke();
    }

}
