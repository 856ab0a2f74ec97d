/*
 * Makes sure the event log source SourceName writes to LogName on the local machine,
 * re-registering it if it is bound to another log.
 */
using System.Diagnostics;

namespace SharedUtils
{
    class EventLogHelper
    {
        public static void CreateEventLogSource(string SourceName,string LogName)
        {
            if(EventLog.SourceExists(SourceName))
            {
                if (EventLog.LogNameFromSourceName(SourceName, ".") != LogName)
                {
                    // After this deletion the second SourceExists check is false, so the source is
                    // created again under LogName.
                    EventLog.DeleteEventSource(SourceName);
                }
            }

            if (!EventLog.SourceExists(SourceName))
            {
                EventLog.CreateEventSource(SourceName, LogName);
            }
        }
    }
}
