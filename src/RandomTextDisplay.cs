/*
 * Shows one randomly chosen string from randomTexts in a TextMeshPro label, cut to
 * maxCharacterLimit characters with a trailing ellipsis. Start reports a missing label and shows a
 * placeholder for an empty list. DisplayNewRandomText can be called again to pick anew and does
 * nothing when the label or texts are missing.
 */
using UnityEngine;
using TMPro;

public class RandomTextDisplay : MonoBehaviour
{
    [Header("Target & Data")]
    [Tooltip("Komponen TextMeshProUGUI yang akan menampilkan teks acak.")]
    [SerializeField]
    private TextMeshProUGUI targetText;

    [Tooltip("Daftar semua teks yang mungkin muncul secara acak.")]
    [TextArea(3, 5)]
    public string[] randomTexts;

    [Header("Limit")]
    [Tooltip("Jumlah maksimum karakter yang diizinkan (saat ini disetel ke 575).")]
    public int maxCharacterLimit = 575;

    void Start()
    {
        if (targetText == null)
        {
            Debug.LogError("Target Text (TMP) belum dihubungkan di Inspector.");
            return;
        }

        if (randomTexts == null || randomTexts.Length == 0)
        {
            Debug.LogWarning("Daftar randomTexts kosong. Tidak ada teks yang ditampilkan.");
            targetText.text = "Error: No text available.";
            return;
        }

        DisplayNewRandomText();
    }

    public void DisplayNewRandomText()
    {
        if (targetText != null && randomTexts != null && randomTexts.Length > 0)
        {
            int randomIndex = Random.Range(0, randomTexts.Length);
            string selectedText = randomTexts[randomIndex];

            string textToDisplay = selectedText;

            // Worked example with limit 575 and a 600-character text: the first 575 characters are
            // kept, then trimmed to 572 plus "...", ending at exactly 575.
            if (selectedText.Length > maxCharacterLimit)
            {
                textToDisplay = selectedText.Substring(0, maxCharacterLimit);

                // Below 3 there is no room for the ellipsis, so the plain cut stands.
                if (maxCharacterLimit >= 3)
                {
                    textToDisplay = textToDisplay.Substring(0, maxCharacterLimit - 3) + "...";
                }

                Debug.LogWarning($"Teks dipotong. Panjang asli: {selectedText.Length}, Panjang baru: {textToDisplay.Length}");
            }

            targetText.text = textToDisplay;

            Debug.Log($"Teks ditampilkan: {targetText.text}");
        }
    }
}
