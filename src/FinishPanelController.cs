using UnityEngine;
using UnityEngine.UI;
using System.Collections;
using TMPro;
using System.Collections.Generic; // Diperlukan jika ada logika List
using UnityEngine.SceneManagement; // <--- PENTING: Diperlukan untuk SceneManager.LoadScene

/// <summary>
/// Shows the end-of-race panel, picks win or lose art, sound and text, and runs the return-to-lobby
/// flow: a wait, then tap-or-timeout.
/// </summary>
public class FinishPanelController : MonoBehaviour
{
    public enum GameResult
    {
        Win,
        Lose
    }

    // --- Lobby Return Settings ---
    [Header("Lobby Return Settings")]
    [Tooltip("Waktu tunggu (detik) sebelum aktivasi tap/countdown dimulai.")]
    [SerializeField] private float initialWaitTime = 5f; // Durasi tunggu 5 detik
    [Tooltip("Waktu tunggu (detik) sebelum otomatis kembali ke Lobby.")]
    [SerializeField] private float autoReturnDelay = 15f; // Durasi otomatis 15 detik
    /// <summary>
    /// Must match a scene name in the build settings, or LoadScene fails when the flow ends.
    /// </summary>
    [SerializeField] private string lobbySceneName = "LobbyScene"; // Nama scene Lobby Anda

    // --- Core UI References ---
    [Header("Core UI References")]
    [Tooltip("Panel Utama yang akan diaktifkan/dinonaktifkan.")]
    [SerializeField] private GameObject finishPanelRoot;

    [SerializeField] private Image resultTextImage;
    [SerializeField] private Image backgroundImage;
    [SerializeField] private Image decorativeBackgroundImage;
    [SerializeField] private GameObject winOnlyDecoration;

    // --- UI References for Lobby Return ---
    // Button biasa untuk mengaktifkan aksi tap
    [SerializeField] private Button backToLobbyButton; 
    
    // TextMeshPro untuk countdown otomatis (15 detik)
    [Tooltip("TMP 1: Countdown 15 detik otomatis.")]
    [SerializeField] private TextMeshProUGUI autoReturnCountdownTMP; 
    
    // TextMeshPro untuk pesan tap
    [Tooltip("TMP 2: Pesan 'Tap untuk melanjutkan' setelah 5 detik.")]
    [SerializeField] private TextMeshProUGUI tapToContinueTMP; 

    // Coroutine Master yang akan mengatur seluruh alur
    private Coroutine masterTimerCoroutine; 
    
    // Flag untuk menentukan apakah aksi tap sudah diizinkan (setelah 5 detik)
    private bool canTapToContinue = false; 

    // --- Information Boxes References & Sprites ---
    [Header("Information Boxes")]
    [SerializeField] private Image scoreBoxImage; // Image komponen di Score Box
    [SerializeField] private Image coinBoxImage;  // Image komponen di Coin Box

    [Header("Information Box Sprites")]
    [SerializeField] private Sprite winScoreBoxSprite;
    [SerializeField] private Sprite loseScoreBoxSprite;
    [SerializeField] private Sprite winCoinBoxSprite;
    [SerializeField] private Sprite loseCoinBoxSprite;

    [Header("Sprites & Localization Assets")]
    [SerializeField] private Sprite winTextSpriteEN;
    [SerializeField] private Sprite winTextSpriteID;
    [SerializeField] private Sprite loseTextSpriteEN;
    [SerializeField] private Sprite loseTextSpriteID;
    [SerializeField] private Sprite winBackgroundSprite;
    [SerializeField] private Sprite loseBackgroundSprite;
    [SerializeField] private Sprite winDecorativeSprite;
    [SerializeField] private Sprite loseDecorativeSprite;
    
    // --- Winner Animation Settings ---
    [Header("Winner Animation Settings")]
    [SerializeField] private string danceAnimationBoolName = "IsDancing";
    [SerializeField] private string danceAnimationFloatName = "DanceSelector"; 
    [SerializeField] private int totalDanceVariations = 3;
    
    // --- Audio Settings ---
    [Header("Audio Settings")]
    [Tooltip("Komponen AudioSource pada GameObject ini.")]
    [SerializeField] private AudioSource audioSource;

    [Tooltip("SFX yang dimainkan saat kondisi menang.")]
    [SerializeField] private AudioClip winSFX;

