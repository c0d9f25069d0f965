using UnityEngine;
using System;
/// <summary>
/// Scriptable Object yang menyimpan semua data game yang persisten untuk SATU pengguna.
/// Nilai default dapat di-override oleh data dari server.
/// </summary>
[CreateAssetMenu(fileName = "PlayerData", menuName = "Game Data/User Profile")]
public class GameData : ScriptableObject
{
    public string id_user = "DEFAULT_ID"; // ID unik pengguna
    public string username = "New Player";
    public string email = "player@game.com";
    public string code_refferal = "";
    public int level = 1;
    public int xp = 0;
    public int coin = 500; // Nilai awal karakteristik
    public int diamond = 10; // Nilai awal karakteristik
    public int high_score = 0; // Nilai awal karakteristik

    public event Action OnDataChanged;

    public void UpdateDataFromProfile(int userId, string userEmail, ProfileData serverData)
    {
        // The server id is stored as text; LoadReferralCount parses it back to an int.
        id_user = userId.ToString();
        username = serverData.username;
        email = serverData.email;
        level = serverData.level;
        xp = serverData.xp;
        high_score = serverData.high_score;
        coin = serverData.coin;
        diamond = serverData.diamond;
        // userEmail is not used; email comes from serverData.
        code_refferal = serverData.code_invite;

        OnDataChanged?.Invoke();

        Debug.Log($"[GameData] Profil {username} (Email: {email}) disinkronkan dari server.");
    }

    public void UpdateUsernameAndEmail(string newUsername, string newEmail)
    {
        bool dataWasChanged = false;

        // Null or empty values are ignored, so a partial update keeps the other field.
        if (!string.IsNullOrEmpty(newUsername) && username != newUsername)
        {
            username = newUsername;
            dataWasChanged = true;
        }

        if (!string.IsNullOrEmpty(newEmail) && email != newEmail)
        {
            email = newEmail;
            dataWasChanged = true;
        }

        if (dataWasChanged)
        {
            OnDataChanged?.Invoke();

            Debug.Log($"[GameData] Username dan/atau Email diperbarui secara lokal.");
        }
    }

    public void UpdateDiamondBalance(int newBalance)
    {
        if (diamond != newBalance)
        {
            diamond = newBalance;
            OnDataChanged?.Invoke();
            Debug.Log($"[GameData] Saldo Diamond diperbarui secara lokal: {newBalance}");
        }
    }

    /// <summary>
    /// amount may be negative for spending; the balance is clamped at 0, so 100 plus -150 gives 0.
    /// </summary>
    public void ChangeCoin(int amount)
    {
        // Logika ini HANYA merubah data lokal, tidak ada interaksi jaringan.
        coin += amount;

        // Pastikan koin tidak menjadi negatif
        if (coin < 0)
        {
            coin = 0;
        }

        // Memicu event agar tampilan UI diperbarui secara instan
        OnDataChanged?.Invoke();
        Debug.Log($"[GameData] Coin berubah sebesar {amount}. Saldo saat ini: {coin}");
    }

    public void AddXP(int amount)
    {
        // Zero or negative amounts are ignored, so XP never decreases here.
        if (amount > 0)
        {
            xp += amount;
            OnDataChanged?.Invoke();
            Debug.Log($"[GameData] XP bertambah {amount}. Total XP: {xp}");
        }
    }

    public void UpdateCoinBalance(int newBalance)
    {
        if (coin != newBalance)
        {
            coin = newBalance;
            OnDataChanged?.Invoke();
            Debug.Log($"[GameData] Saldo Coin disinkronkan dari server: {newBalance}");
        }
    }

    // --- Fungsi Utama Achievements ---
    public void UpdateHighScore(int newScore)
    {
        // Cek agar tidak invoke UI jika skor tidak lebih tinggi
        if (newScore > high_score)
        {
            high_score = newScore;
            OnDataChanged?.Invoke();
            Debug.Log($"[GameData] High Score baru tercapai: {newScore}");
        }
    }

    public void SetLevel(int newLevel)
    {
        // Hanya update jika level valid dan berubah
        if (newLevel > 0 && level != newLevel) // Tambahan cek agar tidak invoke UI jika level sama
        {
            level = newLevel;
            OnDataChanged?.Invoke();
            Debug.Log($"[GameData] Level diatur ke {newLevel}");
        }
    }

    /// <summary>
    /// id_user, username, email and the referral code are left unchanged.
    /// </summary>
    public void ResetData()
    {
        level = 1;
        xp = 0;
        high_score = 0;
        coin = 500; // Mengembalikan nilai Coin ke default 500
        diamond = 10; // Mengembalikan nilai Diamond ke default 10

        // Memicu event agar tampilan UI diperbarui secara instan
        OnDataChanged?.Invoke();
        Debug.Log("User Data Reset!");
    }

    /// <summary>
    /// Coins accumulate, but the score only replaces high_score when higher; a single event fires
    /// only if either changed.
    /// </summary>
    public void ApplyRaceRewards(int rewardCoin, int rewardScore)
    {
        bool dataWasChanged = false;

        // 1. Akumulasi Koin
        if (rewardCoin > 0)
        {
            coin += rewardCoin;
            dataWasChanged = true;
            Debug.Log($"[GameData] Akumulasi Coin: +{rewardCoin}. Saldo baru: {coin}");
        }

        // 2. Validasi High Score
        if (rewardScore > high_score)
        {
            high_score = rewardScore;
            dataWasChanged = true;
            Debug.Log($"[GameData] High Score baru tercapai: {high_score}");
        }

        // 3. Pemicu Event Sinkronisasi UI
        if (dataWasChanged)
        {
            OnDataChanged?.Invoke();
        }
    }
}
