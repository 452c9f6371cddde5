/*
 * Drives an animated, shootable sprite whose polygon collider follows the current sprite. Awake
 * starts the Rotate animation at a chosen point and fits the collider to the first sprite. While
 * the game is Playing, Update tracks the rotation frame, refits the collider whenever the sprite
 * changes and slides the object down and right once it has been hit. When fallOnShooted is off, a
 * hit instead stops the animator, shows two destroy sprites chosen from the current rotation frame
 * and then deactivates the object.
 */
using UnityEngine;
using System.Collections.Generic;
using System.Collections;

public class MillChickenScript : ShootableScript
{
    private Animator animator;
    private SpriteRenderer millSpriteRenderer;
    private PolygonCollider2D polygonCollider;

    [SerializeField]
    [Range(0, 1)]
    private float startAnimationAt;

    [SerializeField]
    private Sprite[] destroySprites;

    [SerializeField]
    private float framesPerSecond = 18f; // Frame per second for the destroy animation

    private int currentRotationFrame; // Track the current rotation frame
    private bool shooted;
    private Sprite lastSprite;

    [SerializeField]
    private bool fallOnShooted = true;
    [SerializeField]
    private float FallingSpeed = 1f;

    private void Awake()
    {
        millSpriteRenderer = GetComponent<SpriteRenderer>();
        polygonCollider = GetComponent<PolygonCollider2D>();
        animator = GetComponent<Animator>();
        // Starting at a normalized time offset lets several copies rotate out of step; a value of
        // 0.5 starts halfway through the cycle.
        animator.Play("Rotate", 0, startAnimationAt);
        UpdateColliderShape(); // Ensure the collider matches the initial sprite
        lastSprite = millSpriteRenderer.sprite;
    }

    public override void Shooted(Vector2 shootPos)
    {
        // The base method runs on every hit, but only the first hit changes this object's
        // behaviour.
        base.Shooted(shootPos);
        if (!shooted)
        {
            shooted = true;
            if (!fallOnShooted)
            {
                // The animator has to stop, or it would keep overwriting the sprites that the
                // coroutine sets.
                animator.enabled = false; // Disable the animator
                StartCoroutine(PlayDestroyAnimation());
            }
        }
    }

    private void Update()
    {
        if (GameManagerScript.Instance.GetCurrentState() != MoorhuhnCore.GameLibrary.GameState.Playing)
        {
            return;
        }
        if (!fallOnShooted)
        {
            // Track the current rotation frame
            var stateInfo = animator.GetCurrentAnimatorStateInfo(0);
            if (stateInfo.IsName("Rotate"))
            {
                // Example: a normalizedTime of 2.25 means a quarter of the way through the third
                // loop. The remainder 0.25 gives frame 9.
                float normalizedTime = stateInfo.normalizedTime % 1f;
                currentRotationFrame = Mathf.FloorToInt(normalizedTime * 36f); // Assuming 36 frames for 360 degrees
            }
        }

        if (lastSprite != millSpriteRenderer.sprite)
        {
            UpdateColliderShape();
            lastSprite = millSpriteRenderer.sprite;
        }

        if (shooted && fallOnShooted)
        {
            // Moves down and right at equal rates, so the actual speed is about 1.41 ×
            // FallingSpeed.
            Vector2 direction = (Vector2.down + Vector2.right) * FallingSpeed;
            transform.Translate(direction * Time.deltaTime);
        }
    }

    private void UpdateColliderShape()
    {
        if (millSpriteRenderer.sprite != null)
        {
            // A sprite can have several physics shapes, and each one becomes a collider path; the
            // path list is refilled for every index.
            polygonCollider.pathCount = millSpriteRenderer.sprite.GetPhysicsShapeCount();

            List<Vector2> path = new List<Vector2>();
            for (int i = 0; i < polygonCollider.pathCount; i++)
            {
                millSpriteRenderer.sprite.GetPhysicsShape(i, path);
                polygonCollider.SetPath(i, path.ToArray());
            }
        }
    }

    private IEnumerator PlayDestroyAnimation()
    {
        float frameTime = 1f / framesPerSecond;

        // There are two destroy sprites per rotation frame. Frame 9 shows sprites 18 and 19, each
        // for 1/framesPerSecond seconds, which is about 0.056 s at 18.
        int frameIndex = currentRotationFrame * 2;

        millSpriteRenderer.sprite = destroySprites[frameIndex];
        yield return new WaitForSeconds(frameTime);

        frameIndex++;
        if (frameIndex >= destroySprites.Length)
        {
            frameIndex = 0; // Loop back to the first sprite if necessary
        }
        millSpriteRenderer.sprite = destroySprites[frameIndex];
        yield return new WaitForSeconds(frameTime);

        gameObject.SetActive(false);
    }

    
}
