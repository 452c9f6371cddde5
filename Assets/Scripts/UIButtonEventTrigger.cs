/*
 * Each frame, turns Rewired player 0's button-down actions into UnityEvents, optionally only while
 * this object is the EventSystem's current selection. The negative direction of each axis action
 * goes to the left, down or left-shoulder event, and the positive direction goes to right, up or
 * right-shoulder. The checks are independent, so several events can fire in one frame. RunSubmit
 * and RunCancel let other UI fire the submit and cancel events directly.
 */
using UnityEngine;
using Rewired;
using UnityEngine.Events;
using UnityEngine.EventSystems;

public class UIButtonEventTrigger : MonoBehaviour
{
    Player player;
    public UnityEvent OnSubmit;
    public UnityEvent OnCancel;
    public UnityEvent onLeft;
    public UnityEvent onRight;
    public UnityEvent onUp;
    public UnityEvent onDown;
    public UnityEvent onShoulder1Left;
    public UnityEvent onShoulder1Right;
    public UnityEvent onShoulder2Left;
    public UnityEvent onShoulder2Right;
    public bool OnlyIfSelected;
    // Start is called before the first frame update
    void Start()
    {
        // Update relies on this player, which Start sets before the first Update.
        player = ReInput.players.GetPlayer(0);
    }

    // Update is called once per frame
    void Update()
    {
        if (OnlyIfSelected)
        {
            GameObject currentSelectedObject = EventSystem.current.currentSelectedGameObject;
            if (currentSelectedObject != gameObject) return;
        }
        
        if (player.GetButtonDown("UISubmit"))
        {
            OnSubmit?.Invoke();
        }
        if (player.GetButtonDown("UICancel"))
        {
            OnCancel?.Invoke();
        }
        // For example, pressing the negative side of UIHorizontal fires onLeft only on the frame
        // the press begins.
        if (player.GetNegativeButtonDown("UIHorizontal"))
        {
            onLeft?.Invoke();
        }
        if (player.GetButtonDown("UIHorizontal"))
        {
            onRight?.Invoke();
        }
        if (player.GetNegativeButtonDown("UIVertical"))
        {
            onDown?.Invoke();
        }
        if (player.GetButtonDown("UIVertical"))
        {
            onUp?.Invoke();
        }
        if (player.GetNegativeButtonDown("ShoulderButtons1"))
        {
            onShoulder1Left?.Invoke();
        }
        if (player.GetButtonDown("ShoulderButtons1"))
        {
            onShoulder1Right?.Invoke();
        }
        if (player.GetNegativeButtonDown("ShoulderButtons2"))
        {
            onShoulder2Left?.Invoke();
        }
        if (player.GetButtonDown("ShoulderButtons2"))
        {
            onShoulder2Right?.Invoke();
        }
    }
    public void RunSubmit()
    {
        OnSubmit?.Invoke();
    }
    public void RunCancel()
    {
        OnCancel?.Invoke();
    }
}
