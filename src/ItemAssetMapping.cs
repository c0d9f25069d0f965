using System;
using System.Collections.Generic;
using UnityEngine;

/// <summary>
/// Aset yang memetakan item_object_id dari server ke prefab 3D, material skin dan sprite item.
/// </summary>
[CreateAssetMenu(fileName = "ItemAssetMapping", menuName = "Game Data/Item Asset Mapping")]
public class ItemAssetMapping : ScriptableObject
{
    [Serializable]
    public class ItemMapping
    {
        public int itemObjectId;
        public GameObject item3DPrefab;
        public Material skinMaterial;
        public Sprite itemSprite;
    }

    public List<ItemMapping> mappings = new List<ItemMapping>();

    /// <summary>
    /// Mengembalikan entri untuk objectId, atau null jika tidak ada.
    /// </summary>
    public ItemMapping GetMapping(int objectId)
    {
        return mappings.Find(mapping => mapping.itemObjectId == objectId);
    }
}
