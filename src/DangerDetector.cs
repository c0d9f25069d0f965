/*
 * Polls for incoming throwables at a fixed interval and shows one warning panel while any is in
 * range. Each check collects colliders within detectionRadius, keeps those with targetTag whose
 * ThrowableObject was launched by another object, and either creates the panel under the first
 * Canvas found or destroys it once no threat remains. Start must find a prefab, or the component
 * disables itself.
 */
using UnityEngine;

public class DangerDetector : MonoBehaviour
{
    [Header("UI Setup")]
    [Tooltip("Seret PREFAB panel UI 'EnemyIsComing' di sini.")]
    public GameObject dangerPanelPrefab;

    /// <summary>
    /// Null means no warning is shown, and the null check before Instantiate keeps repeated
    /// detections from stacking duplicate panels.
    /// </summary>
    private GameObject activePanelInstance; // Menyimpan instance panel yang aktif

    [Header("Detection Settings")]
    [Tooltip("Jarak maksimum untuk mendeteksi ancaman (peluru).")]
    public float detectionRadius = 30f;

    [Tooltip("Tag yang dicari (pastikan prefab musuh punya tag ini).")]
    public string targetTag = "Throwable";

    [Tooltip("Interval (detik) pengecekan ancaman.")]
    public float checkInterval = 0.2f;


    /// <summary>
    /// Absolute Time.time of the next scan.
    /// </summary>
    private float nextCheckTime;

    void Start()
    {
        // Pastikan panel bahaya diatur
        if (dangerPanelPrefab == null)
        {
            Debug.LogError("[DangerDetector]: Prefab panel bahaya belum diatur. Script dinonaktifkan.");
            // A disabled component gets no Update calls, so CheckForDanger never runs without a
            // prefab.
            enabled = false;
            return;
        }
        // Waktu pengecekan awal
        nextCheckTime = Time.time + checkInterval;
    }

    void Update()
    {
        if (Time.time >= nextCheckTime)
        {
            CheckForDanger();
            // Rescheduling from the current time means a long frame causes no catch-up scans; with
            // 0.2 there are at most about five scans per second.
            nextCheckTime = Time.time + checkInterval;
        }
    }

    /// <summary>
    /// Menggunakan OverlapSphere untuk memeriksa apakah ada objek lemparan dari pihak lain di sekitar.
    /// </summary>
    void CheckForDanger()
    {
        Collider[] hitColliders = Physics.OverlapSphere(transform.position, detectionRadius, Physics.DefaultRaycastLayers);
        bool dangerDetected = false;

        foreach (var hitCollider in hitColliders)
        {
            if (hitCollider.CompareTag(targetTag))
            {
                ThrowableObject throwable = hitCollider.GetComponent<ThrowableObject>();

                // Throwables launched by this object are ignored, and one foreign throwable is
                // enough to stop scanning.
                if (throwable != null && throwable.launcherObject != this.gameObject)
                {
                    dangerDetected = true; 
                    break; 
                }
            }
        }

        if (dangerDetected)
        {
            if (activePanelInstance == null)
            {
                activePanelInstance = Instantiate(dangerPanelPrefab);

                // If no Canvas exists, the panel stays at the scene root.
                Canvas canvas = FindObjectOfType<Canvas>();
                if (canvas != null)
                {
                    activePanelInstance.transform.SetParent(canvas.transform, false);
                }

                Debug.Log("ANCAMAN MASUK! Panel 'EnemyIsComing' diaktifkan.");
            }
        }
        else if (activePanelInstance != null)
        {
            Destroy(activePanelInstance);
            activePanelInstance = null;

            Debug.Log("Ancaman hilang. Panel dinonaktifkan dan dihancurkan.");
        }
    }

    /// <summary>
    /// Visualisasi jarak deteksi
    /// </summary>
    void OnDrawGizmosSelected()
    {
        Gizmos.color = Color.red;
        Gizmos.DrawWireSphere(transform.position, detectionRadius);
    }
}
