/*
 * Runs one player boat from keyboard keys and on-screen button flags. Update turns the held keys
 * into a steering value and a 0-or-1 "held" magnitude, then feeds energy regeneration, counts down
 * the stun and quick-click timers, and updates yaw, animator booleans and looping paddle audio.
 * LateUpdate writes that yaw onto the transform and sets the Rigidbody's forward velocity in the
 * same frame. Forward speed is picked by priority: the skill booster first, then a short boost
 * earned by alternating left and right presses quickly, then normal speed. StunBoat, called from
 * outside, freezes the boat, cancels both boosts and silences audio until its timer runs out.
 */
using UnityEngine;
using System.Linq; // Diperlukan untuk fungsi Any(), Where() dan ToArray()

/// <summary>
/// Script pengendali perahu untuk gameplay. Menangani pergerakan, input, integrasi sistem, efek visual, SFX, dan Quick Click Boost.
/// </summary>
public class BoatController : MonoBehaviour
{
    // Referensi ke Game Manager (Terintegrasi)
    private ProgressGameplayStartFinish gameManager;

    // --- Fisika ---
    private Rigidbody rb;
    /// <summary>
    /// Size of the one-off impulse OnCollisionEnter applies along the normalized direction pointing
    /// away from the other object.
    /// </summary>
    [Header("Physics & Collision")]
    [Tooltip("Gaya dorong saat terjadi tabrakan.")]
    public float collisionImpactForce = 50f;

    // --- Animasi & Kontrol (Pendayung & Arah) ---
    [Header("Animation Settings")]
    public Animator boatAnimator;
    /// <summary>
    /// Replaced in Start when a child named "Pendayung Kanan" exists, so any Inspector assignment
    /// is overwritten. This side paddles when only the left input is held.
    /// </summary>
    public Animator[] rightPaddlerAnimators;
    public Animator[] leftPaddlerAnimators;

    // --- Integrasi ---
    [Header("System Integration")]
    private EnergySystem energySystem;
    /// <summary>
    /// Source of isBoosting. While this is null, the booster never counts and StunBoat has no
    /// booster to stop.
    /// </summary>
    private SkillController skillController;

    // --- Kecepatan & Boost ---
    [Header("Movement Settings")]
    public float maxForwardSpeed = 10f;
    
    [Header("Steering Settings")]
    public float rotationSpeed = 90f;

    /// <summary>
    /// Rigidbody speed below which a boat with no boost counts as idle for animation. For example,
    /// a speed of 2 with a threshold of 3 gives IsIdle.
    /// </summary>
    public float normalPaddleThreshold = 3f;
    public float fastPaddleThreshold = 7f;

    [Header("Booster Speed")]
    public float maxBoostSpeed = 25f;

    // Properti untuk memeriksa status Booster
    private bool isBoosting => skillController != null && skillController.IsBoosterActive;

    // --- Quick Click Boost ---
    private bool isQuickClickBoosting = false;
    /// <summary>
    /// Seconds of quick-click boost left. It is set to quickClickBoostDuration on activation and
    /// counts down in Update.
    /// </summary>
    private float quickClickBoostTimer;
    
    // Waktu antara input kiri ke kanan/kanan ke kiri
    private float timeOfLastLeftInput = -1f;
    /// <summary>
    /// -1 means no press is recorded. Since Time.time is never negative, a diff against -1 is at
    /// least 1 second, so it cannot trigger while maxTimeBetweenClicks is below 1.
    /// </summary>
    private float timeOfLastRightInput = -1f;

    [Header("Quick Click Boost")]
    [Tooltip("Multipllier kecepatan saat Quick Click aktif (mis. 1.5f).")]
    public float quickClickSpeedMultiplier = 1.5f;
    
    [Tooltip("Durasi boost Quick Click setelah input cepat berhasil.")]
    public float quickClickBoostDuration = 0.5f;

    /// <summary>
    /// Inclusive bound on the gap between opposite presses. A left press at 2.00 s and a right
    /// press at 2.25 s give 0.25, which is within 0.3, so the boost starts.
    /// </summary>
    [Tooltip("Waktu maksimal antara input kiri dan kanan (atau sebaliknya) untuk memicu Quick Click.")]
    public float maxTimeBetweenClicks = 0.3f;


