/*
 * Keeps one list of pre-instantiated, inactive objects per PrefabType, built in Awake from the
 * inspector configs. GetPooledObject hands out the first inactive object or grows the list up to
 * maxPoolSize. Once the list is full it either cycles through existing objects or raises
 * onPoolFull with true. Callers activate the object themselves, and ReturnToPool only raises
 * onPoolFull with false so listeners can resume.
 */
using System;
using System.Collections.Generic;
using UnityEngine;

public class ObjectPoolScript : MonoBehaviour
{
    [SerializeField] private List<PoolConfig> poolConfigs;
    private Dictionary<PrefabType, List<GameObject>> pools;
    
    // Observer pattern
    public delegate void OnPoolFull(PrefabType prefabType, bool IsFull); //  Bool false means pool is not full
    public static event OnPoolFull onPoolFull;
    
    // Prefab types
    public enum PrefabType
    {
        BigChickenRight, 
        UpBigChickenRight, 
        
        BigChickenLeft, 
        UpBigChickenLeft,
        
        MediumChickenRight, 
        UpMediumChickenRight, 
        
        MediumChickenLeft, 
        UpMediumChickenLeft, 
        
        SmallChickenRight, 
        UpSmallChickenRight, 
        
        SmallChickenLeft, 
        UpSmallChickenLeft,
        
        StandingChicken, 
        Leaf, 
        BulletHole,
        
        Plane,
        Ballon
    }

    private void Awake()
    {
        pools = new Dictionary<PrefabType, List<GameObject>>();

        foreach (var config in poolConfigs)
        {
            InitializePool(config);
        }
    }

    private void InitializePool(PoolConfig config)
    {
        List<GameObject> pool = new List<GameObject>();
        // Dictionary.Add throws on a duplicate key, so a second config with the same type halts
        // pool setup at that config.
        pools.Add(config.type, pool);

        PopulatePool(config, pool, config.initialPoolSize);
        config.lastPrefabIndex = 0;
    }

    private void PopulatePool(PoolConfig config, List<GameObject> pool, int count)
    {
        for (int i = 0; i < count; i++)
        {
            // Each object is created inactive and given its parent's z, e.g. a parent at z = 5
            // puts the object at z = 5 while its own x and y are kept.
            GameObject obj = Instantiate(config.prefab, config.parent ? config.parent : null);
            obj.SetActive(false);
            float z = obj.transform.parent ? obj.transform.parent.position.z : obj.transform.position.z;
            obj.transform.position = new Vector3(obj.transform.position.x, obj.transform.position.y, z);
            pool.Add(obj);
            // The cap is checked after each add, so asking for more objects than maxPoolSize
            // allows stops at the cap.
            if(pool.Count >= config.maxPoolSize)
                break;
        }
    }

    public GameObject GetPooledObject(PrefabType type)
    {
        if (pools.TryGetValue(type, out List<GameObject> pool))
        {
            foreach (GameObject obj in pool)
            {
                // Returns the first inactive object in creation order; nothing marks it as taken,
                // so it stays available until the caller activates it.
                if (!obj.activeInHierarchy)
                    return obj;
            }

            return IncreasePoolSize(type);
        }

        return null;
    }

    private GameObject IncreasePoolSize(PrefabType type)
    {
        PoolConfig config = poolConfigs.Find(c => c.type == type);

        if (config != null)
        {
            List<GameObject> pool = pools[type];
            if (pool.Count < config.maxPoolSize)
            {
                int previousCount = pool.Count;
                PopulatePool(config, pool, config.poolIncreaseAmount);
                // previousCount is the index of the first newly added object, e.g. a pool of 5
                // grown by 1 returns pool[5].
                return pool[previousCount];
            }
            else if(config.allowRestartFromBeginning)
            {
                // At the cap, objects are handed out round-robin over the whole list whether or
                // not they are active, and lastPrefabIndex wraps to 0 past the end.
                GameObject obj = pool[config.lastPrefabIndex];
                config.lastPrefabIndex += 1;
                if (config.lastPrefabIndex >= pool.Count)
                {
                    config.lastPrefabIndex = 0;
                }
                return obj;
            }
            
            // Noitfy pool is full
            onPoolFull?.Invoke(type, true);
        }

        // Null means the type has no config, or the pool is full and may not restart.
        return null;
    }

    public void ReturnToPool(PrefabType type)
    {
        // Only signals "not full" for the type; the object itself is not touched here.
        onPoolFull?.Invoke(type, false);
    }
}

[Serializable]
public class PoolConfig
{
    public ObjectPoolScript.PrefabType type;
    public GameObject prefab;
    /// <summary>
    /// Pooled objects are created under this transform, or at the scene root when it is empty.
    /// </summary>
    public Transform parent;
    public int initialPoolSize = 5;
    public int maxPoolSize = 10;
    public int poolIncreaseAmount = 1;
    public bool allowRestartFromBeginning;
    [HideInInspector] public int lastPrefabIndex;
}
