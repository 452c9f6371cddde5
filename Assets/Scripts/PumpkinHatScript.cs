/*
 * A shootable hat that, on its first hit, drops behind other sprites by switching to a lower
 * sorting order, then falls straight down at FallingSpeed, moving only while the game is Playing.
 */
using MoorhuhnCore.GameLibrary;
using UnityEngine;

public class PumpkinHatScript : ShootableScript
{
    private SpriteRenderer hatSpriteRenderer;
    [SerializeField] private float FallingSpeed = 1f;
    [SerializeField] private int orderInLayerAfterShooted = -2;
    private bool shooted;

    private void Awake()
    {
        hatSpriteRenderer = GetComponent<SpriteRenderer>();
    }

    public override void Shooted(Vector2 shootPos)
    {
        // The base handling runs on every hit; only the first hit changes the sorting order.
        base.Shooted(shootPos);

        if (!shooted)
        {
            hatSpriteRenderer.sortingOrder = orderInLayerAfterShooted;
            shooted = true;
        }
    }

    private void Update()
    {
        if (GameManagerScript.Instance.GetCurrentState() != GameState.Playing)
        {
            return;
        }

        if (shooted)
        {
            Vector2 moveDirection = Vector2.down * FallingSpeed;
            transform.Translate(moveDirection * Time.deltaTime);    
        }
    }
}
