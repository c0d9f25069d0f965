using UnityEngine;
using UnityEngine.UI;
using TMPro;

public class TogglePasswordVisibility : MonoBehaviour
{
    [Header("Target Field")]
    [Tooltip("TMP Input Field yang format tampilannya akan diubah.")]
    [SerializeField]
    private TMP_InputField targetInputField;

    [Header("Dependencies")]
    [Tooltip("Tombol yang akan digunakan untuk memicu toggle.")]
    [SerializeField]
    private Button toggleButton;
    [Tooltip("Komponen Image pada tombol (tempat sprite berada).")]
    [SerializeField]
    private Image buttonImage; 

    [Header("Visuals")]
    [Tooltip("Sprite ketika Password TERSEMBUNYI (Contoh: Mata Terbuka).")]
    [SerializeField]
    private Sprite showPasswordSprite; 
    [Tooltip("Sprite ketika Password TERLIHAT (Contoh: Mata Tercoret/Tertutup).")]
    [SerializeField]
    private Sprite hidePasswordSprite;

    // Status awal: Password tersembunyi
    private bool isPasswordHidden = true; 

    void Start()
    {
        // If any required reference is missing, the button is disabled and no listener is added,
        // so the toggle never runs.
        if (toggleButton == null || targetInputField == null || buttonImage == null)
        {
            Debug.LogError("Dependencies hilang! Pastikan Button, Input Field, dan Button Image terhubung.");
            if (toggleButton != null) toggleButton.interactable = false;
            return;
        }
        
        if (showPasswordSprite == null || hidePasswordSprite == null)
        {
            Debug.LogWarning("Salah satu Sprite View/Hide hilang. Hanya fungsi password yang akan berjalan.");
        }
        
        // Pastikan Input Field dimulai dengan Password contentType
        if (targetInputField.contentType != TMP_InputField.ContentType.Password)
        {
            // The field always starts masked, whatever content type was set in the Inspector.
            targetInputField.contentType = TMP_InputField.ContentType.Password;
        }
        
        // Pastikan status awal adalah tersembunyi (Password)
        isPasswordHidden = true;
        
        // Atur status awal tombol (Tampilkan sprite yang memungkinkan user MELIHAT password)
        if (buttonImage != null && showPasswordSprite != null)
        {
            // While the password is hidden, the icon shows the action for revealing it, not the
            // current state.
            buttonImage.sprite = showPasswordSprite;
        }

        // Hubungkan tombol ke fungsi toggle
        toggleButton.onClick.AddListener(ToggleVisibility);
    }

    /// <summary>
    /// Dipanggil saat tombol mata ditekan. Mengubah status visibilitas.
    /// </summary>
    public void ToggleVisibility()
    {
        // 1. Ganti status visibilitas (true -> false, atau false -> true)
        isPasswordHidden = !isPasswordHidden;

        // 2. Atur format input field dan sprite berdasarkan status BARU
        if (isPasswordHidden)
        {
            // Status BARU: TERSEMBUNYI (Aktifkan Password Mode)
            targetInputField.contentType = TMP_InputField.ContentType.Password;
            
            // Tampilkan sprite yang ingin kita LIHAT (View Password)
            if (buttonImage != null && showPasswordSprite != null)
            {
                buttonImage.sprite = showPasswordSprite; 
            }
        }
        else
        {
            // Status BARU: TERLIHAT (Aktifkan Standard Text Mode)
            targetInputField.contentType = TMP_InputField.ContentType.Standard;
            
            // Tampilkan sprite yang ingin kita SEMBUNYIKAN (Hide Password)
            if (buttonImage != null && hidePasswordSprite != null)
            {
                buttonImage.sprite = hidePasswordSprite; 
            }
        }

        // 3. Terapkan perubahan ke Input Field dan pertahankan posisi kursor
        targetInputField.ForceLabelUpdate();
        // Changing contentType does not redraw the field by itself, so it is refreshed and the
        // caret is moved to the end of the text.
        targetInputField.caretPosition = targetInputField.text.Length;
    }
}
