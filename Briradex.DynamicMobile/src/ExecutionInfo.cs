/*
 * Times one operation. Constructing an instance records Start, EndExecution records End, and
 * Duration and ToString report the difference between them. The timer must be ended before
 * Duration means anything, because until then End is default(DateTime) and the span is hugely
 * negative.
 */
using System;

namespace Briradex.DynamicMobile
{
    class ExecutionInfo
    {
        private static DateTime _start = DateTime.Now;
        private static int _startTick = Environment.TickCount;
        public ExecutionInfo()
        {
            Start = Now;
        }

        public static DateTime Now
        {
            get
            {
                // Adds the TickCount milliseconds elapsed since the type was first used to the
                // wall-clock time captured then. For example, 1500 ticks later gives _start plus
                // 1.5 seconds.
                return _start.AddMilliseconds(Environment.TickCount - _startTick);
            }
        }
        
        public DateTime Start { get; private set; }
        public DateTime End { get; private set; }
        public TimeSpan Duration
        {
            get
            {
                return End.Subtract(Start);
            }
        }

        public void EndExecution()
        {
            End = Now;
        }

        public override string ToString()
        {
            return this.Duration.TotalMilliseconds.ToString(System.Globalization.CultureInfo.CurrentCulture);
        }
    }
}