    // --- Status Stun ---
    [Header("Energy & Collision Penalty")]
    [Tooltip("Jumlah energi yang dikurangi saat bertabrakan dengan perahu lain.")]
    public float collisionEnergyPenalty = 20f;

    // --- Visual Stun ---
    [Header("Visual Effects")]
    [Tooltip("Prefab visual yang akan di-spawn saat terjadi stun.")]
    public GameObject stunVisualPrefab;
    
    // Referensi ke instance visual Stun yang saat ini aktif
    private GameObject activeStunVisual;

    // --- UI VFX INTEGRATION ---
    [Header("Booster VFX UI")]
    [Tooltip("Prefab Canvas UI yang berisi VFX Booster.")]
    public GameObject boosterVFXUIPrefab;

    // Referensi ke instance UI VFX yang saat ini aktif
    private GameObject activeBoosterVFXUI;
    
    // --- SFX PENDAYUNG ---
    [Header("Audio Settings")]
    [Tooltip("Komponen AudioSource pada objek ini.")]
    public AudioSource boatAudioSource;
    [Tooltip("SFX yang akan dimainkan saat mendayung normal.")]
    public AudioClip paddlingSFX;
    [Tooltip("SFX yang akan dimainkan saat mendayung cepat (Booster/Quick Click).")]
    public AudioClip fastPaddlingSFX;
    [Tooltip("Kecepatan minimum (magnitude) agar SFX dayung tetap dipicu meski input dihentikan (nilai ini diabaikan).")]
    public float sfxThresholdSpeed = 1f;
    
    /// <summary>
    /// Tracks whether this script started the loop, so StopPaddlingSFX acts only on audio it began
    /// and HandlePaddlingSFX can skip restarting a clip that is already correct.
    /// </summary>
    private bool isSFXPlaying = false;
    
    // Variabel untuk menyimpan state orientasi murni dari Yaw input
    private Quaternion yawRotation; 

    // Variabel Input & State
    private float horizontalInput; 
    
    // Key Sets untuk Input Agnostik Layout
    private readonly KeyCode[] leftKeys = { KeyCode.A, KeyCode.LeftArrow };
    /// <summary>
    /// Either key in a set counts. The same sets serve both the held check and the new-press check.
    /// </summary>
    private readonly KeyCode[] rightKeys = { KeyCode.D, KeyCode.RightArrow };

    /// <summary>
    /// Held state from the keyboard OR'd with the UI button flags, recomputed every active frame.
    /// </summary>
    private bool isLeftInputActive;
    private bool isRightInputActive;
    /// <summary>
    /// Only ever 0 or 1. It works as an on/off multiplier for forward speed and as the regeneration
    /// input, whatever the axis value is.
    /// </summary>
    private float combinedInputMagnitude;

    // Variabel Input UI
    private bool isUILeftInputActive;
    /// <summary>
    /// Set by the pointer-down and pointer-up handlers, so a button counts as held until its up
    /// event arrives. Update clears these when the game is inactive.
    /// </summary>
    private bool isUIRightInputActive;
    
    // Variabel Stun
    private bool isStunned = false;
    /// <summary>
    /// Seconds of stun left. It only counts down in Update while isStunned is true.
    /// </summary>
    private float stunTimer;

    void Start()
    {
        // The captured heading becomes the only source of yaw. ApplyYawOverride rebuilds rotation
        // from it every frame, so any yaw the physics adds is discarded.
        yawRotation = transform.rotation;
        rb = GetComponent<Rigidbody>();
        
        // If no manager is found, every game-active check is skipped and the boat stays
        // controllable at all times.
        gameManager = FindObjectOfType<ProgressGameplayStartFinish>();
        if (gameManager == null) { Debug.LogError("[BoatController] ProgressGameplayStartFinish Manager tidak ditemukan di scene!"); }
        
        // Runs before any animation call so the arrays are ready by the first Update.
        SetupAnimatorsAutomatically();
        
        // Mendapatkan Sistem
        energySystem = FindObjectOfType<EnergySystem>();
        skillController = FindObjectOfType<SkillController>(); 
        
        if (energySystem == null) { Debug.LogError("EnergySystem tidak ditemukan di scene!"); }
        if (skillController == null) { Debug.LogError("SkillController tidak ditemukan di scene!"); }
        
        if (rb == null) { 
            Debug.LogError("Rigidbody tidak ditemukan! Fisika tabrakan tidak akan berfungsi!");
        }
        
        // --- INISIALISASI AUDIO SOURCE ---
        if (boatAudioSource == null)
        {
            boatAudioSource = GetComponent<AudioSource>();
            if (boatAudioSource == null)
            {
                Debug.LogWarning("[BoatController] AudioSource tidak ditemukan. SFX tidak akan berfungsi.");
            }
        }
    }

