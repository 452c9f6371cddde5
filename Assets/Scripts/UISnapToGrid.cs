/*
 * Lets a child of a GridLayoutGroup be dragged horizontally, wraps it to the other side once it
 * passes half of the grid's total width, and snaps it to the nearest cell step when released.
 * Awake caches the cell step and the total width. OnDrag places the element from its drag-start
 * position plus the pointer's offset, measured in the parent's local space.
 */
using UnityEngine;
using UnityEngine.EventSystems;
using UnityEngine.UI;

public class UISnapToGrid : MonoBehaviour, IBeginDragHandler, IDragHandler, IEndDragHandler
{
    private RectTransform rectTransform;
    private RectTransform parentRect;
    private GridLayoutGroup grid;
    private Vector2 dragStartPosition;
    private Vector2 pointerStartPosition;
    private bool isDragging;
    private float totalGridWidth;
    private float cellWidthWithSpacing;

    private void Awake()
    {
        rectTransform = GetComponent<RectTransform>();
        // GetComponentInParent also checks this object. The next line needs a grid to be found.
        grid = GetComponentInParent<GridLayoutGroup>();
        parentRect = grid.GetComponent<RectTransform>();

        // Calculate grid width dynamically
        Vector2 cellSize = grid.cellSize;
        Vector2 spacing = grid.spacing;
        // Example: a cell width of 100 plus spacing of 10 gives a step of 110. With 5 children the
        // total width is 550. The child count is read only here, so children added later are not
        // counted.
        cellWidthWithSpacing = cellSize.x + spacing.x;
        int elementCount = grid.transform.childCount;
        totalGridWidth = elementCount * cellWidthWithSpacing;
    }

    public void OnBeginDrag(PointerEventData eventData)
    {
        dragStartPosition = rectTransform.anchoredPosition;
        pointerStartPosition = eventData.position;
        isDragging = true;
    }

    public void OnDrag(PointerEventData eventData)
    {
        // Convert the drag delta into the parent's local space
        if (RectTransformUtility.ScreenPointToLocalPointInRectangle(parentRect, eventData.position, eventData.pressEventCamera, out Vector2 localPointerPosition)
            && RectTransformUtility.ScreenPointToLocalPointInRectangle(parentRect, pointerStartPosition, eventData.pressEventCamera, out Vector2 localStartPosition))
        {
            // Calculate the new position relative to the drag start
            float newPositionX = dragStartPosition.x + localPointerPosition.x - localStartPosition.x;

            // The vertical position stays at its drag-start value.
            rectTransform.anchoredPosition = new Vector2(newPositionX, dragStartPosition.y);

            // Handle looping
            HandleLoopDuringDrag();
        }
    }

    public void OnEndDrag(PointerEventData eventData)
    {
        isDragging = false;
        SnapToGrid();
    }

    /// <summary>
    /// With a total width of 550, an x of 300 is past 275 and becomes 300 - 550 = -250. Because
    /// OnDrag always recomputes from the drag start, the wrap is applied again on each later event.
    /// </summary>
    private void HandleLoopDuringDrag()
    {
        Vector2 currentPosition = rectTransform.anchoredPosition;

        // Loop if the element moves beyond the total grid width
        if (currentPosition.x > totalGridWidth / 2)
        {
            rectTransform.anchoredPosition = new Vector2(currentPosition.x - totalGridWidth, currentPosition.y);
        }
        else if (currentPosition.x < -totalGridWidth / 2)
        {
            rectTransform.anchoredPosition = new Vector2(currentPosition.x + totalGridWidth, currentPosition.y);
        }
    }

    private void SnapToGrid()
    {
        Vector2 currentPosition = rectTransform.anchoredPosition;

        // Snap to the nearest grid position horizontally
        float snappedX = Mathf.Round(currentPosition.x / cellWidthWithSpacing) * cellWidthWithSpacing;

        rectTransform.anchoredPosition = new Vector2(snappedX, currentPosition.y);
    }
}
