using System.Collections;
using UnityEngine;
using UnityEngine.SceneManagement;
using UnityEngine.UI;
using TMPro; // WAJIB ADA UNTUK TEXTMESHPRO

public class LoadingSceneManager : MonoBehaviour
{
    [Header("UI References")]
    [Tooltip("Slider untuk menampilkan progres loading.")]
    public Slider loadingSlider;

    [Tooltip("Text (TMP) untuk menampilkan persentase 0-100%.")]
    public TextMeshProUGUI progressText;

    [Header("Scene Destination")]
    [Tooltip("Nama Scene yang akan dimuat setelah loading selesai.")]
    public string sceneToLoad = "MainMenu";

    private float targetProgress = 0f;

    void Start()
    {
        // Pastikan slider dan text kosong di awal
        if (loadingSlider != null)
            loadingSlider.value = 0f;
            
        if (progressText != null)
            progressText.text = "0%";

        StartCoroutine(LoadSceneAsync());
    }

    IEnumerator LoadSceneAsync()
    {
        // With a slider, activation is held until it reaches 100%.
        AsyncOperation operation = SceneManager.LoadSceneAsync(sceneToLoad);
        operation.allowSceneActivation = loadingSlider == null;

        while (!operation.isDone)
        {
            // Hitung target progres (Unity async progress berhenti di 0.9f karena scene masih disiapkan di background)
            targetProgress = Mathf.Clamp01(operation.progress / 0.9f);

            // Animasi slider mengalir mulus ke target, bukan lompat-lompat
            if (loadingSlider != null)
            {
                // Moves at most 0.5 per second, so a full bar takes at least two seconds of frames
                // even when loading is faster.
                loadingSlider.value = Mathf.MoveTowards(loadingSlider.value, targetProgress, Time.deltaTime * 0.5f);
            }

            // Update persentase teks
            if (progressText != null && loadingSlider != null)
            {
                // The text follows the animated slider, not the raw progress, so number and bar
                // always agree.
                int displayProgress = Mathf.RoundToInt(loadingSlider.value * 100);
                progressText.text = displayProgress + "%";
            }

            // Deteksi jika slider visual sudah menyentuh angka 100%
            // Jika slider mencapai 1.0 (100%) maka dia akan pindah scene
            if (loadingSlider != null && loadingSlider.value >= 0.99f && operation.progress >= 0.9f)
            {
                // Paksa pastikan slider berada di 1 (dan teks 100%) sebelum pindah
                loadingSlider.value = 1f;
                if (progressText != null)
                    progressText.text = "100%";
                operation.allowSceneActivation = true;
            }

            yield return null;
        }
    }
}
