using System.Collections.Generic;
using System.Diagnostics;
using System.Diagnostics.CodeAnalysis;
using System.Globalization;

namespace Briradex.DynamicMobile
{
    /// <summary>
    /// Tracing/logging routines for performance-logging.
    /// </summary>
    public static class ExecutionLog
    {
        #region Fields
        /// <summary>
        /// Execution-trace dictionary
        /// </summary>
        private static Dictionary<string, ExecutionInfo> ExecutionTrace = new Dictionary<string, ExecutionInfo>(10);
        /// <summary>
        /// Is logging active?
        /// </summary>
        private static bool Active = true;
        #endregion

        #region Public Functions
        /// <summary>
        /// Subroutine to call if you want to track performance start-time.
        /// </summary>
        /// <param name="executionTask">Task identifier/name to be tracked.</param>
        public static void StartLog(string executionTask)
        {
            // When logging is off, starting a task records nothing, so a later EndLog for it also
            // does nothing.
            if (Active)
            {
                // A task started twice is first closed with "endlog forced". The earlier timing is
                // written out and the Add below cannot fail on a duplicate key.
                if (ExecutionTrace.ContainsKey(executionTask))
                    EndLog(executionTask, "endlog forced");

                ExecutionTrace.Add(executionTask, new ExecutionInfo());
            }
        }

        /// <summary>
        /// Subroutine to call if you want to end performance tracking.
        /// </summary>
        /// <param name="executionTask">Task identifier/name to be ended.</param>
        public static void EndLog(string executionTask)
        {
            if (!Active)
                return;

            EndLog(executionTask, "");
        }

        /// <summary>
        /// Performance logging subroutine.
        /// </summary>
        /// <param name="executionTask">Task identifier.</param>
        /// <param name="additionalInfo">Additional information to be added, like time of call.</param>
        [SuppressMessage("Microsoft.Globalization", "CA1303:DoNotPassLiteralsAsLocalizedParameters", Justification = "The text constants do not contain translateable text.")]
        public static void EndLog(string executionTask, string additionalInfo)
        {
            if (!Active)
                return;

            // The task must have been started and not yet ended. Otherwise the indexer throws
            // KeyNotFoundException.
            ExecutionTrace[executionTask].EndExecution();

            // Empty or null extra info selects the format without the bracketed suffix.
            if (string.IsNullOrEmpty(additionalInfo))
            {
                WriteLog(string.Format(CultureInfo.CurrentCulture, "{0}\t: {1}", executionTask, ExecutionTrace[executionTask].ToString()));
            }
            else
            {
                WriteLog(string.Format(CultureInfo.CurrentCulture, "{0}\t: {1} ({2})", executionTask, ExecutionTrace[executionTask].ToString(), additionalInfo));
            }

            // Removing the entry lets the same task name be started again.
            ExecutionTrace.Remove(executionTask);
        }

        /// <summary>
        /// Subroutine to write additional log-information. This could be any information you want to add to the 
        /// logging output.
        /// </summary>
        /// <param name="text">Text to write to the logfile</param>
        public static void WriteLog(string text)
        {
            if (!Active)
                return;

            // Trace.Write adds no line break, so one is appended per entry.
            Trace.Write(text + "\n");
        }
        #endregion
    }
}
