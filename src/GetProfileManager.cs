/*
 * Serializable shapes for parsing the profile reply with JsonUtility: a success flag, messages in
 * English and Indonesian, the profile fields, and an inventory array.
 */
using UnityEngine;
using UnityEngine.Networking;

[System.Serializable]
public class ProfileData
{
    public string username;
    public string email;
    public int id_profile;
    public int level;
    public int xp;
    public int coin;
    public int diamond;
    public int high_score;
    /// <summary>
    /// UpdateDataFromProfile copies this into GameData.code_refferal, the field that the referral
    /// code labels read.
    /// </summary>
    public string code_invite;
}

[System.Serializable]
public class GetProfileResponse
{
    public bool success;
    public string message_en;
    public string message_id;
    public ProfileData data;
    public InventoryItem[] inventory;
}

[System.Serializable]
public class InventoryItem
{
    public int item_id;
    public int quantity;
    public int is_equipped;
    public int category_id;
    public int skin_category_id;
    public int item_object_id;
    public string item_name;
    public string skin_name;
    public string long_description;
}