    [Tooltip("SFX yang dimainkan saat kondisi kalah.")]
    [SerializeField] private AudioClip loseSFX;
    
    // Logic to get current language 
    private string GetLocalizedMessage(string messageEN, string messageID)
    {
        // Any language code other than "id" falls back to English, including an empty or unknown
        // code.
        return LanguageSelector.CurrentLanguage == "id" ? messageID : messageEN;
    }


    void Start()
    {
        if (finishPanelRoot != null)
        {
            // The panel stays hidden until DisplayFinishPanel is called.
            finishPanelRoot.SetActive(false);
        }
        
        // Inisialisasi dan pastikan AudioSource siap
        if (audioSource == null)
        {
            // Falls back to an AudioSource on this object, then adds one, so PlayResultSFX always
            // has a source once Start has run.
            audioSource = GetComponent<AudioSource>();
            if (audioSource == null)
            {
                audioSource = gameObject.AddComponent<AudioSource>();
            }
        }
        // Keeps an added or assigned source from playing a clip when the scene loads.
        audioSource.playOnAwake = false;
        
        // Inisialisasi Listener Tombol dan TMP
        if (backToLobbyButton != null)
        {
            // Hapus Listener lama dan daftarkan listener aksi tap baru
            backToLobbyButton.onClick.RemoveAllListeners(); 
            // Listeners are replaced, not added to, so inspector-wired handlers on this button are
            // dropped. A click only counts once canTapToContinue is true.
            backToLobbyButton.onClick.AddListener(CheckTapToContinue); // Hanya berfungsi setelah delay
            
            // Tombol disembunyikan sampai delay awal berakhir
            backToLobbyButton.gameObject.SetActive(false); 
        }

        // Disembunyikan sampai delay awal berakhir
        if (autoReturnCountdownTMP != null)
        {
            autoReturnCountdownTMP.gameObject.SetActive(false);
        }
        if (tapToContinueTMP != null)
        {
            tapToContinueTMP.gameObject.SetActive(false);
        }
    }

    void Update()
    {
        // Memantau input klik mouse (atau tap di touchscreen) setelah delay
        if (canTapToContinue && Input.GetMouseButtonDown(0)) // 0 = klik kiri
        {
            // A click that hits the button can also fire here in the same frame. BackToLobby
            // clears canTapToContinue before the scene loads, so the second call does nothing.
            CheckTapToContinue();
        }
    }

    // Fungsi yang dipicu saat player mengklik layar setelah delay 5 detik
    private void CheckTapToContinue()
    {
        // Guards against taps during the initial wait and after the return has already started.
        if (canTapToContinue)
        {
            // Memicu proses kembali ke Lobby segera
            BackToLobby();
        }
    }
    
    // Fungsi utama untuk menampilkan panel dan memulai dual timer
    public void DisplayFinishPanel(GameResult result)
    {
        // With no panel root, the panel, sound and timer are all skipped.
        if (finishPanelRoot == null)
        {
            return;
        }
        
        // Pastikan timer lama dihentikan 
        if (masterTimerCoroutine != null)
        {
            // A second call restarts the whole flow rather than running two timers at once. The
            // nested countdown coroutine is not stopped here, but the cleared flag below makes it
            // exit on its next frame.
            StopCoroutine(masterTimerCoroutine);
        }
        
        // Clearing the flag first means a tap during the new initial wait is ignored.
        canTapToContinue = false; // Izin tap dimatikan di awal

        finishPanelRoot.SetActive(true);

        bool isWin = (result == GameResult.Win);

        // Audio & Visual Setup
        PlayResultSFX(isWin);
        SetupResultTextSprite(isWin);
        // backgroundImage and decorativeBackgroundImage are used without null checks, so both must
        // be assigned.
        backgroundImage.sprite = isWin ? winBackgroundSprite : loseBackgroundSprite;
        decorativeBackgroundImage.sprite = isWin ? winDecorativeSprite : loseDecorativeSprite;
        if (winOnlyDecoration != null)
        {
            winOnlyDecoration.SetActive(isWin);
        }
        SetupInformationBoxes(isWin);

        if (isWin)
        {
            // Dancing is set only on a win. Nothing here clears IsDancing on a loss.
            ActivateAllCharacterDance();
        }

        // Mulai Logika Timer Baru (Master Coroutine)
        masterTimerCoroutine = StartCoroutine(MasterTimerRoutine()); 
    }
    
