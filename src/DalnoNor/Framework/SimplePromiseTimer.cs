/*
 * Frame-driven delays: WaitFor adds a pending promise with a countdown to a shared static list.
 * UpdateTimers, which some caller must run each frame with its delta time, counts the timers down,
 * then resolves and removes each one that reaches zero. Example: WaitFor(0.5) with dt 0.2 resolves
 * on the third call (0.3, 0.1, -0.1).
 */
using System.Collections.Generic;
using UnityEngine;

namespace DalnoNor.Framework
{

    public class SimplePromiseTimer
    {
        public class SimplePromiseTimerInfo
        {
            public SimplePromise Promise;
            public float TimeToWait;
        }

        public static List<SimplePromiseTimerInfo> PendingTimers = new List<SimplePromiseTimerInfo>();
        public static void UpdateTimers(float dt)
        {
            for (int i = 0; i < PendingTimers.Count; i++)
            {
                var timer = PendingTimers[i];
                timer.TimeToWait -= dt;
                if (timer.TimeToWait <= 0)
                {
                    // A promise already settled elsewhere is only removed, since Resolve on it
                    // would throw.
                    if (timer.Promise.CurrentState == SimplePromise.SimplePromiseState.Pending)
                    {
                        timer.Promise.Resolve();
                    }

                    // Stepping i back keeps the next timer from being skipped after removal. The
                    // loop rereads Count, so a timer added by a resolve handler is counted down in
                    // this same pass.
                    PendingTimers.RemoveAt(i);
                    i--;
                }
            }
        }

        public static SimplePromise WaitFor(float time)
        {
            SimplePromiseTimerInfo info = new SimplePromiseTimerInfo { Promise = new SimplePromise(), TimeToWait = time };
            PendingTimers.Add(info);

            return info.Promise;
        }
    }
}
