/*
 * Places a random batch of pooled leaves around SpawnPos each time SpawnLeafs is called; it has no
 * timer of its own.
 */
using UnityEngine;
public class LeafSpawnerScript : MonoBehaviour
{
    [SerializeField]
    private ObjectPoolScript poolScript;
    [SerializeField]
    private ObjectPoolScript.PrefabType type;

    [SerializeField]
    private Transform SpawnPos;

    [SerializeField]
    [Tooltip("Minimum number of chickens to spawn per interval.")]
    private int minLeafsToSpawn = 1;

    [SerializeField]
    [Tooltip("Maximum number of chickens to spawn per interval.")]
    private int maxLeafsToSpawn = 4;

    [SerializeField]
    [Tooltip("The horizontal range outside the camera view for spawning chickens.")]
    private float spawnOffsetX = 2f;

    [SerializeField]
    [Tooltip("The horizontal range outside the camera view for spawning chickens.")]
    private float spawnOffsetY = 0.5f;

    public void SpawnLeafs()
    {
        // The integer Random.Range excludes its upper bound, so the +1 makes maxLeafsToSpawn
        // reachable: the defaults give 1 to 4 leaves.
        int leafsToSpawn = Random.Range(minLeafsToSpawn, maxLeafsToSpawn + 1);
        for (int i = 0; i < leafsToSpawn; i++) {
            SpawnLeaf();
        }
     
    }

    private void SpawnLeaf()
    {
        // Uses the first pool in the scene when none is assigned. A missing pool or a null result
        // from it skips that leaf.
        if (poolScript == null) {
            poolScript = FindFirstObjectByType<ObjectPoolScript>();
        }
        GameObject leaf = poolScript?.GetPooledObject(type);
        if (leaf != null)
        {
            float spawnXPosition = SpawnPos.position.x + Random.Range(-spawnOffsetX, spawnOffsetX);
            float spawnYPosition = SpawnPos.position.y + Random.Range(-spawnOffsetY, spawnOffsetY);
            // Leaves land in a box of ±spawnOffsetX by ±spawnOffsetY around SpawnPos, and each
            // keeps the z it had in the pool.
            leaf.transform.position = new Vector3(spawnXPosition, spawnYPosition, leaf.transform.position.z);
            leaf.SetActive(true);
        }
    }

}
