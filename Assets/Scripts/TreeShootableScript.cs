/*
 * Adds to the base shot reaction: takes a bullet hole of bulletHoleType from the object pool and
 * places it at the hit point.
 */
using UnityEngine;

public class TreeShootableScript : ShootableScript
{
    [SerializeField] private ObjectPoolScript poolScript;
    [SerializeField] private ObjectPoolScript.PrefabType bulletHoleType;

    public override void Shooted(Vector2 shootPos)
    {
        base.Shooted(shootPos);

        if (poolScript == null)
        {
            poolScript = Object.FindFirstObjectByType<ObjectPoolScript>();
        }

        // No hole appears if no pool is found or the pool has none to give.
        GameObject bulletHole = poolScript?.GetPooledObject(bulletHoleType);
        if (bulletHole != null)
        {
            bulletHole.transform.position = shootPos;
            bulletHole.SetActive(true);
        }
    }
}
