/*
 * Buys an item on the server and reports the result. StartPurchaseFlow shows a localized question
 * in ConfirmationPopup. On confirm it hides the popup and runs SendPurchaseRequest, which passes
 * the item's id and name to SendMechanicPurchaseRequest. That coroutine posts user_id, item_id,
 * currency and price, reloads the profile after a success and starts an inventory fetch. It then
 * hands the callback a success flag and a message in the current language. It relies on the
 * ApiConfig, GameDataManager, InventoryDataManager and FeedbackPopup instances already existing.
 */
using UnityEngine;
using UnityEngine.Networking;
using System;
using System.Collections;

/// <summary>
/// Singleton yang mengirim pembelian ke server (purchase_item.php), lalu menyegarkan profil dan inventaris.
/// </summary>
public class PurchaseManager : MonoBehaviour
{
    public static PurchaseManager Instance { get; private set; }

    private const string PURCHASE_PATH = "purchase_item.php";

    [Header("Popups")]
    public ConfirmationPopup confirmationPopup;

    private void Awake()
    {
        // Instance pertama yang dipakai; salinan berikutnya menghancurkan GameObject-nya.
        if (Instance == null)
        {
            Instance = this;
        }
        else
        {
            Destroy(gameObject);
        }
    }

    private string GetLocalizedMessage(string messageEN, string messageID)
    {
        // Only "id" selects Indonesian; any other value, including null, gives the English text.
        return (LanguageSelector.CurrentLanguage == "id") ? messageID : messageEN;
    }

    /// <summary>
    /// Dipanggil oleh ShopDetailPanel: konfirmasi dulu, lalu kirim pembelian dan tampilkan hasilnya.
    /// </summary>
    public void StartPurchaseFlow(ItemData item, string currencyType, int price)
    {
        string message = GetLocalizedMessage(
            $"Buy {item.name} for {price} {currencyType}?",
            $"Beli {item.name} seharga {price} {currencyType}?");

        confirmationPopup.Show(message, () =>
        {
            confirmationPopup.Hide();
            // The callback ignores the success flag, so FeedbackPopup shows the message for both
            // outcomes.
            StartCoroutine(SendPurchaseRequest(item, currencyType, price, (success, resultMessage) =>
            {
                FeedbackPopup.Instance.Show(resultMessage);
            }));
        });
    }

    public IEnumerator SendPurchaseRequest(ItemData item, string currencyType, int price, Action<bool, string> onComplete)
    {
        return SendMechanicPurchaseRequest(item.id_item, item.name, currencyType, price, onComplete);
    }

    public IEnumerator SendMechanicPurchaseRequest(int itemId, string itemName, string currencyType, int price, Action<bool, string> onComplete)
    {
        string url = ApiConfig.Instance.GetEndpointUrl(PURCHASE_PATH);

        WWWForm form = new WWWForm();
        form.AddField("user_id", GameDataManager.Instance.CurrentUserID);
        form.AddField("item_id", itemId);
        form.AddField("currency", currencyType);
        form.AddField("price", price);

        Debug.Log($"[PurchaseManager] Membeli {itemName} (ID {itemId}) seharga {price} {currencyType}.");

        using (UnityWebRequest www = UnityWebRequest.Post(url, form))
        {
            yield return www.SendWebRequest();

            // When the request fails, no JSON is read; the callback receives false and a fixed
            // connection message.
            if (www.result != UnityWebRequest.Result.Success)
            {
                Debug.LogError($"[PurchaseManager] Network Error: {www.error}");
                onComplete?.Invoke(false, GetLocalizedMessage("Connection failed. Check your network.", "Koneksi gagal. Cek jaringan Anda."));
                yield break;
            }

            SimpleResponse response = JsonUtility.FromJson<SimpleResponse>(www.downloadHandler.text);

            // The coroutine waits for the profile reload to finish, but it only starts the
            // inventory fetch. So onComplete can run while that fetch is still going.
            if (response.success)
            {
                // Saldo dan kepemilikan mengikuti server: profil dulu, lalu inventaris.
                yield return GameDataManager.Instance.LoadUserProfileManuallyCoroutine();
                InventoryDataManager.Instance.StartFetchInventory(true);
            }

            // The server's own bilingual message is passed on whether the purchase succeeded or
            // failed.
            onComplete?.Invoke(response.success, GetLocalizedMessage(response.message_en, response.message_id));
        }
    }
}
