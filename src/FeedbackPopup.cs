/*
 * A single popup panel that shows a message, either given directly or picked by the current
 * language, and hides again on Close.
 */
using UnityEngine;
using TMPro;

public class FeedbackPopup : MonoBehaviour
{
    [SerializeField]
    private GameObject popupPanel;
    [SerializeField]
    private TextMeshProUGUI messageText;

    public static FeedbackPopup Instance { get; private set; }

    private void Awake()
    {
        // The first instance becomes the shared one and starts hidden; any later copy destroys its
        // own GameObject.
        if (Instance == null)
        {
            Instance = this;
            if (popupPanel != null) popupPanel.SetActive(false);
        }
        else
        {
            Destroy(gameObject);
        }
    }
    public void Show(string messageEN, string messageID)
    {
        string textToShow;

        // Only "id" selects the Indonesian text; any other language shows the English one.
        if (LanguageSelector.CurrentLanguage == "id")
        {
            textToShow = messageID;
        }
        else
        {
            textToShow = messageEN;
        }

        messageText.text = textToShow;
        popupPanel.SetActive(true);
    } public void Show(string message)
    {
        messageText.text = message;
        popupPanel.SetActive(true);
    } public void Close()
    {
        popupPanel.SetActive(false);
    }
}
