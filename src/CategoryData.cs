/*
 * A plain serializable record holding one category's id, name and display order.
 */
using System;
using UnityEngine;
using UnityEngine.Networking;
using TMPro; 
using UnityEngine.UI;

// --- DATA STRUCTURES ---

[Serializable]
public class CategoryData
{
    public int id_category;
    public string category_name;
    public int display_order;
}
