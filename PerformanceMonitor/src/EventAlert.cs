/*
 * Reads events from a Windows event log channel using an XPath filter or a structured XML query,
 * and flattens each record into a string dictionary. The constants are ready-made filters over
 * event IDs, plus string.Format templates for the structured query form. Alerts.SaveEventId calls
 * GetEventAlert with EventViewerPath to find a collector set's start event and read its process
 * ID.
 */
using System;
using System.Collections.Generic;
using System.Diagnostics.Eventing.Reader;
using System.Diagnostics.Eventing;
using System.Diagnostics;
using EventViewer;

namespace PerformanceMonitor
{
   public class EventAlert {
      /// <summary>
      /// Example fo query
      /// Only log:     *[System/EventID=1003 and UserData/DataCollectorSetStart/Name='PerformanceMonitorConsole.MaximumMemory90']
      /// </summary>
      public const string AllAlertEvents        = @"*";
      public const string AlertsCreatedEvent    = @"*[System/EventID=1000]";
      public const string AlertsChangedEvent    = @"*[System/EventID=1001]";
      public const string AlertsDeletedEvent    = @"*[System/EventID=1002]";
      public const string AlertsStartedEvent    = @"*[System/EventID=1003]";
      public const string AlertsStoppedEvent    = @"*[System/EventID=1005]";
      public const string AlertsOccurredEvent   = @"*[System/EventID=2031]";

      #region Stop Alertas

      /// <summary>
      /// Template for string.Format: {0} is the channel, {1} is a filter inside Execution and {2}
      /// is a maximum age in milliseconds, so {2}=2000 keeps only events from the last two seconds.
      /// AlertsOccurredEventSpec1 adds {3} as a minimum age, which gives a window between the two
      /// ages. The less-than and greater-than signs are escaped because the query is XML.
      /// </summary>
      public const string AlertsOccurredEventSpec2 = @"<QueryList>  <Query Id=""0"" Path=""{0}"">    <Select Path=""{0}"">        *[System[         TimeCreated[timediff(@SystemTime) &lt;= {2}] and EventID=2031 and Execution[{1}]]]    </Select>  </Query></QueryList>";
      //Ex.: TimeCreated[timediff(@SystemTime) <= 2000] - System created after using a relative time + 2 seconds        
      //Ex.: TimeCreated[timediff(@SystemTime) >= 2000] - System created before using a relative time + 2 seconds        

      public const string AlertsOccurredEventSpec1 = @"<QueryList>  <Query Id=""0"" Path=""{0}"">    <Select Path=""{0}"">        *[System[         TimeCreated[timediff(@SystemTime) &lt;= {2} and timediff(@SystemTime) &gt;= {3}] and EventID=2031 and Execution[{1}]]]    </Select>  </Query></QueryList>";

      /// <summary>
      /// Uses the same maximum-age window, applied to start events (1003) for the set named {1}.
      /// The Spec1 form below has no time limit.
      /// </summary>
      public const string AlertsIdOccurredEventSpec2 = @"<QueryList>  <Query Id=""0"" Path=""{0}"">    <Select Path=""{0}"">        *[System[         TimeCreated[timediff(@SystemTime) &lt;= {2}] and EventID=1003] and UserData/DataCollectorSetStart/Name='{1}']    </Select>  </Query></QueryList>";

      public const string AlertsIdOccurredEventSpec1 = @"<QueryList>  <Query Id=""0"" Path=""{0}"">    <Select Path=""{0}"">        *[System[         EventID=1003] and UserData/DataCollectorSetStart/Name='{1}']    </Select>  </Query></QueryList>";

      #endregion

      /// <summary>
      /// Operational channel of the collector service, where the set start events that SaveEventId
      /// searches for are written.
      /// </summary>
      public const string EventViewerPath    = @"Microsoft-Windows-Diagnosis-Pla/Operational";
      public const string EventViewerLORRILIAPath = @"LORRILIA";

      /// <summary>
      /// Runs queryString against pathEvent and returns one dictionary per record, in read order,
      /// each one ending with a DIV entry. Any exception stops the reading. Rows already read are
      /// kept, and one more row is added holding ERRO, the path and the query; that row may also
      /// contain fields of the record that failed.
      /// </summary>
      public static List<Dictionary<string, string>>   GetEventAlert(string pathEvent, string queryString) {

         List<Dictionary<string, string>> retorno = new List<Dictionary<string, string>>();
         Dictionary<string, string>     Item = new Dictionary<string, string>();

         try {
            EventLogReader	logReader	= EventViewer.EventQuery.getEvent(pathEvent, queryString);

            // ReadEvent returns null once the results are used up, which ends the loop.
            for (EventRecord eventInstance = logReader.ReadEvent(); 
                   null != eventInstance; 
                     eventInstance = logReader.ReadEvent())
            {
               // Key order matters to callers that read by position: position 1 is "Process ID".
               Item.Add(@"Event ID", eventInstance.Id.ToString());
               Item.Add("Process ID", eventInstance.ProcessId.ToString());
               Item.Add("ThreadId", eventInstance.ThreadId.ToString());
               Item.Add("Time Created", eventInstance.TimeCreated.ToString());

               // Every property is added, as Properties[0] to Properties[Count - 1].
               for (int i = 1; i <= eventInstance.Properties.Count; i++)
                  Item.Add("Properties[" + (i-1).ToString()+"]", eventInstance.Properties[i-1].Value.ToString());

               Item.Add("Publisher", eventInstance.ProviderName.ToString());
               Item.Add("Decription", (eventInstance.FormatDescription()).ToString());

               Item.Add("DIV", "DIV");

               retorno.Add(Item);

               // Each record gets a new dictionary, because the finished one now belongs to the
               // returned list.
               Item = new Dictionary<string, string>();
            }
         }
         catch (Exception ex) {
            Item.Add(@"ERRO", ex.Message);
            Item.Add("pathEvent", pathEvent);
            Item.Add("queryString", queryString);
            retorno.Add(Item);
         }

         return retorno;
      }
   }
}
