/*
 * Drives the player's three skills (booster, throw and shield) from key presses each frame, with
 * one cooldown timer per skill and a countdown text and radial fill for each. Start finds the
 * energy, boat, launcher and shield components in the scene and works out the booster's energy
 * drain. Update then handles input, consumption and cooldown for each skill, and afterwards
 * refreshes the throw count and item icon. Mystery box pickups arrive through a static event that
 * is subscribed while the component is enabled, and each becomes an extra throw item, an extra
 * shield charge or a full energy bar. Shield charges are counted here, while ShieldActivator draws
 * the shield itself.
 */
using UnityEngine;
using TMPro; 
using UnityEngine.UI; 
using System.Collections.Generic;

public class SkillController : MonoBehaviour
{
    // Nilai energi maksimum diasumsikan 100f
    private const float MAX_ENERGY_VALUE = 100f; 
    
    // --- REFERENSI UTAMA ---
    [Header("Core References")]
    private EnergySystem energySystem; 
    /// <summary>
    /// Start fills this and boatControllerRef with the same scene search, but only
    /// boatControllerRef is used for the booster effect.
    /// </summary>
    private BoatController boatController; 
    private ThrowLauncher throwLauncher;
    private ShieldActivator shieldActivator; 

    // =================================================================
    // A. PENGATURAN BOOSTER
    // =================================================================
    [Header("--- 1. BOOSTER MECHANICS ---")]
    public float maxBoostDuration = 4f; 
    public KeyCode boostKey = KeyCode.LeftShift; 
    /// <summary>
    /// Counting starts when the booster is switched on, not when the boost ends.
    /// </summary>
    public float boostCooldownDuration = 15f; 
    
    public GameObject boostCooldownUIObject; 
    public TextMeshProUGUI boostCooldownDisplay; 
    public Image boostCooldownImage; // Menggunakan Image untuk Fill Amount
    private BoatController boatControllerRef; 

    // State Internal Booster
    [HideInInspector] public bool IsBoosterActive = false;
    /// <summary>
    /// Passed to EnergySystem.Consume on every frame while boosting, and set once in Start from
    /// maxBoostDuration.
    /// </summary>
    private float energyConsumptionRate;
    /// <summary>
    /// Seconds left before the booster can be used again, where 0 means ready. HandleBoostCooldown
    /// counts it down and clamps it at 0.
    /// </summary>
    private float currentBoostCooldown = 0f; 
    
    // =================================================================
    // B. PENGATURAN THROW
    // =================================================================
    [Header("--- 2. THROW MECHANICS ---")]
    public KeyCode throwKey = KeyCode.Space; 
    public float throwCooldownDuration = 20f;
    
    public Image currentItemImage; // Gambar item yang siap dilempar
    public Sprite noItemSprite;
    public TextMeshProUGUI throwItemCounterDisplay; // Display 'x1', 'x2', dst.
    public GameObject throwCooldownUIObject; 
    public TextMeshProUGUI throwCooldownDisplay; 
    public Image throwCooldownImage; // Menggunakan Image untuk Fill Amount
    /// <summary>
    /// Set to throwCooldownDuration only when a throw is made with an item available.
    /// </summary>
    private float currentThrowCooldown = 0f; 

    // =================================================================
    // C. PENGATURAN SHIELD (Shield Charge System)
    // =================================================================
    [Header("--- 3. SHIELD MECHANICS ---")]
    public KeyCode shieldKey = KeyCode.E; 
    /// <summary>
    /// How long one activation keeps both the visual and IsShieldActive on.
    /// </summary>
    public float shieldDuration = 5f; 
    /// <summary>
    /// The cooldown starts at activation too, so with the defaults (20 s against 5 s) the shield
    /// ends long before it can be used again.
    /// </summary>
    public float shieldCooldownDuration = 20f; 
    
    public TextMeshProUGUI shieldChargeCounterDisplay; // Display 'x5', 'x4', dst.
    public GameObject shieldCooldownUIObject; 
    public TextMeshProUGUI shieldCooldownDisplay; 
    public Image shieldCooldownImage; // Menggunakan Image untuk Fill Amount
    
