/*
 * Drops pooled chickens at a fixed height and random x positions, in timed batches. Start can
 * release one batch at once, and it starts the spawn loop if the game is Playing or
 * spawnInAnyState is set. Game-state events stop the loop outside Playing and restart it when
 * Playing returns, and pool events pause it while this prefab type's pool is full. spawnCoroutine
 * holds the running loop, and every start path checks that it is null, so only one loop runs.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;

public class DownChickensSpawnerScript : MonoBehaviour
{
    [SerializeField]
    private ObjectPoolScript poolScript;

    [SerializeField]
    private ObjectPoolScript.PrefabType type;

    [SerializeField]
    [Tooltip("Minimum interval between spawns.")]
    private float minSpawnInterval = 1f;

    [SerializeField]
    [Tooltip("Maximum interval between spawns.")]
    private float maxSpawnInterval = 3f;

    [SerializeField]
    [Tooltip("Minimum number of chickens to spawn per interval.")]
    private int minChickensToSpawn = 1;

    [SerializeField]
    [Tooltip("Maximum number of chickens to spawn per interval.")]
    private int maxChickensToSpawn = 4;

    [SerializeField]
    [Tooltip("Fixed height for spawning chickens.")]
    private float spawnYPos;

    [SerializeField]
    private float maxXRange = 2f;

    [SerializeField]
    private bool spawnOnStart = true;

    private Coroutine spawnCoroutine;

    [SerializeField]
    private bool spawnInAnyState;


    private void Start()
    {
        if (spawnOnStart)
        {
            // The integer Random.Range excludes its upper bound, hence the +1, so the defaults
            // give 1 to 4 chickens. This first batch is placed in a single frame with no gaps.
            int chickensToSpawn = Random.Range(minChickensToSpawn, maxChickensToSpawn + 1);
            for (int i = 0; i < chickensToSpawn; i++)
            {
                SpawnChicken();
            }
        }

        if (GameManagerScript.Instance.GetCurrentState() == MoorhuhnCore.GameLibrary.GameState.Playing ||  spawnInAnyState)
        {
            if (spawnCoroutine == null)
            {
                spawnCoroutine = StartCoroutine(SpawnChickens());
            }
        }
    }

    private IEnumerator SpawnChickens()
    {
        while (true)
        {
            // Float bounds are inclusive, so the pause before each batch is anywhere from
            // minSpawnInterval to maxSpawnInterval seconds.
            float waitTime = Random.Range(minSpawnInterval, maxSpawnInterval);
            yield return new WaitForSeconds(waitTime);

            int chickensToSpawn = Random.Range(minChickensToSpawn, maxChickensToSpawn + 1);
            for (int i = 0; i < chickensToSpawn; i++)
            {
                SpawnChicken();
                // The gap after each chicken grows by 0.05 s. A batch of 3 waits 1, 1.05 and 1.1
                // s, so 3.15 s pass before the next interval's wait begins.
                float innerWaitTime = 1f + 0.05f * i;
                yield return new WaitForSeconds(innerWaitTime);
            }
        }
    }

    private void SpawnChicken()
    {

        if (poolScript == null)
        {
            // Falls back to the first pool found in the scene when none was assigned. If there is
            // still no pool, or the pool hands back null, this spawn is skipped.
            poolScript = FindFirstObjectByType<ObjectPoolScript>();
        }
        GameObject chicken = poolScript?.GetPooledObject(type);
        if (chicken != null)
        {
            float xPosition = Random.Range(-maxXRange, maxXRange);
            // x is a world position within ±maxXRange and does not follow the camera; the pooled
            // chicken keeps its own z.
            chicken.transform.position = new Vector3(xPosition, spawnYPos, chicken.transform.position.z);
            chicken.SetActive(true);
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

    private void GameManagerScript_GameStateChanged(MoorhuhnCore.GameLibrary.GameState newState)
    {
        if (spawnInAnyState)
        {
            return;
        }
        if (newState != MoorhuhnCore.GameLibrary.GameState.Playing)
        {
            if (spawnCoroutine != null)
            {
                StopCoroutine(spawnCoroutine);
                spawnCoroutine = null;
            }
        }
        else
        {
            // StartCoroutine cannot run on an inactive object, hence the activeInHierarchy check.
            if (spawnCoroutine == null && gameObject.activeInHierarchy)
            {
                spawnCoroutine = StartCoroutine(SpawnChickens());
            }

        }
    }

    /// <summary>
    /// Pool-full pauses the loop for this prefab type only; the not-full signal resumes it while
    /// spawning may run.
    /// </summary>
    private void ObjectPoolScript_onPoolFull(ObjectPoolScript.PrefabType prefabType, bool IsFull)
    {
        if (prefabType != type)
        {
            return;
        }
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
            if (spawnCoroutine == null && gameObject.activeInHierarchy && (spawnInAnyState || GameManagerScript.Instance.GetCurrentState() == MoorhuhnCore.GameLibrary.GameState.Playing))
            {
                spawnCoroutine = StartCoroutine(SpawnChickens());
            }

        }
    }
}
