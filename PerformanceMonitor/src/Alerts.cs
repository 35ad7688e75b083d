/*
 * Creates, starts and stops Windows Performance Logs and Alerts data collector sets that each hold
 * one alert collector, and reports every outcome as a list of string dictionaries instead of
 * throwing. AddAlert builds and commits the set, and can pass straight on to RunAlert. RunAlert
 * starts a stopped set and then calls SaveEventId. SaveEventId finds the set's start event through
 * EventAlert.GetEventAlert, stores that event's process ID in the shared _processId field that
 * ProcessId exposes, and writes a summary entry to the Application log. A failure comes back as a
 * row holding an "ERRO" key with the exception message.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Runtime.InteropServices;
using PlaLibrary;

namespace PerformanceMonitor {
   public class Alerts {
      /// <summary>
      /// Each threshold string is a counter path, a comparison and a value; this one fires when
      /// committed memory in use goes above 90 percent.
      /// </summary>
      public const string AlertMaxMemory90   = @"\Memory\% Committed Bytes In Use>90";
      public const string AlertMaxMemory50   = @"\Memory\% Committed Bytes In Use>50";

      public const string AlertMaxProcess90  = @"\Processor(_Total)\% Processor Time>90";
      public const string AlertMaxProcess50  = @"\Processor(_Total)\% Processor Time>50";

      public string   ProcessId {
         get { return _processId; }
         set { _processId = value; }
      }

      /// <summary>
      /// ItemCondicao is a single threshold string, such as the constants above, and becomes the
      /// collector's only threshold. SampleInterval is how often the counter is checked, in
      /// seconds. The result is one row with Create, Run and ReturnValue, or one row with ERRO if
      /// any step throws.
      /// </summary>
      public List<Dictionary<string, string>> AddAlert(string NameAlert, string ItemCondicao, uint SampleInterval, bool Start) {
         List<Dictionary<string, string>> retorno = new List<Dictionary<string, string>>();
         Dictionary<string, string> Item = new Dictionary<string, string>();

         try {
            IDataCollectorSet dcs = null;

            dcs = new DataCollectorSetClass();

            var performanceAlert   = (IAlertDataCollector)dcs.DataCollectors.CreateDataCollector(DataCollectorType.plaAlert);

            performanceAlert.name = NameAlert;    // @"\PerformanceMonitorConsole\MaxMemory90";
            performanceAlert.EventLog = true;

            dcs.DisplayName = performanceAlert.name;
            dcs.Description = performanceAlert.name;
            dcs.DataCollectors.Add(performanceAlert);

            performanceAlert.AlertThresholds = new string[] { string.Format(ItemCondicao) };
            // The alert points at its own set, so crossing the threshold starts the set that
            // contains it.
            performanceAlert.TriggerDataCollectorSet = performanceAlert.name;
            performanceAlert.SampleInterval          = SampleInterval;

            dcs.SubdirectoryFormatPattern = @"yyyyMMdd\-NNNNNN";
            dcs.Keywords = new string[] { performanceAlert.name };

            // Access rights for the committed set, given as a security descriptor string.
            dcs.Security = @"O:BAG:S-1-5-21-3157723417-3947728166-1804243203-513D:AI(A;;FA;;;SY)(A;;FA;;;BA)(A;;FA;;;WD)(A;;FR;;;LU)(A;;0x1301ff;;;S-1-5-80-2661322625-712705077-2999183737-3043590567-590698655)(A;ID;FA;;;SY)(A;ID;FA;;;BA)(A;ID;0x1200ab;;;LU)(A;ID;FR;;;AU)(A;ID;FR;;;LS)(A;ID;FR;;;NS)";

            // Validating first makes a bad configuration throw before anything is saved. The
            // second commit then creates the set, or overwrites an existing set with the same
            // name.
            dcs.Commit("service\\" + performanceAlert.name, null, CommitMode.plaValidateOnly);
            dcs.Commit("service\\" + performanceAlert.name, null, CommitMode.plaCreateOrModify);

            Item.Add("Create", "true");

            if (Start) {
               // "Run" is false when RunAlert reports an error.
               Item.Add("Run", RunAlert(performanceAlert.name)[0].ContainsKey("ERRO") ? "false" : "true");
            } else
               Item.Add("Run", "false");

            Item.Add("ReturnValue", "true");
            retorno.Add(Item);

            return retorno;
         } catch (Exception ex) {
            Item.Add("ERRO", ex.Message);
            retorno.Add(Item);
            return retorno;
         }
      }

      /// <summary>
      /// Loads an existing set by name and starts it only when it is stopped. start(true) waits for
      /// the start to finish, so New Status shows the outcome. A set that is already running
      /// reports only Current Status. The single row is always added, so callers can safely read
      /// [0].
      /// </summary>
      public List<Dictionary<string, string>> RunAlert(string NameAlert) {
         List<Dictionary<string, string>> retorno = new List<Dictionary<string, string>>();
         Dictionary<string, string> Item = new Dictionary<string, string>();

         try {
            var dataCollectorSet = new DataCollectorSetClass();

            dataCollectorSet.Query(NameAlert, null);

            Item.Add("Current Status", dataCollectorSet.Status.ToString());

            if (dataCollectorSet.Status == DataCollectorSetStatus.plaStopped) {
               dataCollectorSet.start(true);
               Item.Add("New Status", dataCollectorSet.Status.ToString());

               Item.Add("ProcessId save in EventViewer", SaveEventId(NameAlert) ? "true" : "false");
            }
            retorno.Add(Item);

            return retorno;
         } catch (Exception ex) {
            Item.Add("ERRO", ex.Message);
            retorno.Add(Item);
            return retorno;
         }
      }

      /// <summary>
      /// Returns false on any failure, including when no start event has been logged for the set
      /// yet; in that case _processId keeps its previous value.
      /// </summary>
      private bool       SaveEventId(string NameAlert) {
         try {
            Dictionary<string, string> eventoString = new Dictionary<string, string>();
            eventoString.Add("Properties[0]: {0}", NameAlert);

            var startEvents = EventAlert.GetEventAlert(EventAlert.EventViewerPath, @"*[System/EventID=1003 and UserData/DataCollectorSetStart/Name='"+NameAlert+"']");

            // The newest event's "Process ID"; an empty result or an ERRO row throws and returns
            // false.
            _processId = startEvents.Last<Dictionary<string, string>>()["Process ID"]; 
            eventoString.Add("Properties[1]: {0}", _processId);

            // The Application-log entry has three lines: the alert name, the process ID and a
            // closing DIV line.
            string strDescricaoEvento = @"AlertName=" + NameAlert + "\n";
            strDescricaoEvento += @"ProcessId=" + _processId + "\n";
            strDescricaoEvento += "DIV\n";

            EventViewer.EventQuery.AddEvent(@"LORRILIA", "Application", strDescricaoEvento);
            return true;
         } catch (Exception) {
            return false;
         }
      }

      /// <summary>
      /// Stops the set only when it is running and then returns one row with Stop and DIV. For any
      /// other status the list comes back empty. On error the row carries the exception message and
      /// the stack trace.
      /// </summary>
      public List<Dictionary<string, string>> StopAlert(string NameAlert) {
         List<Dictionary<string, string>> retorno = new List<Dictionary<string, string>>();
         Dictionary<string, string>     Item = new Dictionary<string, string>();

         try
         {
            var dataCollectorSet = new DataCollectorSetClass();
            
            dataCollectorSet.Query(NameAlert, null);

            if (dataCollectorSet.Status == DataCollectorSetStatus.plaRunning)
            {
               dataCollectorSet.Stop(true);
               
               Item.Add("Stop", "true");
               Item.Add("DIV", "DIV");

               retorno.Add(Item);

               Item = new Dictionary<string, string>();
            }

            return retorno;
         } catch (System.Exception ex) {
            Item.Add("ERRO", ex.Message + " - " + ex.StackTrace);
            retorno.Add(Item);
            return retorno;
         }
      }

      /// <summary>
      /// Set by SaveEventId from the newest start event and read through ProcessId; stays empty
      /// until a start has been recorded successfully.
      /// </summary>
      private string _processId = string.Empty;
   }
}