    /// <summary>
    /// Collects paddler animators under the named children, including inactive ones, then removes
    /// the boat's own animator. Without that removal, the paddler loop would overwrite the boat
    /// animator's booleans.
    /// </summary>
    private void SetupAnimatorsAutomatically()
    {
        Transform rightPaddlerRoot = transform.Find("Pendayung Kanan");
        if (rightPaddlerRoot != null)
        {
            // GetComponentsInChildren also returns an Animator on the root object itself, not only
            // on its descendants.
            rightPaddlerAnimators = rightPaddlerRoot.GetComponentsInChildren<Animator>(true)
                                        .Where(anim => anim != null)
                                        .ToArray();
        }

        Transform leftPaddlerRoot = transform.Find("Pendayung Kiri");
        if (leftPaddlerRoot != null)
        {
            leftPaddlerAnimators = leftPaddlerRoot.GetComponentsInChildren<Animator>(true)
                                        .Where(anim => anim != null)
                                        .ToArray();
        }

        if (boatAnimator == null)
        {
            Transform boatRoot = transform.Find("Perahu");
            if (boatRoot != null)
            {
                boatAnimator = boatRoot.GetComponent<Animator>();
            }
        }
        
        // Needed when "Perahu" sits under a paddler root or shares an object with it. Otherwise
        // SetPaddlerAnimation would also drive the boat animator with paddler state.
        if (rightPaddlerAnimators != null && boatAnimator != null)
        {
            rightPaddlerAnimators = rightPaddlerAnimators.Where(anim => anim != boatAnimator).ToArray();
        }
        if (leftPaddlerAnimators != null && boatAnimator != null)
        {
            leftPaddlerAnimators = leftPaddlerAnimators.Where(anim => anim != boatAnimator).ToArray();
        }
        
        Debug.Log($"[BoatController] Ditemukan {rightPaddlerAnimators.Length} Pendayung Kanan dan {leftPaddlerAnimators.Length} Pendayung Kiri.");
    }

