using UnityEngine;
using TMPro; // Pastikan namespace ini ada untuk TextMeshPro

public class VersionDisplay : MonoBehaviour
{
    // Variabel untuk referensi komponen Text
    public TMP_Text versionText;

    void Start()
    {
        // Periksa apakah variabel 'versionText' telah diisi
        if (versionText != null)
        {
            // Application.version adalah nilai dari Project Settings > Player > Version
            versionText.text = "v" + Application.version;
        }
        else
        {
            // Memberikan peringatan jika variabel 'versionText' belum disetel
            Debug.LogWarning("Version Text is not assigned in the inspector.");
        }
    }
}
