/*
 * Writes one field of the active player profile, chosen by dataType, into a TextMeshPro label as
 * prefix + value + suffix. The profile is looked up through GameDataManager on every access, and
 * the label is rewritten whenever that profile raises OnDataChanged while the component is
 * enabled.
 */
using UnityEngine;
using UnityEngine.Networking;
using TMPro;

public class DataDisplayManager : MonoBehaviour
{
    public string prefix = "";
    public string suffix = "";

    [Header("Configuration")]
    public DataType dataType;
    public TextMeshProUGUI targetText;

    private GameDataManager DataManager => GameDataManager.Instance;
    /// <summary>
    /// Null when GameDataManager has no instance or no active asset, in which case RefreshDisplay
    /// shows "Loading...".
    /// </summary>
    private GameData ProfileData => DataManager?.ActiveGameDataAsset;

    // --- Unity Lifecycle Methods ---

    void Awake()
    {
        if (targetText == null)
        {
            targetText = GetComponent<TextMeshProUGUI>();
        }

        if (targetText == null)
        {
            Debug.LogError($"[DataDisplayManager] TextMeshProUGUI tidak ditemukan pada {gameObject.name}.");
            this.enabled = false;
        }
    }

    void OnEnable()
    {
        // Refreshing before subscribing fills the label right away; if no profile exists yet,
        // nothing is subscribed and the text stays "Loading..." until the component is enabled
        // again.
        RefreshDisplay();

        if (ProfileData != null)
        {
            ProfileData.OnDataChanged += RefreshDisplay;
        }
    }

    void OnDisable()
    {
        if (ProfileData != null)
        {
            ProfileData.OnDataChanged -= RefreshDisplay;
        }
    }

    // --- Display Logic ---

    public void RefreshDisplay()
    {
        if (targetText == null)
        {
            return;
        }

        if (ProfileData == null)
        {
            targetText.text = "Loading...";
            return;
        }

        GameData profile = ProfileData;
        string newText = "---";

        switch (dataType)
        {
            case DataType.Username:
                newText = profile.username;
                break;
            case DataType.Email:
                newText = profile.email;
                break;
            case DataType.Level:
                newText = profile.level.ToString();
                prefix = string.IsNullOrEmpty(prefix) ? "" : prefix;
                break;
            case DataType.Coin:
                // The "N0" format adds group separators and no decimals, so 12500 becomes "12,500"
                // under an English culture.
                newText = profile.coin.ToString("N0");
                break;
            case DataType.Diamond:
                newText = profile.diamond.ToString("N0");
                break;
            case DataType.XP:
                newText = profile.xp.ToString("N0");
                break;
            case DataType.HighScore:
                newText = profile.high_score.ToString("N0");
                break;
            case DataType.CodeInvite:
                newText = profile.code_refferal;
                break;
            default:
                newText = "INVALID TYPE";
                break;
        }

        // For example, a prefix of "Lv. " with level 5 gives "Lv. 5".
        targetText.text = prefix + newText + suffix;
    }
}
