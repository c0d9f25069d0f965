/*
 * Modal yes/no panel: Show sets the message and stores one callback, confirm runs it, and cancel
 * hides the panel and drops it; confirm does not close the panel itself.
 */
using UnityEngine;
using UnityEngine.UI;
using TMPro;
using System;

public class ConfirmationPopup : MonoBehaviour
{
    [Header("UI References")]
    public GameObject rootPanel;
    public TextMeshProUGUI messageText;
    public Button confirmButton;
    public Button cancelButton;

    private Action onConfirmAction;

    void Start()
    {
        Hide();

        confirmButton.onClick.AddListener(HandleConfirm);
        cancelButton.onClick.AddListener(Hide);
    }

    public void Show(string message, Action onConfirm)
    {
        messageText.text = message;
        onConfirmAction = onConfirm;
        rootPanel.SetActive(true);
    }

    public void Hide()
    {
        rootPanel.SetActive(false);
        // Dropping the callback makes any later confirm do nothing until Show supplies a new one.
        onConfirmAction = null;
    }

    private void HandleConfirm()
    {
        onConfirmAction?.Invoke();
    }
}