    /// <summary>
    /// Goes down by one per activation and up with mystery box pickups. There is no upper limit, so
    /// pickups can raise it above its starting value.
    /// </summary>
    public int currentShieldCharges = 5; // Charge saat ini (diatur dari Inspector sebagai Max)
    
    /// <summary>
    /// Set on activation and cleared by this class's own coroutine after shieldDuration, separately
    /// from ShieldActivator.IsShieldActive.
    /// </summary>
    [HideInInspector] public bool IsShieldActive = false; // State internal Shield aktif
    private float currentShieldCooldown = 0f; // Cooldown Activation Shield

    // =================================================================
    // D. MYSTERY BOX INTEGRATION
    // =================================================================
    private void OnEnable()
    {
        // Mendaftarkan metode ke Event MysteryBox
        MysteryBox.OnSkillObtained += HandleSkillObtainedEvent;
    }

    /// <summary>
    /// The event is static, so without this unsubscribe a disabled or destroyed controller would
    /// still be called on pickups.
    /// </summary>
    private void OnDisable()
    {
        MysteryBox.OnSkillObtained -= HandleSkillObtainedEvent;
    }

    /// <summary>
    /// Each pickup type maps to one public method. A value not listed here falls through the switch
    /// and has no effect.
    /// </summary>
    private void HandleSkillObtainedEvent(MysteryBox.SkillType skill)
    {
        switch (skill)
        {
            case MysteryBox.SkillType.ThrowBonus:
                AddThrowItem(1); // Menambah 1 item Throw
                Debug.Log("Mendapat Throw Bonus dari Mystery Box.");
                break;
            case MysteryBox.SkillType.ShieldBonus:
                AddShieldCharge(1); // Menambah 1 charge Shield
                Debug.Log("Mendapat Shield Bonus dari Mystery Box.");
                break;
            case MysteryBox.SkillType.EnergyFull:
                FillEnergyFull();
                Debug.Log("Mendapat Energy Full dari Mystery Box.");
                break;
            case MysteryBox.SkillType.None:
                Debug.Log("Mystery Box kosong atau skill tidak terdefinisi.");
                break;
        }
    }
    
    // --- START METHOD ---
    void Start()
    {
        // 1. Ambil referensi sistem
        energySystem = FindObjectOfType<EnergySystem>();
        // FindObjectOfType returns the first match in the scene, so the scene is expected to hold
        // one of each component.
        boatController = FindObjectOfType<BoatController>();
        throwLauncher = FindObjectOfType<ThrowLauncher>();
        shieldActivator = FindObjectOfType<ShieldActivator>();
        boatControllerRef = FindObjectOfType<BoatController>();
        
        // Cek keberadaan komponen vital
        
        bool hasMissingComponents = false;

        // A missing component is only logged and raises the flag. Nothing returns early, so the
        // rest of the setup still runs.
        if (energySystem == null)
        {
            Debug.LogError("Error: EnergySystem TIDAK ditemukan di Hierarchy!");
            hasMissingComponents = true;
        }
        if (boatController == null) 
        {
            Debug.LogError("Error: BoatController TIDAK ditemukan di Hierarchy!");
            hasMissingComponents = true;
        }
        if (throwLauncher == null) 
        {
            Debug.LogError("Error: ThrowLauncher TIDAK ditemukan di Hierarchy! Mekanis Throw tidak akan berfungsi.");
            hasMissingComponents = true;
        }
        if (shieldActivator == null)
        {
            Debug.LogError("Error: ShieldActivator TIDAK ditemukan di Hierarchy!");
            hasMissingComponents = true;
        }
        
        // Penanganan jika komponen hilang
        if (hasMissingComponents)
        {
            boatControllerRef = FindObjectOfType<BoatController>();
            Debug.LogError("Komponen vital TIDAK DITEMUKAN. SkillController dinonaktifkan.");
        }
        
        // Inisialisasi Perhitungan Booster
        if (maxBoostDuration > 0)
        {
            // With the default 4 s this gives 100 / 4 = 25. A shorter boost duration gives a
            // faster drain.
            energyConsumptionRate = MAX_ENERGY_VALUE / maxBoostDuration;
        }
        else
        {
            // A zero or negative duration would divide by zero or give a negative rate, so the
            // drain is set to 0 instead.
            energyConsumptionRate = 0f;
        }
        
        // Nonaktifkan semua UI cooldown di awal
        if (boostCooldownUIObject != null) boostCooldownUIObject.SetActive(false);
        if (throwCooldownUIObject != null) throwCooldownUIObject.SetActive(false);
        if (shieldCooldownUIObject != null) shieldCooldownUIObject.SetActive(false);

        // Update Tampilan Awal
        UpdateItemDisplay(); // Gambar item awal
        // Drawing every display once here shows empty cooldowns and the starting charge count
        // before the first Update.
        UpdateThrowCooldownDisplay(); 
        UpdateBoostCooldownDisplay(); 
        UpdateShieldCooldownDisplay(); 
    }
    
