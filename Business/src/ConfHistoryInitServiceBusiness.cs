/*
 * Builds the history of the services that start automatically through the factory Of, which takes
 * the kind, the reader and the key as arguments so another source of start-up programs can share
 * the same log shape. Services are matched by Name from one reading to the next. The query methods
 * only filter the saved log by day or month and never query WMI.
 */
using System;
using System.Collections.Generic;
using System.Linq;

namespace Business
{
    using Util;

    /// <summary>
    /// History of the services that start with Windows (Win32_Service, StartMode Auto): added or removed.
    /// </summary>
    public static class ConfHistoryInitServiceBusiness
    {
        /// <summary>
        /// Each service's Date comes from InstallDate. When that parses to MinValue, Compare stamps
        /// the ADDED entry with the refresh time instead.
        /// </summary>
        internal static readonly ConfHistory<InitialServices, InitialServicesLOG> History = Of("InitService", () =>
            ConfHistory.Wmi(@"root\CIMV2", "SELECT * FROM Win32_Service WHERE StartMode = 'Auto'").Select(o => new InitialServices
            {
                Name = Util.GetValue(o["Name"]),
                Description = Util.GetValue(o["DisplayName"]),
                Command = Util.GetValue(o["PathName"]),
                State = Util.GetValue(o["State"]),
                Date = ConfHistory.Date(o["InstallDate"])
            }), s => s.Name);

        /// <summary>
        /// A history of programs started with Windows, logged as InitialServicesLOG (name, ADDED or REMOVED, date).
        /// </summary>
        internal static ConfHistory<InitialServices, InitialServicesLOG> Of(string kind, Func<IEnumerable<InitialServices>> read, Func<InitialServices, string> key)
        {
            // No Watched delegate is set, so Compare returns null for every item found in both
            // readings. A change of State, DisplayName or PathName therefore logs nothing.
            // Describe puts the entry's Command (ADDED or REMOVED) where the record's Status goes.
            return new ConfHistory<InitialServices, InitialServicesLOG>(kind)
            {
                Read = read,
                Key = key,
                Since = s => s.Date,
                Change = (last, current, command, date) => new InitialServicesLOG { Name = (current ?? last).Name, Command = command, Date = date },
                DateOf = l => l.Date,
                Describe = l => new[] { l.Name, l.Command }
            };
        }

        public static List<Dictionary<string, string>> GetProgramInitServiceDataByDay(string day, string month, string year)
        {
            return History.ByDay(day, month, year);
        }

        public static List<Dictionary<string, string>> GetProgramInitServiceDataByMonth(string month, string year)
        {
            return History.ByMonth(month, year);
        }
    }
}
