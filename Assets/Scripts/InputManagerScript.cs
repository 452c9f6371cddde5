/*
 * Turns touch, mouse and gamepad input into crosshair movement, shots, reloads and camera panning
 * during play, reading devices through a Rewired player and acting on the CrosshairScript and
 * camera manager singletons. Each Update, while the game state is Playing, runs the touch, mouse,
 * motion and controller handlers in that order. It then pans the camera when a non-touch crosshair
 * sits in the outer tenth of the screen, and then reads the Shoot, Reload, Pause and Calibrate
 * actions. The handlers share lastInputSource: a handler that sees activity claims it, and the
 * mouse handlers only steer the crosshair while they own it.
 */
using MoorhuhnCore.GameLibrary;
using Rewired;
using UnityEngine;

public class InputManagerScript : MonoBehaviour
{
    /// <summary>
    /// Scales stick movement of the crosshair; replaced in Start by the saved value and later by
    /// ChangeCrosshairSpeed.
    /// </summary>
    float CrosshairSpeed = 4f;
    float MotionSpeed = 1f;
    float SwipeSpeed = 1f;

    /// <summary>
    /// Share of the screen width that a touch, or a held mouse drag, must travel from its start
    /// before it counts as a swipe.
    /// </summary>
    [Range(0, 100)]
    public float swipePercent = 10f;

    private enum InputSources { mouse, touch, motion, controller }
    /// <summary>
    /// Input source that last showed activity; it decides which handler drives the crosshair and
    /// whether edge panning runs.
    /// </summary>
    private InputSources lastInputSource;

    /// <summary>
    /// Assigned in Awake with no duplicate check, so the last instance to wake is the one reached
    /// from other scripts.
    /// </summary>
    public static InputManagerScript Instance;
    private Player player;
    private bool ShouldUseMotion;
    private Joystick joystick;
    /// <summary>
    /// Ramps from 1 up to 6 while the stick is pushed past half, and drops back to 1 on a light
    /// push.
    /// </summary>
    private float CrosshairAcceleration;


    [SerializeField]
    private CameraManagerScript CM;
    /// <summary>
    /// Swipe threshold in pixels, computed once in Start from swipePercent; a 1920 px wide screen
    /// at 10% gives 192.
    /// </summary>
    float minSwipe;
    /// <summary>
    /// Per-gesture touch state: swiped locks once the threshold is crossed, so the direction is
    /// sampled once per touch, and a swiped touch never shoots on release.
    /// </summary>
    bool swiped;
    Vector2 startTouchPos;
    Vector2 swipeDirection;
    bool isTouching;

    /// <summary>
    /// The same gesture state for the Steam Deck path, where the held left mouse button stands in
    /// for a touch.
    /// </summary>
    bool mouseSwiped;
    Vector2 mouseStartTouchPos;
    Vector2 mouseSwipeDirection;
    Vector2 previousMouseTouchPosition;
    Vector2 LastMousePos;

    /// <summary>
    /// Set by pressedReloadOnGui so the release of the tap that hit a GUI reload button is used up
    /// instead of shooting; that release clears it again.
    /// </summary>
    bool hasPressedReloadOnGui;

    bool IsUsingTouch;

    private void Awake()
    {
        Instance = this;
    }

    // Start is called before the first frame update
    void Start()
    {
        player = ReInput.players.GetPlayer(0);
        minSwipe = Screen.width * (swipePercent/100);
        // Stops Unity from also reporting touches as mouse input, keeping the touch and mouse
        // handlers apart.
        Input.simulateMouseWithTouches = false;
        MotionSpeed = SaveDataManager.GetObscuredFloat(nameof(MotionSpeed), 1f);
        CrosshairSpeed = SaveDataManager.GetObscuredFloat(nameof(CrosshairSpeed), 4f);
        // Saved values take priority over the field initializers; with nothing saved, SwipeSpeed
        // becomes 0.5, not 1.
        SwipeSpeed = SaveDataManager.GetObscuredFloat(nameof(SwipeSpeed), .5f);
        // Picks the starting input source by platform; any other platform keeps the enum's
        // default, mouse.
        switch (GameManagerScript.Instance.currentPlatform)
        {
            case PlatformType.Android:
                lastInputSource = InputSources.touch;
                break;
            case PlatformType.iOS:
                lastInputSource = InputSources.touch;
                
                break;
            case PlatformType.NintendoSwitch:
                lastInputSource = InputSources.controller;
                
                break;
            case PlatformType.Standalone:
                lastInputSource = InputSources.mouse;
                
                break;
            case PlatformType.SteamDeck:
                lastInputSource = InputSources.controller;
                
                break;
        }
    }

