/*
 * Fills one leaderboard row prefab with a rank, name, level and score, and switches its background
 * sprite to mark the current user's row. Both methods do nothing beyond a log message when their
 * Inspector references are unassigned.
 */
using UnityEngine;
using TMPro;
using UnityEngine.UI;

public class LeaderboardCard : MonoBehaviour
{
    [Header("UI Elements")]
    public TMP_Text rankText;
    public TMP_Text usernameText;
    public TMP_Text levelText;
    public TMP_Text scoreText;

    [Header("Highlight Settings")]
    [SerializeField] private Image background;
    [SerializeField] private Sprite defaultSprite;
    [SerializeField] private Sprite highlightSprite;

    /// <summary>
    /// If any of the four text fields is unassigned, nothing is written, not even the scale reset.
    /// </summary>
    public void SetData(int rank, string username, int level, int score)
    {

        if (rankText == null || usernameText == null || levelText == null || scoreText == null)
        {
            Debug.LogError("[LBC] UI Elements belum dihubungkan di Inspector untuk card ini.");
            return; // Batalkan jika tidak ada komponen
        }
        // MEMAKSA SKALA ANAK KE SATU (SOLUSI RESET SKALA PREFAB)
        transform.localScale = Vector3.one;
        rankText.text = rank.ToString();
        usernameText.text = username;
        // A level of 7 is shown as "Lv.7".
        levelText.text = $"Lv.{level}";
        // "N0" adds group separators with no decimals using the current culture, so 12345 shows as
        // "12,345" under en-US.
        scoreText.text = score.ToString("N0");
    }

    /// <summary>
    /// All three references must be set. If any is missing, the current sprite stays as it was.
    /// </summary>
    public void SetHighlight(bool isCurrentUser)
    {
        // Cek awal sebelum memproses gambar
        if (background == null || highlightSprite == null || defaultSprite == null)
        {
            Debug.LogWarning("[LBC] Background Image atau Sprite Highlight/Default belum diset di Inspector.");
            return;
        }

        // Logic ganti Sprite
        if (isCurrentUser)
        {
            background.sprite = highlightSprite;
        }
        else
        {
            background.sprite = defaultSprite;
        }
    }
}
