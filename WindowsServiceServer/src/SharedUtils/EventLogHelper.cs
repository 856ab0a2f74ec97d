/*
 * Ensures that an event log source is registered to the given log on the local machine. A source
 * bound to another log is deleted and recreated; a correctly registered one is left alone.
 */
using System.Diagnostics;

namespace SharedUtils
{
    internal class EventLogHelper
    {
        public static void CreateEventLogSource(string SourceName, string LogName)
        {
            if (EventLog.SourceExists(SourceName) && EventLog.LogNameFromSourceName(SourceName, ".") != LogName)
                EventLog.DeleteEventSource(SourceName);

            if (!EventLog.SourceExists(SourceName))
                EventLog.CreateEventSource(SourceName, LogName);
        }
    }
}
