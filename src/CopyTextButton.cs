using UnityEngine;
using UnityEngine.UI;
using TMPro; // Diperlukan untuk TextMeshProUGUI

/// <summary>
/// Mengelola fungsionalitas untuk menyalin teks dari TextMeshProUGUI ke clipboard.
/// Menampilkan notifikasi pop-up setelah penyalinan berhasil.
/// </summary>
public class CopyTextButton : MonoBehaviour
{
    [Header("Copy Source")]
    [Tooltip("TextMeshProUGUI yang teksnya akan disalin.")]
    [SerializeField] private TextMeshProUGUI sourceText; 
    
    [Header("Dependencies")]
    [Tooltip("Hubungkan tombol ini untuk memicu fungsi CopyToClipboard.")]
    [SerializeField] private Button copyButton;

    void Start()
    {
        // Pastikan tombol sudah dihubungkan di Inspector
        if (copyButton == null)
        {
            Debug.LogError("Copy Button belum dihubungkan di Inspector.");
            // Nothing gets wired when the button is missing, but CopyToClipboard can still be
            // called from elsewhere.
            return;
        }
        
        if (sourceText == null)
        {
            Debug.LogError("Source Text (TMP) belum dihubungkan di Inspector.");
            copyButton.interactable = false;
            // The listener is not added, so the disabled button stays inert even if it is
            // re-enabled later.
            return;
        }

        // Periksa keberadaan FeedbackPopup (singleton)
        if (FeedbackPopup.Instance == null)
        {
            Debug.LogError("FeedbackPopup Instance tidak ditemukan. Notifikasi akan dinonaktifkan.");
        }

        // Tambahkan listener ke tombol
        copyButton.onClick.AddListener(CopyToClipboard);
    }

    /// <summary>
    /// Fungsi inti Copy dan memicu FeedbackPopup.
    /// </summary>
    public void CopyToClipboard()
    {
        if (sourceText == null)
        {
            Debug.LogError("Tidak ada Source Text yang terhubung untuk disalin.");
            return;
        }

        // Leading and trailing whitespace is dropped from both the clipboard text and the popup
        // text.
        string textToCopy = sourceText.text.Trim();

        // Salin teks ke clipboard
        GUIUtility.systemCopyBuffer = textToCopy;
        
        // Panggil FeedbackPopup.Instance menggunakan Show(EN, ID)
        if (FeedbackPopup.Instance != null)
        {
            FeedbackPopup.Instance.Show("Copied: " + textToCopy, "Tersalin: " + textToCopy);
            // The success log is written only when no popup is available.
            return;
        }
        
        // Log untuk debugging
        Debug.Log($"[COPY SUCCESS] Teks disalin ke clipboard: {textToCopy}");
    }
}
