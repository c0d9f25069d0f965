using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.SceneManagement; 
using TMPro; 
using UnityEngine.UI; 
using System.Linq;

/// <summary>
/// Runs the start countdown and then the race. Progress is measured only along world Z, from the
/// object tagged StartPoint to the one tagged EndPoint. It also tracks who leads, sets the dance
/// animations, and decides win or lose.
/// </summary>
public class ProgressGameplayStartFinish : MonoBehaviour
{
    // --- Animation Control ---
    [Header("Animation Control")]
    [SerializeField] private string danceAnimationBoolName = "IsDancing";
    public string danceAnimationFloatName = "DanceSelector";
    [SerializeField] private int totalDanceVariations = 3;
    
    // --- Main References and UI ---
    [Header("UI Reference")]
    [SerializeField] private Slider progressSlider;
    
    // --- Countdown UI ---
    [SerializeField] private GameObject countdownPanel;
    [SerializeField] private TextMeshProUGUI countdownText;
    [Header("Game Start Control")]
    [SerializeField] private float scaleDuration = 0.5f; 
    [SerializeField] private float maxScale = 1.5f; 

    [Header("World References")]
    public Transform playerTransform; 
    public bool isGameActive { get; private set; } = false;
    
    [Header("System Integration")]
    [SerializeField] private FinishPanelController finishPanelController;
    [SerializeField] private RewardSystem rewardSystem; 
    
    // --- Entity Tracking (EXTERNAL) ---
    [Header("Entity Tracking (Enemies)")]
    [SerializeField] private List<Transform> trackedEntities;
    [SerializeField] private List<IconMover> entityIcons; 
    
    // --- Dance UI Control ---
    [Header("UI Button Control")]
    [Tooltip("Tombol Dance yang akan diaktifkan/dinonaktifkan. Pastikan ini adalah parent dari tombol anak.")]
    [SerializeField] private GameObject danceChildButtonsContainer;
    // -------------------------
    
    // --- Private Waypoints (Auto-Found) ---
    private Transform startPoint;  
    private Transform finishPoint; 
    
    // --- Internal State ---
    private bool gameFinished = false;
    private bool enemyAlreadyFinished = false; 
    private bool playerWasLeading = false;
    /// <summary>
    /// Always greater than 0 once Start has succeeded. It is used as the slider maximum and as a
    /// divisor.
    /// </summary>
    private float totalDistance; 
    private List<Transform> allCompetitorsRoot; 
    private Dictionary<Transform, Animator> competitorAnimators;
    
    // --- Metrics Tracking ---
    private float timeAtStart = 0f;
    private float leadingTimer = 0f;

    // --- Helper Functions ---
    string GetLocalizedMessage(string messageEN, string messageID)
    {
        string currentLanguage = "en";
        // Any exception while reading the language leaves English as the fallback.
        try {
            currentLanguage = LanguageSelector.CurrentLanguage;
        } catch {}
        
        return currentLanguage == "id" ? messageID : messageEN; 
    }

    void Start()
    {
        // PENTING: Cari Start Point dan Finish Point (TAGS)
        GameObject startObj = GameObject.FindWithTag("StartPoint");
        GameObject finishObj = GameObject.FindWithTag("EndPoint");

        if (startObj == null || finishObj == null)
        {
            Debug.LogError("‼️ ERROR TAGS: Pastikan Anda memiliki GameObject dengan tag 'StartPoint' dan 'EndPoint' di scene!");
            // Disabling the script also stops Update, so the countdown never starts.
            enabled = false;
            return;
        }

        startPoint = startObj.transform;
        finishPoint = finishObj.transform;
        
        if (progressSlider == null || playerTransform == null || countdownText == null || countdownPanel == null) 
        {
            Debug.LogError("Referensi UI atau Player penting belum terhubung di Inspector! Script dinonaktifkan.");
            enabled = false;
            return; 
        }
        
        // Periksa Arah Perjalanan dan Hitung Total Jarak (Sumbu Z)
        totalDistance = finishPoint.position.z - startPoint.position.z;
        
        // The race must go toward +Z. If the points are equal or reversed, the script is disabled
        // instead of dividing by 0.
        if (totalDistance <= 0) 
        {
            Debug.LogError("‼️ ERROR LOGIC: FinishPoint (EndPoint) harus memiliki Z position lebih besar daripada StartPoint!");
            enabled = false;
            return;
        }

        // Konfigurasi Slider
        progressSlider.maxValue = totalDistance;
        progressSlider.minValue = 0; 
        
        allCompetitorsRoot = new List<Transform>();
        // The player is always first. Enemies follow in the same order as trackedEntities. Null
        // enemies are skipped here but stay in trackedEntities.
        allCompetitorsRoot.Add(playerTransform);
        
        // Tambahkan semua Enemy
        allCompetitorsRoot.AddRange(trackedEntities.Where(e => e != null));
        
        // --- INISIALISASI DICTIONARY ANIMATOR (Mutating Animator) ---
        competitorAnimators = new Dictionary<Transform, Animator>();
        foreach (Transform competitorRoot in allCompetitorsRoot)
        {
            // Mencari Animator yang tag-nya "Character" di children
            Animator characterAnimator = competitorRoot.GetComponentsInChildren<Animator>(true)
                                                      .FirstOrDefault(a => a.gameObject.CompareTag("Character"));
            
            if (characterAnimator != null)
            {
                // Add throws if the player is also listed in trackedEntities.
                competitorAnimators.Add(competitorRoot, characterAnimator);
            }
        }
        // --- END INISIALISASI DICTIONARY ---

        // --- INITIALIZE DANCE BUTTON ---
        if (danceChildButtonsContainer != null)
        {
            danceChildButtonsContainer.SetActive(false); // Matikan saat mulai
        }
        // -------------------------

        countdownPanel.SetActive(false); 
        StartCoroutine(StartCountdownRoutine());
    }

