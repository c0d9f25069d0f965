using UnityEngine;

/// <summary>
/// Menyimpan data tambahan yang hanya dibutuhkan oleh objek yang bisa dilempar (Throwable).
/// Berisi aset UI (Sprite) dan properti spesifik LEMPARAN.
/// </summary>
public class ThrowableItemData : MonoBehaviour
{
    // Sprite yang akan digunakan di UI pemain saat item ini siap dilempar.
    [Tooltip("Sprite UI yang akan ditampilkan pada SkillController saat item ini dipegang.")]
    public Sprite uiSprite; 

    public string itemName; 
}
