using UnityEngine;
using UnityEngine.UI;
using TMPro;
using System.Collections;

/// <summary>
/// Daftar item shop: satu entri per item dari cache ShopDataManager; tombol Detail membuka ShopDetailPanel.
/// </summary>
public class ShopManagerPanel : MonoBehaviour
{
    [Header("UI References")]
    [Tooltip("Prefab entri dengan teks nama item dan tombol Detail.")]
    public GameObject itemEntryPrefab;
    public Transform contentParent;

    void Start()
    {
        StartCoroutine(FillWhenCatalogueArrives());
    }

    private IEnumerator FillWhenCatalogueArrives()
    {
        // ShopDataManager mengambil katalog sekali saat startup; tunggu sampai cache terisi.
        while (ShopDataManager.Instance == null || ShopDataManager.Instance.GetAllItems().Count == 0)
        {
            yield return null;
        }

        foreach (ItemData item in ShopDataManager.Instance.GetAllItems())
        {
            GameObject entry = Instantiate(itemEntryPrefab, contentParent);
            entry.name = $"Item_{item.id_item}";
            entry.GetComponentInChildren<TextMeshProUGUI>().text = item.name;
            entry.GetComponentInChildren<Button>().onClick.AddListener(() => ShopDetailPanel.Instance.DisplayItemDetails(item));
        }
    }
}