    void Update()
    {
        if (gameFinished) return;
        
        // Cek apakah game sudah aktif
        if (!isGameActive) return; 
        
        CheckForFinish(); 
        UpdateSliderProgress(); 
        UpdateEntityIcons();
        CheckAndApplyDanceAnimation();
        
        // --- Logic untuk Leading Duration Metric ---
        if (IsPlayerCurrentlyLeading())
        {
            leadingTimer += Time.deltaTime;
        }
        // ------------------------------------------
    }


    // Logika Countdown Coroutine
    IEnumerator StartCountdownRoutine()
    {
        // Pastikan gameplay masih nonaktif saat countdown
        isGameActive = false; 
        
        countdownPanel.SetActive(true);
        string readyText = GetLocalizedMessage("Ready?", "Siap?");
        countdownText.text = readyText; 
        
        // Each step lasts max(scaleDuration, waitAfter) seconds. With the defaults the countdown
        // takes 1.5 + 3 × 1 + 0.5 = 5 seconds.
        yield return StartCoroutine(ScaleText(1.5f)); 

        for (int i = 3; i > 0; i--)
        {
            countdownText.text = $"{i}"; 
            yield return StartCoroutine(ScaleText(1f)); 
        }

        string goText = GetLocalizedMessage("Go!", "Mulai!");
        countdownText.text = goText; 
        yield return StartCoroutine(ScaleText(0.5f));

        // MULAI GAMEPLAY
        isGameActive = true;
        
        // CATAT WAKTU START
        timeAtStart = Time.time; 

        // Logging awal untuk debug
        Debug.LogWarning("GAME START: Pengecekan Finish Dimulai!"); 
        Debug.Log($"Finish Point Z (Tag EndPoint): {finishPoint.position.z}");
        Debug.Log($"Player Start Z: {playerTransform.position.z}");

        // A player already past the line wins on the first active frame.
        if (playerTransform.position.z >= finishPoint.position.z)
        {
            Debug.LogError("‼️ ERROR SETUP: Posisi awal Player SUDAH melewati Finish Point (Sumbu Z)! Silakan koreksi posisi di Editor.");
        }

        countdownPanel.SetActive(false); 
    }
    
    // Coroutine untuk menangani animasi scaling
    IEnumerator ScaleText(float waitAfter)
    {
        if (countdownText == null) yield break;
        
        RectTransform rectTransform = countdownText.GetComponent<RectTransform>();
        if (rectTransform == null) yield break;

        float timer = 0f;
        float halfDuration = scaleDuration / 2f; 

        // Fase 1: Scale Up 
        while (timer < halfDuration)
        {
            timer += Time.deltaTime;
            float progress = timer / halfDuration;
            float currentScale = Mathf.Lerp(1f, maxScale, progress);
            rectTransform.localScale = Vector3.one * currentScale;
            yield return null;
        }
        
        // Fase 2: Scale Down 
        timer = 0f;
        while (timer < halfDuration)
        {
            timer += Time.deltaTime;
            float progress = timer / halfDuration;
            float currentScale = Mathf.Lerp(maxScale, 1f, progress);
            rectTransform.localScale = Vector3.one * currentScale;
            yield return null;
        }
        
        // Pastikan kembali ke skala 1 sempurna
        rectTransform.localScale = Vector3.one; 
        
        float remainingWait = waitAfter - scaleDuration;
        if (remainingWait > 0)
        {
            yield return new WaitForSeconds(remainingWait);
        }
    }
    
