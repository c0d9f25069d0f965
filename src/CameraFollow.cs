using UnityEngine;
using TMPro; // Diperlukan untuk TextMeshProUGUI

/// <summary>
/// Script untuk membuat kamera mengikuti target (player) secara halus,
/// dengan posisi kamera yang dapat diganti melalui tombol khusus.
/// </summary>
public class CameraFollow : MonoBehaviour
{
    [Header("Target & Speed")]
    [Tooltip("Objek Transform yang akan diikuti oleh kamera (biasanya Player).")]
    public Transform target;

    [Range(0.01f, 1.0f)]
    public float positionSmoothTime = 0.3f;
    
    [Range(1.0f, 15.0f)]
    public float lookSmoothSpeed = 5.0f;
    
    [Header("UI & Presets")]
    [Tooltip("Komponen TextMeshProUGUI untuk menampilkan status kamera (mis. 1/4).")]
    public TextMeshProUGUI statusTextUI;
    
    [Tooltip("Daftar posisi offset kamera yang berbeda (Preset).")]
    public Vector3[] cameraOffsets;
    
    private int currentPresetIndex = 0;
    private Vector3 velocity = Vector3.zero;

    void Awake()
    {
        // Jika tidak ada preset yang diatur di Inspector, buat beberapa preset default
        if (cameraOffsets == null || cameraOffsets.Length == 0)
        {
            cameraOffsets = new Vector3[]
            {
                new Vector3(0f, 6f, -14.21f), // Preset 1: Blender/Default
                new Vector3(0f, 20f, 0f),     // Preset 2: Top-Down View
                new Vector3(5f, 4f, -10f),    // Preset 3: Dynamic View
                new Vector3(0f, 2f, -5f)      // Preset 4: Close View
            };
        }
        
        UpdateStatusText();
    }

    void Update()
    {
        // Cek input tombol 'C' untuk mengganti preset kamera
        if (Input.GetKeyDown(KeyCode.C))
        {
            NextCameraPreset();
        }
    }

    void LateUpdate()
    {
        if (target == null)
        {
            Debug.LogWarning("[CameraFollow] Target belum di-assign.");
            return;
        }

        // 1. Dapatkan offset saat ini dari array
        Vector3 currentOffset = cameraOffsets[currentPresetIndex];
        
        // 2. Tentukan posisi tujuan kamera (Target posisi + Offset saat ini)
        Vector3 desiredPosition = target.position + currentOffset;
        
        // 3. SmoothDamp untuk pergerakan posisi yang halus
        Vector3 smoothedPosition = Vector3.SmoothDamp(
            transform.position,
            desiredPosition,
            ref velocity,
            positionSmoothTime
        );
        
        // Terapkan posisi yang sudah dihaluskan
        transform.position = smoothedPosition;

        // 4. Logika rotasi (Selalu LookAt target agar kamera menghadap ke player)
        Vector3 lookDirection = target.position - transform.position;
        // Looking almost straight down, world up gives no stable yaw, so the camera keeps its own up.
        Vector3 upHint = Mathf.Abs(lookDirection.normalized.y) > 0.99f ? transform.rotation * Vector3.up : Vector3.up;
        Quaternion desiredRotation = Quaternion.LookRotation(lookDirection, upHint);
        
        // Terapkan rotasi yang sudah dihaluskan
        transform.rotation = Quaternion.Slerp(
            transform.rotation,
            desiredRotation,
            lookSmoothSpeed * Time.deltaTime
        );
    }
    
    // --- Memilih Posisi Kamera dan Update Status Text ---
    public void NextCameraPreset()
    {
        // Awake fills the default presets when the array is empty, so this branch is reached only
        // if the array is emptied later.
        if (cameraOffsets.Length == 0)
        {
            Debug.LogWarning("[CameraFollow] Tidak ada preset kamera yang tersedia.");
            return;
        }

        // Pindah ke indeks preset berikutnya, kembali ke 0 jika sudah mencapai akhir array
        currentPresetIndex = (currentPresetIndex + 1) % cameraOffsets.Length;
        
        // Reset velocity agar transisi ke preset baru terasa smooth
        velocity = Vector3.zero; 
        
        UpdateStatusText();
        Debug.Log($"Camera Preset diubah ke: {currentPresetIndex + 1}/{cameraOffsets.Length}");
    }

    private void UpdateStatusText()
    {
        if (statusTextUI != null)
        {
            // Format yang dibutuhkan: (1/4)
            statusTextUI.text = $"({currentPresetIndex + 1}/{cameraOffsets.Length})";
        }
    }
}
