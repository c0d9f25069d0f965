/// <summary>
/// Jenis benda lemparan; menentukan energi yang diambil dan lama stun (lihat ThrowableObject).
/// </summary>
public enum ThrowableType
{
    Fruit,
    Rock,
    Goat
}
