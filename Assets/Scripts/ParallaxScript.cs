/*
 * Moves background layers sideways by a fixed fraction of each horizontal camera step, so that
 * layers of different widths scroll at different speeds. Start derives each layer's fraction once
 * from the world width, the layer width and the visible screen width. LateUpdate then applies it
 * to every camera movement.
 */
using UnityEngine;

public class ParallaxScript : MonoBehaviour {
    [SerializeField]
    private float WorldBoundSize = 32;
    [SerializeField]
    private Transform cameraTransform;
    private Vector3 lastCameraPosition;
 
    [SerializeField] private ParallaxLayer[] parallaxLayers;


    private void Start() {
        if (cameraTransform == null) {
            cameraTransform = Camera.main.transform;
        }

        lastCameraPosition = cameraTransform.position;


        // Visible width in world units for an orthographic camera. For example, size 5 at aspect
        // 1.6 gives 16.
        float screenWorldWidth = Camera.main.orthographicSize * 2f * Camera.main.aspect;

        for (int i = 0; i < parallaxLayers.Length; i++) {
            parallaxLayers[i].startXPos = parallaxLayers[i].parallaxTransform.position.x;

            if (parallaxLayers[i].useSpriteSize) {

                SpriteRenderer spriteRenderer = parallaxLayers[i].parallaxTransform.GetComponent<SpriteRenderer>();

                if (spriteRenderer != null) {

                    // With WorldBoundSize 32, a screen of 16 and a sprite 24 wide, the factor is
                    // (32-24)/(32-16) = 0.5, so the layer moves half as far as the camera. A layer
                    // as wide as the screen gets 1 and stays fixed on screen.
                    parallaxLayers[i].parallaxFactor = (WorldBoundSize - spriteRenderer.bounds.size.x) / (WorldBoundSize - screenWorldWidth);
                } else {
                    Debug.LogWarning("SpriteRenderer not found on parallax object!");

                    parallaxLayers[i].parallaxFactor = (WorldBoundSize - parallaxLayers[i].layerSize) / (WorldBoundSize - screenWorldWidth);
                }

            } else {

                parallaxLayers[i].parallaxFactor = (WorldBoundSize - parallaxLayers[i].layerSize) / (WorldBoundSize - screenWorldWidth);
            }


        }
    }
    /// <summary>
    /// Runs in LateUpdate so camera moves made during Update are already applied this frame. Only
    /// the x change moves the layers, but any change in position updates lastCameraPosition.
    /// </summary>
    private void LateUpdate() {
        if (cameraTransform.position != lastCameraPosition) {

            float deltaX = cameraTransform.position.x - lastCameraPosition.x;

            for (int i = 0; i < parallaxLayers.Length; i++) {
                float parallaxMovement = deltaX * parallaxLayers[i].parallaxFactor;

                Vector3 newPosition = new Vector3(
                    parallaxLayers[i].parallaxTransform.position.x + parallaxMovement,
                    parallaxLayers[i].parallaxTransform.position.y, // Keep Y unchanged
                    parallaxLayers[i].parallaxTransform.position.z  // Keep Z unchanged
                );

                parallaxLayers[i].parallaxTransform.position = newPosition;
            }

            lastCameraPosition = cameraTransform.position;
        }
    }
}

[System.Serializable]
public class ParallaxLayer
{
    public Transform parallaxTransform;
    public bool useSpriteSize;
    public float layerSize;
    [HideInInspector] public float parallaxFactor;
    [HideInInspector] public float startXPos;
}
