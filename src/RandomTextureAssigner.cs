/*
 * At start, sets a random texture from textureVariants on this Renderer's material under the
 * _BaseMap property, then reads the property back and logs whether it holds the chosen texture.
 */
using System;
using UnityEngine;

public class RandomTextureAssigner : MonoBehaviour
{
    public Texture2D[] textureVariants;

    void Start()
    {
        Renderer rend = GetComponent<Renderer>();

        // Renderer.material gives this renderer its own material instance, so the change does not
        // spread to other objects sharing the asset.
        Debug.Log($"Material yang sedang diakses: {rend.material.name}");

        int randomIndex = UnityEngine.Random.Range(0, textureVariants.Length);
        Texture2D randomTexture = textureVariants[randomIndex];

        Debug.Log($"Tekstur yang dipilih secara acak: {randomTexture.name}");

        string targetPropertyName = "_BaseMap";

        rend.material.SetTexture(targetPropertyName, randomTexture);

        Texture assignedTexture = rend.material.GetTexture(targetPropertyName);
        if (assignedTexture == randomTexture)
        {
            Debug.Log($"SUCCESS: Tekstur {assignedTexture.name} berhasil diterapkan ke properti {targetPropertyName}");
        }
        else
        {
            Debug.LogError($"FAILURE: Tekstur gagal diterapkan. Cek nama properti shader: {targetPropertyName}");
        }
    }
}
