using System.Linq;
using UnityEngine;

/// <summary>
/// Pengontrol AI utama yang menangani pergerakan otomatis, logika energi, penggunaan skill,
/// dan koordinasi Shield tanpa skrip kontrol pemain.
/// </summary>
public class EnemyAIController : MonoBehaviour
{
    /// <summary>
    /// Movement, rotation and forward speed are driven directly through the transform each frame;
    /// the Rigidbody is only used for collision pushes and to zero velocity.
    /// </summary>
    private ProgressGameplayStartFinish gameManager;
    private EnemyShieldActivator shieldActivator;
    private AI_TargetingSystem targetingSystem;
    private Rigidbody rb;

    [Header("Physics & Recovery")]
    [Tooltip("Gaya dorong saat terjadi tabrakan. Hanya berfungsi jika Rigidbody NON-KINEMATIC.")]
    public float collisionImpactForce = 50f;
    [Tooltip("Durasi (detik) perahu AI akan memaksa kembali ke jalur setelah tabrakan.")]
    public float recoveryDuration = 0.5f;

    // Timer dan flag internal untuk pemulihan jalur setelah tabrakan
    private float recoveryTimer;
    private bool isRecovering;

    // Status dan Timer Stun
    private bool isStunned;
    private float stunTimer;
    [Header("Visual Effects")]
    public GameObject stunVisualPrefab; // Prefab visual untuk efek stun (misal: ikon bintang, retakan)
    private GameObject activeStunVisual; // Instance visual stun yang aktif (untuk dihancurkan)

    [Header("Internal Energy & Skill")]
    // --- DYNAMICS SYSTEM (INTERNAL) ---
    private const float MAX_ENERGY = 100f; // MAX: 100
    /// <summary>
    /// Energy runs from 0 to MAX_ENERGY; boosting drains it and regeneration happens only while not
    /// boosting.
    /// </summary>
    private float currentEnergy = 50f;
    public float baseRegenRate = 1f;
    public float maxBoostDuration = 4f;
    private bool isBoosting;
    private float energyConsumptionRate;
    public float skillCooldownDuration = 15f;
    private float currentSkillCooldown;

    [Header("AI Shield Logic")]
    public float shieldDuration = 5f;
    public float shieldCooldown = 30f;
    [Range(0f, 1f)]
    public float shieldActivationThreshold = 0.3f; // Aktifkan perisai jika energi di bawah 30%
    private float currentShieldCooldown;
    /// <summary>
    /// Decreases by one per shield use and is refilled through AddShieldCharge.
    /// </summary>
    public int currentShieldCharges; // Variabel charge shield AI

    [Header("Movement Settings")]
    public float maxForwardSpeed = 10f; // Kecepatan normal
    public float maxBoostSpeed = 25f;   // Kecepatan saat boost aktif
    public float rotationSpeed = 60f;
    public float steeringSensitivity = 5f;

    [Header("AI Targets")]
    private Transform endPointTarget;
    private Transform playerBoat;

    private Quaternion yawRotation;
    private float horizontalInput;
    private float combinedInputMagnitude = 1f;

    [Header("Finish Line Settings")]
    public float finishDistanceThreshold = 5f;
    public bool hasFinished { get; private set; }

    [Header("AI Skill Logic")]
    public float minEnergyToBoost = 80f;
    public float boostProximityToEndPoint = 50f;
    public float boostProximityToPlayer = 20f;

    [Header("Animation Settings")]
    public Animator boatAnimator;
    public Animator[] rightPaddlerAnimators;
    public Animator[] leftPaddlerAnimators;

    // ====================================================================
    // FUNGSI UNITY LIFECYCLE
    // ====================================================================

