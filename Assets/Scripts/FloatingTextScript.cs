/*
 * Places a text at a point, raises it by FlatingDistance over MessageTime and then deactivates it,
 * which makes it available again to FloatingTextManager's pool. A repeat ShowMessage stops the
 * stored timer coroutine before the position and text are reset.
 */
using System.Collections;
using TMPro;
using UnityEngine;

public class FloatingTextScript : MonoBehaviour
{
    public TextMeshPro MessageText;
    public float MessageTime = 0.5f;

    public float FlatingDistance = 0.5f;

    [SerializeField] private string defaultLayerName = "Foreground";
    [SerializeField] private int defaultSortingOrder = 5;

    Coroutine messageTimerCoroutine;

    public void ShowMessage(Vector3 Pos, string Message, int DefaultSortingLayer = -1, int DefaultSortingOrder = -1)
    {
        if (messageTimerCoroutine != null)
            StopCoroutine(messageTimerCoroutine);

        transform.position = Pos;
        MessageText.text = Message;
        // The passed layer applies only when it is a valid id; the default −1 falls back to the
        // named layer and defaultSortingOrder. With a valid layer, the given order is used as
        // passed.
        if (SortingLayer.IsValid(DefaultSortingLayer))
        {
            MessageText.sortingLayerID = DefaultSortingLayer;
            MessageText.sortingOrder = DefaultSortingOrder;
        }
        else
        {
            MessageText.sortingLayerID = SortingLayer.NameToID(defaultLayerName);
            MessageText.sortingOrder = defaultSortingOrder;
        }



        // A coroutine cannot start on an inactive object, so activation must come first.
        gameObject.SetActive(true);
        messageTimerCoroutine = StartCoroutine(MessageTimer());

        StartCoroutine(MessageTimer());
    }

    private IEnumerator MessageTimer()
    {
        var elapsedTime = 0.0f;
        // The rise is measured from the Y at coroutine start; example: with 0.5 s and 0.5 units,
        // the text is 0.25 units up at 0.25 s.
        var StartY = transform.position.y;

        while (elapsedTime < MessageTime)
        {
            // Calculate the normalized elapsed time (0 to 1)
            transform.position = new Vector3(transform.position.x,
                Mathf.Lerp(StartY, StartY + FlatingDistance, elapsedTime / MessageTime),
                transform.position.z);

            // Increment the elapsed time by the time passed since the last frame
            elapsedTime += Time.deltaTime;

            yield return null;
        }
        gameObject.SetActive(false);
    }

}
