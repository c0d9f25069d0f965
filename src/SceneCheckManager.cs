using UnityEngine;
using UnityEngine.SceneManagement;

public class SceneCheckManager : MonoBehaviour
{
    [Header("Pengaturan Scene")]
    public string sceneStoryMode = "StoryMode"; 
    
    // Kunci penyimpanan harus sama dengan yang ada di script Tombol
    public string statusKey = "SudahStoryMode"; 

    void Start()
    {
        CheckPlayerProgress();
    }

    public void CheckPlayerProgress()
    {
        // Ambil status (0 = baru, 1 = sudah selesai)
        int status = PlayerPrefs.GetInt(statusKey, 0);

        if (status == 0)
        {
            // JIKA PEMAIN BARU: Masuk ke Story Mode dulu
            Debug.Log("Pemain baru: Diarahkan ke StoryMode.");
            
            // Loads synchronously from Start, so this scene is replaced in the same frame chain;
            // the scene holding this component must not also be the story scene.
            SceneManager.LoadScene(sceneStoryMode);
        }
        else
        {
            // JIKA PEMAIN LAMA: Biarkan seperti biasa
            Debug.Log("Pemain lama: Tetap di scene ini / Lanjut ke Menu.");
        }
    }

    // Contoh fungsi jika kamu ingin tombol di scene StoryMode untuk "Menyelesaikan" story mode
    public static void SetStoryModeCompleted()
    {
        // Uses a fixed key, so it only matches statusKey while that field keeps its default value.
        PlayerPrefs.SetInt("SudahStoryMode", 1);
        PlayerPrefs.Save();
    }

    // Fungsi untuk testing: Reset progress agar dianggap baru lagi
    [ContextMenu("Reset Progress")]
    public void ResetProgress()
    {
        PlayerPrefs.SetInt(statusKey, 0);
        PlayerPrefs.Save();
        Debug.Log("Data Progress di-reset!");
    }
}
