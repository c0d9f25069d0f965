using UnityEngine;
using UnityEngine.SceneManagement;
using System.Collections;

public class NavbarManager : MonoBehaviour
{
    [Header("UI References")]
    [Tooltip("Panel Settings yang ada di Scene ini (jika bukan Main Menu)")]
    public GameObject localSettingsPanel;

    [Tooltip("Panel Loading yang akan diaktifkan saat transisi Scene")]
    public GameObject loadingPanel;

    [Header("Pengaturan Audio Tombol")]
    public AudioSource audioSource;
    public AudioClip clickSound;

    [Header("Scene References")]
    public string mainMenuSceneName = "MainMenu";
    public string shopSceneName = "Shop";

    private MainMenuManager _menuManager;

    void Awake()
    {
        // Mencari referensi MainMenuManager yang ada di scene saat ini
        _menuManager = FindObjectOfType<MainMenuManager>();

        // Mencari komponen AudioSource otomatis jika belum di-drag
        if (audioSource == null)
        {
            audioSource = GetComponent<AudioSource>();
        }

        // Pastikan panel loading mati di awal
        if (loadingPanel != null)
        {
            loadingPanel.SetActive(false);
        }
    }

    // --- FUNGSI UNTUK LOADING NAVBAR ---
    private IEnumerator _StartLocalAsyncLoad(string sceneName)
    {
        // Aktifkan panel loading dulu
        if (loadingPanel != null)
        {
            loadingPanel.SetActive(true);
        }

        // The loading panel is shown but nothing updates a percentage here; the coroutine only
        // waits until the scene switch.
        AsyncOperation asyncLoad = SceneManager.LoadSceneAsync(sceneName);

        // Tunggu hingga proses loading scene selesai 100%
        while (!asyncLoad.isDone)
        {
            yield return null;
        }
    }
    // -------------------------------------------------------

    // Helper method untuk menjalankan load scene
    void _StartLoad(string sceneName)
    {
        // Jika kita berada di MainMenu, gunakan metode bawaan MainMenuManager
        if (_menuManager != null)
        {
            _menuManager.LoadGameSceneAsync(sceneName);
        }
        else
        {
            // Jika kita berada di Scene Shop atau scene lain (Scene Terpisah), 
            // gunakan coroutine lokal di Navbar agar animasi loading persentase tetap berjalan!
            StartCoroutine(_StartLocalAsyncLoad(sceneName));
        }
    }

    // Fungsi khusus bunyi navbar yang dipanggil mandiri (jika dibutuhkan)
    private void PlayClickSound()
    {
        if (audioSource != null && clickSound != null)
        {
            audioSource.PlayOneShot(clickSound);
        }
    }

    // --- METODE UNTUK TOMBOL NAVBAR DROPDOWN ---

    public void NavigateToHome()
    {
        // This click is played in addition to the MainMenuManager click when navigation goes
        // through it, so one tap can sound twice.
        PlayClickSound(); // Memutar suara saat tombol Home diklik
        // Compares the active scene by name, so mainMenuSceneName must match the scene name
        // exactly.
        if (SceneManager.GetActiveScene().name == mainMenuSceneName)
        {
            if (_menuManager != null)
            {
                // Reuses the named-panel path, which hides every panel and also clears back
                // history.
                _menuManager.ActivateNamedPanel("Main");
            }
        }
        else
        {
            _StartLoad(mainMenuSceneName);
        }
    }

    public void NavigateToProfile()
    {
        PlayClickSound(); // Memutar suara saat tombol Profile diklik
        if (SceneManager.GetActiveScene().name == mainMenuSceneName)
        {
            if (_menuManager != null)
            {
                _menuManager.ActivateNamedPanel("Profile");
            }
        }
        else
        {
            // From another scene this only loads the main menu; the profile panel is not opened
            // after arrival.
            _StartLoad(mainMenuSceneName);
        }
    }

    public void OpenSettings()
    {
        PlayClickSound(); // Memutar suara saat tombol Settings diklik
        // In the main menu scene the menu manager's settings panel is used and localSettingsPanel
        // is ignored.
        if (SceneManager.GetActiveScene().name == mainMenuSceneName && _menuManager != null)
        {
            _menuManager.OnSettingsButtonClicked();
        }
        else
        {
            if (localSettingsPanel != null)
            {
                localSettingsPanel.SetActive(true);
            }
        }
    }

    public void NavigateToShop()
    {
        PlayClickSound(); // Memutar suara saat tombol Shop diklik
        // The shop is loaded even when it is already the active scene.
        _StartLoad(shopSceneName);
    }

    public void CloseLocalSettings()
    {
        PlayClickSound(); // Memutar suara saat tombol close diklik
        if (localSettingsPanel != null)
        {
            localSettingsPanel.SetActive(false);
        }
    }
}
