using UnityEngine;
using TMPro;

/// <summary>
/// Turns a finished race into coins and score, shows both, stores them in GameData and sends them
/// to the server, in that order.
/// </summary>
public class RewardSystem : MonoBehaviour
{
    // --- 1. REFERENSI UI & SISTEM ---
    [Header("UI Output")]
    [Tooltip("TMP Text untuk menampilkan total Score.")]
    public TextMeshProUGUI scoreText; 
    [Tooltip("TMP Text untuk menampilkan total Coin.")]
    public TextMeshProUGUI coinText; 

    [Header("System Integration")]
    [Tooltip("Referensi ke GameData ScriptableObject untuk menyimpan hasil akhir.")]
    public GameData gameData;
    [Tooltip("Referensi ke GameDataManager Singleton.")]
    public GameDataManager gameDataManager;
    
    // --- 2. ATURAN POIN DAN KOIN ---
    [Header("Base Reward Settings")]
    [Tooltip("Coin dasar yang didapat jika menang.")]
    public int baseWinCoin = 750;
    [Tooltip("Coin dasar yang didapat jika kalah. (MINIMUM 500 COIN)")]
    public int baseLoseCoin = 500; 
    [Tooltip("Score dasar yang didapat jika menang.")]
    public int baseWinScore = 800;
    [Tooltip("Score dasar yang didapat jika kalah.")]
    public int baseLoseScore = 100;

    [Header("Performance Multipliers")]
    [Tooltip("Score per detik balapan (menghargai kecepatan).")]
    public float scorePerSecondMultiplier = 10f;
    
    [Tooltip("Bonus Coin untuk jarak selisih per meter Player di depan Enemy (hanya jika menang).")]
    public float coinPerLeadMeter = 15f;
    
    [Tooltip("Bonus Coin untuk durasi berada di posisi memimpin (Coin per detik memimpin).")]
    public float coinPerLeadingSecond = 10f;

    // -----------------------------------------------------------------
    // Struktur data hasil kinerja
    // -----------------------------------------------------------------
    public class RaceMetrics
    {
        public bool isWin;
        public float raceDuration; 
        public float leadingDuration; // Durasi Player memimpin
        public float finalLeadDistance; // Selisih jarak saat Player finish
    }
    
    /// <summary>
    /// If any reference is still missing after the singleton fallback, nothing is shown, stored or
    /// synced.
    /// </summary>
    public void CalculateAndDisplayReward(RaceMetrics metrics)
    {
        // The manager is kept from Splash, so no scene reference can reach it; the singleton stands in.
        if (gameDataManager == null) gameDataManager = GameDataManager.Instance;
        if (scoreText == null || coinText == null || gameData == null || gameDataManager == null)
        {
            Debug.LogError("[RewardSystem]: UI TextMeshProUGUI, GameData, atau GameDataManager belum terhubung!");
            return;
        }

        // 1. Hitung Hasil Akhir
        (int totalCoins, int finalScoreCandidate) = CalculateRewardValues(metrics);

        // 2. Tampilkan di UI (Gunakan total Coin dan Score yang sudah dihitung)
        scoreText.text = finalScoreCandidate.ToString("N0");
        // Both values are shown with thousands separators (N0) from the current culture.
        coinText.text = totalCoins.ToString("N0");
        
        // 3. Terapkan hasil ke GameData lokal
        gameData.ApplyRaceRewards(totalCoins, finalScoreCandidate);
        
        // 4. HUBUNGI API: Sinkronkan perubahan Coin dan Highscore (jika berhasil) ke Server
        gameDataManager.SyncCoinAndHighScoreChangeToServer(gameDataManager.CurrentUserID, totalCoins, finalScoreCandidate);
        
        Debug.Log($"[RewardSystem] Memanggil SyncToServer: Coin Reward={totalCoins}, Score Candidate={finalScoreCandidate}");
    }

    // -----------------------------------------------------------------
    // Logika Inti Perhitungan Coin dan Score
    // -----------------------------------------------------------------
    private (int totalCoins, int finalScore) CalculateRewardValues(RaceMetrics metrics)
    {
        // 1. Inisialisasi Coin dan Score Dasar
        int totalCoins = 0;
        int finalScore = 0;

        // Losing always pays baseLoseCoin, since only a win adds the lead bonuses.
        if (metrics.isWin)
        {
            totalCoins = baseWinCoin;
            finalScore = baseWinScore;
        }
        else
        {
            // Jika kalah, mendapatkan reward minimum (500 Coin)
            totalCoins = baseLoseCoin; 
            finalScore = baseLoseScore;
        }

        // 2. Performansi Waktu Balapan (SCORE) - Diterapkan Win/Lose
        // Score ditentukan oleh waktu balapan yang dicapai: each second of the race takes
        // scorePerSecondMultiplier off the base score, down to 0, so a faster finish scores more.
        float timePenaltyScore = metrics.raceDuration * scorePerSecondMultiplier;
        // Example: a win in 45 s scores 800 - 450 = 350. A loss in 30 s would be 100 - 300, so it
        // is clamped to 0 and never goes negative.
        finalScore = Mathf.Max(0, finalScore - Mathf.RoundToInt(timePenaltyScore));
        
        // 3. Bonus Coin per Leading Duration (HANYA MENANG)
        if (metrics.isWin)
        {
            // A. Bonus Coin per Meter (Selisih Akhir)
            int leadDistanceBonus = Mathf.RoundToInt(metrics.finalLeadDistance * coinPerLeadMeter);
            totalCoins += leadDistanceBonus;

            // B. Bonus Coin per Leading Duration (Durasi Memimpin)
            // Bonus Coin = Durasi Memimpin (detik) * Multiplier Leading Coin
            int leadingDurationBonus = Mathf.RoundToInt(metrics.leadingDuration * coinPerLeadingSecond);
            totalCoins += leadingDurationBonus;
        }
        
        Debug.Log($"[RewardSystem] Perhitungan Selesai: Coin={totalCoins}, Score={finalScore}");

        return (totalCoins, finalScore);
    }
}