    // --- UPDATE LOOP ---
    void Update()
    {
        // 1. Booster (klasik)
        HandleBoostInput();
        // Consumption runs right after input, so a boost switched on this frame already drains
        // energy this frame.
        HandleBoostConsumption();
        HandleBoostCooldown();
        
        // 2. Throw (klasik)
        HandleThrowInput();
        HandleThrowCooldown();
        
        // 3. Shield (Charge System)
        HandleShieldInput(); 
        HandleShieldCooldown(); 

        // The throw count and icon are read from the launcher every frame, not only when this
        // class changes them.
        UpdateThrowItemCountDisplayOnly(); // Hanya update display 'x'
        UpdateItemDisplay(); // Update gambar item
    }

    // =================================================================
    // E. METODE PUBLIC (Untuk MysteryBox / Event Eksternal)
    // =================================================================

    /// <summary>
    /// Menambahkan 'amount' item lemparan acak ke ThrowLauncher.
    /// </summary>
    public void AddThrowItem(int amount)
    {
        // OnEnable subscribes before Start runs, so a pickup can arrive before the launcher has
        // been found. The item is then dropped with a warning.
        if (throwLauncher == null)
        {
            Debug.LogWarning("[SkillController]: ThrowLauncher belum diinisialisasi.");
            return;
        }

        // Ambil semua prefab yang tersedia dari ThrowLauncher
        List<GameObject> availableItems = new List<GameObject>();
        // Only assigned prefabs become candidates, so the random pick draws from zero to three
        // items.
        if (throwLauncher.fruitPrefab != null) availableItems.Add(throwLauncher.fruitPrefab);
        if (throwLauncher.rockPrefab != null) availableItems.Add(throwLauncher.rockPrefab);
        if (throwLauncher.goatPrefab != null) availableItems.Add(throwLauncher.goatPrefab);
        
        if (availableItems.Count > 0)
        {
            // Pilih item acak untuk ditambahkan
            GameObject itemToAdd = availableItems[Random.Range(0, availableItems.Count)];
            // The whole amount goes to this one prefab. With all three prefabs assigned, each has
            // a one-in-three chance, since the integer Random.Range excludes its upper bound.
            throwLauncher.AddItem(itemToAdd, amount);
        }
        else
        {
            Debug.LogWarning("[SkillController]: Tidak ada prefab Throw yang didefinisikan di ThrowLauncher.");
        }
        
        // Update tampilan (hanya count)
        UpdateThrowItemCountDisplayOnly();
    }
    
    /// <summary>
    /// Mengisi Energy Meter pemain hingga maksimum (MAX_ENERGY_VALUE).
    /// </summary>
    public void FillEnergyFull()
    {
        if (energySystem != null)
        {
            // Sets the fixed value 100 rather than reading a maximum from EnergySystem.
            energySystem.SetEnergy(MAX_ENERGY_VALUE); 
        }
    }

