/*
 * Holds one item's data as public fields with no behaviour of its own; the [Serializable]
 * attribute lets serializers such as Unity's fill these fields by matching their exact names.
 */
using System;

[Serializable]
public class ItemData
{
    public int id_item;
    public string name;
    public string short_description;
    public string long_description;
    public int price_coin;
    public int price_diamond;
    public int price_rupiah;
    public int special_price_coin;
    public int special_price_diamond;
    public int special_price_rupiah;
    /// <summary>
    /// The can_buy and is_purchasable fields are ints, not bools, so any integer is stored as given
    /// rather than being limited to true or false.
    /// </summary>
    public int can_buy_coin;
    public int can_buy_diamond;
    public int can_buy_rupiah;
    public int is_purchasable;
    public int item_value_coin;
    public int item_value_diamond;
    public int item_object_id;
    public int category_id;
    public int skin_category_id;
}
