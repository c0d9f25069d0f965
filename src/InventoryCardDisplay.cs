using UnityEngine;
using UnityEngine.UI;
using TMPro;

/// <summary>
/// Kartu satu item inventaris (prefab yang di-spawn oleh InventoryUIManager).
/// </summary>
public class InventoryCardDisplay : MonoBehaviour
{
    [Header("UI References")]
    public TextMeshProUGUI itemNameText;
    public Image itemImage;
    public Button selectButton;
    public GameObject equippedMark;

    [Header("Selection")]
    public float selectedScale = 1.1f;

    public void SetData(InventoryItem item, ItemAssetMapping mapping, InventoryUIManager manager)
    {
        itemNameText.text = item.item_name;

        ItemAssetMapping.ItemMapping asset = mapping.GetMapping(item.item_object_id);
        if (asset != null) itemImage.sprite = asset.itemSprite;

        selectButton.onClick.RemoveAllListeners();
        selectButton.onClick.AddListener(() => manager.HandleCardSelected(this, item));
    }

    public void SetEquippedState(bool isEquipped)
    {
        equippedMark.SetActive(isEquipped);
    }

    public void SetSelectedState(bool isSelected)
    {
        // Kartu yang dipilih dibuat lebih besar; pilihan yang dibatalkan kembali ke ukuran normal.
        transform.localScale = isSelected ? Vector3.one * selectedScale : Vector3.one;
    }
}