    // !!! Logika: Cek apakah player atau enemy sudah melewati titik finish !!!
    void CheckForFinish()
    {
        // Enemies are only checked while the player has not crossed, so a player crossing first
        // always wins.
        float finishLineZ = finishPoint.position.z;
        
        // CEK 1: PLAYER MENANG (Jika Player melewati finish)
        if (playerTransform != null && playerTransform.position.z >= finishLineZ)
        {
            FinishGame(playerTransform, true); // Player adalah pemenang
            return; 
        }

        // CEK 2: ENEMY MENANG (Hanya cek jika Player belum melewati finish)
        if (!enemyAlreadyFinished)
        {
            foreach (Transform enemy in trackedEntities)
            {
                if (enemy != null && enemy.position.z >= finishLineZ)
                {
                    // Only the first enemy to cross is recorded. Once the flag is set, the player
                    // can only lose.
                    enemyAlreadyFinished = true; 
                    
                    // --- ENEMY MOVEMENT STOP INTEGRATION ---
                    EnemyAIController enemyController = enemy.GetComponent<EnemyAIController>();
                    if (enemyController != null)
                    {
                        enemyController.ForceStopMovement();
                        Debug.Log($"Enemy {enemy.name} reached EndPoint! Forcing total movement shutdown via Manager.");
                    }
                    else
                    {
                        Debug.LogWarning($"Enemy {enemy.name} reached EndPoint, but EnemyAIController script was not found to force stop.");
                    }
                    // ------------------------------------------------
                    
                    break; 
                }
            }
        }
    }
    
    // Logika Game Over Satu-Klik
    void FinishGame(Transform winner, bool isPlayerWinner)
    {
        // FinishGame can only run once per race.
        if (gameFinished) return;

        // HITUNG WAKTU PERTANDINGAN
        float finalDuration = Time.time - timeAtStart;

        isGameActive = false; // Matikan gameplay
        gameFinished = true; // Tandai sudah selesai
        
        FinishPanelController.GameResult finalResult;
        float finalLeadDistance = 0f;

        // MENENTUKAN HASIL BERDASARKAN SIAPA YANG MENCAPAI DULU
        if (enemyAlreadyFinished)
        {
            finalResult = FinishPanelController.GameResult.Lose;
            Debug.Log("GAME BERAKHIR: Player terlambat mencapai EndPoint. Hasil Akhir: LOSE.");
        }
        else
        {
            finalResult = FinishPanelController.GameResult.Win; 
            Debug.Log("GAME BERAKHIR: Player mencapai EndPoint pertama. Hasil Akhir: WIN.");
            
            // Hitung Jarak Keunggulan Akhir (penting jika Player menang)
            finalLeadDistance = CalculateFinalLeadDistance();
        }

        // ---- LOGIKA REWARD BERDASARKAN HASIL AKHIR ----
        if (rewardSystem != null)
        {
            // ISI STRUCT METRIK
            RewardSystem.RaceMetrics metrics = new RewardSystem.RaceMetrics
            {
                // isWin dinilai dari finalResult
                isWin = (finalResult == FinishPanelController.GameResult.Win), 
                raceDuration = finalDuration,       
                leadingDuration = this.leadingTimer,  
                finalLeadDistance = finalLeadDistance 
            };
            
            // Panggil metode RewardSystem dengan metrik yang sudah diisi
            rewardSystem.CalculateAndDisplayReward(metrics); 

            // TAMPILKAN FINISH PANEL (Wajib diakhiri di sini)
            if (finishPanelController != null)
            {
                finishPanelController.DisplayFinishPanel(finalResult);
            }
        }
        else
        {
            Debug.LogError("RewardSystem belum dihubungkan di Inspector!");
            // Tetap tampilkan panel kemenangan meskipun reward system gagal
            if (finishPanelController != null)
            {
                finishPanelController.DisplayFinishPanel(finalResult);
            }
        }
    }
    
    // Metode Leading Check
    private bool IsPlayerCurrentlyLeading()
    {
        if (allCompetitorsRoot == null || allCompetitorsRoot.Count <= 1 || playerTransform == null)
        {
            return false; 
        }

        // Null competitors are skipped. If every entry is null, highestZ stays at MinValue and the
        // player counts as leading.
        float highestZ = float.MinValue;
        
        foreach (Transform competitor in allCompetitorsRoot)
        {
            if (competitor == null) continue;
            float competitorZ = competitor.position.z;
            if (competitorZ > highestZ)
            {
                highestZ = competitorZ;
            }
        }
        
        // Toleransi 0.1f agar tidak flicker
        return (playerTransform.position.z + 0.1f >= highestZ);
    }
    
