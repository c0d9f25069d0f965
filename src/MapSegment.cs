/*
 * Sets this object's box collider to trigger, and the first time an object tagged "Player" enters
 * it, asks MapManager.Instance to spawn the next segment; every later entry does nothing.
 */
using UnityEngine;

[RequireComponent(typeof(BoxCollider))]
public class MapSegment : MonoBehaviour
{
    public Transform SpawnPoint; 
    private BoxCollider spawnTrigger;
    private bool hasTriggered = false;

    void Awake()
    {
        spawnTrigger = GetComponent<BoxCollider>();
        if (spawnTrigger == null) spawnTrigger = gameObject.AddComponent<BoxCollider>();
        spawnTrigger.isTrigger = true;
    }

    void OnTriggerEnter(Collider other)
    {
        if (other.CompareTag("Player") && !hasTriggered)
        {
            hasTriggered = true;
            MapManager.Instance.SpawnNextSegment();
        }
    }
}
