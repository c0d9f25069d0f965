using UnityEngine;

/// <summary>
/// Menyambung lintasan tanpa akhir: setiap MapSegment yang dimasuki pemain meminta satu segmen baru.
/// </summary>
public class MapManager : MonoBehaviour
{
    public static MapManager Instance { get; private set; }

    [Header("Segments")]
    public GameObject segmentPrefab;
    [Tooltip("Segmen awal yang sudah ada di scene.")]
    public MapSegment startingSegment;

    // Segmen terakhir yang dipasang; segmen berikutnya muncul di SpawnPoint miliknya.
    private MapSegment lastSegment;

    void Awake()
    {
        if (Instance == null)
        {
            Instance = this;
        }
        else
        {
            Destroy(gameObject);
        }
        lastSegment = startingSegment;
    }

    public void SpawnNextSegment()
    {
        GameObject segment = Instantiate(segmentPrefab, lastSegment.SpawnPoint.position, lastSegment.SpawnPoint.rotation);
        lastSegment = segment.GetComponent<MapSegment>();
    }
}
