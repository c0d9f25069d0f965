using System;
using System.Collections.Generic;

/// <summary>
/// Pembungkus cache inventaris di PlayerPrefs, karena JsonUtility tidak bisa menyimpan list di level teratas.
/// </summary>
[Serializable]
public class InventoryDataContainer
{
    public List<InventoryItem> items;

    public InventoryDataContainer(List<InventoryItem> items)
    {
        this.items = items;
    }
}

// Jawaban get_inventory.php
[Serializable]
public class InventoryResponse
{
    public bool success;
    public string message_en;
    public InventoryItem[] inventory;
}

// Jawaban equip_item.php
[Serializable]
public class EquipResponse
{
    public bool success;
    public string message_en;
}
