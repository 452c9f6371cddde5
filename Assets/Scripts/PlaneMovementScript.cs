/*
 * Flies a pooled plane across the screen from a random side at a random speed and height,
 * optionally drifting toward new random heights, and lets it fall and explode once shot. OnEnable
 * runs Initialize and starts a once-per-second boundary check. Update moves the plane unless the
 * game is paused or over. The plane leaves play by deactivating itself, either on reaching the
 * ground after being shot or on leaving the bounds. OnDisable then reports back to the pool so
 * spawning can resume.
 */
using System.Collections;
using MoorhuhnCore.GameLibrary;
using UnityEngine;

public class PlaneMovementScript : MonoBehaviour
{
    public bool IsAlive = true; // Flag to determine if the chicken is alive
    [SerializeField] private ObjectPoolScript poolScript;

    [Tooltip("Minimum flying speed of the chicken.")]
    [SerializeField] private float minSpeed = 2f;
    [Tooltip("Maximum flying speed of the chicken.")]
    [SerializeField] private float maxSpeed = 5f;
    [Tooltip("Minimum flying height of the chicken.")]
    [SerializeField] private float minHeight = 1f;
    [Tooltip("Maximum flying height of the chicken.")]
    [SerializeField] private float maxHeight = 5f;
    [SerializeField] private float startXPosition = 16f;
    [SerializeField] private bool stopMovingVertically = true;
    [Tooltip("Interval for randomizing amplitude and frequency.")]
    [SerializeField] private float MinTimechangeInterval = 1f; // interval for changing amplitude and frequency
    [Tooltip("Interval for randomizing amplitude and frequency.")]
    [SerializeField] private float MaxTimechangeInterval = 5f; // interval for changing amplitude and frequency
    [Tooltip("Speed at which the plane moves vertically.")]
    [SerializeField] private float verticalSpeed = 1f;
    [Tooltip("Initial fall speed when the chicken dies.")]
    [SerializeField] private float fallSpeed = 0.5f;
    [SerializeField] private float groundYPosition = -0.75f;
    private float speed;
    [SerializeField] private Vector3 direction;
    private float changeTimer;
    private float targetY;
    private Animator anim;
    private float previousY;
    private AudioSource audioSource;
    [SerializeField] private AudioClip flyingSound;
    [SerializeField] private AudioClip shootedSound;
    [SerializeField] private AudioClip explodeSound;
    [SerializeField] private GameObject[] flagPrefabs;
    [SerializeField] private Transform flagSpawnPos;
    [SerializeField] private ParticleSystem shootedParticleSystem;
    [SerializeField] private ObjectPoolScript.PrefabType prefabType;
    [SerializeField] private bool returnToBool = true;
    private Coroutine boundaryCheckCoroutine; // Coroutine to check boundary

    private float checkInterval = 1f; // Check every 1 second

    [SerializeField] private float maxAndMinYBeforeDeavtivate = 4.5f;
    [SerializeField] private float maxAndMinXBeforeDeavtivate = 19f;

    public void Initialize()
    {
        IsAlive = true;
        audioSource = GetComponent<AudioSource>();
        PlaySound(flyingSound, true);
        
        anim = GetComponent<Animator>();
        
        if (shootedParticleSystem != null && shootedParticleSystem.isPlaying)
        {
            shootedParticleSystem.Stop();
            shootedParticleSystem.Clear();
        }
        
        SetRandomMovementParameters();
        
        // Each activation picks one flag prefab at random, creates it at the spawn point and
        // parents it to the plane so it moves along.
        GameObject flag = Instantiate(flagPrefabs[Random.Range(0, flagPrefabs.Length)], flagSpawnPos.position, Quaternion.identity);
        flag.transform.SetParent(transform);
    }

    private void SetRandomMovementParameters()
    {
        speed = Random.Range(minSpeed, maxSpeed);

        float xPos = startXPosition;
        
        // A left-flying plane starts at +startXPosition and a right-flying one at its negative,
        // e.g. 16 or -16, so each enters on the side opposite its heading.
        if (Random.Range(0, 2) == 0)
        {
            direction = Vector3.left;
        }
        else
        {
            direction = Vector3.right;
            xPos = -xPos;
        }
        
        targetY = Random.Range(minHeight, maxHeight);
        // previousY starts at the spawn height so the first vertical-direction check compares
        // against where the plane began.
        previousY = targetY;
        
        transform.localPosition = new Vector3(xPos, targetY, transform.localPosition.z);
        
        changeTimer = Random.Range(MinTimechangeInterval, MaxTimechangeInterval); // Timer for changing the direction
        
        UpdatePlaneOrientation();
    }

    private void UpdatePlaneOrientation()
    {
        Vector3 localScale = transform.localScale;
        localScale.x = direction == Vector3.right ? -Mathf.Abs(localScale.x) : Mathf.Abs(localScale.x);
        transform.localScale = localScale;
    }

    private void Update()
    {
        if (GameManagerScript.Instance.GetCurrentState() == GameState.Paused ||
            GameManagerScript.Instance.GetCurrentState() == GameState.GameOver)
        {
            return;
        }
        
        MovePlane();
    }