    void Update()
    {
        // --- 0. KONDISI GAME BERHENTI / FINISH ---
        if (gameManager != null && !gameManager.isGameActive)
        {
            // Also clears the UI flags, so a button still held when the game stopped does not keep
            // pushing once the game is active again.
            horizontalInput = 0f;
            isLeftInputActive = false;
            isRightInputActive = false;
            combinedInputMagnitude = 0f;
            isUILeftInputActive = false;
            isUIRightInputActive = false;
            
            // The inactive branch of SetAnimationConditions sets every animator to idle.
            SetAnimationConditions();
            StopPaddlingSFX(); // Hentikan SFX
            return;
        }
        
        // --- 1. INPUT KELUARGA ---
        float keyboardHorizontalAxisInput = Input.GetAxis("Horizontal");
        
        // GetKey stays true while a key is held. The GetKeyDown checks below fire only in the
        // frame of the press, so holding a key never re-triggers quick-click.
        bool keyboardLeftActive = leftKeys.Any(key => Input.GetKey(key));
        bool keyboardRightActive = rightKeys.Any(key => Input.GetKey(key));
        
        // Deteksi tombol *baru* ditekan (hanya press, bukan hold)
        bool leftKeyDown = leftKeys.Any(key => Input.GetKeyDown(key));
        bool rightKeyDown = rightKeys.Any(key => Input.GetKeyDown(key));

        isLeftInputActive = keyboardLeftActive || isUILeftInputActive;
        isRightInputActive = keyboardRightActive || isUIRightInputActive;

        // --- 2. Logika Input/Arah ---
        if (isLeftInputActive && !isRightInputActive)
        {
            horizontalInput = -1f;
        }
        else if (isRightInputActive && !isLeftInputActive)
        {
            horizontalInput = 1f;
        }
        else
        {
            horizontalInput = keyboardHorizontalAxisInput;
        }
        
        // Holding both sides still gives 1, so the boat moves forward while steering follows the
        // axis.
        combinedInputMagnitude = (isLeftInputActive || isRightInputActive) ? 1f : 0f;
        
        // --- 3. PENGISIAN ENERGI & STUN ---
        if (energySystem != null)
        {
            // While the booster is on, regeneration gets 0. This runs before the stun check, so
            // regeneration continues during a stun.
            float rechargeInput = isBoosting ? 0f : combinedInputMagnitude; 
            energySystem.Regenerate(rechargeInput);
        }

        // The early return skips quick-click, yaw, animation and audio updates. Animator booleans
        // keep the values they had before the stun.
        if (isStunned)
        {
            stunTimer -= Time.deltaTime;
            // The frame the timer expires still returns here, so normal control resumes on the
            // next frame.
            if (stunTimer <= 0)
            {
                isStunned = false;
                
                // Lepaskan/Hancurkan Visual Stun saat Stun Berakhir
                if (activeStunVisual != null)
                {
                    Destroy(activeStunVisual);
                    activeStunVisual = null;
                    Debug.Log("Stun berakhir. Visual dinonaktifkan.");
                }
            }
            // Repeated every stunned frame. After the first call it does nothing, because
            // isSFXPlaying is false by then.
            StopPaddlingSFX(); // Hentikan SFX saat stun
            return; 
        }
        
        // --- 4. Logika Quick Click ---
        if (gameManager != null && gameManager.isGameActive)
        {
            // Only one press is handled per frame, and left wins when both sides go down in the
            // same frame.
            if (leftKeyDown)
            {
                HandleNewInput(true); // Input kiri baru
            }
            else if (rightKeyDown)
            {
                HandleNewInput(false); // Input kanan baru
            }
            
            // Update Quick Click Timer
            if (isQuickClickBoosting)
            {
                quickClickBoostTimer -= Time.deltaTime;
                if (quickClickBoostTimer <= 0)
                {
                    isQuickClickBoosting = false;
                    Debug.Log("[BoatController] Quick Click Boost Selesai.");
                }
            }
        }
        
        // --- 5. Eksekusi Logika ---
        CalculateYaw();
        SetAnimationConditions();
        HandlePaddlingSFX(); // Tangani SFX Dayung
    }
    
    /// <summary>
    /// Runs after every Update, so the input, stun and boost state it reads is already current for
    /// the frame.
    /// </summary>
    void LateUpdate()
    {
        if (gameManager != null && !gameManager.isGameActive) { return; }
        
        ApplyYawOverride();
        HandleForwardMovement();
    }
    
    /// <summary>
    /// Turn in degrees = input × rotationSpeed × deltaTime. For example, 1 × 90 × 0.02 gives 1.8°
    /// per frame. The 0.01 dead zone ignores a small leftover axis value.
    /// </summary>
    void CalculateYaw()
    {
        if (Mathf.Abs(horizontalInput) > 0.01f)
        {
            float turn = horizontalInput * rotationSpeed * Time.deltaTime;
            // Post-multiplying rotates about yawRotation's own up axis.
            yawRotation *= Quaternion.Euler(Vector3.up * turn);
        }
    }

    /// <summary>
    /// Faces the boat along the stored yaw but keeps the current up vector, so tilt from physics is
    /// kept while heading is forced.
    /// </summary>
    void ApplyYawOverride()
    {
        Vector3 currentUp = transform.rotation * Vector3.up; 
        Quaternion finalRotation = Quaternion.LookRotation(yawRotation * Vector3.forward, currentUp);
        transform.rotation = finalRotation;
    }

