/*
 * Defines a configurable reaction to being shot. Shooted(shootPos) runs these steps in a fixed
 * order: collider disabling, a random sound, an Animator parameter, the eventsOnShoot UnityEvent,
 * points with optional floating text, a LevelManagerScript notification chosen by type, and
 * finally timed disable, fade and destroy coroutines. Serialized flags switch each step on or off.
 * OnEnable turns the collider back on, so an object that is deactivated and later re-enabled can
 * be shot again. Shooted is virtual, so subclasses can add steps after the base reaction.
 */
using System.Collections;
using UnityEngine;
using UnityEngine.Events;

public class ShootableScript : MonoBehaviour
{
    /// <summary>
    /// Selects which Animator setter Shooted uses for animParameterNameOnShoot.
    /// </summary>
    public enum AnimationParametersTypes
    {
        Bool,
        Trigger,
        Float,
        Int
    }

    /// <summary>
    /// None sends no LevelManagerScript notification.
    /// </summary>
    enum ShootableTypes { Chicken, Plane, Balloon, None }

    [SerializeField]
    bool disableColliderAfterShoot;

    [SerializeField] bool disableOnShoot;
    [SerializeField] float disableTimer;
    [SerializeField] bool destroyOnShoot;
    [SerializeField] float destroyTimer;
    [SerializeField] bool fadeOnShoot;
    [SerializeField] float fadeTimer;

    [SerializeField] bool playSoundOnShoot;
    [SerializeField, Range(0, 1)] float volume = 1;
    [SerializeField] AudioClip[] audioOnShoot;

    [SerializeField] bool playAnimOnShoot;
    [SerializeField] AnimationParametersTypes onShootAnimationParametersType = AnimationParametersTypes.Trigger;
    [SerializeField] string animParameterNameOnShoot;
    public UnityEvent eventsOnShoot;

    [SerializeField] ShootableTypes shootableType = ShootableTypes.None;

    [SerializeField] bool addPointsOnShoot;
    [SerializeField] int pointsOnShoot;
    [SerializeField] bool showFloatingText;
    [SerializeField] Transform showAtTransform;
    [SerializeField] bool showAtShootPos;
    [SerializeField] Transform floatingTextParentTransform;
    [SerializeField] bool setParentAsFloatingTextParent;
    [SerializeField] bool setFloatingTextLayer;

    [SerializeField] bool enableColliderOnEnable = true;

    SpriteRenderer spriteRenderer;
    private Animator anim;

    Collider2D ShootableCollider;

    // Start is called before the first frame update
    void Start()
    {
        // Cached in Start, so if Shooted runs before Start, anim is still null and the animation
        // step is skipped.
        anim = GetComponent<Animator>();

        spriteRenderer = GetComponent<SpriteRenderer>();
    }

    public void FastDestroy()
	{
        Destroy(gameObject);
	}

    /// <summary>
    /// Changes the points awarded and shown by later shots of this instance.
    /// </summary>
    public void SetPointsOnShoot(int points)
	{
        pointsOnShoot = points;
	}

