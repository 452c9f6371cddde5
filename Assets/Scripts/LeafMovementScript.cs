/*
 * Moves a leaf down and sideways at speeds drawn anew on every enable, and ties its animation rate
 * to how fast it falls. Movement happens only while the game is Playing.
 */
using UnityEngine;

public class LeafMovementScript : MonoBehaviour
{
    [SerializeField]
    private float minHorizontalSpeed;

    [SerializeField]
    private float maxHorizontalSpeed;

    private float horizontalSpeed;

    [SerializeField]
    private float minVerticalSpeed;

    [SerializeField]
    private float maxVerticalSpeed;

    private float verticalSpeed;

    [SerializeField]
    private float minAnimationSpeed;

    [SerializeField]
    private float maxAnimationSpeed;

    private float animationSpeed;

    private Animator anim;

    private void Start()
    {
    }

    public void Initialize()
    {
        anim = GetComponent<Animator>();
        horizontalSpeed = Random.Range(minHorizontalSpeed, maxHorizontalSpeed);
        verticalSpeed = Random.Range(minVerticalSpeed, maxVerticalSpeed);
        // The fall speed becomes a fraction of its range. With a vertical range of 1 to 3 and a
        // speed of 2 the fraction is 0.5, so the animation plays midway between its minimum and
        // maximum speeds.
        animationSpeed = Mathf.Lerp(minAnimationSpeed, maxAnimationSpeed, (verticalSpeed - minVerticalSpeed) / (maxVerticalSpeed - minVerticalSpeed));
        anim.speed = animationSpeed;
    }


    private void Update()
    {
        if (GameManagerScript.Instance.GetCurrentState() != MoorhuhnCore.GameLibrary.GameState.Playing)
        {
            return;
        }
        transform.Translate(new Vector3(horizontalSpeed * Time.deltaTime, (-verticalSpeed) * Time.deltaTime, 0));
    }

    private void OnEnable()
    {
        Initialize();
    }
}
