/*
 * Drives a swipe-and-tap carousel over a serialized list of buttons, where one visible entry is
 * highlighted by showing its text, tinting its icon and scaling it up. Start hides entries by
 * platform or flag, reveals the entry at index 2 when the remake is unlocked, then highlights the
 * default index. A pointer press records a start point, and the release either turns a long enough
 * drag into a move to the previous or next visible entry, or treats it as a tap that invokes the
 * highlighted entry's click event. selectedButtonIndex is the shared state that every move and
 * click reads.
 */
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.EventSystems;
using UnityEngine.SceneManagement;
using UnityEngine.UI;
using UnityEngine.Audio;
using UnityEngine.Events;
using System.Linq;
using MoorhuhnCore.GameLibrary;

public class MainMenuButtonSelector : MonoBehaviour, IPointerDownHandler, IPointerUpHandler, IPointerClickHandler
{
    /// <summary>
    /// Minimum drag length in screen pixels for a press and release to count as a swipe; shorter
    /// drags are treated as taps.
    /// </summary>
    [SerializeField]
    private float swipeThreshold = 50f;
    /// <summary>
    /// When true, taps fire the click event only while the EventSystem's current selection is this
    /// GameObject.
    /// </summary>
    [SerializeField]
    private bool OnlyIfSelected = true;

    private Vector2 _startPos, _endPos;

    /// <summary>
    /// Icon scale for the highlighted entry, so a unit-scale icon grows to 1.5 times its size; it
    /// is not serialized, so the inspector cannot change it.
    /// </summary>
    private float selectedIconScale = 1.5f;

    [SerializeField]
    private Color selectedColor;

    [SerializeField]
    private List<SelectableButton> selectableButtons;

    [SerializeField]
    private UnityEvent soundEffectEvent;

    /// <summary>
    /// Index into selectableButtons of the highlighted entry; every move wraps it back into range.
    /// </summary>
    int selectedButtonIndex;

    [SerializeField]
    private int defaultSelectedButtonIndex;

    private void Start()
    {
        for (var i = 0; i < selectableButtons.Count; i++)
        {
            // An entry is hidden if the current platform is in its HideOn list or it was flagged
            // hidden in the inspector. Hiding deactivates both the text and the icon's parent
            // object, so both must be assigned for such entries.
            if (selectableButtons[i].HideOn.Contains(GameManagerScript.Instance.currentPlatform) || selectableButtons[i].IsHidden)
            {
                selectableButtons[i].IsHidden = true;
                selectableButtons[i].ButtonText.gameObject.SetActive(false);
                selectableButtons[i].Icon.transform.parent.gameObject.SetActive(false);
            }
        }

        if (GameManagerScript.Instance.UnlockedMoorhuhnRemake)
        {
            // This reveals index 2 only when the remake is unlocked, so the inspector list needs
            // at least three entries.
            ShowButton(2);
        }

        selectedButtonIndex = defaultSelectedButtonIndex;
        // SelectButton resets every entry, so all icons start in a consistent state; unlike the
        // move methods, it plays no sound.
        SelectButton(selectedButtonIndex);
    }

    public void ShowButton(int buttonIndex)
    {
        // The IsHidden check makes repeated calls harmless, and revealing an entry does not change
        // the highlight.
        if (selectableButtons[buttonIndex].IsHidden)
        {
            selectableButtons[buttonIndex].IsHidden = false;
            selectableButtons[buttonIndex].ButtonText.gameObject.SetActive(true);
            selectableButtons[buttonIndex].Icon.transform.parent.gameObject.SetActive(true);
        }
    }

    public void SelectDefaultButton()
    {
        selectedButtonIndex = defaultSelectedButtonIndex;
        SelectButton(selectedButtonIndex);
    }


    public void OnPointerDown(PointerEventData eventData)
    {
        _startPos = eventData.position;
    }

