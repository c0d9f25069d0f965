using UnityEngine;
using TMPro; // Wajib untuk teks UI
using System;

/// <summary>
/// Fills the opponent name and level labels with a random pick each time the scene starts or the
/// context menu entry is used.
/// </summary>
public class RandomPlayerGenerator : MonoBehaviour
{
    [Header("UI References")]
    [Tooltip("Drag komponen TextMeshPro (TMP) untuk Nama Player di sini.")]
    public TextMeshProUGUI playerNameText;
    [Tooltip("Drag komponen TextMeshPro (TMP) untuk Level Player di sini.")]
    public TextMeshProUGUI playerLevelText;

    // Daftar Nama Player (sekitar 200 nama).
    private string[] playerNames = { 
        // Panggilan (Game/Fantasi)
        "Aetherius", "Balthazar", "Caelen", "Darian", "Elias", "Finnian", "Gideon", "Hektor", "Ignatius", "Jaxon", 
        "Kael", "Lucius", "Malakai", "Nikolai", "Orion", "Peregrine", "Quentin", "Ronan", "Silas", "Thorian",
        "Uriel", "Vance", "Wyatt", "Xander", "Zephyr", "Aldric", "Bran", "Corbin", "Damon", "Eryk",
        "Faelan", "Garrett", "Harlan", "Irving", "Joss", "Kellan", "Lennox", "Merrick", "Niall", "Odin",
        "Peyton", "Rylan", "Stellan", "Tristan", "Varian", "Weston", "Yaron", "Zane", "Arlo", "Caspian",

        // Nama Perempuan
        "Aeliana", "Briar", "Crescenta", "Delphine", "Elara", "Fiona", "Genevieve", "Hazel", "Isolde", "Juniper",
        "Kaelia", "Lyra", "Maeve", "Nova", "Opaline", "Persephone", "Quinn", "Rowan", "Seraphina", "Thalia",
        "Undine", "Vespera", "Willow", "Xylia", "Zara", "Anya", "Bronwyn", "Cleo", "Dahlia", "Eira",
        "Freya", "Gwen", "Imogen", "Jocelyn", "Kira", "Leilani", "Marigold", "Niamh", "Odette", "Posie",
        "Rhea", "Sable", "Tamsin", "Veda", "Wren", "Ysabelle", "Zelda", "Amira", "Bloom", "Celeste",

        // Online Gaming Nicknames (Gabungan Gaya)
        "ShadowStrike", "CrimsonBlade", "SilentWhisper", "Nightshade", "IronHeart", "StormCaller", "LunarEcho", "StarGazer", "DragonSlayer", "FrostBite",
        "VoidWalker", "Sunfire", "GrimReaper", "PixelPusher", "CodeMonkey", "LagMaster", "TheQuick", "TheWise", "Ghostly", "ReaperX",
        "NeonRider", "CyberPunk", "AuraGuard", "DreamWeaver", "MythicDawn", "AncientOne", "Wanderer", "Explorer", "TheJoker", "Vortex",
        "Infinity", "PhoenixRising", "TerraNova", "AquaMarine", "ElectroBolt", "Galactic", "Quantum", "Sentinel", "Oracle", "Mystic",
        
        // Kata Sifat dan Kombinasi Unik (Untuk Memperbanyak Nama)
        "Zenith", "Blaze", "Echo", "Flux", "Glimmer", "Hush", "Jolt", "Kismet", "Lumin", "Nexus", 
        "Obsidian", "Prism", "Quasar", "Rift", "Shade", "Tidal", "Umbra", "Vivid", "Wisp", "Yonder",
        "ZeroCool", "AlphaDog", "BetaTest", "GammaRay", "DeltaForce", "Epsilon", "Zeta", "Eta", "Theta", "Iota",
        "Kappa", "Lambda", "Mu", "Nu", "Xi", "Omicron", "Pi", "Rho", "Sigma", "Tau", "Upsilon", "Phi", "Chi", "Psi", "Omega",
        "GamerTag", "ProPlayer", "NoobSlayer", "MasterKey", "TheLegend", "Heroic", "Veteran", "Rookie", "Streamer", "EpicWin",
        "GG_WP", "LevelUp", "TopTier", "GodMode", "TheKing"
    };

    // Fungsi yang berjalan saat game dimulai
    void Start()
    {
        // Panggil fungsi untuk mengisi data pertama kali
        GenerateRandomPlayer();
    }

    /// <summary>
    /// Mengambil nama acak dari array dan nomor level acak antara 1-49.
    /// </summary>
    [ContextMenu("Generate Random Player")]
    public void GenerateRandomPlayer()
    {
        // Both labels are required; if either is missing nothing is written, not even the one that
        // is set.
        if (playerNameText == null || playerLevelText == null)
        {
            Debug.LogError("ERROR: Pastikan Anda telah men-drag komponen TMP ke slot yang tersedia di Inspector!");
            return;
        }

        // 1. PENDEKATAN ACAK UNTUK NAMA
        // Kita hanya memilih angka acak antara 0 (inklusif) dan panjang array (eksklusif).
        int randomIndex = UnityEngine.Random.Range(0, playerNames.Length);

        // The int overload of Random.Range excludes the upper bound, so every index from 0 to
        // Length-1 can be picked. Names may repeat between calls.
        string randomName = playerNames[randomIndex];


        // 2. Dapatkan nomor level acak antara 1 sampai 49
        int randomLevel = UnityEngine.Random.Range(1, 50);


        // 3. Tampilkan data di Text UI
        playerNameText.text = randomName;
        // Random.Range(1, 50) gives 1 to 49, never 50. Only the number is shown, so any "Lv"
        // prefix belongs in the label layout.
        playerLevelText.text = $"{randomLevel}";

        Debug.Log($"Pemain Baru: {randomName}, Level: {randomLevel}");
    }
}
