/*
 * Sets a maximum render distance on this camera for one named layer, at start and again through
 * OnValidate whenever inspector values change.
 */
using UnityEngine;

[RequireComponent(typeof(Camera))]
public class SetLayerCullDistances : MonoBehaviour
{
    [Header("Layer Cull Settings")]
    [Tooltip("Nama Layer yang ingin Anda atur jarak render/culling-nya.")]
    public string targetLayerName = "3DObject";

    [Tooltip("Jarak maksimum (dalam meter) objek pada layer ini akan di-render.")]
    [Range(0f, 1000f)]
    public float cullDistance = 50f;

    void Start()
    {
        ApplyCullingDistances();
    }

    private void OnValidate()
    {
        ApplyCullingDistances();
    }

    private void ApplyCullingDistances()
    {
        Camera cam = GetComponent<Camera>();
        if (cam == null) return;

        int layerIndex = LayerMask.NameToLayer(targetLayerName);

        // NameToLayer returns -1 for a name not defined in the project's layers.
        if (layerIndex == -1)
        {
            Debug.LogWarning($"Layer '{targetLayerName}' tidak ditemukan! Pengaturan culling diabaikan.");
            return;
        }

        // The new distances take effect when the array is assigned back; a wrong-length array is
        // replaced by 32 zeros, and a zero entry makes that layer use the far clip plane.
        float[] distances = cam.layerCullDistances;

        if (distances == null || distances.Length != 32)
        {
            distances = new float[32];
        }

        distances[layerIndex] = cullDistance;

        cam.layerCullDistances = distances;
    }
}
