/*
 * Moves an aim marker, keeps it inside the camera view and fires shots that hit only the
 * front-most shootable sprite under it. MoveToPosition, Move, Shoot and Reload do nothing unless
 * GameManagerScript reports Playing. Shoot and Reload share BulletsInMagazine and drive
 * BulletsFillMat's arc and colour as the ammo display. Reload raises a flag until the end of the
 * frame, which makes Shoot return in that same frame. Update clamps the marker to the view and
 * then shifts it by the camera's x movement.
 */
using System.Collections;
using MoorhuhnCore.GameLibrary;
using UnityEngine;
using UnityEngine.Events;
using UnityEngine.Serialization;

public class CrosshairScript : MonoBehaviour
{
    public static CrosshairScript Instance;

    [SerializeField] private bool LockToScreenBounds = true;
    [SerializeField] private bool MoveWithCamera = true;
    [SerializeField] private bool SetBoundsManually;
    /// <summary>
    /// Half-extents around the camera centre, used in place of CameraSize when SetBoundsManually is
    /// on.
    /// </summary>
    [SerializeField] private Vector2 ScreenBounds;


    /// <summary>
    /// Half the view's width and half its height, measured from the camera centre.
    /// </summary>
    private Vector2 CameraSize;
    private Transform CameraTransform;
    private Vector3 LastCameraPos;
    [SerializeField] private LayerMask ShootableLayers;
    [SerializeField] private float ShootRadius = 0.1f;


    [SerializeField] private int InitialBulletsCount = 8;
    [SerializeField] private int BulletsInMagazine;
    [SerializeField] private bool CanReloadWithBullets = true;
    [SerializeField] private int PointsOnReloadWithBullets = -5;

    [SerializeField] private AudioClip ShootSoundClip;
    [SerializeField] private AudioClip ShootEmptyClip;
    [SerializeField] private AudioClip ReloadClip;
    [SerializeField] private Material BulletsFillMat;

    [SerializeField] private GameObject ShootIndicator;
    private bool CanShoot = true;

    [SerializeField] [Range(0, 1)] private float RecoilProbability = 0.5f;
    private bool ReloadedLastFrame;
    private bool simulateBeforeRaycast = true;

    [SerializeField] private UnityEvent onShootEvent;

    private void Start()
    {
        Instance = this;

        CameraTransform = Camera.main.transform;
        LastCameraPos = CameraTransform.position;
        var CameraHeight = Camera.main.orthographicSize * 2;
        var CameraWidth = CameraHeight * Camera.main.aspect;

        // Example: orthographicSize 5 and aspect 16/9 give (8.89, 5).
        CameraSize = new Vector2(CameraWidth / 2, CameraHeight / 2);

        BulletsInMagazine = InitialBulletsCount;

        BulletsFillMat.SetFloat("_Arc1", 0);
        // The colour fades from white at a full magazine toward red as the fill ratio falls.
        BulletsFillMat.SetColor("_Color",
            Color.Lerp(Color.red, Color.white, (float)BulletsInMagazine / InitialBulletsCount));
    }

    private void Update()
    {
        if (LockToScreenBounds)
        {
            // The bounds are first computed from the camera size and are fully replaced when
            // SetBoundsManually is set.
            var posX = Mathf.Clamp(transform.position.x, CameraTransform.position.x - CameraSize.x,
                CameraTransform.position.x + CameraSize.x);
            var posY = Mathf.Clamp(transform.position.y, CameraTransform.position.y - CameraSize.y,
                CameraTransform.position.y + CameraSize.y);

            if (SetBoundsManually)
            {
                posX = Mathf.Clamp(transform.position.x, CameraTransform.position.x - ScreenBounds.x,
                    CameraTransform.position.x + ScreenBounds.x);
                posY = Mathf.Clamp(transform.position.y, CameraTransform.position.y - ScreenBounds.y,
                    CameraTransform.position.y + ScreenBounds.y);
            }

            transform.position = new Vector3(posX, posY, transform.position.z);
        }

        if (MoveWithCamera)
        {
            // The marker moves by the camera's x change since last frame, so it holds its place on
            // screen while the camera scrolls.
            var vel = CameraTransform.position.x - LastCameraPos.x;
            transform.Translate(vel * Vector3.right);
            LastCameraPos = CameraTransform.position;
        }
    }