    // Fungsi untuk memutar SFX berdasarkan hasil
    private void PlayResultSFX(bool isWin)
    {
        if (audioSource == null)
        {
            return;
        }

        // Stops any clip still playing so the win and lose sounds never overlap.
        audioSource.Stop(); 
        audioSource.loop = false; 
        
        AudioClip clipToPlay = isWin ? winSFX : loseSFX;

        if (clipToPlay != null)
        {
            audioSource.clip = clipToPlay;
            audioSource.Play();
            Debug.Log($"[FinishPanel] Memutar SFX: {(isWin ? "WIN" : "LOSE")}");
        }
        else
        {
            Debug.LogWarning($"[FinishPanel] SFX {(isWin ? "WIN" : "LOSE")} belum ditetapkan di Inspector.");
        }
    }


    // --- MASTER TIMER ROUTINE ---
    private IEnumerator MasterTimerRoutine()
    {
        // 1. Sembunyikan semua UI elemen di awal, lalu tunggu 5 detik
        if (autoReturnCountdownTMP != null)
        {
            autoReturnCountdownTMP.gameObject.SetActive(false);
        }
        if (tapToContinueTMP != null)
        {
            tapToContinueTMP.gameObject.SetActive(false);
        }
        if (backToLobbyButton != null)
        {
            backToLobbyButton.gameObject.SetActive(false);
        }

        // TUNGGU 5 DETIK (Waktu Idle Wajib)
        yield return new WaitForSeconds(initialWaitTime); 
        
        // 2. Setelah 5 detik:
        canTapToContinue = true; // Izin tap diaktifkan!
        
        // Aktifkan Button dan TMP 2 (Tap Message)
        if (tapToContinueTMP != null)
        {
            tapToContinueTMP.text = GetLocalizedMessage("Tap anywhere to continue...", "Ketuk layar untuk melanjutkan...");
            tapToContinueTMP.gameObject.SetActive(true);
        }
        if (backToLobbyButton != null)
        {
            backToLobbyButton.gameObject.SetActive(true); // Tombol aktif untuk diklik/ditap
        }

        // 3. Mulai Countdown Otomatis (15 detik)
        // Kita panggil Coroutine AutoReturnCountdownRoutine dan tunggu hingga selesai.
        yield return StartCoroutine(AutoReturnCountdownRoutine());
        
        // Jika AutoReturnCountdownRoutine selesai (tidak dibatalkan oleh aksi tap), durasi 15 detik telah habis.
        
        // 4. Jika player belum tap dalam 15 detik, kembali ke Lobby otomatis.
        BackToLobby();
    }
    // -----------------------------------------------------------------
    
    // --- COROUTINE COUNTDOWN OTOMATIS (Dipanggil dari Master Timer) ---
    private IEnumerator AutoReturnCountdownRoutine()
    {
        // Durasi hitung mundur 15 detik yang diatur di Inspector
        float timer = autoReturnDelay; 

        if (autoReturnCountdownTMP != null)
        {
            autoReturnCountdownTMP.gameObject.SetActive(true);
        }

        string messageEN = "Returning to Lobby in: ";
        string messageID = "Kembali ke Lobby dalam: ";
        
        // An autoReturnDelay of 0 or less skips the loop and returns to the lobby right after the
        // initial wait.
        while (timer > 0)
        {
            // Jika aksi tap sudah terjadi, hentikan loop ini
            if (!canTapToContinue) 
            {
                // BackToLobby clears this flag, so a tap ends the countdown on the next frame.
                yield break; 
            }

            timer -= Time.deltaTime;
            // Rounds up, so the label shows 15 for the first second and never 0 while the loop is
            // still running.
            int secondsLeft = Mathf.CeilToInt(timer); 
            // The language is read every frame, so a change mid-countdown shows up at once.
            string localizedPrefix = GetLocalizedMessage(messageEN, messageID);
        
            // Update Teks di TMP 1 (Countdown Otomatis)
            if (autoReturnCountdownTMP != null)
            {
                autoReturnCountdownTMP.text = localizedPrefix + secondsLeft.ToString() + "...";
            }
        
            yield return null; // Tunggu frame berikutnya
        }

        // Jika hitungan 15 detik selesai tanpa di-tap, Master Timer yang akan memanggil BackToLobby()
    }
    // -----------------------------------------------------------------
    