    void HandleForwardMovement() 
    {
        if (rb == null) return; 
        
        // Zeroing velocity every stunned frame, vertical included, holds the boat in place and
        // cancels any collision impulse.
        if (isStunned || (gameManager != null && !gameManager.isGameActive))
        {
            rb.velocity = Vector3.zero;
            rb.angularVelocity = Vector3.zero; 
            return; 
        }

        // For example, with maxForwardSpeed 10 and multiplier 1.5 the quick-click speed is 15,
        // while the booster uses maxBoostSpeed, 25 by default.
        float targetForwardSpeed = 0f;
        
        if (combinedInputMagnitude > 0f)
        {
            if (isBoosting) // Prioritas 1: Kecepatan Booster Penuh
            {
                targetForwardSpeed = maxBoostSpeed;
            }
            else if (isQuickClickBoosting) // Prioritas 2: Quick Click Boost
            {
                targetForwardSpeed = maxForwardSpeed * quickClickSpeedMultiplier;
            }
            else // Prioritas 3: Kecepatan Normal
            {
                targetForwardSpeed = maxForwardSpeed;
            }
        }
        
        Vector3 forwardMovement = transform.forward * targetForwardSpeed * combinedInputMagnitude;
        // Keeps the Rigidbody's own vertical velocity, so only horizontal motion is driven here.
        forwardMovement.y = rb.velocity.y;
        // Setting velocity directly every frame also overrides the collision impulse on the next
        // LateUpdate while a direction is held; with no direction held the boat drifts.
        if (combinedInputMagnitude > 0f) rb.velocity = forwardMovement;
    }

