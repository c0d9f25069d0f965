/*
 * Shows the player's referral code and the number of users who registered with it. The code label
 * follows the GameData asset: OnEnable subscribes RefreshUI to OnDataChanged and OnDisable removes
 * it. The count is fetched once in Start, by a POST to the referral endpoint, and written to every
 * label in inviteCountTexts. Later profile changes do not fetch it again.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using TMPro;
using UnityEngine.Networking;

public class DataDisplayInvite : MonoBehaviour
{
    public TextMeshProUGUI codeText;
    public GameData playerData;

    [Tooltip("Daftar semua objek TextMeshProUGUI yang menampilkan jumlah undangan.")]
    public List<TextMeshProUGUI> inviteCountTexts = new List<TextMeshProUGUI>();

    void Start()
    {
        // ApiConfig supplies the endpoint URL, so without it no request is made and all count
        // labels show "ERR".
        if (ApiConfig.Instance == null)
        {
            Debug.LogError("ApiConfig Instance tidak ditemukan. Tidak dapat memuat data referral!");
            UpdateCountDisplays("ERR");
            return;
        }
        LoadReferralCount();
    }
    void OnEnable()
    {
        if (playerData == null)
        {
            return;
        }

        playerData.OnDataChanged += RefreshUI;

        RefreshUI();
    }

    void OnDisable()
    {
        if (playerData != null)
        {
            playerData.OnDataChanged -= RefreshUI;
        }
    }

    public void RefreshUI()
    {
        if (playerData != null && codeText != null)
        {
            codeText.text = playerData.code_refferal;
        }
    }
    /// <summary>
    /// Memuat jumlah pengguna yang mendaftar menggunakan kode referral user ini.
    /// </summary>
    public void LoadReferralCount()
    {
        int userID;
        // The server takes a numeric user id, so a value that does not parse, such as the asset's
        // default "DEFAULT_ID", shows "0" instead of sending a request.
        if (!int.TryParse(playerData.id_user, out userID))
        {
            Debug.LogError("Tidak dapat memuat Referral Count: ID User di GameData tidak valid.");
            UpdateCountDisplays("0");
            return;
        }

        StartCoroutine(GetReferralDataCoroutine(userID));
    }
    IEnumerator GetReferralDataCoroutine(int userID)
    {
        string url = ApiConfig.Instance.GetEndpointUrl("get_referral.php");
        WWWForm form = new WWWForm();
        form.AddField("user_id", userID);

        using (UnityWebRequest webRequest = UnityWebRequest.Post(url, form))
        {
            yield return webRequest.SendWebRequest();

            if (webRequest.result == UnityWebRequest.Result.Success)
            {
                string jsonResponse = webRequest.downloadHandler.text;
                ReferralResponse response = JsonUtility.FromJson<ReferralResponse>(jsonResponse);

                // A reply that parses but reports failure or has no data shows "0", while a
                // transport failure below shows "ERR". For example, a total_claims of 3 writes "3"
                // to each label.
                if (response.success && response.data != null)
                {
                    string countText = response.data.total_claims.ToString();

                    UpdateCountDisplays(countText);
                }
                else
                {
                    Debug.LogError("Gagal memuat count referral: " + response.message_id);
                    UpdateCountDisplays("0");
                }
            }
            else
            {
                Debug.LogError("Koneksi Error Referral Count: " + webRequest.error);
                UpdateCountDisplays("ERR");
            }
        }
    }
    private void UpdateCountDisplays(string newCount)
    {
        // With no labels assigned there is nothing to write, so only a warning is logged; null
        // entries in a non-empty list are skipped.
        if (inviteCountTexts.Count == 0)
        {
            Debug.LogWarning("Invite Count List kosong. Tidak ada UI yang diperbarui.");
            return;
        }

        foreach (var textDisplay in inviteCountTexts)
        {
            if (textDisplay != null)
            {
                textDisplay.text = newCount;
            }
        }
    }
}