    /// <summary>
    /// Menambahkan Shield charge.
    /// </summary>
    /// <param name="amount">Jumlah charge yang akan ditambahkan.</param>
    public void AddShieldCharge(int amount)
    {
        // No cap is applied to the new total.
        currentShieldCharges += amount;
        
        // The shield display routine also writes the charge counter, which is why it is called
        // after a charge change.
        UpdateShieldCooldownDisplay();
        Debug.Log($"Shield Charge ditambah. Total: {currentShieldCharges}");
    }

    // =================================================================
    // F. LOGIKA UI & SKILL (THROW)
    // =================================================================

    // Metode khusus untuk UI: Hanya update display 'x'
    private void UpdateThrowItemCountDisplayOnly()
    {
        if (throwItemCounterDisplay == null || throwLauncher == null) return;

        // An empty inventory clears the text instead of showing x0.
        int count = throwLauncher.GetItemCount();

        if (count > 0)
        {
            throwItemCounterDisplay.text = "x" + count; 
        }
        else
        {
            throwItemCounterDisplay.text = ""; 
        }
    }

    private void HandleThrowInput()
    {
        if (Input.GetKeyDown(throwKey))
        {
            ActivateThrowSkill();
        }
    }
    
    private void HandleThrowCooldown()
    {
        if (currentThrowCooldown > 0)
        {
            currentThrowCooldown -= Time.deltaTime;
            // Clamping keeps the timer from going negative on the last frame, so the display and
            // the ready checks see exactly 0.
            currentThrowCooldown = Mathf.Max(currentThrowCooldown, 0f);
        }
        
        UpdateThrowCooldownDisplay(); 
        
        // Hides the cooldown panel once the timer reaches 0. The activeSelf check skips the call
        // when the panel is already hidden.
        if (currentThrowCooldown <= 0f && throwCooldownUIObject != null && throwCooldownUIObject.activeSelf)
        {
            throwCooldownUIObject.SetActive(false);
        }
    }
    
    private void UpdateThrowCooldownDisplay()
    {
        // The fill runs from 1 at the start of the cooldown to 0 when ready. For example, 15 s
        // left of 20 gives 0.75.
        float progress = currentThrowCooldown / throwCooldownDuration;

        if (throwCooldownDisplay != null)
        {
            if (currentThrowCooldown > 0)
            {
                // Rounding up shows 15 for 14.2 s left and shows 1 until the very end, never 0.
                int seconds = Mathf.CeilToInt(currentThrowCooldown);
                throwCooldownDisplay.text = seconds.ToString();
            }
            else
            {
                throwCooldownDisplay.text = ""; 
            }
        }
        
        // Update Fill Amount pada Image
        if (throwCooldownImage != null)
        {
            throwCooldownImage.fillAmount = progress;
        }
    }


    public void ActivateThrowSkill()
    {
        // A throw during cooldown is rejected before the launcher is touched.
        if (currentThrowCooldown > 0)
        {
            Debug.Log("Skill Throw sedang dalam Cooldown.");
            return; 
        }
        
        // Precondition: Start found a launcher, because it is used here without a null check.
        if (throwLauncher.HasThrowableItem())
        {
            throwLauncher.TryThrow();
            
            // The cooldown starts whenever an item was available before the throw call.
            currentThrowCooldown = throwCooldownDuration; 
            
            if (throwCooldownUIObject != null)
            {
                throwCooldownUIObject.SetActive(true);
            }
            // Count Display diupdate di Update()
        }
        else
        {
            Debug.Log("Tidak ada item yang bisa dilempar.");
        }
    }

    // =================================================================
    // G. LOGIKA UI & SKILL (BOOSTER)
    // =================================================================

    private void HandleBoostInput()
    {
        if (Input.GetKeyDown(boostKey))
        {
            ActivateBoosterSkill();
        }
    }

