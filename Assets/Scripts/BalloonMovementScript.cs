/*
 * Moves a balloon sideways at a random speed and height, and makes it drop once it is shot. Every
 * enable runs Initialize, so a pooled balloon becomes alive again with a fresh speed, direction
 * and height each time it is reactivated. Update reads the game state each frame and does nothing
 * while it is Paused or GameOver. Otherwise it drives level flight until Die switches the balloon
 * to a constant-speed fall with the shot sound looping.
 */
using UnityEngine;

public class BalloonMovementScript : MonoBehaviour
{
    public bool IsAlive = true;
    private float speed;
    [SerializeField]
    [Tooltip("Minimum flying speed of the Balloon.")]
    private float minSpeed = 2f;

    [SerializeField]
    [Tooltip("Maximum flying speed of the Balloon.")]
    private float maxSpeed = 5f;

    [SerializeField]
    [Tooltip("Minimum flying height of the Balloon.")]
    private float minHeight = 1f;

    [SerializeField]
    [Tooltip("Maximum flying height of the Balloon.")]
    private float maxHeight = 5f;

    [SerializeField]
    [Tooltip("Initial fall speed when the Balloon dies.")]
    private float initialFallSpeed = 2f;

    [SerializeField]
    private bool randomDirection = false; // Flag for random direction

    [SerializeField]
    private Vector3 moveDirection = Vector3.right;

    [SerializeField]
    private AudioClip shootedSound;

    private Vector3 direction;
    private float fallSpeed;
    private bool isFalling = false;
    private AudioSource audioSource;

    public void Initialize()
    {
        IsAlive = true;
        isFalling = false;
        fallSpeed = initialFallSpeed;
        audioSource = GetComponent<AudioSource>();
        SetRandomMovementParameters();
    }

    private void SetRandomMovementParameters()
    {

        // With float arguments Random.Range can return either bound, so speed lies in [minSpeed,
        // maxSpeed], for example 3.4 units per second with the defaults.
        speed = Random.Range(minSpeed, maxSpeed);
        if (randomDirection)
        {
            // The integer overload excludes its upper bound, so this yields 0 or 1, an even left
            // or right choice.
            direction = Random.Range(0, 2) == 0 ? Vector3.left : Vector3.right;
        }
        else
        {
            direction = moveDirection;
        }

        float height = Random.Range(minHeight, maxHeight);
        // Only y is replaced; x and z keep wherever the balloon was placed before it was enabled.
        transform.position = new Vector3(transform.position.x, height, transform.position.z);
    }

    private void Update()
    {
        if (GameManagerScript.Instance.GetCurrentState() == MoorhuhnCore.GameLibrary.GameState.Paused || GameManagerScript.Instance.GetCurrentState() == MoorhuhnCore.GameLibrary.GameState.GameOver)
        {
            return;
        }

        if (IsAlive)
        {
            MoveBalloon();

        }
        else if (isFalling)
        {
            float yMovement = -1f * fallSpeed * Time.deltaTime;
            transform.Translate(new Vector3(0, yMovement, 0));
        }
    }

    private void MoveBalloon()
    {
        // Only the x part of direction is used, so any y in moveDirection has no effect; Translate
        // moves along the balloon's local axes.
        float xMovement = direction.x * speed * Time.deltaTime;
        float yMovement = 0f;

        transform.Translate(new Vector3(xMovement, yMovement, 0));
    }

    public void Die()
    {
        // The guard makes repeated hits harmless: the sound and the switch to falling happen only
        // on the first call.
        if (IsAlive)
        {
            PlaySound(shootedSound, true);
            isFalling = true;
            IsAlive = false;
        }
    }

    private void PlaySound(AudioClip clip, bool loop)
    {
        // Needs an AudioSource on the same object, which Initialize fetches; stopping first cuts
        // whatever was playing before the new clip starts.
        audioSource.Stop();
        audioSource.clip = clip;
        audioSource.loop = loop;
        audioSource.Play();
    }

    private void OnEnable()
    {
        Initialize();
    }

    private void OnDisable()
    {
        StopAllCoroutines();
    }
}