    public virtual void Shooted(Vector2 shootPos)
    {
        if (disableColliderAfterShoot)
        {
            ToggleCollider(false);
        }

        if (playSoundOnShoot)
        {
            if (audioOnShoot.Length > 0)
            {
                // Random.Range with ints excludes the upper bound, so any index from 0 to Length-1
                // can be picked.
                SoundManagerScript.Instance?.PlaySFX(audioOnShoot[Random.Range(0, audioOnShoot.Length)], volume);
            }
        }

        if (playAnimOnShoot)
        {
            if (anim != null)
            {
                // Bool is set to true and Float and Int to 1; a Trigger is simply fired.
                switch (onShootAnimationParametersType)
                {
                    case AnimationParametersTypes.Bool:
                        anim.SetBool(animParameterNameOnShoot, true);
                        break;
                    case AnimationParametersTypes.Trigger:
                        anim.SetTrigger(animParameterNameOnShoot);
                        break;
                    case AnimationParametersTypes.Float:
                        anim.SetFloat(animParameterNameOnShoot, 1);
                        break;
                    case AnimationParametersTypes.Int:
                        anim.SetInteger(animParameterNameOnShoot, 1);
                        break;
                    default:
                        break;
                }
            }
        }

        eventsOnShoot?.Invoke();

        if (addPointsOnShoot)
        {
            LevelManagerScript.Instance.AddPoints(pointsOnShoot);

            // The text position defaults to this object. showAtShootPos wins over showAtTransform
            // when both are set.
            Vector3 pos = transform.position;

            if (showFloatingText)
            {
                if (showAtShootPos)
                {
                    pos = shootPos;
                }
                else if (showAtTransform != null)
                {
                    pos = showAtTransform.position;
                }

                if (floatingTextParentTransform == null && setParentAsFloatingTextParent)
                {
                    // Stored in the field, so the parent is looked up once and kept for later
                    // shots.
                    floatingTextParentTransform = transform.parent;
                }

                if (setFloatingTextLayer == false)
                {
                    FloatingTextManager.Instance.ShowFloatingText(pos, pointsOnShoot.ToString(), floatingTextParentTransform);
                }
                else
                {
                    // Uses one above this sprite's order on the same sorting layer, so the text
                    // draws in front of it.
                    FloatingTextManager.Instance.ShowFloatingText(pos, pointsOnShoot.ToString(), floatingTextParentTransform,
                        spriteRenderer.sortingLayerID, spriteRenderer.sortingOrder + 1);
                }
            }
        }

        switch (shootableType)
        {
            case ShootableTypes.Chicken:
                LevelManagerScript.Instance?.KilledChicken();
                break;
            case ShootableTypes.Plane:
                LevelManagerScript.Instance?.ShootedPlane();
                break;
            case ShootableTypes.Balloon:
                LevelManagerScript.Instance?.ShootedBalloon();
                break;
        }

        // The three timers run independently. Once the object is deactivated its coroutines stop,
        // so a disableTimer shorter than fadeTimer or destroyTimer cuts the fade or the destroy
        // short.
        if (disableOnShoot == true)
            StartCoroutine(DisableTimerMethod());
        if (fadeOnShoot == true)
            StartCoroutine(FadeTimerMethod());
        if (destroyOnShoot == true)
            StartCoroutine(DestroyTimerMethod());
    }

    public IEnumerator DisableTimerMethod()
    {
        // WaitForSeconds counts scaled game time.
        yield return new WaitForSeconds(disableTimer);

        gameObject.SetActive(false);
    }

    public IEnumerator DestroyTimerMethod()
    {
        yield return new WaitForSeconds(destroyTimer);

        Destroy(this.gameObject);
    }

    public IEnumerator FadeTimerMethod()
    {
        float yieldTimer = 0;
        while (yieldTimer < fadeTimer)
        {
            yieldTimer += Time.deltaTime;

            if (fadeOnShoot == true && spriteRenderer != null)
            {
                // Alpha falls linearly from 1 to 0; with fadeTimer 0.5, alpha is 0.5 after 0.25 s.
                // Color.Lerp clamps t, so the last frame's overshoot still ends at 0. The colour
                // is set to white, replacing any tint.
                spriteRenderer.color = Color.Lerp(Color.white, new Color(1, 1, 1, 0), yieldTimer / fadeTimer);
            }
            yield return null;
        }
    }

    private void OnEnable()
    {
        if (enableColliderOnEnable)
        {
            ToggleCollider(true);
        }
    }

    private void ToggleCollider(bool Enable)
    {
        // Looked up lazily because OnEnable can call this before any other initialisation has run.
        if (ShootableCollider == null)
        {
            ShootableCollider = GetComponent<Collider2D>();
        }

        ShootableCollider.enabled = Enable;
    }

    private void EnableCollider()
    {
        ToggleCollider(true);
    }

    private void DisableCollider()
    {
        ToggleCollider(false);
    }
}