    void Start()
    {
        gameManager = FindObjectOfType<ProgressGameplayStartFinish>();
        rb = GetComponent<Rigidbody>();

        shieldActivator = GetComponent<EnemyShieldActivator>();
        targetingSystem = GetComponent<AI_TargetingSystem>();

        if (gameManager == null)
        {
            Debug.LogError("[EnemyAIController] ProgressGameplayStartFinish Manager tidak ditemukan di scene!");
        }
        if (rb == null)
        {
            Debug.LogWarning("[EnemyAIController] Rigidbody tidak ditemukan. Tabrakan tidak akan mendorong perahu.");
        }
        
        // Penanganan Error Shield Activator
        if (shieldActivator == null)
        {
            Debug.LogWarning("[EnemyAIController] EnemyShieldActivator TIDAK ditemukan di objek ini. Skill shield dinonaktifkan.");
        }

        if (targetingSystem == null)
        {
            Debug.LogError("[EnemyAIController] AI_TargetingSystem TIDAK ditemukan! AI akan diam.");
            enabled = false;
            // Steering reads targetingSystem every frame without a null check, so the controller
            // disables itself when that component is missing.
            return;
        }
        
        // Drains a full bar over maxBoostDuration: 100 / 4 = 25 energy per second.
        energyConsumptionRate = MAX_ENERGY / maxBoostDuration;
        currentEnergy = 50f; // INISIALISASI: 50
        // yawRotation holds the intended heading and is written back to the transform each
        // LateUpdate.
        yawRotation = transform.rotation;
        
        FindTargetsAndPlayer();
        SetupAnimatorsAutomatically();
    }
    
    private void FindTargetsAndPlayer()
    {
        // --- Mencari EndPoint menggunakan Tag ---
        GameObject endPointObject = GameObject.FindWithTag("EndPoint");
        if (endPointObject != null)
        {
            endPointTarget = endPointObject.transform;
        }
        else
        {
            Debug.LogError("Objek dengan Tag 'EndPoint' tidak ditemukan.");
        }
        
        // --- Mencari Player menggunakan Tag ---
        GameObject playerObject = GameObject.FindWithTag("Player");
        if (playerObject != null)
        {
            playerBoat = playerObject.transform;
        }
    }
    
    private void SetupAnimatorsAutomatically()
    {
        Transform rightGroup = transform.Find("Pendayung Kanan");
        if (rightGroup != null)
        {
            rightPaddlerAnimators = rightGroup.GetComponentsInChildren<Animator>(true).Where(anim => anim != null).ToArray();
        }
        
        Transform leftGroup = transform.Find("Pendayung Kiri");
        if (leftGroup != null)
        {
            leftPaddlerAnimators = leftGroup.GetComponentsInChildren<Animator>(true).Where(anim => anim != null).ToArray();
        }
        
        if (boatAnimator == null)
        {
            Transform boatChild = transform.Find("Perahu");
            if (boatChild != null)
            {
                boatAnimator = boatChild.GetComponent<Animator>();
            }
        }
        
        if (rightPaddlerAnimators != null && boatAnimator != null)
        {
            // GetComponentsInChildren also returns a matching component on the group itself, so
            // the boat Animator is removed from the paddler lists so paddler flags never overwrite
            // it.
            rightPaddlerAnimators = rightPaddlerAnimators.Where(anim => anim != boatAnimator).ToArray();
        }
        if (leftPaddlerAnimators != null && boatAnimator != null)
        {
            leftPaddlerAnimators = leftPaddlerAnimators.Where(anim => anim != boatAnimator).ToArray();
        }
    }
    
    void Update()
    {
        if (gameManager != null && gameManager.isGameActive && !hasFinished)
        {
            // Blok FinishGame: Periksa apakah sudah mencapai EndPoint
            CheckFinishCondition();
            // ForceStopMovement may have run inside CheckFinishCondition, so the rest of the frame
            // is skipped.
            if (hasFinished) return;

            // ----------------------------------------------------
            // LOGIKA STUN: PENENTUAN DURASI STUN DAN NONAKTIFASI VISUAL
            // ----------------------------------------------------
            if (isStunned)
            {
                stunTimer -= Time.deltaTime;
                if (stunTimer <= 0f)
                {
                    // Pemulihan dari STUN
                    isStunned = false;

                    // Hancurkan Visual Stun
                    if (activeStunVisual != null)
                    {
                        Destroy(activeStunVisual);
                        activeStunVisual = null;
                    }
                }

                // Saat stun: Matikan semua input dan boost
                horizontalInput = 0f;
                combinedInputMagnitude = 0f;
                isBoosting = false;
                // Recovery is cancelled so that it does not resume after the stun wears off.
                isRecovering = false; // Batalkan proses pemulihan jalur
                SetAnimationConditions(); // Memaksa animasi IDLE
                // Energy, shield cooldown and skill cooldown are all frozen while stunned, because
                // those handlers are skipped.
                return; // Hentikan semua logika lain
            }
            // ----------------------------------------------------

            // --- LOGIKA RECOVERY LOOP (ADAPTIF) ---
            if (isRecovering)
            {
                recoveryTimer -= Time.deltaTime;
                if (recoveryTimer <= 0f)
                {
                    isRecovering = false; // Pemulihan selesai
                }
            }

            HandleEnergyAndSkill();
            HandleShieldCooldownAndDecision();
            DetermineSteeringInput(); // AI menentukan HorizontalInput (dan forcing jika isRecovering)
            CalculateYaw();
        }
        else
        {
            // AI berhenti jika game tidak aktif
            horizontalInput = 0f;
            combinedInputMagnitude = 0f;
            isBoosting = false;
            if (rb != null)
            {
                // Keeps physics from drifting the boat while the race is not running.
                rb.velocity = Vector3.zero;
                rb.angularVelocity = Vector3.zero;
            }
        }
        
        SetAnimationConditions();
    }
    
