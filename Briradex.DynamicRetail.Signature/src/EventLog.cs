/*
 * Writes entries to the Windows event log at information, warning or error level. Every public
 * method ends in one private writer. That writer supplies a default source, folds the event ID
 * into 1000–1999 and retries under "Application" on a security exception. Overloads that take an
 * exception turn it into text first.
 */
using System;
using System.Collections.Generic;
using System.Diagnostics;

namespace Briradex.DynamicRetail.Signature
{
    static class EventLog
    {
        public static void WriteEventLogInfo(string eventSource, int category, int eventId, string text)
        {
            WriteEventLog(eventSource, EventLogEntryType.Information, category, eventId, text);
        }

        public static void WriteEventLogWarning(string eventSource, int category, int eventId, string text)
        {
            WriteEventLog(eventSource, EventLogEntryType.Warning, category, eventId, text);
        }

        public static void WriteEventLogError(string eventSource, int category, int eventId, Exception ex)
        {
            WriteEventLogError(eventSource, category, eventId, ex, "");
        }

        public static void WriteEventLogError(string eventSource, int category, int eventId, Exception ex, string additionalInfo)
        {
            if (string.IsNullOrEmpty(additionalInfo)) additionalInfo = "Exception";
            // An empty or null label becomes "Exception", so the entry reads, for example,
            // "Exception: <message>", then a blank line and the call stack.
            WriteEventLogError(eventSource, category, eventId, string.Format("{2}: {0}\n\nCall Stack:\n{1}", ex.Message, ex.StackTrace, additionalInfo));
        }

        public static void WriteEventLogError(string eventSource, int category, int eventId, string text)
        {
            WriteEventLog(eventSource, EventLogEntryType.Error, category, eventId, text);
        }

        private static void WriteEventLog(string eventSource, EventLogEntryType type, int category, int eventId, string text)
        {
            // Null or empty text writes nothing.
            if (!string.IsNullOrEmpty(text))
            {
                // The loops below move any ID into 1000–1999 in steps of 1000, so 2500 becomes
                // 1500 and 42 becomes 1042.
                if (string.IsNullOrEmpty(eventSource)) eventSource = "Dynamic Retail";
                while (eventId < 1000) eventId += 1000;
                while (eventId > 1999) eventId -= 1000;
                try
                {
                    // Every backslash in the text becomes a line break in the entry.
                    System.Diagnostics.EventLog.WriteEvent(eventSource, new EventInstance(eventId, category, type), new object[] { text.Replace('\\', '\n') });
                }
                catch (System.Security.SecurityException)
                {
                    // The retry runs in the catch handler, so its exceptions reach the caller; the
                    // three catches below drop the entry without a trace.
                    eventSource = "Application";
                    System.Diagnostics.EventLog.WriteEvent(eventSource, new EventInstance(eventId, category, type), new object[] { text.Replace('\\', '\n') });
                }
                catch (ArgumentException) {}
                catch (InvalidOperationException) {}
                catch (System.ComponentModel.Win32Exception) {}
            }
        }
    }
}
