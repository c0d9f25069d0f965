/*
 * Keeps a TMP dropdown in step with LanguageSelector, mapping index 0 to "en" and index 1 to "id";
 * any other index falls back to "en".
 */
using UnityEngine;
using TMPro;

public class SettingLanguageDropdown : MonoBehaviour
{
    private TMP_Dropdown _dropdown;

    void Awake()
    {
        _dropdown = GetComponent<TMP_Dropdown>();

        if (_dropdown == null)
        {
            Debug.LogError("SettingLanguageDropdown membutuhkan komponen TMP_Dropdown pada GameObject yang sama.");
            return;
        }

        // The starting value is set before the listener is added, so showing the current language
        // does not call SetLanguageAndNotify.
        SetInitialDropdownValue();
        _dropdown.onValueChanged.AddListener(OnDropdownValueChanged);
    }

    private void SetInitialDropdownValue()
    {
        // A code other than these two leaves the dropdown at its current selection.
        string currentLang = LanguageSelector.CurrentLanguage;

        if (currentLang == "en")
        {
            _dropdown.value = 0;
        }
        else if (currentLang == "id")
        {
            _dropdown.value = 1;
        }

        _dropdown.RefreshShownValue();
    }

    private void OnDropdownValueChanged(int index)
    {
        string langCode = "";

        if (index == 0)
        {
            langCode = "en";
        }
        else if (index == 1)
        {
            langCode = "id";
        }
        else
        {
            langCode = "en";
        }

        LanguageSelector.SetLanguageAndNotify(langCode);
    }
}
