using UnityEngine;
using TMPro;
using UnityEngine.UI;
using System;

/// <summary>
/// Shared popup with two modes: a yes/no confirmation that reports back through a callback, and a
/// timed notice.
/// </summary>
public class FeedbackPopupSkill : MonoBehaviour
{
    [Header("UI References")]
    [SerializeField] private GameObject popupPanel;
    [SerializeField] private TextMeshProUGUI messageText;
    [SerializeField] private TextMeshProUGUI itemDetailText;
    
    [SerializeField] private GameObject confirmationGroup;
    [SerializeField] private Button confirmButton;
    [SerializeField] private Button cancelButton;

    private Action<bool> onConfirmationResult;
    [Header("Configuration")]
    [SerializeField] private float notificationDuration = 3.0f;
    // --- Singleton instance ---
    public static FeedbackPopupSkill Instance { get; private set; }

    private void Awake()
    {
        // --- Singleton implementation ---
        if (Instance == null)
        {
            Instance = this;

            // Initial setup for this singleton instance
            if (popupPanel != null)
            {
                popupPanel.SetActive(false);
            }

            // Setup button listeners
            confirmButton?.onClick.AddListener(() => OnConfirmClicked(true));
            cancelButton?.onClick.AddListener(() => OnConfirmClicked(false));
        }
        else
        {
            // If another instance already exists, destroy this one to enforce singleton behavior.
            Destroy(gameObject);
        }
    }
    
    /// <summary>
    /// Displays the popup in "Confirmation" mode.
    /// Requires the caller to provide the localized strings.
    /// </summary>
    public void ShowConfirmation(string localizedMessage, string localizedItemName, Action<bool> onResult)
    {
        // Stops a pending auto-hide from an earlier notification, which would otherwise close this
        // confirmation before the player answers.
        StopAllCoroutines();
    
        messageText.text = localizedMessage;
    
        if (itemDetailText != null)
        {
            // Directly set the localized item name to the dedicated text field
            itemDetailText.text = localizedItemName;
        }
    
        // Only one callback is kept; a newer confirmation replaces an unanswered one, and the
        // replaced caller never gets a result.
        onConfirmationResult = onResult;
    
        if (confirmationGroup != null) confirmationGroup.SetActive(true);
        if (popupPanel != null) popupPanel.SetActive(true);
    }

    /// <summary>
    /// Displays the popup in "Notification" mode with a localized message.
    /// </summary>
    public void ShowNotification(string localizedMessage)
    {
        StopAllCoroutines();
        messageText.text = localizedMessage;
        
        if (confirmationGroup != null) confirmationGroup.SetActive(false);
        if (popupPanel != null) popupPanel.SetActive(true);
        // Mengosongkan teks item detail saat menampilkan notifikasi.
        if (itemDetailText != null)
        {
            // Clears the item name left from a previous confirmation so it does not show under the
            // notice.
            itemDetailText.text = string.Empty;
        }
        // Without the coroutine stop at the top, an earlier timer could hide this message early.
        StartCoroutine(CoHideAfterDelay(notificationDuration));
    }

    private void OnConfirmClicked(bool isConfirmed)
    {
        if (popupPanel != null) popupPanel.SetActive(false);
        if (confirmationGroup != null) confirmationGroup.SetActive(false);
        
        // The panel is hidden before the callback runs, so a callback that opens the popup again
        // is not immediately closed.
        onConfirmationResult?.Invoke(isConfirmed);
    }

    private System.Collections.IEnumerator CoHideAfterDelay(float delay)
    {
        yield return new WaitForSeconds(delay);
        if (popupPanel != null) popupPanel.SetActive(false);
    }
}
