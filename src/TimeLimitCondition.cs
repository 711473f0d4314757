/*
 * Objective condition that counts down from a time limit and, at zero, reports success or failure
 * depending on successOnZero. Begin resets the clock. UpdateCondition subtracts frame time, calls
 * the global and local handlers at zero, clamps the clock and always raises ConditionChanged. The
 * prefix is the localized label, and the suffix is a coloured mm:ss readout.
 */
using UnityEngine;
using System;
using System.Collections.Generic;
using I2.Loc;

public class TimeLimitCondition : ObjectiveCondition
{
    protected readonly float timeLimit;
    protected readonly bool successOnZero;
    protected float remainingTime;

    public float RemainingTime
    {
        get { return remainingTime; }
    }

    public TimeLimitCondition(float _timeLimit, bool _successOnZero)
    {
        timeLimit = _timeLimit;
        successOnZero = _successOnZero;
    }


    /// <summary>
    /// The countdown restarts from the full limit on every Begin, not only the first.
    /// </summary>
    public override void Begin()
    {
        remainingTime = timeLimit;
        base.Begin();
    }

    public override void Stop()
    {
        base.Stop();
    }


    public override void UpdateCondition()
    {
        base.UpdateCondition();

        int oldTime = (int)(remainingTime);
        remainingTime -= Time.deltaTime;

        if (remainingTime <= 0)
        {
            // With successOnZero only the success handlers are called, never the fail ones.
            if (successOnZero && GlobalConditionSuccess != null)
            {
                GlobalConditionSuccess();
            }
            else if (!successOnZero && GlobalConditionFail != null)
            {
                GlobalConditionFail();
            }

            if (successOnZero && ConditionSuccess != null)
            {
                ConditionSuccess();
            }
            else if (!successOnZero && ConditionFail != null)
            {
                ConditionFail();
            }
            // Clamped so the readout never shows negative time.
            remainingTime = 0;
        }
        ConditionChanged();
    }

    public override List<string> GetPrefixes()
    {
        List<string> prefix = new List<string>();
        prefix.Add(ScriptLocalization.Get("Objectives/Time Limit Objective") );
        return prefix;
    }

    public override List<string> GetSuffix()
    {
        List<string> suffix = new List<string>();
        DateTime dateTime;
                
        dateTime = new DateTime();
        // Adding whole seconds to a default DateTime splits the count into minutes and seconds:
        // 75.6 seconds shows 01:15. Hours are not shown, so 3700 seconds shows 01:40.
        dateTime = dateTime.AddSeconds((int)(RemainingTime));
		
        string time = "";

          // Below 15 seconds the time is wrapped in red rich-text colour tags, otherwise in
          // orange.
          if (RemainingTime < 15)
          {
              time = " <color=red>" + string.Format("{0:D2}:{1:D2}", dateTime.Minute, dateTime.Second) + "</color>";

          }
          else
          {
             time = " <color=orange>" + string.Format("{0:D2}:{1:D2}", dateTime.Minute, dateTime.Second) + "</color>";
          }
          suffix.Add(time);
		
        return suffix;
    }
}
