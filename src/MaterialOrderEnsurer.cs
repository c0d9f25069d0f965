using UnityEngine;
using System.Collections.Generic;
using System.Linq;

public class MaterialOrderEnsurer : MonoBehaviour
{
    [Tooltip("Renderer yang materialnya akan diatur.")]
    public Renderer targetRenderer;
    
    [Tooltip("Material yang HARUS selalu berada di slot Element 1 (Index 1).")]
    public Material targetMaterialForElement1; 
    
    // Index 0-based untuk Element 1
    private const int TARGET_INDEX = 1; 

    // Logika: Transplantasi Material agar masuk ke urutan TARGET_INDEX
    public void EnsureTargetMaterialIsAtElement1()
    {
        if (targetRenderer == null || targetMaterialForElement1 == null)
        {
            Debug.LogError("Target Renderer atau Target Material For Element 1 belum di-assign.");
            return;
        }

        // 1. Ambil array material yang ada di Renderer
        Material[] currentMaterials = targetRenderer.sharedMaterials; 

        // 2. Konversi ke List<Material> yang bisa diubah/sisipkan
        List<Material> materialList = currentMaterials.ToList(); 

        // Cek jika array belum punya Element 1
        if (materialList.Count < TARGET_INDEX + 1) 
        {
            // Logika perluasan array jika Element 1 tdk ada
            int originalCount = materialList.Count;
            
            // Penuhi slot hingga Index TARGET_INDEX (1)
            while (materialList.Count < TARGET_INDEX + 1) 
            {
                // Padding slots stay null; the last slot added is then filled.
                materialList.Add(null); // Tambahkan slot dummy
            }
            
            // Pasang Material Utama di Element 1 (Index 1)
            materialList[TARGET_INDEX] = targetMaterialForElement1;
            
            // Kembali ke Material[] dan apply langsung
            targetRenderer.sharedMaterials = materialList.ToArray(); 
            
            Debug.Log($"[Material Order] Array diperluas dari {originalCount} menjadi {materialList.Count}. Material disisipkan di Element 1.");
            return;
        }

        // --- KASUS SISIPKAN: Array memiliki isi ---

        // 1. Cek apakah Material sudah ada di TARGET_INDEX (Index 1). Jika ya, selesai.
        if (materialList[TARGET_INDEX] == targetMaterialForElement1)
        {
            return;
        }
        
        // 2. Cari dan Hapus Material dari posisi lamanya

        int existingIndex = materialList.FindIndex(m => m == targetMaterialForElement1);

        if (existingIndex != -1)
        {
            // Removing before inserting keeps the material from appearing twice and keeps the slot
            // count unchanged when it was already present.
            materialList.RemoveAt(existingIndex);
            Debug.Log($"[Material Order] Material '{targetMaterialForElement1.name}' dihapus dari Index {existingIndex}.");
        }

        // 3. Sisipkan Kembali di TARGET_INDEX (di depan material yang sudah ada)
        if (materialList.Count == 0) // List kosong, tambahkan material
        {
            materialList.Add(targetMaterialForElement1);
        }
        else
        {
            // Array memiliki setidaknya Index 0.
            // Masukkan di TARGET_INDEX (Index 1), mendorong material lain ke kanan.
            materialList.Insert(TARGET_INDEX, targetMaterialForElement1);
        }
        
        Debug.Log("[Material Order] Material '" + targetMaterialForElement1.name + "' berhasil disisipkan di posisi KEDUA (Element 1).");
        
        // 4. Terapkan daftar material yang baru kembali ke Renderer
        targetRenderer.sharedMaterials = materialList.ToArray();
    }
}
