using System.Linq;
using UnityEngine;
using UnityEngine.UI;

/// <summary>
/// Script yang ditempelkan pada setiap tombol joget. 
/// Memicu Blend Tree pemain ke Threshold yang telah ditentukan.
/// </summary>
public class DanceButtonSelector : MonoBehaviour
{
    [Header("Button Configuration")]
    [Tooltip("Nilai Float Threshold di Blend Tree yang akan disetel saat tombol ini diklik")]
    [SerializeField] private int danceThresholdValue = 1; 
    private ProgressGameplayStartFinish progressManager; 
    private Animator playerAnimator;
    private GameObject buttonContainer;

    void Start()
    {
        progressManager = FindObjectOfType<ProgressGameplayStartFinish>();
        if (progressManager == null)
        {
            Debug.LogError("ProgressGameplayStartFinish manager tidak ditemukan.");
            enabled = false;
            return;
        }

        Transform player = progressManager.playerTransform;
        if (player != null)
        {
            // Mengambil Animator Player (termasuk di child build)
            playerAnimator = player.GetComponentsInChildren<Animator>(true)
                                  .FirstOrDefault(a => a.gameObject.CompareTag("Character"));
        }

        if (playerAnimator == null)
        {
            Debug.LogError("Animator Player tidak ditemukan. Tombol tidak akan berfungsi.");
            enabled = false;
            return;
        }
        
        // Asumsi: Tombol adalah child dari DanceButtonContainer
        buttonContainer = transform.parent.gameObject;
        
        // Pastikan tombol ini memiliki komponen Button
        Button button = GetComponent<Button>();
        if (button != null)
        {
            // Tambahkan listener yang memanggil fungsi aksi joget sendiri
            button.onClick.AddListener(PlayDanceAnimation);
        }
        else
        {
            Debug.LogError($"Tombol {gameObject.name} tidak memiliki komponen Button.");
            enabled = false;
        }
    }

    /// <summary>
    /// Fungsi yang dipanggil saat tombol ditekan. Memicu Float Threshold di Blend Tree.
    /// </summary>
    private void PlayDanceAnimation()
    {
        // Pastikan nama variabel Float sinkron dengan ProgressGameplayStartFinish.cs
        string floatName = progressManager.danceAnimationFloatName;

        if (playerAnimator == null || string.IsNullOrEmpty(floatName)) return;
        
        // === AKSI UTAMA: SET FLOAT THRESHOLD ===
        playerAnimator.SetFloat(floatName, danceThresholdValue);

        Debug.Log($"[BUTTON CLICK] Player memilih Animasi Joget Index {danceThresholdValue}.");

        // Nonaktifkan Container Tombol Joget
        if (buttonContainer != null)
        {
            // Hiding the container ends the selection: after the first click no further dance can
            // be picked through these buttons.
            buttonContainer.SetActive(false);
        }
    }
}
