/*
 * On start, picks one random texture per configuration and sets it on the matching material of
 * this object's Renderer. Each configuration names a material, a shader texture property and a
 * list of candidate textures. A configuration whose material is absent or whose list is empty is
 * logged and skipped, and the rest are applied in array order.
 */
using System;
using UnityEngine;
using System.Linq;

public class RandomMaterialAssigner : MonoBehaviour
{
    [Serializable]
    public struct MaterialConfig
    {
        [Tooltip("Nama material yang akan diubah (harus persis sama dengan nama di Renderer).")]
        public string targetMaterialName;

        [Tooltip("Nama properti tekstur di shader (misalnya: _MainTex atau _BaseMap).")]
        public string texturePropertyName;

        [Tooltip("Array dari semua tekstur yang mungkin untuk material ini.")]
        public Texture2D[] textureVariants;
    }

    [Header("Texture Assignment Setup")]
    public MaterialConfig[] configurations;

    void Start()
    {
        ApplyRandomTextures();
    }

    public void ApplyRandomTextures()
    {
        Renderer rend = GetComponent<Renderer>();

        if (rend == null)
        {
            Debug.LogError("Renderer component tidak ditemukan pada objek ini.");
            return;
        }

        // Renderer.materials gives this renderer its own material instances, whose names carry an
        // " (Instance)" suffix, which is why the lookup below matches by prefix.
        Material[] materials = rend.materials;

        foreach (var config in configurations)
        {
            // The first prefix match in material order wins, so a name like Wall also matches
            // WallTrim; two configurations hitting the same material leave the later texture.
            Material targetMaterial = materials.FirstOrDefault(m => m.name.StartsWith(config.targetMaterialName));

            if (targetMaterial == null)
            {
                Debug.LogWarning($"Konfigurasi diabaikan: Material dengan nama '{config.targetMaterialName}' tidak ditemukan pada Renderer.");
                continue;
            }

            if (config.textureVariants == null || config.textureVariants.Length == 0)
            {
                Debug.LogWarning($"Konfigurasi diabaikan: Material '{config.targetMaterialName}' tidak memiliki tekstur varian.");
                continue;
            }

            // Integer Range excludes the maximum, giving an index from 0 to Length - 1.
            int randomIndex = UnityEngine.Random.Range(0, config.textureVariants.Length);
            Texture2D randomTexture = config.textureVariants[randomIndex];

            targetMaterial.SetTexture(config.texturePropertyName, randomTexture);

            Debug.Log($"[RandomTexture] Sukses: Material '{targetMaterial.name}' di-update. Tekstur baru: {randomTexture.name} ({config.texturePropertyName})");
        }
    }
}
