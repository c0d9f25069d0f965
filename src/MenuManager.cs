/*
 * Keeps one entry of menuItems active as a tab, where each entry pairs a button with a panel and
 * an optional label. Awake records each panel's starting scale. Start wires every button to
 * SetActiveMenu with its index and opens entry 0. SetActiveMenu restores the previous entry's
 * sprite, colour and scale before highlighting the new one.
 */
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;
using TMPro; // WAJIB ADA UNTUK TEXTMESHPRO

public class MenuManager : MonoBehaviour
{
    [Header("Pengaturan Audio")]
    public AudioSource audioSource; 
    public AudioClip clickSound;    

    [Header("Pengaturan Visual Global")]
    public Sprite defaultButtonSprite; 
    public Sprite activeButtonSprite;  
    public Color defaultTextColor = Color.white; // Warna teks default
    public Color activeTextColor = Color.yellow;  // Warna teks saat aktif

    [Header("Pengaturan Skala Global")]
    public bool useGlobalScaling = false; 
    public Vector3 targetGlobalScale = new Vector3(1.2f, 1.2f, 1.2f); 
    
    [Header("Daftar Semua Pasangan Menu")]
    public List<MenuItem> menuItems = new List<MenuItem>();

    /// <summary>
    /// -1 means no entry is active yet, so the first SetActiveMenu call skips the restore step.
    /// </summary>
    private int _currentIndex = -1;

    [System.Serializable]
    public struct MenuItem
    {
        [Header("Komponen")]
        public Button menuButton; 
        public GameObject menuPanel;
        public TMP_Text menuText;
        [HideInInspector] public Vector3 defaultScale;
    }

    void Awake()
    {
        for (int i = 0; i < menuItems.Count; i++)
        {
            if (menuItems[i].menuPanel != null)
            {
                // MenuItem is a struct, so the list indexer returns a copy, and the changed copy
                // must be written back or defaultScale is lost.
                MenuItem item = menuItems[i];
                item.defaultScale = item.menuPanel.transform.localScale;
                menuItems[i] = item;
            }
        }

        if (audioSource == null)
        {
            audioSource = GetComponent<AudioSource>();
        }
    }

    void Start()
    {
        for (int i = 0; i < menuItems.Count; i++)
        {
            // The for loop's i is shared by all the lambdas, so without this copy every button
            // would call SetActiveMenu with menuItems.Count.
            int index = i; 
            menuItems[i].menuButton.onClick.AddListener(() => SetActiveMenu(index));
        }

        if (menuItems.Count > 0)
        {
            SetActiveMenu(0);
        }
    }

    public void SetActiveMenu(int targetIndex)
    {
        // Clicking the tab that is already active returns before the click sound and before any
        // visual change.
        if (targetIndex == _currentIndex) return;

        if (audioSource != null && clickSound != null)
        {
            audioSource.PlayOneShot(clickSound);
        }

        // 1. Non-aktifkan menu yang sedang aktif
        if (_currentIndex != -1)
        {
            MenuItem currentItem = menuItems[_currentIndex];
            currentItem.menuPanel.SetActive(false);
            currentItem.menuButton.image.sprite = defaultButtonSprite;
            
            if (currentItem.menuText != null) 
                currentItem.menuText.color = defaultTextColor;
            
            // With global scaling on, a panel saved at (1,1,1) and shown at (1.2,1.2,1.2) goes
            // back to (1,1,1).
            if (useGlobalScaling && currentItem.menuPanel != null)
                currentItem.menuPanel.transform.localScale = currentItem.defaultScale;
        }

        // 2. Aktifkan menu target yang baru diklik
        MenuItem targetItem = menuItems[targetIndex];
        targetItem.menuPanel.SetActive(true);
        targetItem.menuButton.image.sprite = activeButtonSprite; 
        
        if (targetItem.menuText != null) 
            targetItem.menuText.color = activeTextColor;
        
        if (useGlobalScaling && targetItem.menuPanel != null)
            targetItem.menuPanel.transform.localScale = targetGlobalScale;
        
        // Stored last, so the next call knows which entry to restore.
        _currentIndex = targetIndex;
    }
}
