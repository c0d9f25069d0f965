/*
 * Gives this object's SpriteRenderer a randomly chosen sprite from possibleSprites at start;
 * ApplyRandomSprite can be called again to reroll and may pick the sprite already shown.
 */
using UnityEngine;

[RequireComponent(typeof(SpriteRenderer))]
public class RandomSpriteGenerator : MonoBehaviour
{
    [Tooltip("Daftar semua Sprite yang mungkin digunakan.")]
    public Sprite[] possibleSprites;

    private SpriteRenderer spriteRenderer;

    void Awake()
    {
        spriteRenderer = GetComponent<SpriteRenderer>();

        if (spriteRenderer == null)
        {
            Debug.LogError("GameObject ini memerlukan komponen SpriteRenderer.");
            return;
        }

        // These checks only log; Start still runs and relies on the guard inside
        // ApplyRandomSprite.
        if (possibleSprites.Length == 0)
        {
            Debug.LogWarning("Array 'possibleSprites' kosong. Tidak ada yang bisa dipilih.");
            return;
        }
    }

    void Start()
    {
        ApplyRandomSprite();
    }

    public void ApplyRandomSprite()
    {
        if (spriteRenderer == null || possibleSprites == null || possibleSprites.Length == 0) return;

        // Integer Range excludes the maximum, so every index from 0 to Length - 1 can be chosen.
        int randomIndex = UnityEngine.Random.Range(0, possibleSprites.Length);

        Sprite newSprite = possibleSprites[randomIndex];

        spriteRenderer.sprite = newSprite;

        Debug.Log($"Sprite berhasil diganti menjadi: {newSprite.name}");
    }
}