    private void HandleBoostConsumption()
    {
        if (IsBoosterActive)
        {
            // The returned value is taken as the energy left. At 0 or below the booster switches
            // itself off.
            float remainingEnergy = energySystem.Consume(energyConsumptionRate);

            if (remainingEnergy <= 0)
            {
                // Switching off here starts no cooldown and makes no call to the boat effect.
                IsBoosterActive = false;
            }
        }
    }
    
    private void HandleBoostCooldown()
    {
        if (currentBoostCooldown > 0)
        {
            currentBoostCooldown -= Time.deltaTime;
            currentBoostCooldown = Mathf.Max(currentBoostCooldown, 0f);
        }
        
        UpdateBoostCooldownDisplay(); 
        
        if (currentBoostCooldown <= 0f && boostCooldownUIObject != null && boostCooldownUIObject.activeSelf)
        {
            boostCooldownUIObject.SetActive(false);
        }
    }
    
    private void UpdateBoostCooldownDisplay()
    {
        // Same mapping as the throw display. With the default 15 s cooldown, 6 s left gives a fill
        // of 0.4.
        float progress = currentBoostCooldown / boostCooldownDuration;

        if (boostCooldownDisplay != null)
        {
            if (currentBoostCooldown > 0)
            {
                int seconds = Mathf.CeilToInt(currentBoostCooldown);
                boostCooldownDisplay.text = seconds.ToString();
            }
            else
            {
                boostCooldownDisplay.text = "";
            }
        }

        // Update Fill Amount pada Image
        if (boostCooldownImage != null)
        {
            boostCooldownImage.fillAmount = progress;
        }
    }

    public void ActivateBoosterSkill()
    {
        // Input is ignored entirely during cooldown, including a press meant to switch the booster
        // off.
        if (currentBoostCooldown > 0)
        {
            return; 
        }

        // Without available energy the toggle is skipped, but the effect below is still matched to
        // the current state.
        if (energySystem.IsEnergyAvailable())
        {
            // TOGGLE: Booster diaktifkan atau dimatikan oleh pemain.
            if (!IsBoosterActive)
            {
                IsBoosterActive = true;
                // Activation starts the cooldown, and the early return above blocks input during
                // it. So the off branch below runs only after the cooldown has ended with the
                // booster still on.
                currentBoostCooldown = boostCooldownDuration; // Mulai Cooldown
                
                if (boostCooldownUIObject != null)
                {
                    boostCooldownUIObject.SetActive(true);
                }
            }
            else
            {
                IsBoosterActive = false;
            }
        }

        if (boatControllerRef != null)
        {
            // The effect follows the toggle: shown only while the booster is on.
            if (IsBoosterActive) boatControllerRef.ActivateBoosterVFX();
            else boatControllerRef.DeactivateBoosterVFX();
        }
    }
    
    /// <summary>
    /// For forced stops such as a stun. It clears the booster without starting a cooldown and turns
    /// the effect off even when the booster was not running.
    /// </summary>
    public void StopBooster()
    {
        if (IsBoosterActive)
        {
            IsBoosterActive = false;
            // Cooldown tidak dimulai saat STOP (Stun)
            boatControllerRef.DeactivateBoosterVFX();
            Debug.Log("Booster dihentikan paksa (misal karena Stun).");
        }
        // VFX Booster matikan paksa (slowdown)
        if (boatControllerRef != null)
        {
            boatControllerRef.DeactivateBoosterVFX();
        }
    }

    // =================================================================
    // H. LOGIKA UI & SKILL (SHIELD - SISTEM CHARGE)
    // =================================================================

    private void HandleShieldInput()
    {
        if (Input.GetKeyDown(shieldKey))
        {
            ActivateShieldSkill();
        }
    }
    
    private void HandleShieldCooldown()
    {
        if (currentShieldCooldown > 0)
        {
            currentShieldCooldown -= Time.deltaTime;
            currentShieldCooldown = Mathf.Max(currentShieldCooldown, 0f);
        }
        
        // Runs every frame, so the charge counter is also redrawn every frame.
        UpdateShieldCooldownDisplay(); 
        
        if (currentShieldCooldown <= 0f && shieldCooldownUIObject != null && shieldCooldownUIObject.activeSelf)
        {
            shieldCooldownUIObject.SetActive(false);
        }
    }
    
