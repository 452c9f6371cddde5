/*
 * Tracks whether Rewired player 0 last used touch or buttons, in a static flag shared by all
 * instances, and raises the static toggleTouch event when that flag changes. Start broadcasts the
 * current value so new listeners can sync.
 */
using UnityEngine;
using Rewired;
public class TouchUIManagerScript : MonoBehaviour
{
    public delegate void ToggleTouch(bool usingTouch);
    public static event ToggleTouch toggleTouch;
    /// <summary>
    /// Static, so the value carries across instances and scene loads.
    /// </summary>
    static bool isUsingTouch;

    Player player;

    private void Start()
    {
        player = ReInput.players.GetPlayer(0);
        toggleTouch?.Invoke(isUsingTouch);
    }
    void Update()
    {
        if (player.GetAnyButtonDown()  || player.GetAnyNegativeButtonDown())
        {
            if (isUsingTouch)
            {
                isUsingTouch = false;
                toggleTouch?.Invoke(isUsingTouch);

            }
        }
        // The touch check comes after the button check, so a frame with both a button press and a
        // touch ends in touch mode.
        if(Input.touchCount > 0 && !isUsingTouch)
        {
            isUsingTouch = true;
            toggleTouch?.Invoke(isUsingTouch);
        }
    }
    public static bool IsCurrentlyUsingTouch()
    {
        return isUsingTouch;
    }
}