    /// <summary>
    /// The Vector2 and Vector3 overloads share this body: z is kept and the same clamp applies.
    /// </summary>
    public void MoveToPosition(Vector2 pos)
    {
        if (GameManagerScript.Instance.GetCurrentState() != GameState.Playing)
            return;

        transform.position = new Vector3(pos.x, pos.y, transform.position.z);

        if (LockToScreenBounds)
        {
            var posX = Mathf.Clamp(transform.position.x, CameraTransform.position.x - CameraSize.x,
                CameraTransform.position.x + CameraSize.x);
            var posY = Mathf.Clamp(transform.position.y, CameraTransform.position.y - CameraSize.y,
                CameraTransform.position.y + CameraSize.y);

            if (SetBoundsManually)
            {
                posX = Mathf.Clamp(transform.position.x, CameraTransform.position.x - ScreenBounds.x,
                    CameraTransform.position.x + ScreenBounds.x);
                posY = Mathf.Clamp(transform.position.y, CameraTransform.position.y - ScreenBounds.y,
                    CameraTransform.position.y + ScreenBounds.y);
            }

            transform.position = new Vector3(posX, posY, transform.position.z);
        }
    }

    public void MoveToPosition(Vector3 pos)
    {
        if (GameManagerScript.Instance.GetCurrentState() != GameState.Playing)
            return;

        transform.position = new Vector3(pos.x, pos.y, transform.position.z);

        if (LockToScreenBounds)
        {
            var posX = Mathf.Clamp(transform.position.x, CameraTransform.position.x - CameraSize.x,
                CameraTransform.position.x + CameraSize.x);
            var posY = Mathf.Clamp(transform.position.y, CameraTransform.position.y - CameraSize.y,
                CameraTransform.position.y + CameraSize.y);

            if (SetBoundsManually)
            {
                posX = Mathf.Clamp(transform.position.x, CameraTransform.position.x - ScreenBounds.x,
                    CameraTransform.position.x + ScreenBounds.x);
                posY = Mathf.Clamp(transform.position.y, CameraTransform.position.y - ScreenBounds.y,
                    CameraTransform.position.y + ScreenBounds.y);
            }

            transform.position = new Vector3(posX, posY, transform.position.z);
        }
    }

    /// <summary>
    /// Move has no clamp, so when LockToScreenBounds is set the marker is pulled back inside the
    /// view on the next Update.
    /// </summary>
    public void Move(Vector3 Vel)
    {
        if (GameManagerScript.Instance.GetCurrentState() != GameState.Playing)
            return;


        transform.position = new Vector3(transform.position.x + Vel.x, transform.position.y + Vel.y,
            transform.position.z);
    }

    public void Calibrate()
    {
        // Only x and y are taken, so this centres the marker on the camera.
        MoveToPosition(CameraTransform.position);
    }


    public void Shoot()
    {
        if (GameManagerScript.Instance.GetCurrentState() != GameState.Playing)
            return;

        if (!CanShoot)
            return;

        if (ReloadedLastFrame)
            return;

        if (BulletsInMagazine > 0)
        {
            // GameManagerScript puts Physics2D into script simulation, so this step brings
            // colliders up to date before the overlap query.
            if (simulateBeforeRaycast)
                Physics2D.Simulate(Time.deltaTime);

            var colliders = Physics2D.OverlapCircleAll(transform.position, ShootRadius, ShootableLayers);
            if (colliders.Length > 0)
            {
                SpriteRenderer topSpriteRenderer = null;
                var closestDistance = float.PositiveInfinity;
                
                // Iterate the colliders to find which sprite have more priority
                SpriteRenderer spriteRenderer;
                // The priority order is sorting-layer index, then sortingOrder, then the smaller
                // squared distance; for example, of two sprites on one layer with orders 3 and 5,
                // the 5 wins even if it is farther away. Colliders with no SpriteRenderer on their
                // object are skipped.
                var highestSortingLayerOrder = int.MinValue;
                var highestSortingOrder = int.MinValue;

                foreach (var collider in colliders)
                {
                    spriteRenderer = collider.GetComponent<SpriteRenderer>();

                    if (spriteRenderer != null)
                    {
                        var sortingLayerOrder = GetSortingLayerOrder(spriteRenderer.sortingLayerID);
                        var sortingOrder = spriteRenderer.sortingOrder;

                        var distance = (transform.position - collider.transform.position).sqrMagnitude; // Same as Distance but sqrMagnetude is faster

                        // Compare Sorting Layer Order first
                        if (sortingLayerOrder > highestSortingLayerOrder)
                        {
                            topSpriteRenderer = spriteRenderer;
                            closestDistance = distance;
                            highestSortingLayerOrder = sortingLayerOrder;
                            highestSortingOrder = sortingOrder;
                        }
                        else if (sortingLayerOrder == highestSortingLayerOrder)
                        {
                            // Compare Sorting Order if layers are the same
                            if (sortingOrder > highestSortingOrder)
                            {
                                topSpriteRenderer = spriteRenderer;
                                closestDistance = distance;
                                highestSortingOrder = sortingOrder;
                            }
                            else if (sortingOrder == highestSortingOrder)
                            {
                                // If both sorting layer and order are the same, check the distance
                                if (distance < closestDistance)
                                {
                                    topSpriteRenderer = spriteRenderer;
                                    closestDistance = distance;
                                }
                            }
                        }
                    }
                }

                if (topSpriteRenderer != null)
                {
                    // Only the chosen sprite is tested, so if it has no ShootableScript nothing is
                    // hit, even when a sprite behind it has one.
                    var shootable = topSpriteRenderer.GetComponent<ShootableScript>();
                    if (shootable != null)
                        shootable.Shooted(transform.position);
                }
            }

            // A bullet is spent whether or not anything was hit.
            BulletsInMagazine--;
            SoundManagerScript.Instance?.PlaySFX(ShootSoundClip);
            // Random.value lies in [0, 1], so a probability of 1 recoils on every shot and 0.5
            // recoils on about half of them.
            if (RecoilProbability >= Random.value)
                LevelManagerScript.Instance?.RecoilCamera();
            UIManagerScript.Instance?.Shoot(BulletsInMagazine);

            // Example: with 8 initial bullets and 6 left, |6/8·360 − 360| = 90; a full magazine
            // gives 0 and an empty one 360.
            BulletsFillMat.SetFloat("_Arc1",
                Mathf.Abs((float)BulletsInMagazine / InitialBulletsCount * 360 - 360));
            BulletsFillMat.SetColor("_Color",
                Color.Lerp(Color.red, Color.white, (float)BulletsInMagazine / InitialBulletsCount));

            StartCoroutine(ShowShootIndicator());
            onShootEvent?.Invoke();
        }
        else
        {
            // An empty shot does not decrement and only sets the display to fully used and
            // transparent.
            SoundManagerScript.Instance?.PlaySFX(ShootEmptyClip);
            BulletsFillMat.SetFloat("_Arc1", 360);
            BulletsFillMat.SetColor("_Color", Color.clear);
        }
    }

