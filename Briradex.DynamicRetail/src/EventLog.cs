using System;
using System.Diagnostics;

namespace Briradex.DynamicRetail
{
    /// <summary>
    /// Application log 
    /// </summary>
    [System.Runtime.InteropServices.ComVisible(true)]
    [System.Runtime.InteropServices.ClassInterface(System.Runtime.InteropServices.ClassInterfaceType.None)]
    [System.Runtime.InteropServices.Guid("ABE236DF-2D88-4000-B033-E8478BCE49FF")]

    public class EventLog :IEventLog   
    {
        /// <summary>
        /// Default constructor.
        /// </summary>
        /// <remarks>
        /// JavaScript code:
        /// <code>
        /// var object = new ActiveXObject("Briradex.DynamicRetail.EventLog");
        /// </code>
        /// </remarks>
        public EventLog()
        {
        }

        /// <summary>
        /// Write an informational event to the event log.
        /// </summary>
        /// <param name="category">Source identifier</param>
        /// <param name="eventId">Event identifier</param>
        /// <param name="text">Event description</param>
        public void WriteEventLogInfo(int category, int eventId, string text)
        {
            WriteEventLog(EventLogEntryType.Information, category, eventId, text);
        }

        /// <summary>
        /// Write a warning event to the event log.
        /// </summary>
        /// <param name="category">Source identifier</param>
        /// <param name="eventId">Event identifier</param>
        /// <param name="text">Event description</param>
        public void WriteEventLogWarning(int category, int eventId, string text)
        {
            WriteEventLog(EventLogEntryType.Warning, category, eventId, text);
        }

        /// <summary>
        /// Write an error event to the event log.
        /// </summary>
        /// <param name="category">Source identifier</param>
        /// <param name="eventId">Event identifier</param>
        /// <param name="text">Event description</param>
        public void WriteEventLogError(int category, int eventId, string text)
        {
            WriteEventLog(EventLogEntryType.Error, category, eventId, text);
        }

        /// <summary>
        /// Writes only when the text is non-empty; errors from the event log are swallowed so
        /// logging never breaks the caller.
        /// </summary>
        private static void WriteEventLog(EventLogEntryType type, int category, int eventId, string text)
        {
            if(!String.IsNullOrEmpty(text))
            {
                // Shifts the event id into 1000..1999 in steps of 100, keeping its last two
                // digits; for example 5 becomes 1005 and 2345 becomes 1945.
                while (eventId < 1000)
                {
                    eventId += 100;
                }

                while (eventId > 1999)
                {
                    eventId -= 100;
                }

                try
                {
                    // The text is split on backslashes and each piece is passed as a separate
                    // insertion string; for example "a\b" gives "a" and "b".
                    System.Diagnostics.EventLog.WriteEvent("Dynamic Retail", new EventInstance(eventId, category, type), text.Split(@"\".ToCharArray()));
                }
                catch (ArgumentException)
                {
                }
                catch (InvalidOperationException)
                {
                }
                catch (System.ComponentModel.Win32Exception)
                {
                }
            }
        }

    }

}
