/*
 * Drives a ScrollRect from Rewired axis input and from on-screen scroll buttons by overwriting its
 * velocity every frame. It also shows or hides the up and down buttons depending on how near the
 * content is to either end. On enable it hides the CanvasGroup, waits three end-of-frame steps,
 * fires OnDelayedEnableEvent, jumps to the top and shows the group again. ScrollUp and ScrollDown
 * store a velocity that Update keeps applying until StopScrolling runs, either from UI or on
 * reaching an end.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.EventSystems;
using UnityEngine.UI;
using UnityEngine.Events;

public class ScrollRectMoveWithAxisScript : MonoBehaviour
{

    /// <summary>
    /// Rewired player index used for the axis reads.
    /// </summary>
    public int PlayerNum;
    ScrollRect scrollRect;
    CanvasGroup canvas;
    public bool onLeft;
    public bool onRight;
    public bool onUp;
    public bool onDown;
    public UnityEvent OnDelayedEnableEvent;
    /// <summary>
    /// Assigned directly as the ScrollRect velocity, in its units per second.
    /// </summary>
    public float movementSpeed = .1f;
    public GameObject ScrollUpButton;
    public GameObject ScrollDownButton;
    private bool ScrollingWithUI;
    private Vector2 UIScrollVelocity;


    // Start is called before the first frame update
    void Start()
    {
        if (scrollRect == null) scrollRect = gameObject.GetComponent<ScrollRect>();
        if (canvas == null) canvas = gameObject.GetComponent<CanvasGroup>();

    }
    void OnEnable()
    {
        StartCoroutine(OnEnableCoroutine());
    }
    /// <summary>
    /// Also fetches the components here, because OnEnable runs before Start on the first
    /// activation.
    /// </summary>
    IEnumerator OnEnableCoroutine()
    {
        if (scrollRect == null) scrollRect = gameObject.GetComponent<ScrollRect>();
        if (canvas == null) canvas = gameObject.GetComponent<CanvasGroup>();
        int frames = 0;
        // Alpha stays 0 during the three-frame wait, so the list is not seen before it jumps to
        // the top.
        if (canvas != null) canvas.alpha = 0f;
        while (frames < 3)
        {
            frames++;
            yield return new WaitForEndOfFrame();
        }
        OnDelayedEnableEvent?.Invoke();
        // A vertical normalized position of 1 is the top of the content.
        scrollRect.verticalNormalizedPosition = 1f;
        if (canvas != null) canvas.alpha = 1f;
  

    }
    // Update is called once per frame
    void Update()
    {
        // Velocity is replaced every frame, so no inertia carries over once input stops. The axis
        // checks below override the button velocity.
        if(ScrollingWithUI)
        {
            scrollRect.velocity = Vector2.zero;
            scrollRect.velocity = UIScrollVelocity;
        }
        else
        {
            scrollRect.velocity = Vector2.zero;
        }
        // The checks run left, right, down, then up, so when several directions are held the last
        // matching one sets the velocity.
        if (onLeft)
        {
            if (Rewired.ReInput.players.GetPlayer(PlayerNum).GetNegativeButton("UIHorizontal"))
            {
                scrollRect.velocity = new Vector2(-movementSpeed, 0);
            }
        }
        if (onRight)
        {
            if (Rewired.ReInput.players.GetPlayer(PlayerNum).GetButton("UIHorizontal"))
            {
                scrollRect.velocity = new Vector2(movementSpeed, 0);
            }
        }
        if (onDown)
        {
            if (Rewired.ReInput.players.GetPlayer(PlayerNum).GetNegativeButton("UIVertical"))
            {
                // Positive y velocity moves the content up and reveals lower items, the same
                // direction ScrollDown uses.
                scrollRect.velocity = new Vector2(0, movementSpeed);
            }
        }
        if (onUp)
        {
            if (Rewired.ReInput.players.GetPlayer(PlayerNum).GetButton("UIVertical"))
            {
                scrollRect.velocity = new Vector2(0, -movementSpeed);
            }
        }

        // Treats the top 0.5% as the top end. The up button is hidden and scrolling stopped only
        // if the button was showing, so StopScrolling runs once on arrival rather than every
        // frame.
        if (scrollRect.normalizedPosition.y > 0.995f)
        {
            
            if (ScrollUpButton != null)
            {
                if (ScrollUpButton.activeInHierarchy)
                {
                    ScrollUpButton.SetActive(false);
                    StopScrolling();
                }
            }
            // A list that jumps here, as on enable, may have left the other end's button hidden.
            if (ScrollDownButton != null)
            {
                ScrollDownButton.SetActive(true);
            }
        }
        else if (scrollRect.normalizedPosition.y < 0.005f)
        {

            
            // Same handling at the bottom, where positions below 0.005 count as the end.
            if (ScrollDownButton != null)
            {
                if (ScrollDownButton.activeInHierarchy)
                {
                    ScrollDownButton.SetActive(false);
                    StopScrolling();
                }
            }
            if (ScrollUpButton != null)
            {
                ScrollUpButton.SetActive(true);
            }
        }
        else
        {
            // Between the ends, both buttons are shown.
            if (ScrollUpButton != null)
            {
                ScrollUpButton.SetActive(true);
            }
            if (ScrollDownButton != null)
            {
                ScrollDownButton.SetActive(true);
            }
        }
        
    }

    /// <summary>
    /// Meant for press events. The velocity persists until StopScrolling.
    /// </summary>
    public void ScrollUp()
    {
        UIScrollVelocity = new Vector2(0, -movementSpeed);
        ScrollingWithUI = true;
    }
    public void ScrollDown()
    {
        UIScrollVelocity = new Vector2(0, movementSpeed);
        ScrollingWithUI = true;
    }
    public void StopScrolling()
    {
        // Needs scrollRect to be set already. Clearing the flag lets Update go back to zeroing the
        // velocity.
        scrollRect.velocity = new Vector2(0, 0);
        ScrollingWithUI = false;
    }
}
