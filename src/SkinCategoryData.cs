using System;

// Representasi data skin dari array 'data'
[Serializable]
public class SkinCategoryData
{
    public int id_skin_category;
    public string skin_name;
    /// <summary>
    /// 1 means this is the default skin, 0 means it is not; the field is an int rather than a bool.
    /// </summary>
    public int is_default; // 1 for true, 0 for false
}

[Serializable]
public class SkinCategoriesResponse 
{
    public bool success;
    public string message_en;
    public string message_id;
    public SkinCategoryData[] data;
}
