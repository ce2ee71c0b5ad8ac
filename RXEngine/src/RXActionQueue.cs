/*
 * Holds timed actions sorted by Time and runs them against RXCore.Timer.CurrentSeconds. Update
 * takes at most one due action per call, so several overdue actions drain over successive calls.
 */
using System;
using System.Collections.Generic;

namespace RXEngine
{
    public class RXActionQueue
    {
        private List<RXAction> mQueue = new List<RXAction>();

        public void Add(RXAction action)
        {
            int i = 0;
            // Passing entries with an equal Time keeps ties in insertion order: an action at time
            // 5 added to times 3, 5, 7 lands at index 2.
            for (; i < mQueue.Count && mQueue[i].Time <= action.Time; ++i) ;
            mQueue.Insert(i, action);
        }

        public void Update()
        {
            if (mQueue.Count > 0 && mQueue[0].Time <= RXCore.Timer.CurrentSeconds)
            {
                RXAction action = mQueue[0];
                mQueue.RemoveAt(0);
              // Actions flagged as Thread run on a thread of their own.
              if (!action.Thread)
                {
                    action.Action(action.Param);
                }
                else
                {
                    new System.Threading.Thread(new System.Threading.ParameterizedThreadStart(action.Action)).Start(action.Param);
                }
            }
        }

        public void Clear()
        {
            mQueue.Clear();
        }
    }
}
