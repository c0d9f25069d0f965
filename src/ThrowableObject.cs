/*
 * A thrown projectile that flies toward the nearest object carrying one of its given tags. On
 * contact it drains part of that target's energy and may stun it. It stays a kinematic body
 * without gravity until Launch turns on physics, sets its first velocity and stores the tags to
 * seek. After that, Update keeps looking for a target within searchRadius and steers straight at
 * it. Awake sets its penalty, stun time, speed and radius from its type. It is destroyed on
 * hitting another thrower's shield, a target or anything outside the Water layer, and in any case
 * after lifetime seconds.
 */
using UnityEngine;
using System.Collections.Generic;

[RequireComponent(typeof(Rigidbody))] 
public class ThrowableObject : MonoBehaviour
{
    private Rigidbody rb;
    /// <summary>
    /// False until Launch. Update and OnTriggerEnter do nothing while it is false, and a hit on a
    /// target sets it back to false.
    /// </summary>
    private bool isLaunched = false;
    /// <summary>
    /// Set from outside. It exempts the thrower from early hits and its own shield from stopping
    /// the projectile.
    /// </summary>
    [HideInInspector] public GameObject launcherObject; 
    
    // Homing & Collision
    private List<string> homingTargetTags = new List<string>(); 
    /// <summary>
    /// Seconds after launch during which touching the launcher is ignored.
    /// </summary>
    private float launchIgnoreTime = 0.1f; 
    private float launchTime;
    
    //Energy & Stun Stats
    [Header("Throw Object Type & Stats")]
    public ThrowableType objectType;
    
    // Nilai di sini akan ditimpa oleh SetupStatsByType() di Awake()
    [Range(0f, 1f)] public float energyPenaltyPercentage = 0.2f; 
    /// <summary>
    /// Seconds of stun applied on a hit, where 0 means no stun.
    /// </summary>
    public float immobilizationDuration = 0f; 
    
    [Header("Homing Mechanics")]
    public float homingSpeed = 35f; 
    public float searchRadius = 60f; 
    
    [Header("Object Settings")]
    public float lifetime = 5f;
    
    private Transform targetTransform; 

    void Awake()
    {
        rb = GetComponent<Rigidbody>();
        // Without a Rigidbody the component disables itself, so Update never runs.
        if (rb == null) { enabled = false; return; }
        rb.useGravity = false;
        // Stays kinematic until launched, so physics does not move the held item.
        rb.isKinematic = true; 
        
        // Panggil fungsi untuk mengatur stat awal berdasarkan enum
        SetupStatsByType(); 
    }
    
    void Update()
    {
        if (!isLaunched) return;
        // A missing or destroyed target makes Update search again on every frame until one is
        // found.
        if (targetTransform == null) { FindClosestTarget(); }
        if (targetTransform != null) { MoveTowardsTarget(); }
    }
    
    /// <summary>
    /// Overwrites the inspector values for Fruit, Rock and Goat, so editing those fields has no
    /// effect for these types. Any other type keeps its inspector values.
    /// </summary>
    private void SetupStatsByType()
    {
        // Stats untuk Fruit 
        if (objectType == ThrowableType.Fruit)
        {
            energyPenaltyPercentage = 0.2f; // 20% Energy Penalty
            immobilizationDuration = 0f;    // Tidak ada stun
            homingSpeed = 50f;
            searchRadius = 60f;
        }
        // Stats untuk Rock 
        else if (objectType == ThrowableType.Rock)
        {
            energyPenaltyPercentage = 0.4f; // 40% Energy Penalty
            immobilizationDuration = 2f;    // 2 detik Stun
            homingSpeed = 75f; 
            searchRadius = 80f;
        }
        // Stats untuk Goat 
        else if (objectType == ThrowableType.Goat)
        {
            energyPenaltyPercentage = 0.75f; // 75% Energy Penalty
            immobilizationDuration = 4f;    // 4 detik Stun
            homingSpeed = 100f; 
            searchRadius = 100f;
        }
    }

    void FindClosestTarget()
    {
        // With no tags there is nothing to seek, and the object keeps its launch velocity.
        if (homingTargetTags == null || homingTargetTags.Count == 0)
        {
            return; 
        }
        
        List<GameObject> allCandidates = new List<GameObject>();

        foreach (string tag in homingTargetTags)
        {
            allCandidates.AddRange(GameObject.FindGameObjectsWithTag(tag));
        }
        
        GameObject closestTarget = null;
        // Comparing squared distances avoids a square root. Starting at the squared radius (3600
        // for 60) means only candidates strictly inside searchRadius can win.
        float closestDistanceSqr = searchRadius * searchRadius;

        foreach (GameObject targetObject in allCandidates)
        {
            // Skips destroyed entries and the projectile itself, in case it carries a sought tag.
            if (targetObject == null || targetObject.gameObject == this.gameObject) continue;

            float distanceSqr = (targetObject.transform.position - transform.position).sqrMagnitude;
            
            if (distanceSqr < closestDistanceSqr)
            {
                closestDistanceSqr = distanceSqr;
                closestTarget = targetObject;
            }
        }
        
        if (closestTarget != null)
        {
            targetTransform = closestTarget.transform;
        }
    }
    
