/*
 * Looks up MessageToShow as a localization key and passes the text to the UI manager along with
 * MessageTime.
 */
using UnityEngine;

public class ShowHUDMessageScript : MonoBehaviour
{
    public float MessageTime = 1.5f;
    public string MessageToShow;
    public void ShowMessage()
    {
        UIManagerScript.Instance.ShowMessage(LocalizerResource.GetString(MessageToShow), MessageTime);
    }
}
