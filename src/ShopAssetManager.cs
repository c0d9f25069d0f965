using UnityEngine;

/// <summary>
/// Manager terpusat untuk materi, mesh, sprite, dan prefab item shop.
/// Menghilangkan kebutuhan untuk menyimpan materi/prefab besar di ScriptableObject.
/// Singleton yang tidak perlu JSON.
/// </summary>
public class ShopAssetManager : MonoBehaviour
{
    public static ShopAssetManager Instance { get; private set; }

    [Header("Asset Configuration")]
    public ItemAssetMapping assetMapping;

    private void Awake()
    {
        // The first instance to wake becomes Instance; any later copy destroys its whole
        // GameObject. Unlike ShopDataManager, this one is not kept across scene loads.
        if (Instance == null)
        {
            Instance = this;
        }
        else
        {
            Destroy(gameObject);
        }
    }

    public Sprite GetSpriteByObjectId(int objectId)
    {
        // With no mapping assigned, all three lookups return null instead of throwing.
        if (assetMapping == null) return null;
        var mapping = assetMapping.GetMapping(objectId);
        // A missing entry for objectId also yields null, so callers must handle null.
        return mapping?.itemSprite;
    }

    public GameObject GetPrefabByObjectId(int objectId)
    {
        if (assetMapping == null) return null;
        var mapping = assetMapping.GetMapping(objectId);
        return mapping?.item3DPrefab;
    }

    public Material GetSkinMaterialByObjectId(int objectId)
    {
        if (assetMapping == null) return null;
        var mapping = assetMapping.GetMapping(objectId);
        return mapping?.skinMaterial;
    }
}
