/*
 * Checks and claims daily rewards for the current user. Start hands itself to every day button,
 * then a coroutine asks the server for the claim status. It opens the panel when the last claim
 * date is not today and an expected day exists, and enables only that day's button. A click comes
 * back through RequestClaim, which posts the user id and day as JSON. On success it reloads the
 * user profile through GameDataManager and reruns the status check, so the buttons move on.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.Networking;
using UnityEngine.UI;
using System.Text; 

// --- DATA STRUCTURES ---

[Serializable]
public class DailyClaimStatus
{
    /// <summary>
    /// Claim state read by JsonUtility; of these fields, only last_claim_date and expected_day
    /// drive the panel and the buttons.
    /// </summary>
    public int last_claimed_day;
    public string last_claim_date;
    public int day_streak;
    public int expected_day;
}

[Serializable]
public class DailyStatusResponse : SimpleResponse
{
    /// <summary>
    /// The status fields arrive nested under data, next to the inherited success and message
    /// fields.
    /// </summary>
    public DailyClaimStatus data;
}

public class DailyRewardManager : MonoBehaviour
{
    /// <summary>
    /// Each button's own dayNumber, not its position in this array, decides which button is
    /// enabled.
    /// </summary>
    [Header("Dependencies")]
    [Tooltip("Daftar 7 tombol klaim (Day 1 hingga Day 7).")]
    public DailyRewardButton[] dayButtons;
    
    [Header("Panel Management")]
    [Tooltip("Panel Daily Reward yang akan diaktifkan/dinonaktifkan.")]
    public GameObject dailyRewardPanel;
    
    // Endpoints
    private const string CLAIM_ENDPOINT = "claim_daily_reward.php";
    private const string GET_STATUS_ENDPOINT = "get_claim_status.php"; 
    
    /// <summary>
    /// The panel is closed after the status check starts, but the check yields before it can open
    /// the panel, so this close cannot undo a later open.
    /// </summary>
    void Start()
    {
        // Cek dependencies global
        if (GameDataManager.Instance == null || ApiConfig.Instance == null || FeedbackPopup.Instance == null)
        {
            Debug.LogError("Dependencies hilang! Pastikan GameDataManager, ApiConfig, dan FeedbackPopup tersedia.");
            if(dailyRewardPanel != null) dailyRewardPanel.SetActive(false);
            return;
        }
        
        // Inisialisasi Tombol dan Manager
        foreach (var btn in dayButtons)
        {
            if (btn != null) btn.SetManager(this);
        }
        
        // Mulai pengecekan status klaim dan tampilkan panel jika perlu
        StartCoroutine(CheckAndShowDailyRewardStatus());
        
        // Pastikan panel tertutup saat awal (akan dibuka oleh coroutine jika klaim tersedia)
        if (dailyRewardPanel != null) dailyRewardPanel.SetActive(false);
    }

    // --- STATUS CHECK & PANEL CONTROL ---
    
    IEnumerator CheckAndShowDailyRewardStatus()
    {
        // If no user id is available yet, the check waits once for half a second and tries again;
        // a second miss ends it without showing anything.
        int userID = GameDataManager.Instance.CurrentUserID;
        
        // Tunggu GameDataManager memuat data jika ID belum tersedia
        if (userID <= 0)
        {
             yield return new WaitForSeconds(0.5f); // Tunggu 0.5 detik
             userID = GameDataManager.Instance.CurrentUserID; // Cek ulang ID
             
             if (userID <= 0)
             {
                 Debug.LogWarning("Auto-Show Daily Reward diabaikan: User ID tidak ditemukan.");
                 yield break;
             }
        }
        
        string url = ApiConfig.Instance.GetEndpointUrl(GET_STATUS_ENDPOINT);
        WWWForm form = new WWWForm();
        // The status request is sent as a form post, while claims are sent as JSON.
        form.AddField("user_id", userID);

        using (UnityWebRequest webRequest = UnityWebRequest.Post(url, form))
        {
            yield return webRequest.SendWebRequest();

            // A failed request is only logged; the panel stays closed and the buttons keep their
            // previous state.
            if (webRequest.result != UnityWebRequest.Result.Success)
            {
                Debug.LogError($"Gagal memuat status klaim harian: {webRequest.error}");
                yield break;
            }

            DailyStatusResponse response = JsonUtility.FromJson<DailyStatusResponse>(webRequest.downloadHandler.text);

            if (response.success && response.data != null)
            {
                // *** LOGIKA AUTO-SHOW ***
                string lastClaimDate = response.data.last_claim_date;
                // The two dates are compared as exact strings against the local date in yyyy-MM-dd
                // form, so a server date in another format or with a time part counts as not
                // today.
                string todayDate = DateTime.Today.ToString("yyyy-MM-dd");

                // Panel harus muncul jika:
                // 1. Klaim hari ini BELUM pernah dilakukan (Last Claim Date BUKAN hari ini).
                // 2. DAN server mengembalikan hari klaim yang valid.
                bool shouldShowPanel = 
                    (lastClaimDate != todayDate) && 
                    response.data.expected_day > 0;

                if (shouldShowPanel)
                {
                    Debug.Log($"Klaim harian tersedia untuk Hari ke-{response.data.expected_day}. Menampilkan panel.");
                    if (dailyRewardPanel != null)
                    {
                        dailyRewardPanel.SetActive(true);
                    }
                }
                
                // Update visual tombol
                UpdateButtonsVisual(response.data.expected_day);
            }
            else
            {
                Debug.LogError($"Server gagal mengembalikan status klaim: {response.message_id}");
            }
        }
    }

    /// <summary>
    /// Runs whether or not the panel opens; an expected_day of 0, or one that matches no button,
    /// disables every button.
    /// </summary>
    private void UpdateButtonsVisual(int expectedDay)
    {
        for (int i = 0; i < dayButtons.Length; i++)
        {
            if (dayButtons[i] != null)
            {
                // Tombol interactable hanya jika dayNumber-nya sesuai dengan expectedDay
                bool isExpected = (dayButtons[i].dayNumber == expectedDay);
                dayButtons[i].UpdateStatusVisual(isExpected);
            }
        }
    }

    // --- CLAIM TRIGGER ---
    public void RequestClaim(int dayNumber, Button claimingButton)
    {
        // Day numbers outside 1 to 7 are ignored without any feedback.
        if (dayNumber < 1 || dayNumber > 7) return;
        
        int userID = GameDataManager.Instance.CurrentUserID;
        if (userID <= 0)
        {
            FeedbackPopup.Instance.Show("Login Error.", "Data login tidak valid. Mohon login ulang.");
            return;
        }
        
        StartCoroutine(ClaimDailyRewardCoroutine(userID, dayNumber, claimingButton));
    }

    /// <summary>
    /// The clicked button stays disabled while the request runs and after a successful claim, until
    /// the status refresh sets it again.
    /// </summary>
    IEnumerator ClaimDailyRewardCoroutine(int userID, int dayNumber, Button claimingButton)
    {
        // Matikan tombol saat proses
        claimingButton.interactable = false;
        
        string url = ApiConfig.Instance.GetEndpointUrl(CLAIM_ENDPOINT);
        
        // Memanggil API dengan data JSON (user_id dan day_to_claim)
        string jsonPayload = $"{{\"user_id\":{userID}, \"day_to_claim\":{dayNumber}}}";
        byte[] bodyRaw = Encoding.UTF8.GetBytes(jsonPayload); 

        using (UnityWebRequest webRequest = new UnityWebRequest(url, "POST"))
        {
            webRequest.uploadHandler = new UploadHandlerRaw(bodyRaw);
            webRequest.downloadHandler = new DownloadHandlerBuffer();
            webRequest.SetRequestHeader("Content-Type", "application/json");

            yield return webRequest.SendWebRequest();

            if (webRequest.result != UnityWebRequest.Result.Success)
            {
                claimingButton.interactable = true; // Aktifkan kembali jika gagal total
                FeedbackPopup.Instance.Show("Connection Error.", "Koneksi gagal. Cek jaringan Anda.");
                yield break;
            }
            
            // The server's message is shown for both outcomes before success is checked.
            SimpleResponse response = JsonUtility.FromJson<SimpleResponse>(webRequest.downloadHandler.text);
            FeedbackPopup.Instance.Show(response.message_en, response.message_id);

            if (response.success)
            {
                // Klaim berhasil! Muat ulang profil (termasuk koin/diamond)
                Debug.Log($"Klaim Hari {dayNumber} Berhasil! Memuat ulang data.");
                // Refreshes coins and diamonds through GameDataManager, then a new status check
                // enables only the day the server now expects.
                GameDataManager.Instance.LoadUserProfileManually();
                
                // Muat ulang status klaim agar tampilan tombol diperbarui ke status berikutnya
                StartCoroutine(CheckAndShowDailyRewardStatus());
            }
            else
            {
                // Gagal klaim (misalnya karena interval/urutan). Aktifkan kembali tombol.
                claimingButton.interactable = true;
            }
        }
    }

}
