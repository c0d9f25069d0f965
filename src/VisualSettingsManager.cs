using UnityEngine;
using UnityEngine.UI;
using TMPro;

/// <summary>
/// Applies saved graphics choices at start-up and saves each new dropdown choice at once. Each
/// dropdown's option order must match its setter's index mapping.
/// </summary>
public class VisualSettingsManager : MonoBehaviour
{
    [Header("Dropdown UI References")]
    public TMP_Dropdown qualityDropdown;     // Quality Level Dropdown
    public TMP_Dropdown antiAliasingDropdown; // Anti-Aliasing Dropdown
    public TMP_Dropdown shadowDropdown;      // Shadow Quality Dropdown
    public TMP_Dropdown textureDropdown;     // Texture Quality Dropdown

    // PlayerPrefs Keys
    private const string QUALITY_KEY = "QualityLevel";
    private const string AA_KEY = "AntiAliasing";
    private const string SHADOW_KEY = "ShadowQuality";
    private const string TEXTURE_KEY = "TextureQuality";

    void Awake()
    {
        // Initialize dropdowns with listeners
        InitializeDropdown(qualityDropdown, SetQualityLevel, QUALITY_KEY, QualitySettings.GetQualityLevel());
        // Quality must be applied first, because changing the level resets AA, shadows and
        // textures. The later saved values then override it, and their defaults are read after it.
        InitializeDropdown(antiAliasingDropdown, SetAntiAliasing, AA_KEY, GetAntiAliasingIndex(QualitySettings.antiAliasing));
        InitializeDropdown(shadowDropdown, SetShadowQuality, SHADOW_KEY, GetShadowIndex());
        InitializeDropdown(textureDropdown, SetTextureQuality, TEXTURE_KEY, GetTextureIndex(QualitySettings.globalTextureMipmapLimit));

        // Add listeners for dynamic updates
        if (qualityDropdown != null) qualityDropdown.onValueChanged.AddListener(SetQualityLevel);
        if (antiAliasingDropdown != null) antiAliasingDropdown.onValueChanged.AddListener(SetAntiAliasing);
        if (shadowDropdown != null) shadowDropdown.onValueChanged.AddListener(SetShadowQuality);
        if (textureDropdown != null) textureDropdown.onValueChanged.AddListener(SetTextureQuality);
    }

    private void InitializeDropdown(TMP_Dropdown dropdown, UnityEngine.Events.UnityAction<int> setFunction, string playerPrefsKey, int defaultIndex)
    {
        // A missing dropdown gets nothing loaded or applied.
        if (dropdown == null) return;

        // Load saved preference
        int selectedIndex = PlayerPrefs.GetInt(playerPrefsKey, defaultIndex);
        dropdown.value = selectedIndex;

        // Apply initial setting
        setFunction(selectedIndex);

        // Refresh the dropdown visuals
        dropdown.RefreshShownValue();
    }

    // Array for anti-aliasing values
    int[] aaValues = { 0, 2, 4, 8 };

    // Quality Settings Method
    public void SetQualityLevel(int qualityIndex)
    {
        QualitySettings.SetQualityLevel(qualityIndex, true); // Apply global quality level
        PlayerPrefs.SetInt(QUALITY_KEY, qualityIndex);
        PlayerPrefs.Save();
    }

    // Calculate current AA index from the global value
    private int GetAntiAliasingIndex(int currentAA)
    {
        // Find the index of the current AA setting
        for (int i = 0; i < aaValues.Length; i++)
        {
            if (aaValues[i] == currentAA)
                return i;
        }
        // An unlisted AA sample count falls back to index 0, which is off.
        return 0;
    }

    // Anti-Aliasing Settings Method
    public void SetAntiAliasing(int aaIndex)
    {
        // The index must be 0 to 3; for example, 2 gives 4x MSAA.
        QualitySettings.antiAliasing = aaValues[aaIndex];
        PlayerPrefs.SetInt(AA_KEY, aaIndex);
        PlayerPrefs.Save();
    }

    // Get current shadow quality index
    private int GetShadowIndex()
    {
        // The index is the ShadowResolution enum value: Low 0 to VeryHigh 3.
        return (int)QualitySettings.shadowResolution;
    }

    // Shadow Quality Settings Method
    public void SetShadowQuality(int shadowIndex)
    {
        QualitySettings.shadowResolution = (ShadowResolution)shadowIndex;
        PlayerPrefs.SetInt(SHADOW_KEY, shadowIndex);
        PlayerPrefs.Save();
    }

    // Get current texture quality index
    private int GetTextureIndex(int mipmapLimit)
    {
        // In Unity, mipmap limits range from 0 (High) to 3 (Low)
        return mipmapLimit;
    }

    // Texture Quality Settings Method
    public void SetTextureQuality(int textureIndex)
    {
        // 0 is full resolution and each step halves texture size, so index 2 gives quarter width.
        QualitySettings.globalTextureMipmapLimit = textureIndex; // Apply mipmap limit
        PlayerPrefs.SetInt(TEXTURE_KEY, textureIndex);
        PlayerPrefs.Save();
    }
}
