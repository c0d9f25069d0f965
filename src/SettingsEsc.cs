/*
 * Opens and closes a settings panel from Escape or a close button, pausing with timeScale 0 and
 * freeing the cursor while open, then resuming and locking the cursor on close.
 */
using UnityEngine;
using UnityEngine.UI;

public class SettingsEsc : MonoBehaviour
{
    [Header("UI Elements")]
    public GameObject settingsPanel;
    public Button closeButton;

    [Header("Status")]
    public bool isSettingsOpen = false;

    void Start()
    {
        if (settingsPanel != null) settingsPanel.SetActive(false);

        if (closeButton != null)
        {
            closeButton.onClick.AddListener(ToggleSettings);
        }
    }

    /// <summary>
    /// Update keeps running when timeScale is 0, so Escape can still close the paused panel.
    /// </summary>
    void Update()
    {
        // Pake input lama detect pence ESC (KeyCode.Escape)
        if (Input.GetKeyDown(KeyCode.Escape))
            ToggleSettings();
    }

    public void ToggleSettings()
    {
        // The button and Escape flip the same flag, so either one reverses the other.
        isSettingsOpen = !isSettingsOpen;

        if (settingsPanel != null) settingsPanel.SetActive(isSettingsOpen);

        if (isSettingsOpen)
        {
            Time.timeScale = 0f;
            Cursor.lockState = CursorLockMode.None;
            Cursor.visible = true;
        }
        else
        {
            Time.timeScale = 1f;
            Cursor.lockState = CursorLockMode.Locked;
            Cursor.visible = false;
        }
    }
}
