using UnityEngine;

public class SudahStoryMode : MonoBehaviour
{
    [Header("Config")]
    [Tooltip("Harus sama dengan statusKey di SceneCheckManager")]
    public string statusKey = "SudahStoryMode";

    // Fungsi ini akan otomatis dijalankan saat objek ini aktif
    void Start()
    {
        // Marks story mode finished as soon as this object's Start runs, so placing it in the
        // story scene's last step decides when the flag is set.
        TandaiSelesai();
    }

    // Fungsi utama untuk menandai selesai
    public void TandaiSelesai()
    {
        PlayerPrefs.SetInt(statusKey, 1); // 1 artinya Sudah Selesai
        // Saved immediately so the flag survives a crash or a forced quit before normal shutdown.
        PlayerPrefs.Save(); // Simpan permanen
        
        Debug.Log("Status: " + statusKey + " berhasil diubah menjadi 1 (Selesai).");
    }
}
