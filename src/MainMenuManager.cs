using UnityEngine;
using UnityEngine.SceneManagement;
using System.Collections; // Untuk efek loading asinkron

public class MainMenuManager : MonoBehaviour
{
    [Header("Panel Loading")]
    public GameObject loadingPanel; // Panel yang berisi Slider/UI Animasi Loading

    [Header("Panel Utama")]
    public GameObject mainPanel; // Panel utama yang berisi tombol navigasi

    [Header("Panel UI")]
    public GameObject playPanel;
    public GameObject inventoryPanel; // Panel Inventory
    public GameObject profilePanel; // Panel Profile
    public GameObject settingsPanel; // Panel Settings
    public GameObject leaderboardPanel; // Panel Leaderboard (Mode Overlay)

    /// <summary>
    /// Only one sub panel is tracked at a time; the leaderboard overlay is toggled separately and
    /// never stored here.
    /// </summary>
    private GameObject _currentActiveSubPanel; // Panel yang sedang dibuka saat ini
    /// <summary>
    /// A single step of history, not a stack: going back twice from a sub panel opened from another
    /// sub panel lands on the main panel.
    /// </summary>
    private GameObject _previousPanel; // Panel sebelumnya sebelum panel saat ini dibuka

    // --- Pengaturan Suara Klik ---
    [Header("Pengaturan Audio Tombol")]
    public AudioSource audioSource; // Komponen AudioSource utama
    public AudioClip clickSound;    // File audio yang akan diputar saat tombol ditekan

    void Awake()
    {
        // Menghubungkan otomatis AudioSource jika lupa di-drag di Inspector
        if (audioSource == null)
        {
            // Falls back to an AudioSource on this object; if none exists, clicks stay silent
            // because PlayClickSound checks for null.
            audioSource = GetComponent<AudioSource>();
        }
    }

    void Start()
    {
        // Saat pertama kali game dimulai, sembunyikan semua panel sub-menu
        DeactivateAllSubPanels();

        // Pastikan panel loading mati di awal
        if (loadingPanel != null)
            loadingPanel.SetActive(false);

        // Pastikan leaderboard mati di awal
        if (leaderboardPanel != null)
            leaderboardPanel.SetActive(false);
    }

    // Fungsi untuk menyembunyikan semua panel interaktif
    private void DeactivateAllSubPanels()
    {
        if (playPanel != null)
            playPanel.SetActive(false);

        if (inventoryPanel != null)
            inventoryPanel.SetActive(false);
        
        if (profilePanel != null)
            profilePanel.SetActive(false);
        
        if (settingsPanel != null)
            settingsPanel.SetActive(false);

        if (leaderboardPanel != null)
            leaderboardPanel.SetActive(false);

        if (mainPanel != null)
            mainPanel.SetActive(true); // Tampilkan lagi Main Panel

        // Reset status panel yang sedang dilihat
        _currentActiveSubPanel = null;
        // Clearing both fields makes the next ActivatePanel record mainPanel as the previous
        // panel.
        _previousPanel = null;
    }

    // --- Fungsi Pemutar Suara Universal ---
    private void PlayClickSound()
    {
        if (audioSource != null && clickSound != null)
        {
            // Memutar suara secara instan tanpa memotong musik/suara utama yang sedang diputar
            audioSource.PlayOneShot(clickSound);
        }
    }

    // Fungsi universal untuk mengaktifkan panel tertentu dan menyimpan panel sebelumnya
    private void ActivatePanel(GameObject targetPanel)
    {
        // MAINKAN SUARA KLIK SETIAP TOMBOL DIEKSEKUSI
        PlayClickSound();

        // The click sound has already played before this check, so a missing panel still clicks
        // but changes nothing.
        if (targetPanel == null)
        {
            Debug.LogError("Target Panel tidak di-assign!");
            return;
        }

        // Sembunyikan panel yang sedang aktif (kecuali main panel jika itu pemanggilnya)
        if (_currentActiveSubPanel != null)
        {
            // The outgoing sub panel becomes the back target, overwriting any older history.
            _previousPanel = _currentActiveSubPanel;
            _currentActiveSubPanel.SetActive(false);
        }
        else if (mainPanel != null && mainPanel.activeSelf)
        {
            // Opened from the main menu, so Back should return to it.
            _previousPanel = mainPanel;
        }

        if (mainPanel != null)
            mainPanel.SetActive(false);

        // Tampilkan target panel yang baru
        targetPanel.SetActive(true);
        _currentActiveSubPanel = targetPanel;
    }

    // --- METODE NAVIGASI (Bisa dipanggil tombol UI) ---

    // Fungsi untuk memuat scene dengan efek Loading Asinkron (Sangat penting buat Mobile)
    public void LoadGameSceneAsync(string sceneName)
    {
        // MAINKAN SUARA KLIK SETIAP PINDAH SCENE
        PlayClickSound();

        if (loadingPanel != null)
        {
            // Jika ada panel loading kustom buat transisi visual
            loadingPanel.SetActive(true);
        }
        // Runs on this MonoBehaviour; the coroutine ends when the scene switch destroys this
        // object.
        StartCoroutine(LoadAsyncOperation(sceneName));
    }

