/*
 * Represents one day's claim button. The manager registers itself through SetManager, which also
 * writes the fixed day and reward labels. A click forwards this button's day number and Button to
 * the manager's RequestClaim, and the manager later calls UpdateStatusVisual to enable and
 * highlight only the expected day.
 */
using UnityEngine;
using UnityEngine.UI;
using TMPro;

public class DailyRewardButton : MonoBehaviour
{
    [Header("Configuration")]
    [Tooltip("Hari yang diwakili tombol ini (1-7).")]
    public int dayNumber; 
    [Tooltip("Nilai koin yang akan ditampilkan pada tombol (Tidak digunakan oleh server, hanya display).")]
    public int coinRewardDisplay;
    [Tooltip("Nilai diamond yang akan ditampilkan pada tombol (Tidak digunakan oleh server, hanya display).")]
    public int diamondRewardDisplay;
    [Tooltip("Item ID yang akan ditampilkan pada tombol (Tidak digunakan oleh server, hanya display).")]
    public int itemIDDisplay;
    
    [Header("UI References")]
    [SerializeField] private Button claimButton;
    [SerializeField] private TextMeshProUGUI dayText;
    [SerializeField] private TextMeshProUGUI rewardText;
    
    [Header("Visual Status")]
    [Tooltip("Tambahkan GameObject/Panel Highlight untuk menunjukkan tombol ini aktif.")]
    public GameObject highlightVisual;
    
    private DailyRewardManager manager; 

    void Awake()
    {
        // Falls back to a Button on the same GameObject; if neither exists, no click handler is
        // wired.
        if (claimButton == null) claimButton = GetComponent<Button>();
        if (claimButton != null)
        {
            claimButton.onClick.AddListener(OnClaimButtonClicked);
        }
    }
    
    public void SetManager(DailyRewardManager dailyManager)
    {
        manager = dailyManager;
        
        // Set teks yang statis
        if (dayText != null) dayText.text = $"Day {dayNumber}";
        if (rewardText != null) 
        {
             // The first nonzero value wins, in the order coin, diamond, item, so 0 coins and 5
             // diamonds shows "5 DIAMOND".
             if (coinRewardDisplay > 0) rewardText.text = $"{coinRewardDisplay} COIN";
             else if (diamondRewardDisplay > 0) rewardText.text = $"{diamondRewardDisplay} DIAMOND";
             else if (itemIDDisplay > 0) rewardText.text = $"ITEM {itemIDDisplay}";
             else rewardText.text = "REWARD";
        }
    }
    
    // Dipanggil saat tombol diklik
    private void OnClaimButtonClicked()
    {
        // Clicks that arrive before SetManager has run do nothing.
        if (manager != null)
        {
            // Hanya panggil manager untuk proses klaim
            manager.RequestClaim(dayNumber, claimButton); 
        }
    }

    // Dipanggil oleh Manager untuk memperbarui visual tombol
    public void UpdateStatusVisual(bool isExpectedDay)
    {
        // Tombol harus non-interactable jika bukan hari yang diharapkan
        claimButton.interactable = isExpectedDay; 

        // Aktifkan/nonaktifkan visual highlight
        if (highlightVisual != null)
        {
            highlightVisual.SetActive(isExpectedDay);
        }
    }
}
