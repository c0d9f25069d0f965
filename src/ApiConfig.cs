using UnityEngine;

/// <summary>
/// Konfigurasi pusat untuk semua URL API PHP yang menggunakan pola Singleton DontDestroyOnLoad.
/// </summary>
public class ApiConfig : MonoBehaviour
{
    // 1. Singleton Instance
    public static ApiConfig Instance { get; private set; }

    [Header("API Base Configuration")]
    [Tooltip("URL dasar ke folder 'api' PHP Anda (misal: http://localhost/pacujalur/api/).")]
    [SerializeField]
    private string baseUrl = "https://game-api.example/api/";

    void Awake()
    {
        // Logika Singleton
        if (Instance == null)
        {
            Instance = this;
            DontDestroyOnLoad(gameObject);
            
            // Pastikan URL selalu diakhiri dengan slash
            if (!baseUrl.EndsWith("/"))
            {
                // Endpoint paths are appended directly, so "…/api" plus "login.php" would
                // otherwise become "…/apilogin.php".
                baseUrl += "/";
            }
        }
        else
        {
            // Hancurkan duplikat
            Destroy(gameObject);
        }
    }
    
    /// <summary>
    /// Fungsi bantu untuk mendapatkan URL endpoint penuh.
    /// </summary>
    public string GetEndpointUrl(string relativePath)
    {
        // Plain concatenation: a relativePath that starts with a slash yields a doubled slash in
        // the URL.
        return baseUrl + relativePath;
    }
}