    // Update is called once per frame
    void Update()
    {
        // Outside Playing nothing is read, so paused or finished levels get no shots, reloads or
        // camera movement from here.
        if (GameManagerScript.Instance.GetCurrentState() != GameState.Playing)
        {
            return;
        }
        
        TouchInput();
        MouseInput();
        MotionInput();

        ControllerInput();
        
        // Edge panning: when the crosshair's screen x lies beyond 90% of the width or below 10%,
        // the camera is moved, with that edge line passed along. On a 1000 px screen the bounds
        // are 900 and 100. The touch source skips this, because swipes pan instead.
        if (lastInputSource != InputSources.touch && CrosshairScript.Instance != null)
        {
            if (Camera.main.WorldToScreenPoint(CrosshairScript.Instance.transform.position).x > Screen.width - (Screen.width * .1f))
            {
                CM.moveCameraMouse(Camera.main.WorldToScreenPoint(CrosshairScript.Instance.transform.position), new Vector2(Screen.width - (Screen.width * .1f), 0));
            }
            else if (Camera.main.WorldToScreenPoint(CrosshairScript.Instance.transform.position).x < Screen.width * .1f)
            {
                CM.moveCameraMouse(Camera.main.WorldToScreenPoint(CrosshairScript.Instance.transform.position), new Vector2(Screen.width * .1f, 0));
            }
        }

       
        // Rewired actions cover every bound device; the null-conditional calls do nothing when no
        // crosshair or level manager exists.
        if (player.GetButtonDown("Shoot"))
        {
            CrosshairScript.Instance?.Shoot();
        }
        if (player.GetButtonDown("Reload"))
        {
            CrosshairScript.Instance?.Reload();
        }
        if (player.GetButtonDown("Pause"))
        {
            LevelManagerScript.Instance?.TogglePause();
        }
        if (player.GetButtonDown("Calibrate"))
        {
            CrosshairScript.Instance?.Calibrate();
        }

        // Axis panning runs every Playing frame, whatever the input source.
        CM.MoveCamera(player.GetAxis("CameraHorizontalMovement"));
    }

    /// <summary>
    /// Only the first touch is read. The crosshair follows it every frame. A touch that travels
    /// past minSwipe becomes a swipe, and its first direction decides the effect: mostly horizontal
    /// pans the camera by each frame's movement, and upward reloads. A touch released without
    /// swiping shoots.
    /// </summary>
    void TouchInput()
    {
        if (ReInput.touch.touchCount > 0)
        {
            Touch touch = ReInput.touch.GetTouch(0);
            CrosshairScript.Instance?.MoveToPosition(Camera.main.ScreenToWorldPoint(touch.position));
            if (lastInputSource != InputSources.touch)
            {
                lastInputSource = InputSources.touch;
            }

            // The first frame with a touch starts a new gesture: swiped is reset and the start
            // point is anchored.
            if (!isTouching)
            {
                swiped = false;
                startTouchPos = touch.position;
                isTouching = true;
            }

            switch (touch.phase)
            {
                case TouchPhase.Moved:

                    // Only the straight-line distance from the start counts. With a start of
                    // (100,100), a current position of (400,150) and minSwipe 192, the distance is
                    // about 304, and the fixed direction (300,50) is horizontal.
                    if (Vector2.Distance(startTouchPos, touch.position) > minSwipe && !swiped)
                    {
                        swipeDirection = touch.position - startTouchPos;
                        swiped = true;
                    }

                    if (swiped)
                    {
                        if (Mathf.Abs(swipeDirection.x) > Mathf.Abs(swipeDirection.y))
                        {
                            // Negated so a drag to the left moves the camera the other way, scaled
                            // by SwipeSpeed and clamped to ±5 per frame; a delta of 40 at speed
                            // 0.5 gives -20, clamped to -5.
                            CM.MoveCamera(Mathf.Clamp(touch.deltaPosition.x * -1 * SwipeSpeed, -5, 5));
                        }
                        else if (swipeDirection.y > 0)
                        {
                            // An upward swipe calls Reload on each frame the touch moves.
                            CrosshairScript.Instance?.Reload();
                        }
                    }

                    break;

                case TouchPhase.Ended:
                    // A tap shoots unless the GUI reload flag is set; in that case the release
                    // only clears the flag.
                    if (!swiped)
                    {
                        if (!hasPressedReloadOnGui)
                        {
                            CrosshairScript.Instance?.Shoot();
                        }
                        else
                        {
                            hasPressedReloadOnGui = false;
                        }
                    }
                    break;
            }
        }
        else if (isTouching)
        {
            // Cleared on the first frame with no touch, so the next touch starts a fresh gesture.
            isTouching = false;
        }
    }

