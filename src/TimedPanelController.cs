using UnityEngine;
using System.Collections;
using System.Linq;

/// <summary>
/// Mengelola panel UI yang akan otomatis aktif dan ditutup setelah durasi tertentu.
/// </summary>
public class TimedPanelController : MonoBehaviour
{
    [Header("Panel & Animation Setup")]
    [Tooltip("Panel UI utama yang akan diaktifkan/dinonaktifkan.")]
    public GameObject targetPanel;
    
    [Tooltip("Animator pada panel yang mengontrol animasi tutup (close).")]
    public Animator panelAnimator;
    
    [Tooltip("Nama parameter Bool di Animator yang mengontrol animasi menutup.")]
    public string closeAnimationBoolName = "IsClose";
    
    [Tooltip("Nama state/clip animasi penutup (misalnya 'Panel_Close').")]
    public string closeAnimationStateName;

    [Header("Timing")]
    [Tooltip("Durasi panel akan terlihat (dalam detik) sebelum ditutup.")]
    public float activeDuration = 5f;
    
    // Durasi setelah animasi close dimulai sebelum panel dinonaktifkan
    private float disableDelay; 

    // ----------------------------------------------------
    // Fungsi Utility
    // ----------------------------------------------------

    /// <summary>
    /// Mendapatkan durasi (dalam detik) dari animasi penutupan.
    /// </summary>
    private float GetCloseAnimationDuration()
    {
        if (panelAnimator == null || string.IsNullOrEmpty(closeAnimationStateName))
        {
            Debug.LogWarning($"[TimedPanelController]: Animator atau Close Animation State Name tidak diatur. Menggunakan default 1.0 detik.");
            return 1.0f; 
        }

        // Ini adalah fungsi umum untuk mencari clip di Animator Controller
        RuntimeAnimatorController ac = panelAnimator.runtimeAnimatorController;
        if (ac != null)
        {
            // Mencari clip yang namanya sesuai
            AnimationClip closeClip = ac.animationClips
                .FirstOrDefault(clip => clip.name.Equals(closeAnimationStateName, System.StringComparison.OrdinalIgnoreCase));

            if (closeClip != null)
            {
                // This is the clip length at normal speed; state speed multipliers are not
                // applied.
                return closeClip.length;
            }
        }
        
        Debug.LogWarning($"[TimedPanelController]: Clip animasi '{closeAnimationStateName}' TIDAK ditemukan. Menggunakan default 1.0 detik.");
        return 1.0f;
    }

    // ----------------------------------------------------

    void Start()
    {
        // Hitung waktu untuk nonaktifkan panel (durasi close + sedikit buffer)
        disableDelay = GetCloseAnimationDuration() + 0.5f; 

        // Mulai proses penanganan panel (aktif -> delay -> tutup)
        ShowPanel();
    }

    /// <summary>
    /// Mengaktifkan panel, set durasi tampil, lalu mulai proses penutupan.
    /// </summary>
    public void ShowPanel()
    {
        if (targetPanel == null || panelAnimator == null)
        {
            Debug.LogError("[TimedPanelController]: Target Panel atau Animator belum diatur!");
            return;
        }

        // Hentikan coroutine sebelumnya jika panel sudah aktif dan dipanggil lagi
        StopAllCoroutines();
        
        // Pastikan animasi close dimatikan saat panel diaktifkan
        panelAnimator.SetBool(closeAnimationBoolName, false);

        // Panel langsung aktif (tidak ada animasi open)
        targetPanel.SetActive(true); 
        
        // Mulai coroutine untuk menunggu activeDuration, lalu memicu animasi close
        StartCoroutine(DeactivateAfterDelay(activeDuration));
        
        Debug.Log($"Panel {targetPanel.name} diaktifkan. Akan ditutup dalam {activeDuration} detik.");
    }
    
    /// <summary>
    /// Menunggu durasi aktif, kemudian memicu animasi close.
    /// </summary>
    IEnumerator DeactivateAfterDelay(float delay)
    {
        // Waktu tunggu menggunakan WaitForSeconds standar
        yield return new WaitForSeconds(delay);

        // Karena 'delay' sudah ditunggu, kita langsung memicu animasi close
        ClosePanel();
    }

    /// <summary>
    /// Memicu animasi penutupan (close) dan menyiapkan penonaktifan.
    /// </summary>
    private void ClosePanel()
    {
        if (panelAnimator == null || targetPanel == null) return;
        
        // 1. Set parameter Animator untuk memicu transisi ke animasi CLOSE
        panelAnimator.SetBool(closeAnimationBoolName, true);
        
        // 2. Mulai coroutine penonaktifan penuh (menunggu durasi animasi tutup selesai)
        StartCoroutine(DisablePanelAfterAnimation(disableDelay));

        Debug.Log($"Panel {targetPanel.name} memulai animasi penutup. Nonaktifkan dalam {disableDelay:F2} detik.");
    }
    
    /// <summary>
    /// Menunggu durasi animasi tutup selesai sebelum menonaktifkan GameObject panel.
    /// </summary>
    IEnumerator DisablePanelAfterAnimation(float totalDelay)
    {
        // Menunggu durasi animasi close selesai
        yield return new WaitForSeconds(totalDelay); 

        // The panel may have been destroyed during the wait.
        if (targetPanel != null)
        {
            // Nonaktifkan panel GameObject (Animator sudah selesai memainkan animasi)
            targetPanel.SetActive(false);
            Debug.Log($"Panel {targetPanel.name} dinonaktifkan.");
        }
    }
}
