using UnityEngine;
using System.Collections.Generic;

/// <summary>
/// Picks what the boat steers toward: the nearest MysteryBox when it is close enough to contest,
/// otherwise the EndPoint.
/// </summary>
public class AI_TargetingSystem : MonoBehaviour
{
    [Header("Targeting Settings")]
    [Tooltip("Radius maksimum di mana AI akan mencari Mystery Box terdekat.")]
    public float searchRadius = 100f;
    [Tooltip("Seberapa sering AI melakukan scan untuk Mystery Box (detik).")]
    public float scanInterval = 3f;

    [Header("Mystery Box Strategy")]
    [Tooltip("Jarak maksimum agar AI menganggap Mystery Box cukup dekat untuk direbut.")]
    public float grabProximity = 15f;

    private float scanTimer;
    private Transform endPointTarget;
    private Transform playerTarget;

    // Public property untuk diakses oleh EnemyAIController
    public Transform CurrentTarget { get; private set; }

    // List/array untuk menyimpan Mystery Box yang ditemukan
    private List<Transform> availableMysteryBoxes = new List<Transform>();

    // =================================================================
    // Unity Methods
    // =================================================================

    void Start()
    {
        // --- Mencari EndPoint menggunakan Tag ---
        GameObject endPointObject = GameObject.FindWithTag("EndPoint");
        if (endPointObject != null)
        {
            endPointTarget = endPointObject.transform;
        }
        else
        {
            Debug.LogError("[AI_TargetingSystem] Objek dengan Tag 'EndPoint' tidak ditemukan.");
        }

        // --- Mencari Player menggunakan Tag ---
        GameObject playerObject = GameObject.FindWithTag("Player");
        if (playerObject != null)
        {
            playerTarget = playerObject.transform;
        }
        else
        {
            // Peringatkan jika Player tidak ditemukan, tapi lanjutkan
            Debug.LogWarning("[AI_TargetingSystem] Objek dengan Tag 'Player' tidak ditemukan.");
        }

        // Inisialisasi Target awal adalah EndPoint
        CurrentTarget = endPointTarget;
        // A zero timer makes the first Update scan at once instead of waiting a full interval.
        scanTimer = 0f;
    }

    void Update()
    {
        // Pastikan EndPoint sudah ditemukan
        if (endPointTarget == null) return;

        // Periksa timer scanning
        scanTimer -= Time.deltaTime;
        if (scanTimer <= 0f)
        {
            ScanForMysteryBoxes();
            // The target is only recomputed right after a scan, so it can lag by up to
            // scanInterval, 3 seconds by default.
            DetermineNewTarget();
            scanTimer = scanInterval;
        }
    }

    /// <summary>
    /// Memindai area untuk menemukan semua objek dengan Tag "MysteryBox".
    /// </summary>
    private void ScanForMysteryBoxes()
    {
        // The list is rebuilt on every scan, so boxes that were collected or moved out of range
        // drop out.
        availableMysteryBoxes.Clear();

        // Overlap Sphere untuk mendapatkan semua Collider dalam radius
        Collider[] hitColliders = Physics.OverlapSphere(transform.position, searchRadius);

        foreach (var hitCollider in hitColliders)
        {
            // Filter: Hanya tambahkan objek yang memiliki Tag "MysteryBox"
            if (hitCollider.CompareTag("MysteryBox"))
            {
                availableMysteryBoxes.Add(hitCollider.transform);
            }
        }
    }

    /// <summary>
    /// Logika strategis untuk menentukan apakah AI harus merebut MysteryBox atau menuju EndPoint.
    /// </summary>
    private void DetermineNewTarget()
    {
        // 1. Jika tidak ada Mystery Box, targetkan EndPoint
        if (availableMysteryBoxes.Count == 0)
        {
            // With no boxes in range the boat races to the EndPoint.
            CurrentTarget = endPointTarget;
            return;
        }

        // 2. Temukan Mystery Box terdekat dari AI
        Transform closestBox = GetClosestMysteryBox();

        if (closestBox != null)
        {
            float distanceToBox = Vector3.Distance(transform.position, closestBox.position);
            
            // 3. Logika Strategis:

            // A. Prioritas Tinggi: Jika Mystery Box ada di dekat AI (dalam grabProximity)
            if (distanceToBox <= grabProximity)
            {
                // Any box within grabProximity wins, whatever the player is doing.
                CurrentTarget = closestBox;
                return;
            }

            // B. Strategi Ofensif: Jika Mystery Box dekat dengan Player, dan AI juga cukup dekat
            if (playerTarget != null)
            {
                float boxDistanceToPlayer = Vector3.Distance(closestBox.position, playerTarget.position);
                
                // Jika Mystery box dalam jarak grabProximity dari posisi Player DAN box dalam jarak grabProximity * 2 dari AI, AI mempertimbangkan rebut box
                if (boxDistanceToPlayer <= grabProximity && distanceToBox <= grabProximity * 2f)
                {
                     CurrentTarget = closestBox;
                     return;
                }
            }
        }

        // 4. Default: Fokus balapan ke EndPoint
        CurrentTarget = endPointTarget;
    }

    /// <summary>
    /// Mencari Mystery Box terdekat di dalam list availableMysteryBoxes.
    /// </summary>
    private Transform GetClosestMysteryBox()
    {
        Transform closest = null;
        float minSqrDistance = Mathf.Infinity;
        Vector3 aiPosition = transform.position;

        // Squared distances are compared so no square root is needed; the nearest box still comes
        // out the same.
        foreach (Transform box in availableMysteryBoxes)
        {
            // Entries can be destroyed between the scan and this call, so destroyed boxes are
            // skipped.
            if (box == null) continue;

            Vector3 diff = box.position - aiPosition;
            float sqrDist = diff.sqrMagnitude;

            if (sqrDist < minSqrDistance)
            {
                minSqrDistance = sqrDist;
                closest = box;
            }
        }
        return closest;
    }
}