    // -----------------------------------------------------------------
    // FUNGSI INTI UNTUK KEMBALI KE LOBBY
    // -----------------------------------------------------------------
    public void BackToLobby()
    {
        // Stop timer jika ada
        if (masterTimerCoroutine != null)
        {
            // Stopping the timer first keeps the master routine from calling BackToLobby a second
            // time.
            StopCoroutine(masterTimerCoroutine);
            masterTimerCoroutine = null;
        }

        canTapToContinue = false; // Pastikan flag mati

        // Sembunyikan semua elemen UI interaksi
        if (autoReturnCountdownTMP != null)
        {
            autoReturnCountdownTMP.gameObject.SetActive(false);
        }
        if (tapToContinueTMP != null)
        {
            tapToContinueTMP.gameObject.SetActive(false);
        }
        if (backToLobbyButton != null)
        {
            backToLobbyButton.gameObject.SetActive(false);
        }
        
        // LOAD SCENE LOBBY
        SceneManager.LoadScene(lobbySceneName); 
    }
    // -----------------------------------------------------------------


    // Fungsi untuk menetapkan sprite gambar kotak berdasarkan hasil Win/Lose
    private void SetupInformationBoxes(bool isWin)
    {
        // Set Score Box Sprite
        if (scoreBoxImage != null)
        {
            scoreBoxImage.sprite = isWin ? winScoreBoxSprite : loseScoreBoxSprite;
        }

        // Set Coin Box Sprite
        if (coinBoxImage != null)
        {
            coinBoxImage.sprite = isWin ? winCoinBoxSprite : loseCoinBoxSprite;
        }
    }

    // Fungsi untuk menemukan dan mengaktifkan animasi menari pada semua objek ber-tag "Character"
    private void ActivateAllCharacterDance()
    {
        // Only objects that are active and tagged "Character" are found.
        GameObject[] characterObjects = GameObject.FindGameObjectsWithTag("Character");

        if (characterObjects.Length == 0)
        {
            Debug.LogWarning("Tidak ada GameObject dengan tag 'Character' yang ditemukan untuk diaktifkan animasinya.");
            return;
        }
        
        bool animationFound = false;

        // Loop melalui setiap objek yang ditemukan
        foreach (GameObject characterObj in characterObjects)
        {
            if (characterObj == null) continue;
            
            // Coba cari Animator pada GameObject itu sendiri
            Animator animator = characterObj.GetComponent<Animator>();
            
            // Jika tidak ada pada diri sendiri, cari di children
            if (animator == null)
            {
                // Passing true also searches inactive children.
                animator = characterObj.GetComponentInChildren<Animator>(true);
            }

            if (animator != null)
            {
                // 1. Aktifkan state dancing (IsDancing = true)
                animator.SetBool(danceAnimationBoolName, true);
                
                // 2. Atur variasi dance secara acak (0, 1, 2, ... total variasi)
                if (totalDanceVariations > 0)
                {
                    // Hasilkan nilai acak antara 1 dan 'totalDanceVariations'.
                    // Jika hasilnya 0, itu berarti asset '0' adalah idle, jadi variasi dimulai dari 1.
                    int randomIndex = Random.Range(1, totalDanceVariations + 1);
                    animator.SetFloat(danceAnimationFloatName, randomIndex);
                }
                else
                {
                     // Jika tidak ada variasi, set ke nilai default (0)
                     animator.SetFloat(danceAnimationFloatName, 0);
                }

                animationFound = true;
            }
        }

        if (!animationFound)
        {
            Debug.LogWarning("Semua objek ber-tag 'Character' ditemukan, tetapi tidak ada yang memiliki komponen Animator.");
        }
    }


    private void SetupResultTextSprite(bool isWin)
    {
        if (resultTextImage == null) return;
        
        string currentLanguage = LanguageSelector.CurrentLanguage;
        
        if (isWin)
        {
            resultTextImage.sprite = (currentLanguage == "id") ? winTextSpriteID : winTextSpriteEN;
        }
        else
        {
            resultTextImage.sprite = (currentLanguage == "id") ? loseTextSpriteID : loseTextSpriteEN;
        }
    }
}
