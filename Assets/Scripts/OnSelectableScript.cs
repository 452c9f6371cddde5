/*
 * Forwards this object's UI selection state to two UnityEvents. The selected event fires when the
 * EventSystem's current selection is this object, and the deselected event fires otherwise. Start
 * fires one of the two so listeners begin in the right state. OnEnable fires only the selected
 * event, and OnDisable always fires the deselected event. Every check reads EventSystem.current,
 * so an EventSystem must exist in the scene.
 */
using UnityEngine;
using UnityEngine.EventSystems;
using UnityEngine.Events;

public class OnSelectableScript : MonoBehaviour, ISelectHandler, IDeselectHandler
{
    public UnityEvent OnSelectedEvent;
    public UnityEvent OnDeselectedEvent;
    public void OnDeselect(BaseEventData eventData)
    {
        if (OnDeselectedEvent == null) return;
        OnDeselectedEvent.Invoke();
    }
    private void Start()
    {
        if (EventSystem.current.currentSelectedGameObject == gameObject)
        {
            if (OnSelectedEvent == null) return;
            OnSelectedEvent.Invoke();
        }
        else
        {
            if (OnDeselectedEvent == null) return;
            OnDeselectedEvent.Invoke();
        }
    }
    public void OnSelect(BaseEventData eventData)
    {
        // Checks the current selection again before firing, so the selected event runs only if
        // this object really is the selection at that moment.
        if (EventSystem.current.currentSelectedGameObject == gameObject)
        {
            if (OnSelectedEvent == null) return;
            OnSelectedEvent.Invoke();
        }
    }
    private void OnEnable()
    {
        if (EventSystem.current.currentSelectedGameObject == gameObject)
        {
            if (OnSelectedEvent == null) return;
            OnSelectedEvent.Invoke();
        }
    }
    private void OnDisable()
    {
        if (OnDeselectedEvent == null) return;
        OnDeselectedEvent.Invoke();
    }
}
