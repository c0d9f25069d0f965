using UnityEngine;

/// <summary>
/// Holds the language code, "en" or "id", in a static property so any script can read it without a
/// reference.
/// </summary>
public class LanguageSelector : MonoBehaviour
{
    // Key yang digunakan untuk menyimpan preferensi bahasa
    private const string LANGUAGE_KEY = "CurrentLanguage";

    // Variabel statis untuk diakses oleh LocalizationText.cs
    public static string CurrentLanguage { get; set; } = "en"; // Default ke English

    void Awake()
    {
        // Memuat bahasa terakhir yang disimpan atau default ke "en"
        CurrentLanguage = PlayerPrefs.GetString(LANGUAGE_KEY, "en");

        // Memaksa semua teks yang terlokalisasi untuk diperbarui di awal
        UpdateAllTexts();
    }

    /// <summary>
    /// Metode statis untuk mengatur bahasa dan memicu pembaruan teks.
    /// </summary>
    /// <param name="languageCode">Kode bahasa ('en' atau 'id').</param>
    public static void SetLanguageAndNotify(string languageCode)
    {
        // Stored and saved at once, then every LocalizationText in the scene is refreshed.
        CurrentLanguage = languageCode;
        PlayerPrefs.SetString(LANGUAGE_KEY, languageCode);
        PlayerPrefs.Save();

        // Panggil pembaruan teks
        UpdateAllTextsStatic();
    }

    // Metode Publik yang akan dipanggil oleh tombol UI (melalui Inspector):

    public void SelectEnglish()
    {
        // Cukup set variabelnya. Pembaruan teks akan dilakukan oleh ConfirmSelection.
        CurrentLanguage = "en";
    }

    public void SelectIndonesian()
    {
        // Cukup set variabelnya. Pembaruan teks akan dilakukan oleh ConfirmSelection.
        CurrentLanguage = "id";
    }

    // Metode Konfirmasi (Memicu Pembaruan dan Simpan)
    public void ConfirmSelection()
    {
        // SelectEnglish and SelectIndonesian already changed CurrentLanguage; this step only saves
        // it and refreshes the texts.
        string selectedLanguage = CurrentLanguage;

        // 1. Simpan pilihan bahasa ke Player Preferences
        PlayerPrefs.SetString(LANGUAGE_KEY, selectedLanguage);
        PlayerPrefs.Save();

        // 2. Panggil pembaruan umum (untuk panel ini dan komponen teks apa pun yang bergantung pada LanguageSelector.CurrentLanguage)
        UpdateAllTexts();
    }

    /// <summary>
    /// Memperbarui semua instance LocalizationText di scene.
    /// </summary>
    private void UpdateAllTexts()
    {
        // Panggil metode statis untuk pembaruan
        UpdateAllTextsStatic();
    }

    /// <summary>
    /// Metode helper statis untuk memicu pembaruan teks pada SEMUA instance LocalizationText di scene.
    /// </summary>
    private static void UpdateAllTextsStatic()
    {
        // Only active LocalizationText objects are found; inactive ones refresh in OnEnable.
        LocalizationText[] allLocalizedTexts = FindObjectsOfType<LocalizationText>();
        foreach (LocalizationText text in allLocalizedTexts)
        {
            text.UpdateText();
        }
    }
}
