/*
 * Hands out a random skill when a player or enemy enters this box's trigger: players receive it
 * through the static event, enemies through their receiver component, and the box is destroyed
 * once either takes it.
 */
using UnityEngine;
using System;

public class MysteryBox : MonoBehaviour
{
    public enum SkillType {
        ThrowBonus, 
        ShieldBonus,
        EnergyFull,
        None 
    }

    [Tooltip("Daftar skill yang bisa didapatkan secara acak.")]
    public SkillType[] possibleSkills = {
        SkillType.ThrowBonus, 
        SkillType.ShieldBonus,
        SkillType.EnergyFull
    };

    public static event Action<SkillType> OnSkillObtained;

    void OnTriggerEnter(Collider other)
    {
        // A skill is rolled on every trigger contact, even from colliders with neither tag.
        SkillType randomSkill = GetRandomSkill();
        bool wasConsumed = false;

        // --- 1. Cek Player ---
        if (other.CompareTag("Player")) 
        {
            if (OnSkillObtained != null)
            {
                OnSkillObtained.Invoke(randomSkill);
                Debug.Log($"[MysteryBox]: Player mendapat Skill: {randomSkill}");
            }
            // The player consumes the box even when nothing is subscribed to the event.
            wasConsumed = true;
        }
        
        // --- 2. Cek Enemy ---
        else if (other.CompareTag("EnemyAI")) 
        {
            EnemyAISkillReceiver enemyReceiver = other.GetComponent<EnemyAISkillReceiver>();

            if (enemyReceiver != null)
            {
                enemyReceiver.ReceiveSkill(randomSkill);
                Debug.Log($"[MysteryBox]: Enemy mendapat Skill: {randomSkill}");
                wasConsumed = true;
            }
        }

        // Other tags, or an enemy without a receiver, leave the box in place for later contacts.
        if (wasConsumed)
        {
            Destroy(gameObject);
        }
    }

    private SkillType GetRandomSkill()
    {
        if (possibleSkills.Length == 0)
        {
            Debug.LogWarning("Daftar possibleSkills kosong. Mengembalikan SkillType.None.");
            return SkillType.None;
        }
        // The int overload excludes the maximum, so three skills give index 0, 1 or 2.
        int randomIndex = UnityEngine.Random.Range(0, possibleSkills.Length);
        return possibleSkills[randomIndex];
    }
}
