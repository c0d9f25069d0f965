using System;

// Jawaban get_all_shop_items.php
[Serializable]
public class ItemsResponse
{
    public bool success;
    public string message_id;
    public ItemData[] data;
}

// Jawaban update_rewards.php
[Serializable]
public class RewardUpdateResponse
{
    public bool success;
    public string message_id;
    /// <summary>
    /// JsonUtility does not serialize nullable ints, so these fields stay empty after parsing.
    /// </summary>
    public int? new_coin;
    public int? new_high_score;
}
