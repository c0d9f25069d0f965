using UnityEngine;
using UnityEngine.UI;

/// <summary>
/// Menerima data posisi progress (persentase) dan memindahkan 
/// RectTransform ikon UI ini di sepanjang lebar slider.
/// </summary>
public class IconMover : MonoBehaviour
{
    /// <summary>
    /// Set in Awake. If either transform is missing, the component disables itself and
    /// UpdatePosition does nothing.
    /// </summary>
    private RectTransform iconRectTransform;
    private RectTransform sliderFillRect;

    void Awake()
    {
        // Mendapatkan RectTransform dari ikon itu sendiri
        iconRectTransform = GetComponent<RectTransform>();

        // Mendapatkan RectTransform dari objek Fill (parent dari ikon ini, 
        // yang menjadi referensi lebar slider)
        sliderFillRect = transform.parent.GetComponent<RectTransform>();

        if (iconRectTransform == null || sliderFillRect == null)
        {
            Debug.LogError("IconMover gagal mendapatkan RectTransform yang diperlukan. Pastikan ia berada di dalam area slider.");
            enabled = false;
        }
    }

    /// <summary>
    /// Diperbarui setiap frame oleh ProgressGameplayStartFinish.cs
    /// </summary>
    /// <param name="progressPercent">Nilai progress antara 0.0 (awal) dan 1.0 (akhir)</param>
    public void UpdatePosition(float progressPercent)
    {
        // Skips the update when Awake disabled the component. The same check also skips it when
        // the component is turned off on purpose.
        if (!enabled) return;

        // Lebar area geser (anggap ini lebar penuh track slider)
        float trackWidth = sliderFillRect.rect.width;

        // Hitung posisi X baru:
        // 1. Mulai dari titik (-trackWidth / 2)
        // 2. Tambahkan progres yang dihitung (progressPercent * trackWidth)
        //    Karena kita menggunakan sistem koordinat lokal (anchored), 
        //    kita bisa langsung gunakan posisi lokal.
        
        // Pendekatan yang lebih sederhana:
        // Posisi X harus bergerak dari ujung kiri (-trackWidth/2) hingga ujung kanan (+trackWidth/2).
        
        // Posisi X = (Progress - 0.5) * Lebar Penuh
        // Misalnya, jika progress 0.0 (awal), X = (0 - 0.5) * W = -W/2 (Ujung kiri)
        // Jika progress 1.0 (akhir), X = (1 - 0.5) * W = +W/2 (Ujung kanan)
        float newXPosition = Mathf.Lerp(-trackWidth / 2f, trackWidth / 2f, progressPercent);

        // Terapkan posisi baru (hanya ubah sumbu X secara lokal)
        iconRectTransform.localPosition = new Vector3(
            newXPosition,
            iconRectTransform.localPosition.y,
            0
        );
    }
}
