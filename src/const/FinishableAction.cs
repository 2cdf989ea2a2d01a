using System;

namespace Crashers
{
    /// <summary>
    /// An action that finishes when told so (e.g. by a StateEnteredFinishableAction when the animator enters its state);
    /// a Foundation.Task made with it is complete then.
    /// </summary>
    public class FinishableAction : Foundation.IFinishableAction
    {
        public event Action EventActionFinished;

        public void OnFinish()
        {
            if (EventActionFinished != null)
            {
                EventActionFinished();
            }
        }
    }
}