    public void Reload()
    {
        if (GameManagerScript.Instance.GetCurrentState() != GameState.Playing)
            return;

        // Reloading a full magazine does nothing: there is no sound and no shot block.
        if (BulletsInMagazine == InitialBulletsCount)
            return;

        // A partial reload costs PointsOnReloadWithBullets (−5 by default) and shows floating
        // text, or is refused when CanReloadWithBullets is off; reloading an empty magazine is
        // always free.
        if (BulletsInMagazine != 0)
            if (CanReloadWithBullets)
            {
                if (PointsOnReloadWithBullets != 0)
                {
                    LevelManagerScript.Instance.AddPoints(PointsOnReloadWithBullets);

                    FloatingTextManager.Instance.ShowFloatingText(transform.position,
                        PointsOnReloadWithBullets.ToString());
                }
            }
            else
            {
                return;
            }

        BulletsInMagazine = InitialBulletsCount;
        BulletsFillMat.SetFloat("_Arc1", 0);
        BulletsFillMat.SetColor("_Color",
            Color.Lerp(Color.red, Color.white, (float)BulletsInMagazine / InitialBulletsCount));

        SoundManagerScript.Instance.PlaySFX(ReloadClip);
        UIManagerScript.Instance.OnReload();

        StartCoroutine(WaitForReloadFrame());
    }

    private IEnumerator WaitForReloadFrame()
    {
        // Shoot checks this flag, so a shot in the frame of a reload is ignored.
        ReloadedLastFrame = true;
        yield return new WaitForEndOfFrame();
        ReloadedLastFrame = false;
    }

    private IEnumerator ShowShootIndicator()
    {
        ShootIndicator.SetActive(true);

        yield return new WaitForSeconds(0.2f);

        ShootIndicator.SetActive(false);
    }

    public void ShakeCrosshair()
    {
        // Each axis offset is a float from -1 to 1.
        Vector2 ShakePos = transform.position + new Vector3(Random.Range(-1f, 1f), Random.Range(-1f, 1f), 0);
        // This goes through the Vector2 overload, so the shaken position is clamped and ignored
        // outside Playing.
        MoveToPosition(ShakePos);
    }

    public void ToggleCanShoot(bool canShoot)
    {
        CanShoot = canShoot;
    }

    /// <summary>
    /// The index in SortingLayer.layers is used as the draw order. An unknown id gives −1, which
    /// ranks below every real layer but above the starting minimum, so such a sprite can still be
    /// chosen when nothing ranks higher.
    /// </summary>
    private int GetSortingLayerOrder(int layerID)
    {
        var layers = SortingLayer.layers;

        for (var i = 0; i < layers.Length; i++)
            if (layers[i].id == layerID)
                return i;

        return -1;
    }
}
