/*
 * Activates pooled planes of one PrefabType at random intervals, running a single spawn loop only
 * while the game is Playing, or always with spawnInAnyState. The loop is stopped and restarted on
 * game state changes and on the pool's full and not-full events. spawnCoroutine stays null
 * whenever no loop runs, so at most one loop exists at a time.
 */
using System.Collections;
using MoorhuhnCore.GameLibrary;
using UnityEngine;

public class PlaneSpawnerScript : MonoBehaviour
{
    [Tooltip("Minimum interval between spawns.")]
    [SerializeField] private float minSpawnInterval = 1f; // Minimum spawn interval in seconds
    [Tooltip("Maximum interval between spawns.")]
    [SerializeField] private float maxSpawnInterval = 3f; // Maximum spawn interval in seconds
    [SerializeField] private ObjectPoolScript poolScript;
    [SerializeField] private ObjectPoolScript.PrefabType type;
    
    private Coroutine spawnCoroutine;

    [SerializeField] private bool spawnInAnyState;

    private void Start()
    {
        // OnEnable has already subscribed to both events by the time Start runs, so a later
        // Playing state or pool event can also start the loop.
        if (GameManagerScript.Instance.GetCurrentState() == GameState.Playing || spawnInAnyState)
        {
            if (spawnCoroutine == null)
            {
                spawnCoroutine = StartCoroutine(SpawnPlanes());
            }
        }
    }

    IEnumerator SpawnPlanes()
    {
        while (true)
        {
            float waitTime = Random.Range(minSpawnInterval, maxSpawnInterval);
            // The wait comes before each spawn, so the first plane appears only after
            // minSpawnInterval to maxSpawnInterval seconds.
            yield return new WaitForSeconds(waitTime);

            SpawnPlane();
        }
    }

    private void SpawnPlane()
    {
        if(poolScript == null)
        {
            poolScript = FindFirstObjectByType<ObjectPoolScript>();
        }
        
        GameObject plane = poolScript?.GetPooledObject(type);

        if (plane != null)
        {
            // Activating the pooled plane runs its OnEnable, which sets its position, speed and
            // flag.
            plane.SetActive(true);
        }
    }
    
    private void OnEnable()
    {
        GameManagerScript.GameStateChanged += GameManagerScript_GameStateChanged;
        ObjectPoolScript.onPoolFull += ObjectPoolScript_onPoolFull;
    }

    private void OnDisable()
    {
        GameManagerScript.GameStateChanged -= GameManagerScript_GameStateChanged;
        ObjectPoolScript.onPoolFull -= ObjectPoolScript_onPoolFull;
        // Deactivating the object stops its coroutines, so the next Playing starts the loop anew.
        spawnCoroutine = null;
    }

    private void GameManagerScript_GameStateChanged(GameState newState)
    {
        // With spawnInAnyState the loop ignores game state changes entirely.
        if (spawnInAnyState) return;
        
        if (newState == GameState.Playing)
        {
            if (spawnCoroutine == null && gameObject.activeInHierarchy)
            {
                spawnCoroutine = StartCoroutine(SpawnPlanes());
            }
        }
        else
        {
            if (spawnCoroutine != null)
            {
                StopCoroutine(spawnCoroutine);
                spawnCoroutine = null;
            }
        }
    }
    
    private void ObjectPoolScript_onPoolFull(ObjectPoolScript.PrefabType prefabType, bool IsFull)
    {
        if (prefabType != type) return;

        if (IsFull)
        {
            if (spawnCoroutine != null)
            {
                StopCoroutine(spawnCoroutine);
                spawnCoroutine = null;
            }
        }
        else
        {
            // A "not full" event arrives whenever any plane of this type deactivates, so the null
            // check keeps repeated events from starting a second loop.
            if (spawnCoroutine == null && gameObject.activeInHierarchy && (spawnInAnyState || GameManagerScript.Instance.GetCurrentState() == GameState.Playing))
            {
                spawnCoroutine = StartCoroutine(SpawnPlanes());
            }
        }
    }
}
