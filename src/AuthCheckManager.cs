using UnityEngine;
using UnityEngine.SceneManagement;
using System.Collections;
using TMPro; 
using UnityEngine.UI;

/// <summary>
/// Mengelola logika pemeriksaan sesi login dan loading screen dengan Persentase %.
/// Menggunakan properti STATIC untuk memastikan skrip lain dapat mengaksesnya.
/// </summary>
public class AuthCheckManager : MonoBehaviour
{
    // 1. PROPERTI STATIC (Kunci Akses Global yang Konsisten)
    // Menggunakan properti static agar dapat diakses dengan 'AuthCheckManager.AuthSceneNameStatic'
    public static string AuthSceneNameStatic { get; private set; }
    public static string MainMenuSceneNameStatic { get; private set; }
    public static AuthCheckManager Instance { get; private set; } // Instance Singleton

    [Header("Scene Configuration")]
    [SerializeField] private string mainMenuSceneName = "MainMenu";
    [SerializeField] private string authSceneName = "Auth"; 
    [SerializeField] private float minLoadingTime = 3.0f; 
    
    // UI Loading Elements (Hanya Slider dan TextMeshProUGUI)
    [Header("UI Loading")]
    [SerializeField] private Slider progressBar;
    [SerializeField] private TextMeshProUGUI progressText;
    
    // Simpan key dan user ID sebagai konstanta
    private const string LOGIN_SESSION_KEY = "IsLoggedIn";
    private const string USER_ID_KEY = "CurrentUserID";
    private const string SESSION_TOKEN_KEY = "SessionToken";


    void Awake()
    {
        // Implementasi Singleton Sederhana
        if (Instance != null && Instance != this)
        {
            // There is no return here, so the static scene names below are still overwritten from
            // this duplicate's fields.
            Destroy(gameObject);
        }
        else
        {
            Instance = this;
        }

        // Inisialisasi variabel static dengan nama scene saat ini
        MainMenuSceneNameStatic = mainMenuSceneName;
        // ClearLoginSession reads AuthSceneNameStatic; until some instance's Awake has run it is
        // null and the scene load is skipped.
        AuthSceneNameStatic = authSceneName;
    }

    void Start()
    {
        // Peringatan jika UI tidak di-assign (penting untuk scene transisi ini)
        if (progressBar == null || progressText == null)
        {
            Debug.LogError("UI Loading (Slider/Text) belum diatur di Inspector!");
        }
        
        CheckSessionAndLoadScene();
    }
    
    private void CheckSessionAndLoadScene()
    {
        // Only a stored value of exactly 1 counts as logged in; a missing key reads as 0.
        bool isLoggedIn = PlayerPrefs.GetInt(LOGIN_SESSION_KEY, 0) == 1;
        int currentUserId = PlayerPrefs.GetInt(USER_ID_KEY, 0);

        string sceneToLoad;
        
        // Logika Autentikasi
        if (isLoggedIn && currentUserId > 0) 
        {
            // Login aktif, ke Main Menu
            sceneToLoad = mainMenuSceneName;
        }
        else
        {
            // Belum login, ke Auth Scene.
            ClearLoginSession(loadAuthScene: false);
            sceneToLoad = authSceneName;
        }

        StartCoroutine(LoadSceneWithMinTime(sceneToLoad));
    }
    
    private IEnumerator LoadSceneWithMinTime(string sceneName)
    {
        AsyncOperation operation = SceneManager.LoadSceneAsync(sceneName);
        // While activation is held back, Unity stops progress at 0.9 and isDone stays false, so
        // the loop below must set allowSceneActivation itself.
        operation.allowSceneActivation = false;
        
        float elapsedTime = 0f;
        
        // Logika Pengecekan UI Loading
        bool hasUI = progressBar != null && progressText != null; 

        while (!operation.isDone)
        {
            elapsedTime += Time.deltaTime;
            
            if (hasUI)
            {
                // Maps the 0–0.9 load range to 0–1; for example, progress 0.45 shows as 50%.
                float progress = Mathf.Clamp01(operation.progress / 0.9f);

                if (operation.progress >= 0.9f)
                {
                    // Once loading is done, the bar follows time instead; for example, 1.5 s of
                    // 3.0 s shows 50%. A zero minLoadingTime gives infinity here, which Clamp01
                    // turns into 1.
                    progress = Mathf.Clamp01(elapsedTime / minLoadingTime);
                }

                // Update UI Slider dan TextMeshProUGUI (%) secara manual
                progressBar.value = progress;
                // Format persentase
                progressText.text = string.Format("{0}%", Mathf.FloorToInt(progress * 100f));

                // Aktivasi Scene: Hanya ketika Scene sudah siap DAN waktu minimum terpenuhi
                if (operation.progress >= 0.9f && elapsedTime >= minLoadingTime)
                {
                    // Pastikan 100% yang terlihat sebelum aktivasi
                    progressBar.value = 1f; 
                    progressText.text = "100%";
                    
                    yield return null; // Tunggu 1 frame agar UI (100%) terlihat
                    operation.allowSceneActivation = true;
                    // The coroutine ends here; the scene finishes activating on its own after
                    // activation is allowed.
                    break;
                }
            }
            else
            {
                // Logika fallback jika UI tidak di-assign
                if (operation.progress >= 0.9f)
                {
                    // Without UI, minLoadingTime is ignored and the scene activates as soon as it
                    // is loaded.
                    operation.allowSceneActivation = true;
                    break;
                }
            }

            yield return null;
        }
    }

    // ----------------------------------------------------
    // FUNGSI STATIC HELPER
    // ----------------------------------------------------
    
    /// <summary>
    /// Menyimpan ID user ke PlayerPrefs setelah login berhasil.
    /// </summary>
    public static void SaveLoginSession(int userId)
    {
        // A new GUID is generated on every save, so each login replaces the previous token.
        PlayerPrefs.SetInt(LOGIN_SESSION_KEY, 1);
        PlayerPrefs.SetInt(USER_ID_KEY, userId);
        // Simpan token unik
        PlayerPrefs.SetString(SESSION_TOKEN_KEY, System.Guid.NewGuid().ToString());
        // Writes to disk now so the session survives the app being closed without a clean quit.
        PlayerPrefs.Save();
        Debug.Log($"Sesi berhasil disimpan untuk User ID: {userId}");
    }

    /// <summary>
    /// Mengambil ID user saat ini dari PlayerPrefs.
    /// </summary>
    public static int GetCurrentUserId()
    {
        // 0 means no user is logged in, matching the check in CheckSessionAndLoadScene.
        return PlayerPrefs.GetInt(USER_ID_KEY, 0);
    }

    /// <summary>
    /// Menghapus sesi login dan memuat scene Auth.
    /// </summary>
    public static void ClearLoginSession(bool loadAuthScene = true)
    {
        PlayerPrefs.DeleteKey(LOGIN_SESSION_KEY);
        PlayerPrefs.DeleteKey(USER_ID_KEY);
        PlayerPrefs.DeleteKey(SESSION_TOKEN_KEY);
        PlayerPrefs.Save();
        Debug.Log("Sesi login berhasil dihapus.");
        
        if (loadAuthScene)
        {
            // Menggunakan properti static yang berisi nama Auth Scene
            if (!string.IsNullOrEmpty(AuthSceneNameStatic))
            {
                // Loads synchronously, without the progress screen used at startup.
                SceneManager.LoadScene(AuthSceneNameStatic);
            }
        }
    }
}