    /// <summary>
    /// The boat animator gets exactly one true flag: fast if either boost is on, else idle if speed
    /// is below normalPaddleThreshold, else normal. Speed is the Rigidbody's, so a drifting boat
    /// can still show paddling after input stops.
    /// </summary>
    void SetAnimationConditions()
    {
        if (isStunned || (gameManager != null && !gameManager.isGameActive))
        {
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
        
        float currentSpeed = rb != null ? rb.velocity.magnitude : 0f;
        bool isFastSpeed = isBoosting || isQuickClickBoosting; // Termasuk Quick Click
        bool isIdle = !isFastSpeed && currentSpeed < normalPaddleThreshold; 
        bool isPaddlingNormal = !isFastSpeed && !isIdle; 
        
        if (boatAnimator != null)
        {
            boatAnimator.SetBool("IsIdle", isIdle);
            boatAnimator.SetBool("IsPaddling", isPaddlingNormal);
            boatAnimator.SetBool("IsPaddlingFast", isFastSpeed);
        }

        // --- LOGIKA ANIMASI PENDAYUNG ---
        // Pendayung Aktif (Maju/Boost)
        bool rightPaddlerActive = false;
        bool leftPaddlerActive = false;

        // A boost makes both sides paddle even when no input is held.
        if (isBoosting || isQuickClickBoosting)
        {
            rightPaddlerActive = true;
            leftPaddlerActive = true;
        }
        else if (combinedInputMagnitude > 0) 
        {
            // Sides are crossed: the left input drives the right paddlers, which turns the boat
            // left, and the reverse holds for right.
            if (isLeftInputActive && isRightInputActive)
            {
                rightPaddlerActive = true;
                leftPaddlerActive = true;
            }
            else if (isLeftInputActive && !isRightInputActive)
            {
                // Hanya Pendayung Kanan aktif (untuk berbelok kiri)
                rightPaddlerActive = true;
                leftPaddlerActive = false;
            }
            else if (!isLeftInputActive && isRightInputActive)
            {
                // Hanya Pendayung Kiri aktif (untuk berbelok kanan)
                rightPaddlerActive = false;
                leftPaddlerActive = true;
            }
        }

        // A side shows idle when it is inactive or when the whole boat is idle. For example, with
        // right only held and speed 2, the right paddlers get idle true and normal false.
        SetPaddlerAnimation(rightPaddlerAnimators, rightPaddlerActive && isPaddlingNormal, rightPaddlerActive && isFastSpeed, !rightPaddlerActive || isIdle);
        SetPaddlerAnimation(leftPaddlerAnimators, leftPaddlerActive && isPaddlingNormal, leftPaddlerActive && isFastSpeed, !leftPaddlerActive || isIdle);
    }

    void SetPaddlerAnimation(Animator[] animators, bool normal, bool fast, bool idle)
    {
        if (animators == null) return;
        foreach (var animator in animators)
        {
            if (animator != null)
            {
                animator.SetBool("IsIdle", idle);
                animator.SetBool("IsPaddling", normal);
                animator.SetBool("IsPaddlingFast", fast);
            }
        }
    }
    
    // --- LOGIKA SFX PENDAYUNG ---
    void HandlePaddlingSFX()
    {
        if (boatAudioSource == null) return;
        
        // Game Berhenti/Stun: Pastikan SFX mati
        if ((gameManager != null && !gameManager.isGameActive) || isStunned)
        {
            StopPaddlingSFX();
            return;
        }

        // Ada Gerakan (Input dipegang)
        if (combinedInputMagnitude > 0)
        {
            // Either boost selects the fast clip. A change between clips stops and restarts the
            // loop with the new one.
            AudioClip targetClip = (isBoosting || isQuickClickBoosting) ? fastPaddlingSFX : paddlingSFX;
            
            if (targetClip == null) return; // Tidak ada SFX yang di-assign

            // Jika SFX sedang dimainkan DAN klipnya sudah benar, biarkan berjalan
            if (isSFXPlaying && boatAudioSource.clip == targetClip)
            {
                return;
            }

            // Jika SFX tidak dimainkan ATAU harus ganti klip (dari normal ke cepat/sebaliknya)
            if (boatAudioSource.isPlaying)
            {
                boatAudioSource.Stop();
            }
            
            boatAudioSource.clip = targetClip;
            boatAudioSource.loop = true; 
            boatAudioSource.Play();
            isSFXPlaying = true;
        }
        // Tidak ada Gerakan (Input dihentikan)
        else
        {
            StopPaddlingSFX();
        }
    }
    
    // Fungsi terpisah untuk menghentikan SFX
    void StopPaddlingSFX()
    {
        // Clearing the clip makes the next HandlePaddlingSFX call see a mismatch and start the
        // right clip again.
        if (isSFXPlaying && boatAudioSource != null)
        {
            boatAudioSource.Stop();
            boatAudioSource.clip = null;
            isSFXPlaying = false;
        }
    }

    // --- FISIKA TABRAKAN (Kontrol Stun) ---
    
    void OnCollisionEnter(Collision collision)
    {
        if (gameManager != null && !gameManager.isGameActive) return;
        
        // Energy is consumed once per contact start with any of the three tags, not for each frame
        // of contact.
        if (collision.gameObject.CompareTag("Player") || 
            collision.gameObject.CompareTag("Enemy") || 
            collision.gameObject.CompareTag("EnemyAI"))
        {
            if (energySystem != null)
            {
                energySystem.ConsumeEnergy(collisionEnergyPenalty);
                Debug.Log($"Tabrakan terdeteksi! Energi berkurang sebesar {collisionEnergyPenalty}. Energi saat ini: {energySystem.CurrentEnergy}");
            }
            
            if (rb != null)
            {
                // Points from the other object's position to this boat's position. If the two
                // positions coincide, Normalize leaves a zero vector and no push is applied.
                Vector3 impactDirection = transform.position - collision.transform.position;
                impactDirection.Normalize();
                rb.AddForce(impactDirection * collisionImpactForce, ForceMode.Impulse);
            }
        }
    }

    public void StunBoat(float duration)
    {
        // A stun already in progress is neither extended nor restarted. For example, a 2 s stun
        // hit by a 3 s stun after 1 s still ends at 2 s.
        if (isStunned) return; 
        
        // 1. Hentikan Fisika
        if (rb != null)
        {
            rb.velocity = Vector3.zero;
            rb.angularVelocity = Vector3.zero; 
        }
        
        // 2. Spawn dan Aktifkan Visual Stun via Prefab
        if (stunVisualPrefab != null)
        {
            // Targetkan spawn di posisi perahu, gunakan transform.position
            activeStunVisual = Instantiate(stunVisualPrefab, transform.position, Quaternion.identity, transform);
            // Set posisi lokal ke (0,0,0) agar tepat di posisi perahu
            activeStunVisual.transform.localPosition = Vector3.zero; 
            Debug.Log($"Visual Stun '{stunVisualPrefab.name}' diaktifkan.");
        }
        
        // 3. Aktifkan Status Stun
        isStunned = true;
        // A duration of zero or less ends the stun on the next Update.
        stunTimer = duration; 
        
        // 4. Hentikan Sistem Lain
        if (skillController != null && skillController.IsBoosterActive)
        {
            skillController.StopBooster(); 
        }
        // Reset Quick Click jika aktif
        isQuickClickBoosting = false;
        // Clearing the timer here means the boost cannot resume after the stun ends.
        quickClickBoostTimer = 0f;
        StopPaddlingSFX(); // Hentikan SFX saat stun
        
        Debug.Log($"Pemain distun selama {duration} detik! Perahu dibekukan.");
    }


    // --- LOGIKA QUICK CLICK BOOST ---
    
    private void HandleNewInput(bool isLeftInput)
    {
        // Reached from both keyboard presses and UI pointer-down events. A repeat on the same side
        // only refreshes its own time, so a boost needs alternating sides.
        if (isStunned || (gameManager != null && !gameManager.isGameActive))
        {
             return;
        }

        if (isLeftInput)
        {
            // Input Kiri Baru Ditekan
            float timeDiff = Time.time - timeOfLastRightInput; 
            timeOfLastLeftInput = Time.time; 

            // Cek apakah input terakhir adalah kanan dan cepat
            if (timeDiff >= 0f && timeDiff <= maxTimeBetweenClicks)
            {
                ActivateQuickClickBoost();
            }
        }
        else
        {
            // Input Kanan Baru Ditekan
            float timeDiff = Time.time - timeOfLastLeftInput; 
            timeOfLastRightInput = Time.time; 

            // Cek apakah input terakhir adalah kiri dan cepat
            if (timeDiff >= 0f && timeDiff <= maxTimeBetweenClicks)
            {
                ActivateQuickClickBoost();
            }
        }
    }
    
    private void ActivateQuickClickBoost()
    {
        isQuickClickBoosting = true;
        quickClickBoostTimer = quickClickBoostDuration;
        
        // Reset timer input agar boost tidak aktif lagi dengan input yang sama
        timeOfLastLeftInput = -1f;
        timeOfLastRightInput = -1f;
        
        Debug.Log("[BoatController] Quick Click Boost Aktif!");
    }

    
    // --- IMPLEMENTASI UI BUTTON (Dipanggil dari Event Trigger) ---
    public void OnUIPointerDownLeft()
    {
        isUILeftInputActive = true;
        // UI presses and keyboard presses share the same timestamps. For example, pressing A and
        // then the right UI button within the window triggers the boost.
        HandleNewInput(true); 
    }
    
    public void OnUIPointerUpLeft()
    {
        // Only clears the held flag, because quick-click timing uses press events alone.
        isUILeftInputActive = false;
    }

    public void OnUIPointerDownRight()
    {
        isUIRightInputActive = true;
        HandleNewInput(false); 
    }

    public void OnUIPointerUpRight()
    {
        isUIRightInputActive = false;
    }
    
    // --- IMPLEMENTASI UI VFX BOOSTER ---
    public void ActivateBoosterVFX()
    {
        // Allows one instance at a time, so repeat calls while it exists do nothing. The instance
        // is created without a parent.
        if (activeBoosterVFXUI != null || boosterVFXUIPrefab == null)
        {
             if (boosterVFXUIPrefab == null) Debug.LogError("[BoatController] boosterVFXUIPrefab belum diset!");
             return;
        }
            
        activeBoosterVFXUI = Instantiate(boosterVFXUIPrefab);
        
        Debug.Log($"[BoosterVFX] {boosterVFXUIPrefab.name} diaktifkan!");
    }
    
    public void DeactivateBoosterVFX()
    {
        if (activeBoosterVFXUI != null)
        {
            // Clearing the reference lets a later ActivateBoosterVFX create a new instance.
            Destroy(activeBoosterVFXUI);
            activeBoosterVFXUI = null;
            Debug.Log("[BoosterVFX] VFX Booster dinonaktifkan!");
        }
    }
}