    void LateUpdate()
    {
        // LateUpdate berjalan SETELAH Update() dan FixedUpdate() selesai.
        // Kita memindahkan Rotasi ke sini untuk mengesampingkan logika Physics.
        if (gameManager != null && gameManager.isGameActive && !hasFinished && !isStunned)
        {
            // Runs after physics so the yaw set by the AI overrides any rotation the Rigidbody
            // applied this frame.
            ApplyYawOverride();
            HandleForwardMovement();
        }
    }
    
    /// <summary>
    /// Memaksa EnemyAIController berhenti dan menonaktifkan animasi (dipanggil oleh Manager).
    /// </summary>
    public void ForceStopMovement()
    {
        if (hasFinished) return;

            // Also stops the Update and LateUpdate logic, since both check hasFinished.
            hasFinished = true;
            
            // Matikan semua input
            horizontalInput = 0f;
            combinedInputMagnitude = 0f;
            isBoosting = false;
            
            // Hentikan Rigidbody
            if (rb != null)
            {
                rb.velocity = Vector3.zero;
                rb.angularVelocity = Vector3.zero;
            }
            
            // Matikan Shield secara paksa
            if (shieldActivator != null && shieldActivator.IsShieldActive)
            {
                shieldActivator.DeactivateShield();
            }

        // Panggil animasi IDLE secara manual
        SetAnimationConditions();
        
        Debug.Log($"[EnemyAIController] {gameObject.name} dipaksa berhenti oleh Manager.");
    }
    
    /// <summary>
    /// Memeriksa apakah AI sudah cukup dekat dengan EndPoint (untuk Fallback FinishGame).
    /// </summary>
    private void CheckFinishCondition()
    {
        // Untuk kasus AI, pengecekan akhir balapan bisa dilakukan di sini agar cepat.
        if (hasFinished) return;
        
        if (endPointTarget != null)
        {
            // The EndPoint height is replaced by the boat's own, so only horizontal distance
            // counts toward finishing.
            Vector3 aiPosition = transform.position;
            Vector3 endPointPosition = new Vector3(endPointTarget.position.x, aiPosition.y, endPointTarget.position.z);
            
            if (Vector3.Distance(aiPosition, endPointPosition) <= finishDistanceThreshold)
            {
                ForceStopMovement();
            }
        }
    }

    // ====================================================================
    // LOGIKA ENERGI DAN SKILL (INTERNAL)
    // ====================================================================

    private void HandleEnergyAndSkill()
    {
        // Regenerasi Energi
        if (!isBoosting)
        {
            if (currentEnergy < MAX_ENERGY)
            {
                currentEnergy += baseRegenRate * Time.deltaTime;
                currentEnergy = Mathf.Min(currentEnergy, MAX_ENERGY);
            }
        }
        else
        {
            // Konsumsi Energi
            currentEnergy -= energyConsumptionRate * Time.deltaTime;
            // Clamped at zero so the boost ends exactly when energy runs out and energy never goes
            // negative.
            currentEnergy = Mathf.Max(currentEnergy, 0);

            if (currentEnergy <= 0)
            {
                isBoosting = false;
            }
        }

        // Cooldown Skill
        if (currentSkillCooldown > 0)
        {
            currentSkillCooldown -= Time.deltaTime;
            currentSkillCooldown = Mathf.Max(currentSkillCooldown, 0);
        }

        // Keputusan Aktivasi Skill
        HandleAISkillDecision();
    }

    private void ActivateBooster()
    {
        if (!isBoosting && currentEnergy > 0 && currentSkillCooldown <= 0)
        {
            isBoosting = true;
            // The cooldown starts when the boost starts, so with the defaults of a 4 s full drain
            // and a 15 s cooldown a new boost is at least 15 s after the last.
            currentSkillCooldown = skillCooldownDuration;
        }
    }

