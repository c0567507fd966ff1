/*
 * Event data naming which timer elapsed, set once in the constructor and read-only to callers.
 */
using System;

namespace Briradex.Tools
{
    [Serializable]
    public class TimerElapsedEventArgs : EventArgs
    {
        public string TimerName { get; private set; }
        
        public TimerElapsedEventArgs(string timerName)
        {
            TimerName = timerName;
        }
    }
}