    private void MovePlane()
    {
        float moveX = HorizontalMovement();
        float moveY = VerticalMovement();
        transform.Translate(new Vector3(moveX, moveY, 0));
        
        if (IsAlive)
        {
            // change speed and direction after interval
            changeTimer -= Time.deltaTime;
            if (changeTimer <= 0)
            {
                // A new target height is rolled on each timer expiry; it only affects flight when
                // vertical movement is enabled.
                targetY = Random.Range(minHeight, maxHeight);
                changeTimer = Random.Range(MinTimechangeInterval, MaxTimechangeInterval); // Reset the timer
            }

            if (!stopMovingVertically)
            {
                anim.SetFloat("YSpeed",DetectVerticalMovement());
            }
        }
        else
        {
            // A shot plane keeps its horizontal speed and sinks at fallSpeed until its world y
            // reaches groundYPosition. It then explodes, shakes the camera and deactivates, which
            // runs OnDisable.
            if (transform.position.y <= groundYPosition)
            {
                SoundManagerScript.Instance.PlaySFX(explodeSound);
                LevelManagerScript.Instance?.ShakeCamera(1f);
                
                // Remove plane from screen
                gameObject.SetActive(false);
            }
        }
    }

    private float HorizontalMovement()
    {
        return direction.x * speed * Time.deltaTime;
    }

    private float VerticalMovement()
    {
        if (IsAlive)
        {
            if (!stopMovingVertically)
            {
                // MoveTowards caps the step at verticalSpeed * deltaTime, and subtracting the
                // current y turns it into a delta for Translate, e.g. y 2, target 3, speed 1,
                // deltaTime 0.02 gives 0.02; at the target it gives 0.
                return Mathf.MoveTowards(transform.position.y, targetY, verticalSpeed * Time.deltaTime) - transform.position.y;
            }

            return 0f;
        }
        else
        {
            return -1f * fallSpeed * Time.deltaTime;
        }
    }

    /// <summary>
    /// Returns 1, -1 or 0 by comparing with the y from the previous call, then stores the new y, so
    /// it must be called once per frame to track motion.
    /// </summary>
    private float DetectVerticalMovement()
    {
        float currentY = transform.position.y;
        float movementDirection = 0f;

        if (currentY > previousY)
        {
            movementDirection = 1f; // Moving up
        }
        else if (currentY < previousY)
        {
            movementDirection = -1f; // Moving down
        }

        previousY = currentY;

        return movementDirection;
    }
    
    public void Shooted()
    {
        if (IsAlive)
        {
            // YSpeed is zeroed here because DetectVerticalMovement is no longer called once the
            // plane is dead.
            anim.SetFloat("YSpeed", 0);
            PlaySound(shootedSound, true);
            if (shootedParticleSystem != null)
            {
                shootedParticleSystem.Play();
            }

            // Clearing IsAlive switches MovePlane and VerticalMovement to the falling branch; the
            // guard keeps repeat hits from replaying sound and particles.
            IsAlive = false;
        }
    }

    private void PlaySound(AudioClip clip, bool loop)
    {
        // Stopping first restarts playback from the start even when the same clip was already
        // playing.
        audioSource.Stop();
        audioSource.clip = clip;
        audioSource.loop = loop;
        audioSource.Play();
    }

    private void OnEnable()
    {
        Initialize();
        boundaryCheckCoroutine = StartCoroutine(CheckBoundary());
    }

    private void OnDisable()
    {
        if (shootedParticleSystem != null && shootedParticleSystem.isPlaying)
        {
            shootedParticleSystem.Stop();
        }

        if (returnToBool)
        {
            if(poolScript == null)
            {
                poolScript = FindFirstObjectByType<ObjectPoolScript>();
            }
            
            // Raises the pool's "not full" event for this type, which lets a halted spawner start
            // again.
            poolScript?.ReturnToPool(prefabType);
        }

        if (boundaryCheckCoroutine != null)
        {
            // Clearing the handle leaves no stale reference for the next activation, when OnEnable
            // starts a fresh check.
            StopCoroutine(boundaryCheckCoroutine);
            boundaryCheckCoroutine = null;
        }
        StopAllCoroutines();
    }
    
    IEnumerator CheckBoundary()
    {
        while (true)
        {
            if (IsOutOfBounds())
            {
                DeactivatePlane();
            }
            yield return new WaitForSeconds(checkInterval);
        }
    }

    private bool IsOutOfBounds()
    {
        // Only the edge in the travel direction counts, so the spawn point on the other side (±16
        // against ±19) never triggers removal; y beyond ±4.5 always does.
        if (direction == Vector3.right)
        {
            if (transform.position.x > maxAndMinXBeforeDeavtivate)
            {
                return true;
            }
        }
        else
        {
            if (transform.position.x < -maxAndMinXBeforeDeavtivate)
            {
                return true;
            }
        }

        return transform.position.y < -maxAndMinYBeforeDeavtivate || transform.position.y > maxAndMinYBeforeDeavtivate;
    }

    private void DeactivatePlane()
    {
        gameObject.SetActive(false);
    }
}