    /// <summary>
    /// Logika AI untuk menentukan kapan mengaktifkan Booster (skill utama).
    /// </summary>
    private void HandleAISkillDecision()
    {
        // --- KONDISI TIDAK DAPAT MENGAKTIFKAN BOOSTER ---
        if (isBoosting || currentSkillCooldown > 0)
        {
            return;
        }

        if (currentEnergy < minEnergyToBoost)
        {
            return;
        }

        // --- KONDISI DAPAT MENGAKTIFKAN BOOSTER ---
        bool shouldActivate = false;

        // 1. Jarak ke EndPoint
        if (endPointTarget != null)
        {
            float distanceToEndPoint = Vector3.Distance(transform.position, endPointTarget.position);
            
            // Boosts on the final stretch, but not inside the finish radius where the race is
            // already ending.
            if (distanceToEndPoint > finishDistanceThreshold && distanceToEndPoint < boostProximityToEndPoint)
            {
                shouldActivate = true;
            }
        }

        // 2. Jarak ke Player
        if (playerBoat != null)
        {
            // Assumes the track runs along world +Z, so "ahead" and the gap are measured on Z
            // only.
            bool playerIsAhead = playerBoat.position.z > transform.position.z;
            float distanceToPlayerZ = Mathf.Abs(playerBoat.position.z - transform.position.z);

            // Kondisi Kejar Ketertinggalan: Player di depan DAN jaraknya jauh
            if (playerIsAhead && distanceToPlayerZ > boostProximityToPlayer)
            {
                shouldActivate = true;
            }
        }
        
        if (shouldActivate)
        {
            ActivateBooster();
        }
    }

    // ====================================================================
    // LOGIKA STUN
    // ====================================================================

    /// <summary>
    /// Mengaktifkan efek stun pada AI, menghentikan pergerakan dan skill.
    /// </summary>
    public void StunBoat(float duration)
    {
        // A stun that arrives while already stunned is ignored and does not extend the timer.
        if (isStunned) return; // Jangan tumpuk stun

        // 1. Hentikan Pergerakan Rigidbody
        if (rb != null)
        {
            rb.velocity = Vector3.zero;
            rb.angularVelocity = Vector3.zero;
        }

        // 2. Tampilkan Visual Stun
        if (stunVisualPrefab != null)
        {
            // Instansiasi visual stun, jadikan anak dari perahu utama
            activeStunVisual = Instantiate(stunVisualPrefab, transform.position, Quaternion.identity, transform);
            
            // Forces the visual onto the boat's origin after it has been parented.
            activeStunVisual.transform.localPosition = Vector3.zero; 
        }
        
        // 3. Atur Status dan Timer
        isStunned = true;
        stunTimer = duration;
        // Energy spent on an interrupted boost is not refunded, and the skill cooldown keeps
        // running.
        isBoosting = false; // Hentikan boost yang mungkin aktif

        Debug.Log($"Musuh distun selama {duration} detik!");
    }

    // ====================================================================
    // LOGIKA SHIELD (CHARGE CYCLE)
    // ====================================================================

    private void HandleShieldCooldownAndDecision()
    {
        if (shieldActivator == null) return;
        
        // 1. Cooldown
        if (currentShieldCooldown > 0)
        {
            currentShieldCooldown -= Time.deltaTime;
            currentShieldCooldown = Mathf.Max(currentShieldCooldown, 0);
        }
        
        // 2. Keputusan: Hanya jika Shield Mati DAN Cooldown 0 DAN Charge > 0
        if (shieldActivator.IsShieldActive || currentShieldCooldown > 0 || currentShieldCharges <= 0)
        {
            return;
        }

        // 3. Kondisi Aktivasi: Gunakan shield hanya jika terancam
        bool shouldActivate = false;
        
        // Gunakan shield hanya jika ENERGI KRITIS (di bawah threshold)
        if (currentEnergy <= MAX_ENERGY * shieldActivationThreshold)
        {
            shouldActivate = true;
        }

        if (shouldActivate)
        {
            ActivateShield();
        }
    }

    private void ActivateShield()
    {
        if (shieldActivator != null && !shieldActivator.IsShieldActive)
        {
            // A charge is only consumed when the activator accepts the call, that is while no
            // shield is active.
            currentShieldCharges--; // KONSUMSI SHIELD CHARGE
            shieldActivator.ActivateShield(shieldDuration);
            currentShieldCooldown = shieldCooldown;
            Debug.Log($"AI {gameObject.name} mengaktifkan Shield! Sisa Charge: {currentShieldCharges}");
        }
    }
    
