/*
 * Flies a chicken sprite sideways at a random speed and height, optionally bobbing up and down,
 * wraps it to the opposite edge when it leaves the play area, and makes it fall (and optionally
 * blink) once Die is called. OnEnable runs Initialize, which resets state and rolls the random
 * values; Update then runs MoveChicken while alive or a straight fall after death. Movement
 * freezes while the game is paused or over, except for main-menu chickens, which never consult the
 * game manager.
 */
using MoorhuhnCore.GameLibrary;
using UnityEngine;

public class MoorhuhnFlyingScript : MonoBehaviour
{
    [SerializeField] private bool moveInY; // Flag to determine if the chicken moves in Y direction

    [Tooltip("Minimum flying speed of the chicken.")]
    [SerializeField] private float minSpeed = 2f;
    [Tooltip("Maximum flying speed of the chicken.")]
    [SerializeField] private float maxSpeed = 5f;
    [Tooltip("Minimum flying height of the chicken.")]
    [SerializeField] private float minHeight = 1f;
    [Tooltip("Maximum flying height of the chicken.")]
    [SerializeField] private float maxHeight = 5f;
    [SerializeField] private float minVerticalChangeDirectionSpeed = 1f;
    [SerializeField] private float maxVerticalChangeDirectionSpeed = 3f;
    [Tooltip("Minimum speed of vertical movement.")]
    [SerializeField] private float minVerticalSpeed = 0.5f;
    [Tooltip("Maximum speed of vertical movement.")]
    [SerializeField] private float maxVerticalSpeed = 2f; // maximum amplitude of the movement
    [Tooltip("Interval for randomizing amplitude and frequency.")]
    [SerializeField] private float MinTimechangeInterval = 10f; // interval for changing amplitude and frequency
    [Tooltip("Interval for randomizing amplitude and frequency.")]
    [SerializeField] private float MaxTimechangeInterval = 30f; // interval for changing amplitude and frequency
    [Tooltip("Initial fall speed when the chicken dies.")]
    [SerializeField] private float initialFallSpeed = 2f;
    [Tooltip("Total duration for the blinking effect after the chicken dies.")]
    [SerializeField] private float blinkDuration = 1f;
    [Tooltip("Speed of blinking effect.")]
    [SerializeField] private float blinkSpeedDelay = 0.1f;
    [Tooltip("Time before starting the blinking effect.")]
    [SerializeField] private float blinkDelay = 0.5f;
    private float verticalSpeed;
    private float verticalChangeDirectionSpeed;
    public bool IsAlive = true; // Flag to determine if the chicken is alive
    [SerializeField] private bool blinkOnDeath; // Flag to determine if the chicken should blink on death
    private float speed;
    [SerializeField] private bool randomDirection;
    private Vector3 direction;
    private float changeTimer;
    [SerializeField] private float maxGameplayX = 18f;
    [SerializeField] private Vector3 moveDirection = Vector3.right;
    private SpriteRenderer spriteRenderer;
    private float fallSpeed;
    private bool isFalling;
    [SerializeField] bool mainMenuChicken;
    
    /// <summary>
    /// Resets the chicken for reuse. The color returns to white, which undoes any fade left by an
    /// interrupted blink, the fall speed is reset, and new movement values are rolled. Orientation
    /// is only recomputed for random directions; with a fixed moveDirection the prefab's own scale
    /// is kept.
    /// </summary>
    public void Initialize()
    {
        IsAlive = true;
        isFalling = false;
        spriteRenderer = GetComponent<SpriteRenderer>();
        spriteRenderer.color = Color.white;
        fallSpeed = initialFallSpeed;
        
        SetRandomMovementParameters();
        if (randomDirection)
        {
            UpdateChickenOrientation();
        }
    }

    private void SetRandomMovementParameters()
    {
        speed = Random.Range(minSpeed, maxSpeed);

        if (randomDirection)
        {
            direction = Random.Range(0, 2) == 0 ? Vector3.left : Vector3.right;
        }
        else
        {
            direction = moveDirection;
        }
        
        float height = Random.Range(minHeight, maxHeight);
        // Only y is randomized; x and z stay wherever the object already is, so its horizontal
        // start comes from outside this script.
        transform.position = new Vector3(transform.position.x, height, transform.position.z);
        
        verticalSpeed = Random.Range(minVerticalSpeed, maxVerticalSpeed);
        verticalChangeDirectionSpeed = Random.Range(minVerticalChangeDirectionSpeed, maxVerticalChangeDirectionSpeed);

        changeTimer = Random.Range(MinTimechangeInterval, MaxTimechangeInterval); // Timer for changing the direction
    }

    private void UpdateChickenOrientation()
    {
        Vector3 localScale = transform.localScale;
        // Keeps the scale magnitude and only sets its sign: negative x scale when heading right,
        // positive otherwise, e.g. a scale x of 1.5 becomes -1.5 for Vector3.right.
        localScale.x = direction == Vector3.right ? -Mathf.Abs(localScale.x) : Mathf.Abs(localScale.x);
        transform.localScale = localScale;
    }

