/// <summary>
/// Jenis data profil yang ditampilkan oleh DataDisplayManager.
/// </summary>
public enum DataType
{
    Username,
    Email,
    Level,
    Coin,
    Diamond,
    XP,
    HighScore,
    CodeInvite
}
