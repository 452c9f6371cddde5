/*
 * Lets one public call, RunEvent, fire every listener bound to EventToRun.
 */
using UnityEngine;
using UnityEngine.Events;

public class UnityEventScript : MonoBehaviour
{
   public UnityEvent EventToRun;

   public void RunEvent()
   {
       EventToRun?.Invoke();
   }
}
