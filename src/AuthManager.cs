/*
 * Drives the login and registration screens. Each button handler checks its inputs locally, locks
 * the UI through SetLoadingState, then starts a coroutine that posts a form to an endpoint built
 * by ApiConfig. Both coroutines unlock the UI as soon as the request returns. After that they
 * either show the server's English and Indonesian messages through FeedbackPopup, or, on a
 * successful login, save the session, pass the user id and email to GameDataManager and load the
 * main menu scene asynchronously. The panels, inputs and buttons assigned in the Inspector are
 * shared state that these methods toggle.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.Networking;
using UnityEngine.UI; 
using TMPro; // Digunakan untuk TMP_InputField dan TextMeshProUGUI (Nama TMP component)
using UnityEngine.SceneManagement; 

public class AuthManager : MonoBehaviour
{
    // --- ENDPOINT PATHS (Hanya nama file relatif) ---
    private const string REGISTER_PATH = "register.php";
    private const string LOGIN_PATH = "login.php"; 

    [Header("Panel UI")]
    public GameObject loginPanel;
    public GameObject registerPanel;
    public GameObject loadingPanel; 
    public TextMeshProUGUI loadingText; // Untuk menampilkan status loading

    [Header("Input Fields")]
    public TMP_InputField regUsernameInput;
    public TMP_InputField regEmailInput;
    public TMP_InputField regPasswordInput;
    public TMP_InputField logUserEmailInput;
    public TMP_InputField logPasswordInput;
    
    [Header("Register Checkbox & Buttons")]
    public Toggle tosCheckbox; // Checkbox persetujuan S&K
    public Button loginButton; 
    public Button registerButton;
    public Button switchRegButton; 
    public Button switchLoginButton; 
    
    [Header("General Configuration")]
    public float responseTimeout = 10.0f; 
    
    [System.Serializable]
    public class AuthResponse
    {
        public bool success;
        
        // Menangkap Pesan Ganda (EN & ID) - Cocok dengan PHP
        public string message_en; 
        public string message_id;
        
        /// <summary>
        /// A successful login also requires this to be above zero, so a reply with success true but
        /// no usable user_id is handled as a failure.
        /// </summary>
        public int user_id; // Hanya diisi saat login
        public string username = ""; 
        public string email = "";
    }

    // --- FUNGSI UTILITY ---

    private void Start()
    {
        // Selalu mulai di panel Login
        SwitchToLoginPanel();
        
        // Inisialisasi status loading (panel tidak terlihat saat awal)
        if (loadingPanel != null)
        {
            loadingPanel.SetActive(false);
        }
    }

    /// <summary>
    /// Central lock for the whole form: true shows the loading panel with the message and disables
    /// every input, button and the terms toggle, and false does the reverse. The text is only
    /// written when loading, so messages passed with false are never displayed. All five input
    /// fields are used without null checks, so they must be assigned.
    /// </summary>
    private void SetLoadingState(bool isLoading, string message = "Mengirim data...")
    {
        // Tampilkan/sembunyikan panel loading
        if (loadingPanel != null)
        {
            loadingPanel.SetActive(isLoading);
        }

        // Update teks loading jika komponen ada
        if (loadingText != null && isLoading)
        {
            loadingText.text = message;
        }

        // Nonaktifkan/aktifkan input dan tombol
        bool isInteractive = !isLoading;

        regUsernameInput.interactable = isInteractive;
        regEmailInput.interactable = isInteractive;
        regPasswordInput.interactable = isInteractive;
        logUserEmailInput.interactable = isInteractive;
        logPasswordInput.interactable = isInteractive;
        
        if (loginButton != null) loginButton.interactable = isInteractive;
        if (registerButton != null) registerButton.interactable = isInteractive;
        if (switchRegButton != null) switchRegButton.interactable = isInteractive;
        if (switchLoginButton != null) switchLoginButton.interactable = isInteractive;
        if (tosCheckbox != null) tosCheckbox.interactable = isInteractive;
    }

    /// <summary>
    /// Also clears any loading state, so switching panels leaves the controls interactive.
    /// </summary>
    public void SwitchToLoginPanel()
    {
        loginPanel.SetActive(true);
        registerPanel.SetActive(false);
        SetLoadingState(false, "Siap Login");
    }
    
    public void SwitchToRegisterPanel()
    {
        loginPanel.SetActive(false);
        registerPanel.SetActive(true);
        SetLoadingState(false, "Siap Registrasi");
    }

    // ----------------------------------------------------------------------
    // --- REGISTER LOGIC ---
    // ----------------------------------------------------------------------
    
    public void OnRegisterButtonClicked()
    {
        string username = regUsernameInput.text;
        string email = regEmailInput.text;
        string password = regPasswordInput.text;

        // Validasi Cepat Lokal
        if (tosCheckbox == null || !tosCheckbox.isOn)
        {
            // This is also reached when tosCheckbox is unassigned, so registration stays blocked
            // until a toggle exists and is switched on.
            FeedbackPopup.Instance.Show("You must agree to the Terms and Conditions.", "Anda harus menyetujui Syarat dan Ketentuan.");
            return;
        }
        
        // Only null or empty fields are rejected; whitespace-only values pass and are sent exactly
        // as typed.
        if (string.IsNullOrEmpty(username) || string.IsNullOrEmpty(email) || string.IsNullOrEmpty(password))
        {
            FeedbackPopup.Instance.Show("All fields are required.", "Semua kolom wajib diisi.");
            return;
        }

        // The UI stays locked until SendRegisterRequest gets a reply, which prevents a second
        // submit while this one is in flight.
        SetLoadingState(true, "Mengirim data registrasi...");
        StartCoroutine(SendRegisterRequest(username, email, password));
    }

    IEnumerator SendRegisterRequest(string username, string email, string password)
    {
        // Ambil URL dari ApiConfig
        string url = ApiConfig.Instance.GetEndpointUrl(REGISTER_PATH);
        
        // Buat form data
        WWWForm form = new WWWForm();
        form.AddField("username", username);
        form.AddField("email", email);
        form.AddField("password", password);

        // Post sends the WWWForm as a form body, and the using block disposes the request once the
        // reply has been handled.
        using (UnityWebRequest webRequest = UnityWebRequest.Post(url, form))
        {
            webRequest.timeout = (int)responseTimeout;
            yield return webRequest.SendWebRequest();

            // Unlocking before the result is checked keeps the form usable on every path,
            // including network errors and unparsable replies.
            SetLoadingState(false, "Mengirim data...");

            // Only these two results show the connection popup; any other non-success result falls
            // through to JSON parsing.
            if (webRequest.result == UnityWebRequest.Result.ConnectionError || webRequest.result == UnityWebRequest.Result.ProtocolError)
            {
                Debug.LogError($"[NETWORK ERROR] Path: {webRequest.url}. Error: {webRequest.error}"); 
                FeedbackPopup.Instance.Show("Connection Error: Check your network.", "Error Koneksi: " + webRequest.error);
            }
            else
            {
                string jsonResponse = webRequest.downloadHandler.text; 
                Debug.Log($"[REGISTER DEBUG] Raw Response: {jsonResponse}"); 

                try
                {
                    // JsonUtility.FromJson throws ArgumentException on malformed text, and the
                    // catch below turns that into the invalid-data popup.
                    AuthResponse response = JsonUtility.FromJson<AuthResponse>(jsonResponse);
                    // An empty body parses to null and is reported as invalid data.
                    if (response == null) throw new System.ArgumentException("Empty response.");
                    
                    // Both outcomes show the server's two messages; only success also returns the
                    // user to the login panel.
                    if (response.success)
                    {
                        FeedbackPopup.Instance.Show(response.message_en, response.message_id);
                        SwitchToLoginPanel();
                    }
                    else
                    {
                        FeedbackPopup.Instance.Show(response.message_en, response.message_id);
                    }
                }
                catch (System.ArgumentException e)
                {
                    Debug.LogError($"[JSON ERROR] Failed to parse JSON. Error: {e.Message}. Data: {jsonResponse}");
                    FeedbackPopup.Instance.Show("Server responded with invalid data. Check PHP script for non-JSON output.", "Server merespons dengan data tidak valid. Cek skrip PHP.");
                }
            }
        }
    }

    // ----------------------------------------------------------------------
    // --- LOGIN LOGIC ---
    // ----------------------------------------------------------------------

    public void OnLoginButtonClicked()
    {
        string userOrEmail = logUserEmailInput.text;
        string password = logPasswordInput.text;

        if (string.IsNullOrEmpty(userOrEmail) || string.IsNullOrEmpty(password))
        {
            FeedbackPopup.Instance.Show("Username/Email and Password are required.", "Username/Email dan Password wajib diisi.");
            return;
        }

        SetLoadingState(true, "Mengirim data login...");
        StartCoroutine(SendLoginRequest(userOrEmail, password));
    }

    IEnumerator SendLoginRequest(string userOrEmail, string password)
    {
        // Ambil URL dari ApiConfig
        string url = ApiConfig.Instance.GetEndpointUrl(LOGIN_PATH);
        
        // Buat form data
        WWWForm form = new WWWForm();
        // Username and email share one field, and the raw text is sent without saying which of the
        // two it is.
        form.AddField("username_or_email", userOrEmail); 
        form.AddField("password", password);

        using (UnityWebRequest webRequest = UnityWebRequest.Post(url, form))
        {
            webRequest.timeout = (int)responseTimeout;
            yield return webRequest.SendWebRequest();
            
            SetLoadingState(false, "Mengirim data...");

            if (webRequest.result == UnityWebRequest.Result.ConnectionError || webRequest.result == UnityWebRequest.Result.ProtocolError)
            {
                Debug.LogError($"[NETWORK ERROR] Path: {webRequest.url}. Error: {webRequest.error}"); 
                FeedbackPopup.Instance.Show("Connection Error: Check your network.", "Error Koneksi: " + webRequest.error);
            }
            else
            {
                string jsonResponse = webRequest.downloadHandler.text;
                Debug.Log($"[LOGIN DEBUG] Raw Response: {jsonResponse}"); 
                
                try
                {
                    AuthResponse response = JsonUtility.FromJson<AuthResponse>(jsonResponse);
                    // An empty body parses to null and is reported as invalid data.
                    if (response == null) throw new System.ArgumentException("Empty response.");

                    // On success the session is saved first, then GameDataManager gets the id and
                    // the email from the reply, then the scene loads. A missing GameDataManager
                    // only logs a warning, and the scene still loads.
                    if (response.success && response.user_id > 0)
                    {
                        // 1. SIMPAN SESI LOKAL
                        AuthCheckManager.SaveLoginSession(response.user_id);
                        
                        // 2. MEMICU INISIALISASI DATA GAME
                        if (GameDataManager.Instance != null)
                        {
                            GameDataManager.Instance.InitializeData(response.user_id, response.email);
                        }
                        else
                        {
                            Debug.LogWarning("GameDataManager Instance is null. Cannot initialize user data.");
                        }

                        // The fallback name is used only when the static scene name is null.
                        string sceneToLoad = AuthCheckManager.MainMenuSceneNameStatic ?? "MainMenu";
                        // This coroutine runs on its own, so it continues after the web request
                        // above has been disposed.
                        StartCoroutine(LoadMainMenuAsync(sceneToLoad));
                    }
                    else
                    {
                        FeedbackPopup.Instance.Show(response.message_en, response.message_id);
                    }
                }
                catch (System.ArgumentException e)
                {
                    Debug.LogError($"[JSON ERROR] Failed to parse JSON. Error: {e.Message}. Data: {jsonResponse}");
                    FeedbackPopup.Instance.Show("Server responded with invalid data. Check PHP script for non-JSON output.", "Server merespons dengan data tidak valid. Cek skrip PHP.");
                }
            }
        }
    }
    
    /// <summary>
    /// Locks the UI again with a loading message, then loads the scene in the background and holds
    /// activation until Unity reports it is ready.
    /// </summary>
    private System.Collections.IEnumerator LoadMainMenuAsync(string sceneName)
    {
        SetLoadingState(true, "Memuat Main Menu...");

        // Without a loading panel the scene loads synchronously, which skips the progress text and
        // the half-second pause.
        if (loadingPanel == null)
        {
            Debug.LogError("Loading Panel belum dihubungkan. Melanjutkan tanpa panel loading.");
            SceneManager.LoadScene(sceneName);
            yield break;
        }

        // Mulai proses load asinkron
        AsyncOperation operation = SceneManager.LoadSceneAsync(sceneName);
        // While activation is held, Unity stops progress at 0.9, which is why the loop below waits
        // for 0.9 rather than 1.
        operation.allowSceneActivation = false;

        // Update bar/teks loading
        while (operation.progress < 0.9f)
        {
            // Update tampilan loading (opsional)
            if (loadingText != null)
            {
                // Progress is floored to a whole percent, so 0.456 shows as "Loading... 45%", and
                // the loop never shows more than 89%.
                loadingText.text = $"Loading... {Mathf.FloorToInt(operation.progress * 100)}%";
            }
            yield return null; 
        }
        
        if (loadingText != null)
        {
             loadingText.text = "Loading...";
        }
        
        // A short pause on the final text before activation; the new scene replaces this one once
        // allowSceneActivation is set.
        yield return new WaitForSeconds(0.5f); 

        // Aktifkan scene setelah siap
        operation.allowSceneActivation = true;
    }
}
