/*
 * Shows a temporary shield visual as a child of this object and writes a charge count to optional
 * text. ActivateShield replaces any current visual and starts a timer coroutine that later untags
 * and destroys it. IsShieldActive just reports whether a visual exists right now. The visual is
 * tagged ShieldVisual so thrown objects can recognise it on contact.
 */
using UnityEngine;
using System.Collections; 
using TMPro; 

public class ShieldActivator : MonoBehaviour
{
    [Header("Visual Shield Prefab")]
    [Tooltip("Prefab objek visual Shield (misalnya, bola energi transparan).")]
    public GameObject shieldVisualPrefab;
    
    // --- UI Reference ---
    [Header("UI Reference")]
    [Tooltip("Komponen TextMeshProUGUI untuk menampilkan jumlah Shield charge. (Opsional)")]
    public TextMeshProUGUI shieldChargeTextDisplay; 
    
    private GameObject currentShieldInstance; 

    public bool IsShieldActive
    {
        get { return currentShieldInstance != null; }
    }

    /// <summary>
    /// A second call cancels the earlier timer, so the new visual lasts for the full new duration.
    /// </summary>
    public void ActivateShield(float duration)
    {
        // The earlier shield's timer must not end the new one.
        StopAllCoroutines();
        if (currentShieldInstance != null)
        {
            Destroy(currentShieldInstance);
            currentShieldInstance = null;
        }
        
        currentShieldInstance = Instantiate(shieldVisualPrefab, transform.position, Quaternion.identity, transform); // <--- Menjadi Child
        
        // Thrown objects compare against this tag to tell a shield from other colliders.
        currentShieldInstance.tag = "ShieldVisual"; 
        
        Debug.Log($"[ShieldActivator]: Visual Shield diaktifkan selama {duration} detik.");
        
        StartCoroutine(DeactivateShieldAfterDelay(duration));
    }
    
    public void UpdateShieldCount(int currentCount, int maxCount)
    {
        if (shieldChargeTextDisplay != null)
        {
            shieldChargeTextDisplay.text = $"{currentCount} / {maxCount}";
        }
    }
    
    private IEnumerator DeactivateShieldAfterDelay(float delay)
    {
        yield return new WaitForSeconds(delay);

        if (currentShieldInstance != null)
        {
            // Destroy only takes effect at the end of the frame, so untagging first stops the
            // object from counting as a shield for the rest of this frame.
            currentShieldInstance.tag = "Untagged"; 
            
            Destroy(currentShieldInstance);
            currentShieldInstance = null;
            Debug.Log("[ShieldActivator]: Visual Shield dinonaktifkan.");
        }
    }
}