    /// <summary>
    /// Metode publik untuk menerima Shield Charge dari sistem item.
    /// </summary>
    public void AddShieldCharge(int amount)
    {
        // Any amount is added as given, including a negative one.
        currentShieldCharges += amount;
        Debug.Log($"[EnemyAIController] Shield Charge AI ditambah. Total: {currentShieldCharges}");
    }

    // ====================================================================
    // LOGIKA PERGERAKAN TARGET TUNGGAL
    // ====================================================================

    /// <summary>
    /// Menentukan input kemudi (horizontalInput) berdasarkan target saat ini dari System.
    /// </summary>
    private void DetermineSteeringInput()
    {
        horizontalInput = 0f;
        
        // Target diambil dari AI_TargetingSystem
        Transform currentTarget = targetingSystem.CurrentTarget;

        if (currentTarget != null)
        {
            Vector3 directionToTarget = (currentTarget.position - transform.position).normalized;

            if (isRecovering) 
            {
                Quaternion lookRotation = Quaternion.LookRotation(new Vector3(directionToTarget.x, 0f, directionToTarget.z));
                yawRotation = Quaternion.RotateTowards(yawRotation, lookRotation, 360f * Time.deltaTime);
                horizontalInput = 0f; // Horizontal Input 0f agar animasi pendayung tetap maju
                combinedInputMagnitude = 1f; 
                return;
            }

            // Normal Targeting Logic
            float angle = Vector3.SignedAngle(transform.forward, directionToTarget, Vector3.up);

            // The dead zone around straight ahead stops the boat from oscillating left and right
            // every frame.
            if (Mathf.Abs(angle) > steeringSensitivity)
            {
                horizontalInput = (angle > 0) ? 1f : -1f;
            }
        }
        // The boat always moves forward at full input, whether or not there is a target.
        combinedInputMagnitude = 1f;
    }

    private void CalculateYaw()
    {
        if (Mathf.Abs(horizontalInput) > 0.01f)
        {
            float rotationAmount = horizontalInput * rotationSpeed * Time.deltaTime;
            yawRotation *= Quaternion.Euler(Vector3.up * rotationAmount);
        }
    }

    private void ApplyYawOverride()
    {
        // Keeps the current tilt as the up vector so that only yaw is replaced.
        Vector3 currentGravityUp = transform.rotation * Vector3.up; 
        Quaternion targetRotation = Quaternion.LookRotation(yawRotation * Vector3.forward, currentGravityUp);
        transform.rotation = targetRotation;
    }

    /// <summary>
    /// Menerapkan gerakan maju perahu AI, menggunakan kecepatan dinamis
    /// (maxForwardSpeed saat normal, maxBoostSpeed saat Booster aktif).
    /// </summary>
    private void HandleForwardMovement()
    {
        // Logika Pemulihan/Steering sudah ditangani di DetermineSteeringInput
        float currentSpeed = 0f;
        if (combinedInputMagnitude > 0)
        {
            currentSpeed = (isBoosting ? maxBoostSpeed : maxForwardSpeed) * combinedInputMagnitude;
        }

        if (currentSpeed < 0.01f) return; 

        // Simpan ketinggian Y yang diatur oleh Rigidbody
        float currentHeight = transform.position.y; 
        
        // Gerakkan AI
        transform.Translate(Vector3.forward * currentSpeed * Time.deltaTime, Space.Self);

        // Terapkan kembali ketinggian Y yang disimpan
        transform.position = new Vector3(
            transform.position.x, 
            currentHeight, 
            transform.position.z
        );
    }

    // ====================================================================
    // LOGIKA ANIMASI
    // ====================================================================

