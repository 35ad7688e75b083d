/*
 * Opens a filtered reader over a named Windows event log, and writes text entries under an event
 * source, registering the source if it is missing.
 */
using System.Diagnostics.Eventing.Reader;
using System.Diagnostics;

namespace EventViewer
{
    public class EventQuery
    {
        public static EventLogReader getEvent(string pathEvent, string queryString)
        {
            // A null or empty filter becomes "*", which matches every event in the log.
            if (queryString == null || queryString == "")
            {
                queryString = "*";
            }
            EventLogQuery eventsQuery = new EventLogQuery(pathEvent, PathType.LogName, queryString);

            return new EventLogReader(eventsQuery);
        }


        public static string AddEvent (string sSource, string sLog, string sEvent)
        {
            try
            {
                if (!EventLog.SourceExists(sSource))
                    EventLog.CreateEventSource(sSource, sLog);
                EventLog.WriteEntry(sSource, sEvent);

                // An empty string means success; any failure returns the exception message instead
                // of throwing.
                return "";
            }
            catch (System.Exception Err)
            {
                return Err.Message;
            }
        }
    }
}
