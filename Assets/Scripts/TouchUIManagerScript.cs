using UnityEngine;
using Rewired;
public class TouchUIManagerScript : MonoBehaviour
{
    /// <summary>
    /// Raised whenever the touch mode changes, and once from each Start.
    /// </summary>
    public delegate void ToggleTouch(bool usingTouch);
    public static event ToggleTouch toggleTouch;
    /// <summary>
    /// The flag is static, so one mode is shared by all instances.
    /// </summary>
    static bool ISUsingTouch;

    Player player;

    private void Start()
    {
        player = ReInput.players.GetPlayer(0);
        toggleTouch?.Invoke(ISUsingTouch);
    }
    void Update()
    {
        // Any button on player 0 leaves touch mode and any touch enters it. If both happen in one
        // frame, touch wins because it is checked last.
        if (player.GetAnyButtonDown()  || player.GetAnyNegativeButtonDown())
        {
            if (ISUsingTouch)
            {
                ISUsingTouch = false;
                toggleTouch?.Invoke(ISUsingTouch);

            }
        }
        if(Input.touchCount > 0 && !ISUsingTouch)
        {
            ISUsingTouch = true;
            toggleTouch?.Invoke(ISUsingTouch);
        }
    }
    public static bool IsCurrentlyUsingTouch()
    {
        return ISUsingTouch;
    }
}
