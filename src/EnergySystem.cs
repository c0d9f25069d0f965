/*
 * Keeps one energy value between 0 and 100, starting at 50, and copies it to an optional UI slider
 * after each change. Callers raise it with SetEnergy, AddEnergy or per-frame Regenerate, and lower
 * it with per-frame Consume or the one-shot ConsumeEnergy and TakeDamage. Only Consume reacts to
 * running out, by asking the SkillController found at Start to stop its booster. Regenerate and
 * Consume scale their rates by Time.deltaTime, so they expect one call per frame.
 */
using UnityEngine;
using UnityEngine.UI; // Diperlukan untuk menggunakan Slider
using System.Linq;

public class EnergySystem : MonoBehaviour
{
    // --- Variabel Energi Utama ---
    private const float MAX_ENERGY = 100f;
    private const float START_ENERGY = 50f;
    private float currentEnergy = START_ENERGY;
    public float MaxEnergy => MAX_ENERGY; 
    public float CurrentEnergy => currentEnergy;

    // Variabel Dependensi:
    [Header("Dependencies")]
    private SkillController skillControllerRef;

    [Header("Regeneration Settings")]
    [Tooltip("Laju regenerasi Energy per detik (satuan lambat/dasar).")]
    public float baseRegenRate = 1f;
    [Tooltip("Nilai tambahan laju regenerasi per detik saat perahu bergerak.")]
    public float fastRegenMultiplier = 2f; 
    
    [Header("UI Reference")]
    [Tooltip("Komponen Slider UI yang menunjukkan Energy.")]
    public Slider energySlider;

    void Start()
    {
        // Consume null-checks the controller reference, so if no SkillController is found only the
        // booster stop is skipped.
        InitializeEnergy();

        // INISIALISASI LEMAH: Mencari referensi ke SkillController 
        skillControllerRef = FindObjectOfType<SkillController>();
        
        if (skillControllerRef == null)
        {
             Debug.LogError("[EnergySystem] SkillController tidak ditemukan! Tidak bisa menghentikan booster.");
        }
    }
    
    /// <summary>
    /// Mengatur nilai awal energi dan UI.
    /// </summary>
    private void InitializeEnergy()
    {
        currentEnergy = START_ENERGY;

        if (energySlider != null)
        {
            // Pastikan Slider diatur untuk mencapai penuh di MAX_ENERGY
            energySlider.minValue = 0f;
            // The range must be set before the value, because a Slider clamps its value to its
            // range; with the default max of 1, a value of 50 would show as 1.
            energySlider.maxValue = MAX_ENERGY; // Slider value will reach 100%
            UpdateSliderUI();
        }
    }

    public void SetEnergy(float value)
    {
        // Clamps at both ends, so 150 becomes 100 and -5 becomes 0.
        currentEnergy = Mathf.Min(value, MAX_ENERGY);
        currentEnergy = Mathf.Max(currentEnergy, 0f);
        UpdateSliderUI();
        Debug.Log($"Energy diatur menjadi: {currentEnergy} (Full Energy Item).");
    }

    public void AddEnergy(float amount)
    {
        currentEnergy += amount;
        currentEnergy = Mathf.Min(currentEnergy, MAX_ENERGY);
        UpdateSliderUI();
        Debug.Log($"Energy ditambahkan: {amount}. Total Energy: {currentEnergy}");
    }
    
    // --- METODE REGENERASI ---
    
    public void Regenerate(float speedFactor)
    {
        // At full energy it returns without touching the slider.
        if (currentEnergy >= MAX_ENERGY)
        {
            currentEnergy = MAX_ENERGY; // Pastikan tidak melewati batas
            return; // Jangan regenerasi
        }

        // With base 1, multiplier 2 and speedFactor 0.5, the rate is 2 per second; a 0.02 s frame
        // then adds 0.04.
        float regenRate = baseRegenRate + (fastRegenMultiplier * speedFactor);
        currentEnergy += regenRate * Time.deltaTime;

        currentEnergy = Mathf.Min(currentEnergy, MAX_ENERGY); // Clamp hanya ke MAX_ENERGY
        UpdateSliderUI();
    }
    
    // --- METODE KONSUMSI UTAMA ---

    public float Consume(float ratePerSecond)
    {
        // When energy is already empty, it pins the value to 0, stops any running booster and
        // returns 0 without deducting anything.
        if (currentEnergy <= 0f)
        {
            currentEnergy = 0f;
            UpdateSliderUI();
            
            if (skillControllerRef != null && skillControllerRef.IsBoosterActive) 
            {
                skillControllerRef.StopBooster(); 
            }
            return 0f;
        }

        // For example, 10 per second in a 0.02 s frame takes 0.2.
        currentEnergy -= ratePerSecond * Time.deltaTime;
        
        // Cek apakah energi habis setelah konsumsi
        if (currentEnergy <= 0f)
        {
            // The frame that crosses zero stops the booster at once, so it doesn't wait for the
            // next call.
            currentEnergy = 0f;
            if (skillControllerRef != null && skillControllerRef.IsBoosterActive) 
            {
                 // Panggil StopBooster saat energi habis
                 skillControllerRef.StopBooster();
                 Debug.Log("[EnergySystem] Memanggil StopBooster karena energi habis.");
            }
        }
        
        currentEnergy = Mathf.Max(currentEnergy, 0f);
        UpdateSliderUI();
        
        // The caller gets the remaining energy, so a return of 0 means it is exhausted.
        return currentEnergy;
    }
    
    // --- Metode Konsumsi Khusus ---
    
    public void ConsumeEnergy(float amount)
    {
        // The amount is taken whole, not per second, and the booster keeps running even at zero.
        currentEnergy -= amount;
        currentEnergy = Mathf.Max(currentEnergy, 0f); // Clamp ke 0
        UpdateSliderUI();
        Debug.Log($"Energy dikonsumsi (Tabrakan): {amount}. Sisa Energy: {currentEnergy}");
        
        // Tidak ada pengecekan StopBooster di sini, hanya pengurangan
    }
    
    public void TakeDamage(float damageAmount)
    {
        // Damage dari Throwable Object
        currentEnergy -= damageAmount;
        currentEnergy = Mathf.Max(currentEnergy, 0f);
        UpdateSliderUI();
        Debug.Log($"Energy berkurang (Damage Objek Lempar): {damageAmount}. Sisa Energy: {currentEnergy}");
    }
    
    public bool IsEnergyAvailable()
    {
        // Exactly 0 counts as empty, the same test Consume uses.
        return currentEnergy > 0f;
    }

    private void UpdateSliderUI()
    {
        if (energySlider != null)
        {
            energySlider.value = currentEnergy;
        }
    }
}
