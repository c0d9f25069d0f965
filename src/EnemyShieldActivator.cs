using System.Collections;
using UnityEngine;

/// <summary>
/// Shows one visual shield parented to this enemy and removes it after a timed delay. Only the
/// visual is handled here; IsShieldActive is true while the instance exists.
/// </summary>
public class EnemyShieldActivator : MonoBehaviour
{
    [Header("Visual Shield Prefab")]
    [Tooltip("Prefab objek visual Shield (misalnya, bola energi transparan).")]
    public GameObject shieldVisualPrefab; 
    
    // Status shield visual
    private GameObject currentShieldInstance; 
    public bool IsShieldActive => currentShieldInstance != null;
    
    // Tag yang dipasang pada visual shield saat aktif
    private const string SHIELD_TAG = "ShieldVisual"; 


    /// <summary>
    /// Mengaktifkan Shield Musuh secara visual.
    /// </summary>
    public void ActivateShield(float duration)
    {
        // Jika sudah ada shield, hancurkan yang lama dan buat yang baru (refresh durasi)
        if (currentShieldInstance != null)
        {
            // Calling DeactivateShield here also stops the old timer coroutine, so the previous
            // duration cannot end the new shield early.
            DeactivateShield(); // Hapus yang lama
        }

        // 1. Buat instance visual shield
        currentShieldInstance = Instantiate(shieldVisualPrefab, transform.position, Quaternion.identity, transform);
        
        // Set tag ke SHIELD_TAG agar shield bisa dikenali
        currentShieldInstance.tag = SHIELD_TAG; 
        
        Debug.Log($"[EnemyShieldActivator] ({gameObject.name}): Visual Shield diaktifkan selama {duration} detik.");

        // 2. Atur durasi visual shield
        StartCoroutine(DeactivateShieldAfterDelay(duration));
    }

    /// <summary>
    /// Menonaktifkan dan Menghancurkan Visual Shield.
    /// </summary>
    public void DeactivateShield()
    {
        // Stops every coroutine on this component, not only the shield timer, so any other
        // coroutine added to this class would also be cancelled.
        StopAllCoroutines();

        if (currentShieldInstance != null)
        {
            // Reset tag sebelum dihancurkan
            currentShieldInstance.tag = "Untagged"; 
            Destroy(currentShieldInstance); 
            // Cleared at once because Destroy runs at the end of the frame, and IsShieldActive
            // must report false right away.
            currentShieldInstance = null;
            Debug.Log($"[EnemyShieldActivator] ({gameObject.name}): Shield dinonaktifkan secara paksa.");
        }
    }
    
    private IEnumerator DeactivateShieldAfterDelay(float delay)
    {
        // Tunggu sampai durasi shield selesai
        yield return new WaitForSeconds(delay);
        // Runs after the delay unless ActivateShield or DeactivateShield stopped this coroutine
        // first.
        DeactivateShield(); // Panggil fungsi nonaktifkan
    }
}
