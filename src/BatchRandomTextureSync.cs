/*
 * Picks one random texture for each configured material, applies it to the first target's renderer
 * materials, then gives that same material array to every other target so they all show the same
 * picks. Start runs this once, and ApplyRandomTexturesToBatch can be called again for a new roll.
 * If the first target is null or has no Renderer, nothing changes; later targets that are null or
 * have no Renderer are skipped without a message.
 */
using UnityEngine;

/// <summary>
/// Mengacak dan menyinkronkan tekstur berdasarkan material dari satu objek referensi ke banyak objek lain.
/// </summary>
public class BatchRandomTextureSync : MonoBehaviour
{
    [Header("Batch Target Setup")]
    [Tooltip("Daftar objek yang akan disinkronkan teksturnya. Objek pertama akan menjadi sumber material yang dimodifikasi.")]
    public GameObject[] targetObjects;

    [Header("Texture Synchronization Setup")]
    [Tooltip("Daftar konfigurasi untuk setiap material yang akan diacak dan disinkronkan.")]
    public MaterialConfig[] configurations;

    /// <summary>
    /// Each entry describes one material slot to randomize. The name is matched against the
    /// reference renderer's material names, and the property name is passed unchanged to
    /// Material.SetTexture.
    /// </summary>
    [System.Serializable]
    public struct MaterialConfig
    {
        [Tooltip("Nama material yang akan diubah (harus persis sama dengan nama material asset).")]
        public string targetMaterialName;
        
        [Tooltip("Nama properti tekstur di shader (misalnya: _MainTex, _BaseMap, _AlbedoMap).")]
        public string texturePropertyName; 
        
        [Tooltip("Array dari semua tekstur yang mungkin untuk material ini.")]
        public Texture2D[] textureVariants;
    }

    // Struktur untuk menyimpan hasil pengacakan agar bisa disinkronkan
    private struct RandomResult
    {
        public string targetMaterialName;
        public string texturePropertyName;
        public Texture2D selectedTexture;
    }

    void Start()
    {
        ApplyRandomTexturesToBatch();
    }
    
    /// <summary>
    /// Mengacak tekstur, memodifikasi satu objek, kemudian menyinkronkan ke sisanya.
    /// </summary>
    public void ApplyRandomTexturesToBatch()
    {
        if (targetObjects == null || targetObjects.Length == 0)
        {
            Debug.LogWarning("[BatchRandomizer] Array Target Objects kosong. Tidak ada yang diubah.");
            return;
        }

        GameObject referenceObject = targetObjects[0];
        if (referenceObject == null)
        {
            Debug.LogError("[BatchRandomizer] Objek referensi pertama kosong. Tidak bisa memodifikasi material.");
            return;
        }
        // Reading Renderer.materials just below gives this renderer its own material instances,
        // which is why the name match further down also accepts the " (Instance)" suffix that
        // Unity adds to them.
        Renderer referenceRenderer = referenceObject.GetComponent<Renderer>();
        if (referenceRenderer == null)
        {
            Debug.LogError($"[BatchRandomizer] Objek referensi pertama ({referenceObject.name}) tidak memiliki Renderer. Tidak bisa memodifikasi material.");
            return;
        }
        
        // --- TAHAP 1: MODIFIKASI OBJEK PERTAMA DAN DAPATKAN HASIL RANDOM ---
        
        // Dapatkan array material dari objek referensi
        Material[] modifiedMaterials = referenceRenderer.materials; 
        
        var randomResults = new System.Collections.Generic.List<RandomResult>();

        // Entries run in order, so if two entries name the same material and property, the later
        // pick overwrites the earlier one.
        foreach (var config in configurations)
        {
            if (config.textureVariants == null || config.textureVariants.Length == 0)
            {
                Debug.LogWarning($"Konfigurasi diabaikan: Material '{config.targetMaterialName}' tidak memiliki tekstur varian.");
                continue;
            }
            
            // Ambil tekstur secara acak
            int randomIndex = Random.Range(0, config.textureVariants.Length);
            // Random.Range with integer bounds excludes the maximum, so three variants give an
            // index of 0, 1 or 2. A null element can be chosen and is logged as None.
            Texture2D selectedTexture = config.textureVariants[randomIndex];

            // Simpan hasil random
            randomResults.Add(new RandomResult
            {
                targetMaterialName = config.targetMaterialName,
                texturePropertyName = config.texturePropertyName,
                selectedTexture = selectedTexture
            });
            
            // Temukan material berdasarkan nama dan modifikasi array material
            int materialIndex = -1;
            // The search stops at the first matching slot, so a renderer with two slots of the
            // same material changes only the first. For an entry named Hull, both "Hull" and "Hull
            // (Instance)" match.
            for (int i = 0; i < modifiedMaterials.Length; i++)
            {
                // Nama harus persis sama, dengan atau tanpa sufiks " (Instance)"
                if (modifiedMaterials[i].name == config.targetMaterialName || modifiedMaterials[i].name == config.targetMaterialName + " (Instance)")
                {
                    materialIndex = i;
                    break;
                }
            }

            // A missing material only logs a warning, and the remaining entries still run.
            if (materialIndex != -1)
            {
                // Modifikasi material di dalam array
                modifiedMaterials[materialIndex].SetTexture(config.texturePropertyName, selectedTexture);
                Debug.Log($"[Random] Material '{config.targetMaterialName}' di objek {referenceObject.name} disetel ke {(selectedTexture != null ? selectedTexture.name : "None")}.");
            }
            else
            {
                 Debug.LogWarning($"Material '{config.targetMaterialName}' tidak ditemukan pada objek referensi.");
            }
        }

        // --- TAHAP 2: SINKRONISASI KE OBJEK-OBJEK LAIN ---
        
        // Mulai dari indeks 1 (objek kedua) hingga objek terakhir
        for (int i = 1; i < targetObjects.Length; i++)
        {
            // The loop starts at index 1 because index 0 already holds the modified materials.
            GameObject targetGO = targetObjects[i];
            if (targetGO == null) continue;
            
            Renderer targetRenderer = targetGO.GetComponent<Renderer>();
            // Assigning the whole array replaces the target's own slots, so its material count and
            // order become those of the reference.
            if (targetRenderer == null) continue;

            // TERAPKAN SEKALIGUS (Sinkronisasi): Ganti seluruh array material
            targetRenderer.materials = modifiedMaterials;
            
            Debug.Log($"[Sync] Objek {targetGO.name} disinkronkan menggunakan material dari {referenceObject.name}.");
        }
        
        // The count is the full array length, including null entries and objects skipped for
        // lacking a Renderer.
        Debug.Log($"[BatchRandomizer] Selesai mengaplikasikan tekstur yang disinkronkan ke {targetObjects.Length} objek.");
    }
}