    void MoveTowardsTarget()
    {
        if (targetTransform == null) return;

        Vector3 directionToTarget = (targetTransform.position - transform.position).normalized;
        
        // Velocity is replaced every frame. Once a target is found, the launch velocity stops
        // mattering and the path turns straight toward the target at homingSpeed.
        rb.velocity = directionToTarget * homingSpeed;
        transform.rotation = Quaternion.LookRotation(directionToTarget);
    }
    
    public void Launch(Vector3 initialVelocity, List<string> tagsToSeek) 
    {
        if (rb == null) return;
        rb.isKinematic = false; 
        rb.velocity = initialVelocity;
        isLaunched = true;
        launchTime = Time.time;
        
        // Assigning a List keeps the caller's reference, so later changes the caller makes to that
        // list are seen here.
        this.homingTargetTags = tagsToSeek;
        
        // Searching at once lets homing start on the first frame after launch.
        FindClosestTarget(); 
        // Schedules destruction after lifetime seconds, whether or not anything is hit.
        Destroy(gameObject, lifetime);
    }
    
    void OnTriggerEnter(Collider other)
    {
        if (!isLaunched) return;

        GameObject hitObject = other.gameObject;
        
        // Abaikan tabrakan dengan pelempar dalam waktu singkat setelah diluncurkan
        if (hitObject == launcherObject && Time.time < launchTime + launchIgnoreTime)
        {
            // Only the launcher is exempt, and only for launchIgnoreTime seconds.
            return;
        }

        // =================================================================
        // 1. CEK INTERAKSI SHIELD MUSUH
        // =================================================================
        if (hitObject.CompareTag("ShieldVisual")) 
        {
            // Pengecualian: Jika item yang menabrak adalah shield PEMAIN, item diabaikan.
            if (hitObject.transform.parent != null && hitObject.transform.parent.gameObject == launcherObject)
            {
                // A shield parented to the thrower is ignored, so a projectile thrown from inside
                // its own shield carries on.
                return; 
            }

            Debug.Log($"Throwable {objectType} dihancurkan setelah menabrak Shield Visual MUSUH!");
            // Any other shield destroys the projectile before any energy or stun effect is
            // applied.
            Destroy(gameObject); 
            return;       
        }


        if (homingTargetTags.Contains(hitObject.tag))
        {
            // Destroy takes effect only at the end of the frame, so clearing this first makes
            // further trigger contacts in the same frame do nothing.
            isLaunched = false;

            // --- 1. Konsumsi Energi (Penalty) ---
            EnergySystem energySystem = hitObject.GetComponent<EnergySystem>();
            if (energySystem == null)
            {
                // Falls back to the parent, so a hit on a child collider of a boat still finds its
                // energy.
                energySystem = hitObject.GetComponentInParent<EnergySystem>();
            }
            
            if (energySystem != null)
            {
                // The penalty scales with the target's maximum. With MaxEnergy 100, a Rock's 0.4
                // removes 40.
                float powerBarReduction = energySystem.MaxEnergy * energyPenaltyPercentage;
                energySystem.TakeDamage(powerBarReduction); 
                Debug.Log($"Target {hitObject.name} terkena {objectType}. Energy -{powerBarReduction}!");
            }
            
            //Logika Stun (Hanya diterapkan jika durasi > 0)
            if (immobilizationDuration > 0)
            {
                // The tag decides the stun path: players go through BoatController, enemies
                // through EnemyAIController. A hit tag that is neither gets no stun.
                if (hitObject.CompareTag("Player"))
                {
                    BoatController targetBoat = hitObject.GetComponent<BoatController>();
                    if (targetBoat == null) targetBoat = hitObject.GetComponentInParent<BoatController>();
                    if (targetBoat != null)
                    {
                        targetBoat.StunBoat(immobilizationDuration); 
                        Debug.Log($"Pemain distun selama {immobilizationDuration} detik.");
                    }
                }
                else if (hitObject.CompareTag("Enemy") || hitObject.CompareTag("EnemyAI"))
                {
                    EnemyAIController aiController = hitObject.GetComponent<EnemyAIController>();
                    if (aiController == null) aiController = hitObject.GetComponentInParent<EnemyAIController>();
                    if (aiController != null)
                    {
                        aiController.StunBoat(immobilizationDuration); 
                        Debug.Log($"Target {hitObject.name} distun selama {immobilizationDuration} detik.");
                    }
                }
            }
            
            Destroy(gameObject);
        }
        else if (other.gameObject.layer != LayerMask.NameToLayer("Water"))
        {
            // A collider that is not a target ends the projectile, except on the Water layer,
            // which it passes through.
            Destroy(gameObject); 
        }
    }
}