    public void OnPointerUp(PointerEventData eventData)
    {
        _endPos = eventData.position;
        // A swipe never also clicks. Vertical drags count as swipes too, so they neither move the
        // highlight nor click.
        if(!DetectSwipe())
            SelectedButtonClicked();
    }

    public void OnPointerClick(PointerEventData eventData)
    {

    }

    public void SelectedButtonClicked()
    {
        if (OnlyIfSelected)
        {
            if (EventSystem.current.currentSelectedGameObject != gameObject)
                return;
        }

        // The click goes to whichever entry is highlighted, not to the object under the pointer.
        selectableButtons[selectedButtonIndex].onClickEvent?.Invoke();
        soundEffectEvent?.Invoke();
    }

    private bool DetectSwipe()
    {
        var direction = _endPos - _startPos;
        if (direction.magnitude >= swipeThreshold)
        {
            // SignedAngle gives degrees from -180 to 180, measured counterclockwise from the right
            // vector. For example, start (100,200) and end (40,210) give direction (-60,10), with
            // a length of about 60.8 that passes a threshold of 50, and an angle near 170, so the
            // next entry is selected. A drag of (80,0) gives 0 and selects the previous entry.
            var angle = Vector2.SignedAngle(Vector2.right, direction);

            // A rightward drag steps back through the list and a leftward drag steps forward.
            if (angle > -45 && angle <= 45)
            {
                SelectPrevButton();
            }
            else if (angle > 135 || angle <= -135)
            {
                selectNextButton();
            }

            return true;
        }
        return false;
    }

    public void selectNextButton()
    {
        // The old entry is reset before the index moves, and its deselect event fires only when it
        // has an icon.
        selectableButtons[selectedButtonIndex].ButtonText?.SetActive(false);
        if(selectableButtons[selectedButtonIndex].Icon != null)
        {
            //Deselect Event
            selectableButtons[selectedButtonIndex].onDeselectEvent?.Invoke();

            selectableButtons[selectedButtonIndex].Icon.color = Color.white;
            selectableButtons[selectedButtonIndex].Icon.rectTransform.localScale = Vector3.one;
        }

        selectedButtonIndex++;

        if (selectedButtonIndex >= selectableButtons.Count)
        {
            selectedButtonIndex = 0;
        }

        // Hidden entries are skipped with wraparound. For example, with 4 entries, index 3 and
        // entry 0 hidden, the index goes to 4, wraps to 0, then steps to 1.
        while (selectableButtons[selectedButtonIndex].IsHidden)
        {
            selectedButtonIndex++;
            if (selectedButtonIndex >= selectableButtons.Count)
            {
                selectedButtonIndex = 0;
            }
        }


        if (selectableButtons[selectedButtonIndex].Icon != null)
        {
            //Select Event
            selectableButtons[selectedButtonIndex].onSelectEvent?.Invoke();

            selectableButtons[selectedButtonIndex].Icon.color = selectedColor;
            selectableButtons[selectedButtonIndex].Icon.rectTransform.localScale = Vector3.one * selectedIconScale;
        }
        selectableButtons[selectedButtonIndex].ButtonText?.SetActive(true);

        // Each move plays the sound event once, after the new entry is highlighted.
        soundEffectEvent?.Invoke();
    }