    private void MouseInput()
    {
        if (player.controllers.hasMouse)
        {
            // On Steam Deck the mouse gets the touch-style gesture handling; other platforms use
            // plain pointing.
            if (GameManagerScript.Instance.currentPlatform == PlatformType.SteamDeck)
            {
                MouseAsTouchInput();
            }
            else
            {
                NormalMouseInput();
            }

        }
    }

    private void NormalMouseInput()
    {
        // Any mouse button takes the crosshair back from another source and snaps it to the
        // pointer; pointer movement alone does not switch sources.
        if (player.controllers.Mouse.GetAnyButtonDown())
        {
            if (lastInputSource != InputSources.mouse)
            {
                lastInputSource = InputSources.mouse;
                CrosshairScript.Instance?.MoveToPosition(Camera.main.ScreenToWorldPoint(player.controllers.Mouse.screenPosition));
            }
        }

        // Button 0 shoots and button 1 reloads whichever source currently owns the crosshair.
        if (player.controllers.Mouse.GetButtonDown(0))
        {
            CrosshairScript.Instance?.Shoot();
        }
        if (player.controllers.Mouse.GetButtonDown(1))
        {
            CrosshairScript.Instance?.Reload();
        }

        // The crosshair tracks the pointer only while the mouse owns input, so stick movement is
        // not overwritten.
        if (lastInputSource == InputSources.mouse)
        {
            CrosshairScript.Instance?.MoveToPosition(Camera.main.ScreenToWorldPoint(player.controllers.Mouse.screenPosition));
        }
    }
    /// <summary>
    /// Replays the touch gesture with the left button: a press anchors it, holding computes its own
    /// per-frame delta from successive positions, and a release without a swipe shoots. A press
    /// claims the touch source, which also turns off edge panning in Update.
    /// </summary>
    private void MouseAsTouchInput()
    {
        if (player.controllers.Mouse.GetButtonDown(0))
        {
            if (lastInputSource != InputSources.touch)
            {
                lastInputSource = InputSources.touch;
                CrosshairScript.Instance?.MoveToPosition(Camera.main.ScreenToWorldPoint(player.controllers.Mouse.screenPosition));
            }
            mouseSwiped = false;
            mouseStartTouchPos = player.controllers.Mouse.screenPosition;
            // Seeding the previous position with the start keeps the first held frame's delta at
            // zero.
            previousMouseTouchPosition = mouseStartTouchPos;
        }
        if (player.controllers.Mouse.GetButton(0))
        {
            Vector2 currentMouseTouchPosition = player.controllers.Mouse.screenPosition;
            Vector2 mouseDeltaPosition = currentMouseTouchPosition - previousMouseTouchPosition;
            previousMouseTouchPosition = currentMouseTouchPosition;

            if (Vector2.Distance(mouseStartTouchPos, currentMouseTouchPosition) > minSwipe && !mouseSwiped)
            {
                mouseSwipeDirection = currentMouseTouchPosition - mouseStartTouchPos;
                mouseSwiped = true;
            }

            if (mouseSwiped)
            {
                if (Mathf.Abs(mouseSwipeDirection.x) > Mathf.Abs(mouseSwipeDirection.y))
                {
                    CM.MoveCamera(Mathf.Clamp(mouseDeltaPosition.x * -1 * SwipeSpeed, -5, 5));
                }
                else if (mouseSwipeDirection.y > 0)
                {
                    CrosshairScript.Instance?.Reload();
                }
            }
        }
        if (player.controllers.Mouse.GetButtonUp(0))
        {
            // The crosshair is moved to the release point before the shot, so the shot lands where
            // the button was let go.
            CrosshairScript.Instance?.MoveToPosition(Camera.main.ScreenToWorldPoint(player.controllers.Mouse.screenPosition));
            if (!mouseSwiped)
            {
                if (!hasPressedReloadOnGui)
                {
                    CrosshairScript.Instance?.Shoot();
                }
                else
                {
                    hasPressedReloadOnGui = false;
                }
            }
        }
        if (player.controllers.Mouse.GetButtonDown(1))
        {
            CrosshairScript.Instance?.Reload();
        }
        // While the touch source is active, the crosshair follows the pointer even with no button
        // held.
        if (lastInputSource == InputSources.touch)
        {
            CrosshairScript.Instance?.MoveToPosition(Camera.main.ScreenToWorldPoint(player.controllers.Mouse.screenPosition));
        }
    }
    void MotionInput()
    {
    }

