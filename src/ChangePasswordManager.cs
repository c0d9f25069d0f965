using UnityEngine; 
using UnityEngine.UI; // Diperlukan untuk Button
using TMPro; // Diperlukan untuk TMP_InputField
using System.Collections; // Diperlukan untuk IEnumerator
using UnityEngine.Networking; // Diperlukan untuk UnityWebRequest
using System.Text; // Diperlukan untuk Encoding.UTF8

/// <summary>
/// Sends a password change for the user in playerData and swaps panels on success; it does nothing
/// if a dependency is missing at Start.
/// </summary>
public class ChangePasswordManager : MonoBehaviour
{
    // --- UI Components ---
    [Header("UI Components")]
    public TMP_InputField currentPasswordField;
    public TMP_InputField newPasswordField;
    public Button confirmButton;
    
    // --- Panel Management ---
    [Header("Panel Management")]
    [Tooltip("Panel yang akan DINONAKTIFKAN setelah berhasil (Contoh: Panel Edit Password).")]
    public GameObject panelToDeactivate;
    [Tooltip("Panel yang akan DIAKTIFKAN setelah berhasil (Contoh: Panel Utama Akun).")]
    public GameObject panelToActivate;
    
    // --- Data Reference ---
    [Tooltip("Hubungkan ScriptableObject GameData di sini")]
    public GameData playerData; 

    /// <summary>
    /// id is sent as a JSON string even though it is checked as an int first.
    /// </summary>
    [System.Serializable]
    private class ChangePasswordPayload
    {
        public string user_id;
        public string current_password;
        public string new_password;
    }
    
    // --- Core Unity Functions ---
    void Start()
    {
        // Cek apakah semua dependency (aset) sudah terhubung
        if (playerData == null || ApiConfig.Instance == null || FeedbackPopup.Instance == null)
        {
            Debug.LogError("Dependencies hilang! Pastikan GameData, ApiConfig, dan FeedbackPopup terhubung/tersedia.");
            if (confirmButton != null) confirmButton.interactable = false;
            return;
        }

        // Hubungkan tombol ke fungsi perubahan password
        confirmButton.onClick.AddListener(OnChangePasswordClicked);
    }
    
    // --- Password Change Logic ---
    private void OnChangePasswordClicked()
    {
        string currentPass = currentPasswordField.text;
        string newPass = newPasswordField.text;

        // 1. Validasi Input Lokal
        if (string.IsNullOrEmpty(currentPass) || string.IsNullOrEmpty(newPass))
        {
            FeedbackPopup.Instance.Show("Please fill in both password fields.", "Mohon isi kedua kolom kata sandi.");
            return;
        }

        // Length counts UTF-16 code units, so some characters outside the Basic Multilingual Plane
        // count as two.
        if (newPass.Length < 6)
        {
            FeedbackPopup.Instance.Show("New password must be at least 6 characters.", "Kata sandi baru minimal harus 6 karakter.");
            return;
        }
        
        // Comparison is ordinal and case-sensitive, so "Secret1" and "secret1" count as different
        // passwords.
        if (currentPass == newPass)
        {
            FeedbackPopup.Instance.Show("New password cannot be the same as the current password.", "Kata sandi baru tidak boleh sama dengan kata sandi saat ini.");
            return;
        }

        // 2. Validasi ID Pengguna
        int userIDInt;
        // id_user is stored as text, so a value that is not numeric, or is zero or negative, stops
        // the request before it is sent.
        if (!int.TryParse(playerData.id_user, out userIDInt) || userIDInt <= 0)
        {
            FeedbackPopup.Instance.Show("Login data is invalid. Please relog.", "Data login tidak valid. Mohon login ulang.");
            return;
        }

        // Mulai proses pengiriman ke server
        StartCoroutine(ChangePasswordCoroutine(userIDInt, currentPass, newPass));
    }

    // Coroutine untuk mengirim data ke change_password.php via UnityWebRequest
    private IEnumerator ChangePasswordCoroutine(int userID, string currentPass, string newPass)
    {
        // Nonaktifkan tombol untuk mencegah spamming
        confirmButton.interactable = false;
        
        // Ambil Endpoint URL dari Singleton ApiConfig
        string url = ApiConfig.Instance.GetEndpointUrl("change_password.php");
        
        // Data yang akan dikirim (JSON)
        string jsonPayload = JsonUtility.ToJson(new ChangePasswordPayload
        {
            user_id = userID.ToString(),
            current_password = currentPass,
            new_password = newPass
        });
        
        // Konversi string JSON ke array byte
        byte[] bodyRaw = Encoding.UTF8.GetBytes(jsonPayload);

        // Buat Request POST
        using (UnityWebRequest webRequest = new UnityWebRequest(url, "POST"))
        {
            // The body is raw JSON, so the server reads a JSON body rather than POST form fields,
            // unlike the login and register forms.
            webRequest.uploadHandler = new UploadHandlerRaw(bodyRaw);
            webRequest.downloadHandler = new DownloadHandlerBuffer();
            webRequest.SetRequestHeader("Content-Type", "application/json");

            yield return webRequest.SendWebRequest();

            // Tombol diaktifkan kembali
            confirmButton.interactable = true;
            
            // Anything other than Success, including HTTP error statuses, is reported as a
            // connection failure, and the server's message is dropped.
            if (webRequest.result != UnityWebRequest.Result.Success)
            {
                FeedbackPopup.Instance.Show("Connection failed. Check your network.", "Koneksi gagal. Cek jaringan Anda.");
                Debug.LogError("Koneksi Error: " + webRequest.error);
                yield break;
            }
            
            // 3. Proses Respons JSON dari PHP
            SimpleResponse response = JsonUtility.FromJson<SimpleResponse>(webRequest.downloadHandler.text);
            
            // *** Menampilkan pesan dengan format Inggris & Indonesia ***
            FeedbackPopup.Instance.Show(response.message_en, response.message_id);

            // The fields are cleared only on success, so after a rejection the player can correct
            // the entry without retyping both fields.
            if (response.success)
            {
                Debug.Log("Password berhasil diubah. Mengubah tampilan panel.");
                
                // Perubahan Tampilan Panel setelah berhasil
                if (panelToDeactivate != null)
                {
                    panelToDeactivate.SetActive(false);
                }
                if (panelToActivate != null)
                {
                    panelToActivate.SetActive(true);
                }
                
                // Reset Input Fields setelah transisi
                currentPasswordField.text = "";
                newPasswordField.text = "";
            }
        }
    }
}
