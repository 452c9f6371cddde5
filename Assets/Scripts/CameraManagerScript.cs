/*
 * Scrolls this object sideways within limits taken from the camera's visible width, and plays
 * short offset effects on the child CameraTransform. Every move is clamped right after it is
 * applied, and Update clamps again each frame. Shake and Recoil each run as a coroutine guarded by
 * its own flag, so a request made while the same effect is running is dropped. Shake records its
 * rest position without any recoil offset that is still applied.
 */
using System.Collections;
using UnityEngine;

public class CameraManagerScript : MonoBehaviour
{

    private bool ShakingCamera = false;
    public float moveSmooth = 1f;
    /// <summary>
    /// This starts as the world x of the view's far edge, and Start turns it into the limit for the
    /// camera's centre.
    /// </summary>
    public float maxXpos = 10.666666f;

    private bool recoilEffectPlaying = false;

    public Transform CameraTransform;

    private void Start()
    {

        float camHeight = Camera.main.orthographicSize * 2;
        float camWidth = camHeight * Camera.main.aspect;
        // Example: orthographicSize 5 and aspect 16/9 give a width of about 17.78, so maxXpos
        // becomes 10.67 - 8.89 ≈ 1.78.
        maxXpos -= (camWidth / 2);
    }

    private void Update()
    {
        ClampCameraPosition();
    }

    public void moveCameraMouse(Vector2 mPos, Vector2 startMPos)
    {
        // The pixel drag delta becomes a fraction of the view, so with a full-screen camera a drag
        // across the whole width gives x of 1 at any resolution.
        Vector3 vec = Camera.main.ScreenToViewportPoint(mPos - startMPos);
        Vector3 newMove = new Vector3(vec.x * moveSmooth * 10f * Time.deltaTime, 0f, 0f);
        transform.Translate(newMove, Space.World);

        ClampCameraPosition();
    }

    public void MoveCamera(float MoveValue)
    {
        // MoveValue is a speed in units per second, and this Translate uses local space, unlike
        // moveCameraMouse.
        transform.Translate(Vector2.right * MoveValue * Time.deltaTime * moveSmooth);

        ClampCameraPosition();
    }

    public void ShakeCamera(float duration, float intensity = 0.1f)
    {
        if (!ShakingCamera)
            StartCoroutine(Shake(duration, intensity));
    }

    public void CameraRecoil()
    {
        if (!recoilEffectPlaying)
            StartCoroutine(Recoil());
    }

    public IEnumerator Recoil()
    {
        recoilEffectPlaying = true;

        // Shake subtracts this same 0.1 lift, so the two values must change together.
        CameraTransform.localPosition += Vector3.up * 0.1f;

        yield return new WaitForEndOfFrame();

        CameraTransform.localPosition -= Vector3.up * 0.1f;

        recoilEffectPlaying = false;
    }

    public IEnumerator Shake(float duration, float intensity)
    {
        ShakingCamera = true;
        // A recoil still raised takes its own offset back, so the rest position leaves it out.
        Vector3 originalPosition = CameraTransform.localPosition - (recoilEffectPlaying ? Vector3.up * 0.1f : Vector3.zero);

        float elapsed = 0.0f;
        while (elapsed < duration)
        {
            // Below timeScale 1, for example when paused at 0, the offset freezes and elapsed does
            // not grow, so only unpaused frames count toward the duration.
            if (Time.timeScale >= 1f)
            {
                float x = Random.Range(-1f, 1f) * intensity;
                float y = Random.Range(-1f, 1f) * intensity;

                // The random x and y replace the local position rather than adding to it, so the
                // camera jitters around local (0, 0).
                CameraTransform.localPosition = new Vector3(x, y, originalPosition.z);

                elapsed += Time.deltaTime;
            }

            yield return null;
        }

        CameraTransform.localPosition = originalPosition;
        ShakingCamera = false;
    }

    private void ClampCameraPosition()
    {
        transform.position = new Vector3(Mathf.Clamp(transform.position.x, -maxXpos, maxXpos), transform.position.y, transform.position.z);
    }
}
