/*
 * Sends one analytics event through CustomerFeedbackManager and returns the field dictionary built
 * for it, wrapped in a list. The visitor and machine ids come from the manager, and the timestamp
 * is local time in round-trip ("o") format. The event name and the two variables come from the
 * caller.
 */
using System;
using System.Collections.Generic;
using Lenovo.TVT.CustomerFeedback.Manager;
using System.Globalization;

namespace Business
{    public static class ClickData
    {
        public static string KeyWRLenovo = @"SOFTWARE";
        public static string KeyWRLenovo32 = @"SOFTWARE\Lenovo\Customer Feedback";
        public static string KeyWRLenovo64 = @"SOFTWARE\Wow6432Node\Lenovo\Customer Feedback";
        public static string ValueWRMachineId = "MachineId";
        public static string ValueWRUserId = "UserId";

        public static List<Dictionary<String, String>> SaveClickData(string strEvent, string eVar4, string eVar5)
        {
            List<Dictionary<String, String>> l;
            Dictionary<String, String> d;
     
            l = new List<Dictionary<String, String>>();
            d = new Dictionary<String, String>();

            try
            {
                d["visitorID"] = CustomerFeedbackManager.UserId;
                d["eVar12"] = CustomerFeedbackManager.MachineId;
                d["reportSuiteID"] = "REPORT_SUITE_ID";
                d["serverUrl"] = "http://analytics.example/b/ss/REPORT_SUITE_ID/6";
                d["sc_xml_ver"] = "1.0";
                d["pageName"] = "lorrilia";
                d["timestamp"] = DateTime.Now.ToString("o", CultureInfo.InvariantCulture);
                d["events"] = strEvent;
                d["eVar4"] = eVar4;
                d["eVar5"] = eVar5;
                CustomerFeedbackManager.LogEvent("Lenovo.TVT.CustomerFeedback.OmnitureSiteCatalyst", d);
                // The DIV marker is added only after LogEvent, so it appears in the returned
                // dictionary but not in the logged event.
                d.Add("DIV", "DIV");
                l.Add(d);
                return l;                
            }
            catch (Exception e)
            {
                // On failure, the fields set before the exception stay in the dictionary next to
                // the ERRO entry. The list is still returned instead of the exception being
                // thrown.
                d.Add("ERRO", e.Message + " - " + e.StackTrace);
                l.Add(d);
                return l;
            }
        }
    }
}