    private void SetAnimationConditions()
    {
        // 1. Tentukan status Idle: Dipaksa Idle saat Stun, sudah finish, ATAU game tidak aktif
        if (isStunned || hasFinished || (gameManager != null && !gameManager.isGameActive))
        {
            // Dipaksa IDLE
            SetPaddlerAnimation(rightPaddlerAnimators, false, false, true);
            SetPaddlerAnimation(leftPaddlerAnimators, false, false, true);
            
            if (boatAnimator != null)
            {
                boatAnimator.SetBool("IsIdle", true);
                boatAnimator.SetBool("IsPaddling", false);
                boatAnimator.SetBool("IsPaddlingFast", false);
            }
            return;
        }
        
        // Jika game aktif dan TIDAK di-stun, tentukan animasi berdasarkan logika AI normal
        
        float currentSpeed = isBoosting ? maxBoostSpeed : maxForwardSpeed * combinedInputMagnitude;
        
        bool boostingNow = isBoosting; 
        bool isMoving = currentSpeed > 0.01f;
        bool currentIsIdle = !isMoving; 
        bool currentIsPaddling = !boostingNow;

        // Perahu
        if (boatAnimator != null)
        {
            boatAnimator.SetBool("IsIdle", currentIsIdle); 
            boatAnimator.SetBool("IsPaddling", currentIsPaddling);
            boatAnimator.SetBool("IsPaddlingFast", boostingNow);
        }

        // --- LOGIKA PENDAYUNG (INPUT VISUAL DUMMY) ---
        bool visualRight = false;
        bool visualLeft = false;

        if (currentSpeed < 0.01f) 
        {
            visualRight = false;
            visualLeft = false;
        }
        else if (isBoosting || Mathf.Abs(horizontalInput) < 0.01f)
        {
            visualRight = true;
            visualLeft = true;
        }
        else if (horizontalInput > 0.01f) 
        {
            visualRight = false;
            visualLeft = true;
        }
        else 
        {
            visualRight = true;
            visualLeft = false;
        }

        bool finalRightNormal = visualRight && currentIsPaddling;
        bool finalRightFast = visualRight && boostingNow;
        bool finalRightIdle = !visualRight || currentIsIdle;

        bool finalLeftNormal = visualLeft && currentIsPaddling;
        bool finalLeftFast = visualLeft && boostingNow;
        bool finalLeftIdle = !visualLeft || currentIsIdle;

        SetPaddlerAnimation(rightPaddlerAnimators, finalRightNormal, finalRightFast, finalRightIdle);
        SetPaddlerAnimation(leftPaddlerAnimators, finalLeftNormal, finalLeftFast, finalLeftIdle);
    }

    private void SetPaddlerAnimation(Animator[] animators, bool normal, bool fast, bool idle)
    {
        if (animators == null) return;
        
        foreach (var anim in animators)
        {
            if (anim != null)
            {
                anim.SetBool("IsIdle", idle);
                anim.SetBool("IsPaddling", normal);
                anim.SetBool("IsPaddlingFast", fast);
            }
        }
    }
        

    // Tabrakan hanya mendorong Rigidbody dan memberikan pemulihan tunggal
    void OnCollisionEnter(Collision collision)
    {
        if (gameManager != null && gameManager.isGameActive && !hasFinished)
        {
            // Deteksi tabrakan dengan objek yang bukan bagian dari dirinya sendiri
            if (collision.gameObject.CompareTag("Player") || collision.gameObject.CompareTag("Enemy"))
            {
                // Jika sedang distun, abaikan gaya dorong dan pemulihan jalur.
                if (isStunned) return; 
                    
                // Dorongan Fisika
                if (rb != null)
                {
                    // The push points away from the other object's pivot, with the height
                    // difference kept.
                    Vector3 impactDirection = transform.position - collision.transform.position;
                    impactDirection.Normalize();
                    
                    rb.AddForce(impactDirection * collisionImpactForce, ForceMode.Impulse);
                }
                    
                // --- LOGIKA PEMULIHAN ADAPTIF (AKTIVASI TUNGGAL) ---
                isRecovering = true;
                recoveryTimer = recoveryDuration; // Atur timer sekali jalan
                    
                // Reset arah Yaw segera (snap ke target)
                if (endPointTarget != null)
                {
                    // On collision the heading snaps to the EndPoint even when the current target
                    // is a box; recovery then turns toward the current target.
                    Vector3 directionToEnd = (endPointTarget.position - transform.position).normalized;
                    directionToEnd.y = 0f; // yaw only
                    yawRotation = Quaternion.LookRotation(directionToEnd);
                    transform.rotation = yawRotation; 
                }
                    
                Debug.Log($"Tabrakan, AI {gameObject.name} memasuki mode Recovery selama {recoveryDuration}s.");
                }
            }
        }
        
    public void SetEnergy(float value)
    {
        // Only the upper bound is clamped; a negative value is stored as given.
        currentEnergy = Mathf.Min(value, MAX_ENERGY);
        Debug.Log($"[EnemyAIController] Energi diset ke: {currentEnergy}");
    }
}