    private IEnumerator LoadAsyncOperation(string sceneName)
    {
        // Memuat scene di background agar layar tidak freeze
        AsyncOperation asyncLoad = SceneManager.LoadSceneAsync(sceneName);

        // Tunggu hingga proses loading scene selesai 100%
        while (!asyncLoad.isDone)
        {
            yield return null;
        }
    }

    public void GoToMainMenuPanel()
    {
        PlayClickSound();
        if (_currentActiveSubPanel != null)
        {
            _currentActiveSubPanel.SetActive(false);
            _currentActiveSubPanel = null;
        }
        // History is dropped so a later Back from the main menu does not reopen an old panel.
        _previousPanel = null;

        if (mainPanel != null)
            mainPanel.SetActive(true);
    }

    // Fungsi generik untuk aktivasi panel berdasarkan nama via String
    public void ActivateNamedPanel(string panelName)
    {
        PlayClickSound();
        
        // Sembunyikan panel aktif saat ini
        if (_currentActiveSubPanel != null)
            _currentActiveSubPanel.SetActive(false);

        // Sembunyikan Main Panel sementara
        if (mainPanel != null)
            mainPanel.SetActive(false);

        // Names are matched case-insensitively; any other name leaves every panel hidden, since
        // the current panel and mainPanel were already switched off above.
        GameObject targetPanel = null;

        // Pencocokan string ke objek panel yang kamu miliki di Inspector
        if (panelName.Equals("Profile", System.StringComparison.OrdinalIgnoreCase))
        {
            targetPanel = profilePanel;
        }
        else if (panelName.Equals("Settings", System.StringComparison.OrdinalIgnoreCase))
        {
            targetPanel = settingsPanel;
        }
        else if (panelName.Equals("Main", System.StringComparison.OrdinalIgnoreCase))
        {
            targetPanel = mainPanel;
        }

        // Jika target valid, tampilkan panelnya
        if (targetPanel != null)
        {
            targetPanel.SetActive(true);
            // The main panel is never stored as a sub panel, so Back from it finds no current
            // panel and just shows main again.
            _currentActiveSubPanel = (targetPanel != mainPanel) ? targetPanel : null;
            // Named navigation clears history, so Back from here goes straight to the main panel.
            _previousPanel = null;
        }
        else
        {
            Debug.LogWarning("Panel dengan nama " + panelName + " tidak ditemukan.");
        }
    }

    public void OnBackButtonClicked()
    {
        PlayClickSound();
        
        // 1. Matikan panel yang sedang aktif saat ini
        if (_currentActiveSubPanel != null)
        {
            _currentActiveSubPanel.SetActive(false);
            _currentActiveSubPanel = null;
        }

        // 2. Cek riwayat panel sebelumnya
        if (_previousPanel != null)
        {
            // Kembali ke panel sebelumnya
            _previousPanel.SetActive(true);

            // Jika panel sebelumnya adalah Main Panel utama, hapus referensi panel agar tidak error
            if (_previousPanel == mainPanel)
            {
                // Back to main: no history remains.
                _previousPanel = null;
            }
            else
            {
                // Jika kembali ke sub-panel, jadikan itu sebagai active, dan set previous ke mainPanel
                _currentActiveSubPanel = _previousPanel;
                // Back into a sub panel: the next Back always goes to main, whatever came before.
                _previousPanel = mainPanel;
            }
        }
        else
        {
            // Fallback: Jika tidak ada riwayat, balik ke Main Panel
            if (mainPanel != null)
                mainPanel.SetActive(true);
        }
    }

    // Fungsi agar bisa dipanggil oleh Button UI (tipe On Click)
    public void OnPlayButtonClicked() { ActivatePanel(playPanel); }
    /// <summary>
    /// The shop is a separate scene rather than a panel, so it goes through the async load path.
    /// </summary>
    public void OnShopButtonClicked() { LoadGameSceneAsync("Shop"); }
    public void OnInventoryButtonClicked() { ActivatePanel(inventoryPanel); }
    public void OnProfileButtonClicked() { ActivatePanel(profilePanel); }
    public void OnSettingsButtonClicked() { ActivatePanel(settingsPanel); }

    // --- METODE USER INTERFACE LEADERBOARD ---
    public void OnLeaderboardButtonClicked()
    {
        PlayClickSound();
        // The overlay is layered over the current panel without touching the navigation state.
        if (leaderboardPanel != null)
        {
            // Tampilkan panel overlay leaderboard di atas layar saat ini
            leaderboardPanel.SetActive(true);
        }
    }

    public void CloseLeaderboardOverlay()
    {
        PlayClickSound();
        if (leaderboardPanel != null)
        {
            // Tutup panel overlay leaderboard
            leaderboardPanel.SetActive(false);
        }
    }
}