    void ControllerInput()
    {
        // The stick is ignored only when motion is both the last source and enabled by
        // IsUsingMotion.
        if (lastInputSource == InputSources.motion && ShouldUseMotion)
        {
           return;
        }

        Vector2 InputVector = new Vector2(player.GetAxis("HorizontalMovement"), player.GetAxis("VerticalMovement"));   
        // Deflections of 0.1 or less are a dead zone and leave the source and the acceleration
        // alone.
        if (InputVector.magnitude > 0.1f)
        {
            if (lastInputSource != InputSources.controller)
            {
                lastInputSource = InputSources.controller;
            }
            // Below half deflection the factor stays at 1. Above it, the factor climbs 3 per
            // second and reaches 6 after about 1.7 s, then is clamped; at 60 fps each frame adds
            // 0.05.
            if (InputVector.magnitude < 0.5f)
            {
                CrosshairAcceleration = 1;
            }
            else
            {
                if (CrosshairAcceleration < 6)
                {
                    CrosshairAcceleration += Time.deltaTime * 3;
                }

                if (CrosshairAcceleration > 6)
                {
                    CrosshairAcceleration = 6;
                }
            }

            // Move receives a per-frame offset: a full push (1,0) with acceleration 6, speed 4 and
            // 1/60 s gives 0.4 on x.
            CrosshairScript.Instance?.Move(InputVector * CrosshairAcceleration * CrosshairSpeed * Time.deltaTime);
        }
    }

    /// <summary>
    /// Called by the GUI reload button, so the release of that same tap does not also shoot.
    /// </summary>
    public void pressedReloadOnGui()
    {
        hasPressedReloadOnGui = true;
    }

    public void ChangeCrosshairSpeed (float Speed)
    {
        CrosshairSpeed = Speed;
    }

    public void ChangeSwipeSpeed(float Speed)
    {
        SwipeSpeed = Speed;
    }
    public void ChangeMotionSpeed (float Speed)
    {
        MotionSpeed = Speed;
    }

    public void IsUsingMotion(bool value)
    {
        if (ShouldUseMotion != value)
        {
            ShouldUseMotion = value;
        }
    }

    /// <summary>
    /// Any controller disconnect asks the level to pause; PauseGame only acts while the state is
    /// Playing.
    /// </summary>
    void OnControllerDisconnected(ControllerStatusChangedEventArgs args)
    {
        LevelManagerScript.Instance.PauseGame();
    }


    private void OnDisable()
    {
        // Unsubscribing on disable keeps the static Rewired event from calling a disabled or
        // destroyed manager.
        ReInput.ControllerDisconnectedEvent -= OnControllerDisconnected;
    }

    private void OnEnable()
    {
        ReInput.ControllerDisconnectedEvent += OnControllerDisconnected;
    }

}