    private void UpdateShieldCooldownDisplay()
    {
        // The fill runs from 1 at activation to 0 when ready. For example, 5 s left of 20 gives
        // 0.25.
        float progress = currentShieldCooldown / shieldCooldownDuration;
        
        // 1. Update Cooldown Display
        if (shieldCooldownDisplay != null)
        {
            if (currentShieldCooldown > 0)
            {
                int seconds = Mathf.CeilToInt(currentShieldCooldown);
                shieldCooldownDisplay.text = seconds.ToString();
            }
            else
            {
                shieldCooldownDisplay.text = "";
            }
        }
        
        // Update Fill Amount pada Image
        if (shieldCooldownImage != null)
        {
            shieldCooldownImage.fillAmount = progress;
        }
        
        // 2. Update Charge Counter Display ('x 5')
        if (shieldChargeCounterDisplay != null)
        {
            shieldChargeCounterDisplay.text = $"x{currentShieldCharges}";
        }
    }

    /// <summary>
    /// Checks run in order: cooldown, then charges, then whether a shield is still on. A failed
    /// check spends no charge.
    /// </summary>
    public void ActivateShieldSkill()
    {
        if (currentShieldCooldown > 0)
        {
            Debug.Log("Shield sedang dalam Cooldown.");
            return; 
        }
        
        // Cek ketersediaan charge
        if (currentShieldCharges <= 0) 
        {
             Debug.Log("Tidak ada Shield item yang tersisa.");
             return;
        }

        // When the cooldown is longer than shieldDuration this is already false here. It only
        // matters when the shield outlasts its cooldown.
        if (!IsShieldActive)
        {
            // 1. Konsumsi Charge
            currentShieldCharges--;
            
            // Update display charge setelah konsumsi
            UpdateShieldCooldownDisplay(); 

            // 2. Aktivasi Shield
            IsShieldActive = true;
            currentShieldCooldown = shieldCooldownDuration; // Cooldown aktivasi dimulai
            
            if (shieldCooldownUIObject != null) 
            {
                 shieldCooldownUIObject.SetActive(true);
            }
            
            // Panggil ShieldActivator
            if (shieldActivator != null)
            {
                // The visual gets the same duration, and ShieldActivator runs its own timer to
                // remove it.
                shieldActivator.ActivateShield(shieldDuration);
            }
            
            // Jadwalkan deaktivasi otomatis
            StartCoroutine(DeactivateShieldAfterDelay(shieldDuration));
        }
    }
    
    // Coroutine untuk deaktivasi otomatis
    private System.Collections.IEnumerator DeactivateShieldAfterDelay(float delay)
    {
        // Only IsShieldActive is cleared here. ShieldActivator's own timer removes the visual.
        yield return new WaitForSeconds(delay);
        
        IsShieldActive = false;
        Debug.Log("Shield NONAKTIF.");
    }


    // =================================================================
    // I. Menampilkan Item yang Siap Dilempar (UI Icon)
    // =================================================================
    private void UpdateItemDisplay()
    {
        if (currentItemImage == null || throwLauncher == null) return;

        // The icon stays enabled in both branches, so the slot always shows either the item's
        // sprite or noItemSprite.
        if (throwLauncher.HasThrowableItem()) 
        {
            // Ambil sprite UI dari ThrowLauncher
            Sprite itemSprite = throwLauncher.GetCurrentItemSprite(); 
            
            currentItemImage.enabled = true; // Pastikan gambar terlihat

            if (itemSprite != null)
            {
                currentItemImage.sprite = itemSprite;
            }
            else
            {
                // Jika tidak ada sprite spesifik, gunakan sprite 'No Item' sebagai fallback
                currentItemImage.sprite = noItemSprite;
            }
        }
        else
        {
              currentItemImage.enabled = true;
              currentItemImage.sprite = noItemSprite;
        }
    }
}
