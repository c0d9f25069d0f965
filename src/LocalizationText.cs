using UnityEngine;
using TMPro; // Pastikan menggunakan namespace ini

[RequireComponent(typeof(TMP_Text))]
public class LocalizationText : MonoBehaviour
{
    [Header("Teks yang akan ditampilkan")]
    [TextArea(1, 5)]
    public string EnglishText;
    [TextArea(1, 5)]
    public string IndonesianText;

    private TMP_Text _tmpComponent;

    void Awake()
    {
        // Cached once, before OnEnable; RequireComponent guarantees the component exists.
        _tmpComponent = GetComponent<TMP_Text>();
    }

    public void UpdateText()
    {
        // Any code other than "id", including null or empty, falls back to English.
        string currentLang = LanguageSelector.CurrentLanguage;
        string newText = GetTextByLanguage(currentLang);

        _tmpComponent.text = newText;
    }

    private string GetTextByLanguage(string languageCode)
    {
        // Menentukan teks berdasarkan kode bahasa
        if (languageCode == "id") 
        {
            return IndonesianText;
        }
        
        // Default ke Inggris jika kode bukan 'id'
        return EnglishText;
    }

    void OnEnable()
    {
        // A label hidden during a language change refreshes when it is shown again.
        UpdateText();
    }

    void Start()
    {
        UpdateText();
    }
}
