/*
 * Disables an object once it leaves a box around the world origin and, on disable, hands it back
 * to a pool. While the object is enabled, a coroutine tests its position every checkInterval
 * seconds and calls SetActive(false) once any bound is crossed. OnDisable then returns the object
 * by prefab type and stops the coroutine, and it does this whatever caused the object to be
 * disabled.
 */
using System.Collections;
using UnityEngine;

public class ChickenDeactivatorScript : MonoBehaviour
{
    [SerializeField]
    private bool returnToBool = true;

    [SerializeField]
    private ObjectPoolScript poolScript;

    [SerializeField]
    private ObjectPoolScript.PrefabType prefabType;

    [SerializeField]
    private float checkInterval = 1f;

    [SerializeField]
    private float maxAndMinYBeforeDeavtivate = 4.5f;

    [SerializeField]
    private float maxAndMinXBeforeDeavtivate = 19f;

    [SerializeField]
    private bool ignoreUp = false;

    [SerializeField]
    private bool playSoundOnHitGround = false;

    [SerializeField]
    private AudioClip soundOnHitGround;

    [SerializeField]
    [Range(0, 1)]
    private float volumeOnHitGround = 1f;

    private Coroutine boundaryCheckCoroutine;

    private void OnEnable()
    {
        boundaryCheckCoroutine = StartCoroutine(CheckBoundary());
    }

    private IEnumerator CheckBoundary()
    {
        while (true)
        {
            if (IsOutOfBounds())
            {
                DeactivateChicken();
            }
            yield return new WaitForSeconds(checkInterval);
        }
    }

    private bool IsOutOfBounds()
    {
        // Dropping below the lower bound counts as hitting the ground. The same test then disables
        // the object, which stops the coroutine, so the sound plays once per fall.
        if (transform.position.y < -maxAndMinYBeforeDeavtivate && playSoundOnHitGround)
        {
            SoundManagerScript.Instance.PlaySFX(soundOnHitGround, volumeOnHitGround);
        }
        
        // Example with the defaults: an x of -19.5 or a y of -4.6 is out. A y of 5 is out only
        // when ignoreUp is false, which lets objects rise above the top.
        return transform.position.x < -maxAndMinXBeforeDeavtivate || transform.position.x > maxAndMinXBeforeDeavtivate || transform.position.y < -maxAndMinYBeforeDeavtivate || (!ignoreUp && (transform.position.y > maxAndMinYBeforeDeavtivate));
    }

    private void DeactivateChicken()
    {
        gameObject.SetActive(false);
    }

    private void OnDisable()
    {
        if (returnToBool)
        {
            if (poolScript == null)
            {
                poolScript = FindFirstObjectByType<ObjectPoolScript>();
            }
            poolScript?.ReturnToPool(prefabType);
        }

        // Cancel the coroutine when the GameObject is disabled
        if (boundaryCheckCoroutine != null)
        {
            StopCoroutine(boundaryCheckCoroutine);
            boundaryCheckCoroutine = null;
        }
    }
}
