/*
 * Counts chicken kills inside a 1.5-second window that the first kill opens, then grants points
 * and shows a localized message based on the count. OnChickenKilled raises the counter and starts
 * one timer coroutine per window. OnTimerFinish reads the counter, then resets it and the timer
 * flag so the next kill opens a fresh window. StopBonus and ResumeBonus only gate counting, so a
 * window that is already running still finishes.
 */
using System.Collections;
using UnityEngine;

public class ChickenBonusScript : MonoBehaviour
{
    public static ChickenBonusScript Instance;

    private bool BonusEnabled = true;
    private int KilledChickenCounter;
    private bool TimerRunning;
    private void Awake()
    {
        // Each new instance overwrites this in Awake, so the last one to wake is the one other
        // scripts reach.
        Instance = this;
    }

    public void OnChickenKilled()
    {
        if (!BonusEnabled)
            return;

        KilledChickenCounter++;
        if (!TimerRunning)
        {
            TimerRunning = true;
            StartCoroutine(ChickenTimerMethod());
        }
    }

    private IEnumerator ChickenTimerMethod()
    {
        yield return new WaitForSeconds(1.5f);
        OnTimerFinish();   
    }

    private void OnTimerFinish()
    {
        int EarnedPoints = 0;
        // Display a leve name messagem according to the number of kills and give points later
        string Message = "";

        // A count of 1 or 2 earns nothing and shows no message; for example, 4 kills in one window
        // give 10 points, and 6 or more all give 20.
        if (KilledChickenCounter == 3)
        {
            EarnedPoints = 5;
            Message = LocalizerResource.GetString("multi_hit_1");
        }

        if (KilledChickenCounter == 4)
        {
            EarnedPoints = 10;
            Message = LocalizerResource.GetString("multi_hit_2");
        }

        if (KilledChickenCounter == 5)
        {
            EarnedPoints = 15;
            Message = LocalizerResource.GetString("multi_hit_3");
        }

        if (KilledChickenCounter >= 6)
        {
            EarnedPoints = 20;
            Message = LocalizerResource.GetString("multi_hit_4");
        }

        if (EarnedPoints > 0)
        {
            LevelManagerScript.Instance.AddPoints(EarnedPoints);
            UIManagerScript.Instance?.ShowMessage(Message, 1.5f, true, default(Color));
        }

        // Reset the varaibles
        KilledChickenCounter = 0;
        TimerRunning = false;
    }

    public void StopBonus()
    {
        BonusEnabled = false;
    }

    public void ResumeBonus()
    {
        BonusEnabled = true;
    }
}
