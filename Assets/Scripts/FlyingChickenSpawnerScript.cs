/*
 * Spawns pooled chickens just beyond the left or right edge of the camera view at a fixed height,
 * in timed batches. Start measures half the view width once, starts the spawn loop when the game
 * is Playing or spawnInAnyState is set, and may release an immediate batch. Game-state events stop
 * the loop outside Playing and restart it in Playing, and pool-full events pause it for this
 * prefab type. Every start path checks that spawnCoroutine is null, so only one loop runs.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;

public class FlyingChickenSpawnerScript : MonoBehaviour
{
    [SerializeField]
    private ObjectPoolScript poolScript;

    [SerializeField]
    private ObjectPoolScript.PrefabType type;

    [SerializeField]
    private SpawnDirection spawnDirection = SpawnDirection.Right;

    /// <summary>
    /// When set, each spawn picks a side anew and writes it into spawnDirection, which replaces the
    /// serialized choice for later spawns too.
    /// </summary>
    [SerializeField]
    private bool randomSpawnDirection = false;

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
    private float spawnHeight = 2f;

    [SerializeField]
    [Tooltip("The horizontal range outside the camera view for spawning chickens.")]
    private float spawnOffset = 2f;

    [SerializeField]
    [Tooltip("Safe distance to spawn chickens away from the camera.")]
    private float safeDistance = 5f;

    [SerializeField]
    private Camera GameCamera;

    private Coroutine spawnCoroutine;

    private float screenHalfWidth;

    [SerializeField]
    private bool spawnInAnyState;

    [SerializeField]
    [Range(0, 1)]
    private float spawnAtStart = 0f;


    private enum SpawnDirection
    {
        Left,
        Right
    }

    private void Start()
    {
        CalculateScreenWidth();
        if (GameManagerScript.Instance.GetCurrentState() == MoorhuhnCore.GameLibrary.GameState.Playing ||  spawnInAnyState)
        {
            if (spawnCoroutine == null)
            {
                spawnCoroutine = StartCoroutine(SpawnChickens());
            }
        }
        // spawnAtStart is the chance of an immediate batch: 1 releases it every time, and 0.3
        // releases it roughly three times in ten.
        if (spawnAtStart >= Random.Range(0f, 1f)) {
        int chickensToSpawn = Random.Range(minChickensToSpawn, maxChickensToSpawn + 1);
            for (int i = 0; i < chickensToSpawn; i++)
            {
                SpawnChicken();
            }
        }
    }

    private void CalculateScreenWidth()
    {
        if (GameCamera == null)
        {
            GameCamera = Camera.main;
        }

        // For an orthographic camera, orthographicSize is half the view height, so multiplying by
        // aspect gives half the width: size 5 at 16:9 is about 8.89 units. The value is computed
        // only here, in Start, so later camera changes are not picked up.
        screenHalfWidth = GameCamera.orthographicSize * GameCamera.aspect;
    }

    private IEnumerator SpawnChickens()
    {
        while (true)
        {
            float waitTime = Random.Range(minSpawnInterval, maxSpawnInterval);
            yield return new WaitForSeconds(waitTime);

            // The +1 is needed because the integer Random.Range excludes its upper bound.
            int chickensToSpawn = Random.Range(minChickensToSpawn, maxChickensToSpawn + 1);
            for (int i = 0; i < chickensToSpawn; i++) {
                SpawnChicken();
                // Gaps of 1, 1.05, 1.1 seconds and so on follow each chicken, the last one
                // included, before the next interval wait.
                float innerWaitTime = 1f + 0.05f * i;
                yield return new WaitForSeconds(innerWaitTime);
            }
        }
    }

    private void SpawnChicken()
    {

        if (poolScript == null)
        {
            poolScript = FindFirstObjectByType<ObjectPoolScript>();
        }
        GameObject chicken = poolScript?.GetPooledObject(type);
        if (chicken != null)
        {
            float spawnXDirection = 1f;

            if (randomSpawnDirection)
            {
                // Random.Range(0, 2) returns 0 or 1, an even split between the sides.
                spawnDirection = (Random.Range(0, 2) == 0) ? SpawnDirection.Left : SpawnDirection.Right;
            }
            if (spawnDirection == SpawnDirection.Left)
            {
                spawnXDirection = -1f;
            }

            if (GameCamera == null)
            {
                GameCamera = Camera.main;
            }
            // Example: a camera at x 0 with half width 8.89 and safeDistance 5 puts a left spawn
            // at -13.89. The random shift then moves it by up to ±spawnOffset, so with the
            // defaults x falls between -15.89 and -11.89.
            float spawnXPosition = GameCamera.transform.position.x + ((screenHalfWidth + safeDistance) * spawnXDirection) + Random.Range(-spawnOffset, spawnOffset);

            // z is taken from this object's parent, so the spawner needs a parent transform.
            chicken.transform.position = new Vector3(spawnXPosition, spawnHeight, transform.parent.position.z);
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
            if (spawnCoroutine == null && gameObject.activeInHierarchy) {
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
            // Resuming requires the same Playing-or-any-state condition that Start uses, so a
            // not-full signal that arrives during a pause leaves spawning stopped.
            if (spawnCoroutine == null && gameObject.activeInHierarchy && (spawnInAnyState || GameManagerScript.Instance.GetCurrentState() == MoorhuhnCore.GameLibrary.GameState.Playing)) {
                spawnCoroutine = StartCoroutine(SpawnChickens());
            }


        }
    }
}
