/*
 * Spawns pooled objects of one PrefabType at a fixed height and a random x within ±maxXRange, one
 * per random interval. Spawning runs while the game state is Playing, or in any state when
 * spawnInAnyState is set. spawnCoroutine holds the running loop; Start, the game-state handler and
 * the pool-full handler each start a loop only when it is null, and stop it by clearing it. A full
 * pool pauses spawning until the pool reports space again.
 */
using MoorhuhnCore.GameLibrary;
using System.Collections;
using UnityEngine;

public class StandingChickenSpawnerScript : MonoBehaviour
{
    [SerializeField] private ObjectPoolScript poolScript;
    [SerializeField] private ObjectPoolScript.PrefabType type;
    [SerializeField, Tooltip("Minimum interval between spawns.")] private float minSpawnInterval = 1.0f;
    [SerializeField, Tooltip("Maximum interval between spawns.")] private float maxSpawnInterval = 3.0f;

    [SerializeField, Tooltip("Fixed height for spawning chickens.")] private float spawnYPos = 0f;

    [SerializeField] private float maxXRange = 2f;

    Coroutine spawnCoroutine;

    [SerializeField]
    bool spawnInAnyState;

    private void Start()
    {
        // OnEnable has already subscribed by now, so if the game is not yet Playing, the state
        // handler starts the loop later.
        if(GameManagerScript.Instance.GetCurrentState() == GameState.Playing || spawnInAnyState)
        {
            if(spawnCoroutine == null)
			{
                spawnCoroutine = StartCoroutine(SpawnChickens());
            }
        }
    }

    private IEnumerator SpawnChickens()
    {
        while (true)
        {
            // Random.Range with floats includes both ends, so the defaults give waits of 1 to 3 s.
            // The wait comes first, so nothing spawns immediately.
            float spawnInterval = Random.Range(minSpawnInterval, maxSpawnInterval);
            yield return new WaitForSeconds(spawnInterval);
            SpawnChicken();
        }
    }

    private void SpawnChicken()
    {
        if (poolScript == null)
        {
            poolScript = FindFirstObjectByType<ObjectPoolScript>();
        }


        // Null when the pool has nothing of this type to hand out; the loop keeps running and
        // tries again on the next interval.
        GameObject chicken = poolScript?.GetPooledObject(type);
        if (chicken != null)
        {
            float spawnX = Random.Range(-maxXRange, maxXRange);

            // Keeps the pooled object's own z.
            chicken.transform.position = new Vector3(spawnX, spawnYPos, chicken.transform.position.z);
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

    private void GameManagerScript_GameStateChanged(GameState newState)
    {
        // With spawnInAnyState set, the loop ignores game state entirely.
        if (spawnInAnyState == true)
        {
            return;
        }

        if(newState != GameState.Playing)
		{
            if(spawnCoroutine != null)
			{
                StopCoroutine(spawnCoroutine);
                spawnCoroutine = null;
            }
		}
		else
		{
            // The active check matters because StartCoroutine cannot start on an inactive
            // GameObject.
            if(spawnCoroutine == null && gameObject.activeInHierarchy)
			{
                spawnCoroutine = StartCoroutine(SpawnChickens());
            }
		}

    }

    private void ObjectPoolScript_onPoolFull(ObjectPoolScript.PrefabType prefabType, bool IsFull)
    {
        if (prefabType != type)
        {
            return;
        }

        if (IsFull == true)
		{
            if(spawnCoroutine != null)
			{
                StopCoroutine(spawnCoroutine);
                spawnCoroutine = null;
            }
		}
		else
		{
            // Resumes only under the same conditions Start uses, plus the active check.
            if(spawnCoroutine == null && gameObject.activeInHierarchy && (spawnInAnyState || GameManagerScript.Instance.GetCurrentState() == GameState.Playing))
			{
                spawnCoroutine = StartCoroutine(SpawnChickens());
            }
		}
    }
}