    private void Update()
    {
        // Main-menu chickens skip this check, so they keep flying in any state without touching
        // GameManagerScript.Instance.
        if (!mainMenuChicken)
        {
            if (GameManagerScript.Instance.GetCurrentState() == GameState.Paused ||
                GameManagerScript.Instance.GetCurrentState() == GameState.GameOver)
            {
                return;
            }
        }
        
        if (IsAlive)
        {
            MoveChicken();
        }
        else if (isFalling)
        {
            // After death the chicken drifts in its last flight direction at a quarter of the fall
            // speed while sinking at the full fall speed, e.g. fallSpeed 2 gives 0.5 units/s
            // sideways and 2 units/s down; nothing here ends the fall.
            float moveX = direction.x * (fallSpeed / 4) * Time.deltaTime;
            float moveY = -1f * fallSpeed * Time.deltaTime;
            transform.Translate(new Vector3(moveX, moveY, 0));
        }
    }

    private void MoveChicken()
    {
        float moveX = direction.x * speed * Time.deltaTime;
        float moveY = 0;

        if (moveInY)
        {
            // The per-frame step is a sine times verticalSpeed, so the height itself oscillates
            // with an amplitude of about verticalSpeed / verticalChangeDirectionSpeed, e.g. 2 / 1
            // gives roughly two units each side of the wave's centre. Time.time ties the wave to
            // global time, not to the spawn moment.
            moveY = Mathf.Sin(Time.time * verticalChangeDirectionSpeed) * verticalSpeed * Time.deltaTime;
        }
        
        transform.Translate(new Vector3(moveX, moveY, 0));

        // teleport chicken to other side if chicken is out of sreen
        if ((transform.position.x <= -maxGameplayX && direction == Vector3.left) || (transform.position.x >= maxGameplayX && direction == Vector3.right))
        {
            // The wrap also needs the direction to match, so a chicken just placed on the far edge
            // and heading inward is not sent back; only exactly left or right directions ever
            // wrap.
            Teleport();
        }

        // change speed and direction after interval
        if (moveInY)
        {
            // Re-rolls speed and the vertical wave but keeps direction and height; this timer only
            // runs for chickens that move in y.
            changeTimer -= Time.deltaTime;
            if (changeTimer <= 0)
            {
                speed = Random.Range(minSpeed, maxSpeed);

                verticalSpeed = Random.Range(minVerticalSpeed, maxVerticalSpeed);
                verticalChangeDirectionSpeed = Random.Range(minVerticalChangeDirectionSpeed, maxVerticalChangeDirectionSpeed);
                changeTimer = Random.Range(MinTimechangeInterval, MaxTimechangeInterval); // Reset the timer
            }
        }
    }

    private void Teleport()
    {
        if (direction == Vector3.left)
        {
            // Mirrors x across zero, e.g. x = 18.1 moving right becomes -18.1, the entering side,
            // so the next frame's check does not fire again; y and z are kept.
            transform.position = new Vector3(transform.position.x * -1, transform.position.y, transform.position.z);
        }
        else
        {
            transform.position = new Vector3(transform.position.x * -1, transform.position.y, transform.position.z);
        }
    }

    public void Die()
    {
        if (IsAlive)
        {
            // The bonus script is told before the state changes, and the IsAlive guard makes
            // repeated hits count only once.
            ChickenBonusScript.Instance?.OnChickenKilled();
            isFalling = true;
            if (blinkOnDeath)
            {
                StartCoroutine(BlinkCoroutine());
            }
            IsAlive = false;
        }
    }

    private System.Collections.IEnumerator BlinkCoroutine()
    {
        yield return new WaitForSeconds(blinkDelay);
        
        float elapsedTime = 0f;
        Color originalColor = spriteRenderer.color; // Store the original color

        while (elapsedTime < blinkDuration)
        {
            if (spriteRenderer == null) yield break;
            
            // Alpha follows PingPong over elapsed / blinkSpeedDelay, so with 0.1 it rises from 0
            // to 1 in 0.1 s and falls back over the next 0.1 s; a blinkDuration of 1 gives about
            // five full blinks.
            spriteRenderer.color = new Color(
                originalColor.r,
                originalColor.g,
                originalColor.b,
                Mathf.PingPong(elapsedTime / blinkSpeedDelay, 1f)
            );

            elapsedTime += Time.deltaTime;
            yield return null; // Wait until the next frame
        }

        // Ensure the chicken returns to its original color at the end of the blink
        if (spriteRenderer != null)
        {
            spriteRenderer.color = originalColor;
        }
    }

    private void OnEnable()
    {
        Initialize();
    }

    private void OnDisable()
    {
        // Stops a running blink; if that happens mid-fade, the faded color stays until the next
        // OnEnable runs Initialize and restores white.
        StopAllCoroutines();
    }
}
