using MoorhuhnCore.GameLibrary;
using UnityEngine;

/// <summary>
/// Flies a bird along half an ellipse starting at startY and landing targetX to the side, then
/// disables it so its pool can reuse it.
/// </summary>
public class MoorhuhnFlyingUpMovementScript : MonoBehaviour
{
    [SerializeField] private float minYDistance;
    [SerializeField] private float maxYDistance = 1f; // Maximum distance to rotate
    [SerializeField] private float minXDistance = 1f; // Minimum distance to rotate
    [SerializeField] private float maxXdistance = 3f; // Maximum distance to rotate
    [SerializeField] private float minSpeed;
    [SerializeField] private float maxSpeed;
    private float targetX; // Random target X distance
    private float targetY; // Random target Y distance
    private float speed;
    private Vector3 centerPosition;
    private Vector3 startPosition;
    private float angle;
    [SerializeField] private float startY = -2f;
    public bool IsAlive = true; // Flag to determine if the chicken is alive
    [Tooltip("Initial fall speed when the chicken dies.")]
    [SerializeField] private float initialFallSpeed = 2f;
    public bool isClockwise = true; // Clockwise or counterclockwise movement
    private float fallSpeed;
    private bool isFalling;
    private bool hasReachedEnd;

    public void Initialize()
    {
        IsAlive = true;
        isFalling = false;
        hasReachedEnd = false;
        fallSpeed = initialFallSpeed;

        // Randomize distances and speed once at the start
        targetY = Random.Range(minYDistance, maxYDistance);
        targetX = Random.Range(minXDistance, maxXdistance);
        // Dividing by targetX makes wide arcs sweep their angle more slowly, so the speed along
        // the path stays about the same as on narrow ones.
        speed = Random.Range(minSpeed, maxSpeed)/targetX;
        transform.position = new Vector3(transform.position.x, startY, transform.position.z);
        startPosition = transform.position;
        // The center lies halfway along the span, so the arc starts and ends at startY, targetX
        // apart.
        centerPosition = startPosition + new Vector3(isClockwise ? targetX / 2 : -targetX / 2, 0, 0);
        // Clockwise starts at angle PI, which is the left end, and moves right toward 0;
        // counterclockwise goes the other way.
        angle = isClockwise ? Mathf.PI : 0f;
    }

    // Update is called once per frame
    private void Update()
    {
        if (GameManagerScript.Instance.GetCurrentState() == GameState.Paused ||
            GameManagerScript.Instance.GetCurrentState() == GameState.GameOver)
        {
            return;
        }
        
        if (IsAlive)
        {
            MoveAlongArch();
        }
        else if (isFalling)
        {
            // Falls toward the side it was heading, drifting at a quarter of the fall speed.
            float moveX = (isClockwise ? 1 : -1) * (fallSpeed / 4) * Time.deltaTime;
            float moveY = -1f * fallSpeed * Time.deltaTime;
            transform.Translate(new Vector3(moveX, moveY, 0));
        }
    }

    private void MoveAlongArch()
    {
        if (hasReachedEnd)
        {
            return;
        }

        // Update angle to move along the arc
        angle += (isClockwise ? -1 : 1) * speed * Time.deltaTime;

        if ((isClockwise && angle <= 0) || (!isClockwise && angle >= Mathf.PI))
        {
            angle = isClockwise ? 0 : Mathf.PI; // Snap to the end angle
            hasReachedEnd = true; // Stop further updates
            // Disabling ends the flight; OnEnable resets everything, including hasReachedEnd, when
            // the bird is reused.
            gameObject.SetActive(false);
            return;
        }

        // Calculate new position using polar coordinates
        float x = Mathf.Cos(angle) * (targetX / 2); // Adjust horizontal radius
        // Sine stays at or above zero between 0 and PI, so the bird only rises above startY and
        // comes back down.
        float y = Mathf.Sin(angle) * targetY;     // Use randomized targetY

        // Update position relative to the center
        transform.localPosition = centerPosition + new Vector3(x, y, 0);
    }
    
    public void Die()
    {
        if (IsAlive)
        {
            ChickenBonusScript.Instance?.OnChickenKilled();
            isFalling = true;
            IsAlive = false;
        }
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
