/*
 * Turns a MysteryBox skill into an effect on this AI: full energy and shield charges go to the
 * EnemyAIController on the same object, and throw items go to the inspector-assigned launcher.
 */
using UnityEngine;

public class EnemyAISkillReceiver : MonoBehaviour
{
    [Header("Settings")]
    public float energyFullValue = 100f;
    public int throwBonusCount = 1;
    public int shieldBonusCount = 1; // Jumlah charge shield

    [Header("AI Skill Components")]
    public EnemyThrowLauncher throwLauncher;
    /// <summary>
    /// Taken from this object in Start; ReceiveSkill does nothing while it is null.
    /// </summary>
    EnemyAIController aiController; 
    /// <summary>
    /// Only used for the startup warning; shield charges go through the controller.
    /// </summary>
    private EnemyShieldActivator shieldActivator;

    void Start()
    {
        aiController = GetComponent<EnemyAIController>();
        shieldActivator = GetComponent<EnemyShieldActivator>();
        
        if (aiController == null) Debug.LogError("[AISkillReceiver]: EnemyAIController tidak ditemukan!");
        if (throwLauncher == null) Debug.LogWarning("[AISkillReceiver]: EnemyThrowLauncher tidak diatur/ditemukan. Skill Throw Bonus tidak akan berfungsi.");
        if (shieldActivator == null) Debug.LogWarning("[AISkillReceiver]: EnemyShieldActivator tidak ditemukan. Skill Shield Bonus tidak akan berfungsi.");
    }
    
    // Logic skill reset/response
    public void ReceiveSkill(MysteryBox.SkillType skill)
    {
        // This guard also blocks ThrowBonus, which needs only the launcher.
        if (aiController == null) return;

        switch (skill)
        {
            case MysteryBox.SkillType.EnergyFull:
                ApplyEnergyFull();
                break;
                
            case MysteryBox.SkillType.ThrowBonus:
                ApplyThrowBonus();   
                break;
                
            case MysteryBox.SkillType.ShieldBonus:
                ApplyShieldBonus();  
                break;
                
            case MysteryBox.SkillType.None:
                // Do nothing
                break;
        }
    }
    
    /// <summary>
    /// Mengatur energi AI menjadi penuh (100).
    /// </summary>
    private void ApplyEnergyFull()
    {
        if (aiController != null)
        {
            // SetEnergy caps the value at the controller's maximum, so 150 would become 100.
            aiController.SetEnergy(energyFullValue);
        }
        Debug.Log("[AISkillReceiver]: Energi AI diisi penuh.");
    }

    /// <summary>
    /// Menambahkan Shield Charge kepada EnemyAIController.
    /// </summary>
    private void ApplyShieldBonus()
    {
        if (aiController != null)
        {
            // The charge is only added here; the controller spends it when its energy drops low
            // enough.
            aiController.AddShieldCharge(shieldBonusCount);
            Debug.Log("[AISkillReceiver]: Shield Bonus diberikan.");
        }
    }

    /// <summary>
    /// Menambahkan item lempar ke EnemyThrowLauncher.
    /// </summary>
    private void ApplyThrowBonus()
    {
        if (throwLauncher != null)
        {
            // With no launcher assigned, the bonus is lost without a log message.
            throwLauncher.AddItem(throwBonusCount);
            Debug.Log("[AISkillReceiver]: Throw Bonus diberikan.");
        }
    }
}