    // Metode untuk menghitung jarak keunggulan akhir
    private float CalculateFinalLeadDistance()
    {
        if (playerTransform == null) return 0f;
        
        float playerZ = playerTransform.position.z;
        float highestEnemyZ = float.MinValue;

        foreach (Transform enemy in trackedEntities)
        {
            if (enemy != null && enemy.position.z > highestEnemyZ)
            {
                highestEnemyZ = enemy.position.z;
            }
        }

        // If there are no enemies, highestEnemyZ stays at MinValue and this returns 0.
        if (highestEnemyZ > float.MinValue && playerZ > highestEnemyZ)
        {
            return playerZ - highestEnemyZ;
        }

        return 0f;
    }

    // Update UI Slider (hanya Player)
    void UpdateSliderProgress()
    {
        if (playerTransform == null) return;
        
        float distanceTraveled = playerTransform.position.z - startPoint.position.z;
        // The clamp keeps the slider at the finish once the player overshoots, and at 0 while
        // behind the start.
        float clampedDistance = Mathf.Clamp(distanceTraveled, 0, totalDistance);
        progressSlider.value = clampedDistance; 
    }
    
    // Update Posisi Ikon Entitas
    void UpdateEntityIcons()
    {
        for (int i = 0; i < trackedEntities.Count; i++)
        {
            // Icons pair with trackedEntities by index. Extra entities without icons are skipped.
            if (i < entityIcons.Count && trackedEntities[i] != null)
            {
                Transform entity = trackedEntities[i];
                IconMover mover = entityIcons[i];

                float entityDistance = entity.position.z - startPoint.position.z;
                // Maps Z onto 0..1. For example, start 0, finish 200 and an enemy at 50 give 0.25.
                float progressPercent = Mathf.Clamp(entityDistance, 0, totalDistance) / totalDistance;
                
                mover.UpdatePosition(progressPercent);
            }
        }
    }
    
    // Logika Animasi Dance
    void CheckAndApplyDanceAnimation()
    {
        if (allCompetitorsRoot.Count <= 1) return;

        float highestZ = float.MinValue;
        foreach (Transform competitor in allCompetitorsRoot)
        {
            if (competitor == null) continue;
            float competitorZ = competitor.position.z;
            if (competitorZ > highestZ)
            {
                highestZ = competitorZ;
            }
        }
        
        // --- LOGIKA 1: ANIMASI GLOBAL (Berlaku untuk Player dan Musuh) ---
        Animator playerAnimator;
        bool isPlayerLeading = false;
        
        // Ambil Animator Player dari Dictionary
        bool foundPlayerAnimator = competitorAnimators.TryGetValue(playerTransform, out playerAnimator);

        if (foundPlayerAnimator && playerTransform != null)
        {
             // The dance button only follows the lead when the player has a Character animator.
             isPlayerLeading = (playerTransform.position.z + 0.1f >= highestZ);
             
             // KONTROL TOMBOL DANCE PLAYER
             ControlPlayerDanceButton(isPlayerLeading); 
        }
        
        // --- LOGIKA PER KOMPETITOR (ANIMASI & ACAK) ---
        foreach (var pair in competitorAnimators)
        {
            Transform competitorRoot = pair.Key;
            Animator characterAnimator = pair.Value;
            
            if (competitorRoot == null) continue;
            
            // Several competitors within 0.1 units of the front can lead, and dance, at the same
            // time.
            bool isLeading = (competitorRoot.position.z + 0.1f >= highestZ);
            bool currentState = characterAnimator.GetBool(danceAnimationBoolName);
            
            // Logika State Machine Dance
            if (currentState != isLeading)
            {
                characterAnimator.SetBool(danceAnimationBoolName, isLeading);
            }
            
            // Logika Random Dance (harus dieksekusi persis sekali saat transisi dari false ke true)
            if (!currentState && isLeading) 
            {
                // --- JIKA INI ADALAH PLAYER, PAKSA GUNAKAN INDEX 0 (Dance Alt) ---
                if (competitorRoot == playerTransform)
                {
                     // Kita paksa index 0 untuk Player
                     characterAnimator.SetFloat(danceAnimationFloatName, 0); 
                }
                else
                {
                    // Untuk musuh, gunakan Random
                    int randomIndex = Random.Range(1, totalDanceVariations + 1);
                    characterAnimator.SetFloat(danceAnimationFloatName, randomIndex);
                }
            }
        }
    }
    
    // --- DANCE BUTTON CONTROL ---
    
    /// <summary>
    /// Mengontrol kemunculan tombol Dance di UI berdasarkan status kepemimpinan Player.
    /// </summary>
    /// <param name="isLeading">True jika Player memimpin, False jika tertinggal.</param>
    void ControlPlayerDanceButton(bool isLeading)
    {
        if (danceChildButtonsContainer == null) return;

        // The container is only toggled when the lead changes, not every frame, so a dance button
        // that hid it keeps it hidden while the player stays in front.
        if (playerWasLeading != isLeading)
        {
             playerWasLeading = isLeading;
             danceChildButtonsContainer.SetActive(isLeading);
        }
    }
}