    public void SelectPrevButton()
    {
        selectableButtons[selectedButtonIndex].ButtonText?.SetActive(false);
        if (selectableButtons[selectedButtonIndex].Icon != null)
        {
            //Deselect Event
            selectableButtons[selectedButtonIndex].onDeselectEvent?.Invoke();

            selectableButtons[selectedButtonIndex].Icon.color = Color.white;
            selectableButtons[selectedButtonIndex].Icon.rectTransform.localScale = Vector3.one;
        }

        // Mirrors selectNextButton in the other direction: with 3 entries, index 0 wraps to 2, and
        // hidden entries are again skipped.
        selectedButtonIndex--;

        if (selectedButtonIndex < 0)
        {
            selectedButtonIndex = selectableButtons.Count - 1;
        }

        while (selectableButtons[selectedButtonIndex].IsHidden)
        {
            selectedButtonIndex--;
            if (selectedButtonIndex < 0)
            {
                selectedButtonIndex = selectableButtons.Count - 1;
            }
        }

        if (selectableButtons[selectedButtonIndex].Icon != null)
        {
            //Select Event
            selectableButtons[selectedButtonIndex].onSelectEvent?.Invoke();

            selectableButtons[selectedButtonIndex].Icon.color = selectedColor;
            selectableButtons[selectedButtonIndex].Icon.rectTransform.localScale = Vector3.one * selectedIconScale;
        }
        selectableButtons[selectedButtonIndex].ButtonText?.SetActive(true);

        soundEffectEvent?.Invoke();
    }

    /// <summary>
    /// Tap handler for one entry: a tap on a different entry highlights it, and a tap on the
    /// highlighted entry runs it. Hidden entries are not skipped here, and Index must be a valid
    /// list index.
    /// </summary>
    public void SelectOrRun(int Index)
    {
        if (selectedButtonIndex != Index)
        {
            selectableButtons[selectedButtonIndex].ButtonText.SetActive(false);
            if (selectableButtons[selectedButtonIndex].Icon != null)
            {
                //Deselect Event
                selectableButtons[selectedButtonIndex].onDeselectEvent?.Invoke();

                selectableButtons[selectedButtonIndex].Icon.color = Color.white;
                selectableButtons[selectedButtonIndex].Icon.rectTransform.localScale = Vector3.one;
            }


            selectedButtonIndex = Index;

            if (selectableButtons[selectedButtonIndex].Icon != null)
            {
                //Select Event
                selectableButtons[selectedButtonIndex].onSelectEvent?.Invoke();

                selectableButtons[selectedButtonIndex].Icon.color = selectedColor;
                selectableButtons[selectedButtonIndex].Icon.rectTransform.localScale = Vector3.one * selectedIconScale;
            }
            selectableButtons[selectedButtonIndex].ButtonText.SetActive(true);

            soundEffectEvent?.Invoke();
        }
        else
        {
            // Running still goes through the OnlyIfSelected check in SelectedButtonClicked.
            SelectedButtonClicked();
        }

    }

    /// <summary>
    /// Resets all entries in one pass. The deselect event fires for every other entry with an icon,
    /// including ones that were not highlighted before.
    /// </summary>
    private void SelectButton(int Index)
    {
        for (var i = 0; i < selectableButtons.Count; i++)
        {
            if (i != Index)
            {
                selectableButtons[i].ButtonText.SetActive(false);
                if (selectableButtons[i].Icon != null)
                {
                    //Deselect Event
                    selectableButtons[i].onDeselectEvent?.Invoke();

                    selectableButtons[i].Icon.color = Color.white;
                    selectableButtons[i].Icon.rectTransform.localScale = Vector3.one;
                }
            }
            else
            {
                selectableButtons[i].ButtonText.SetActive(true);
                if (selectableButtons[i].Icon != null)
                {
                    //Select Event
                    selectableButtons[i].onSelectEvent?.Invoke();

                    selectableButtons[i].Icon.color = selectedColor;
                    selectableButtons[i].Icon.rectTransform.localScale = Vector3.one * selectedIconScale;
                }
            }
        }
    }

}

/// <summary>
/// Per-entry inspector data: the text object shown while highlighted, the icon that is tinted and
/// scaled, the platforms on which the entry starts hidden, and events for click, highlight and
/// unhighlight.
/// </summary>
[System.Serializable]
public class SelectableButton
{
    public GameObject ButtonText;
    public Image Icon;
    public PlatformType[] HideOn;
    public bool IsHidden;
    public UnityEvent onClickEvent, onSelectEvent, onDeselectEvent;
}
