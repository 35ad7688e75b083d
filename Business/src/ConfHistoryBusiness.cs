using System.Collections.Generic;
using System.Linq;

namespace Business
{
    /// <summary>
    /// All the kinds of configuration history together: a month's summary and the refresh of every kind.
    /// </summary>
    public static class ConfHistoryBusiness
    {
        /// <summary>
        /// One record per day of the month that has entries: its Date, the number of entries of each Type on
        /// that day (the Type is the key), and DIV; in date order, as the MM/dd/yyyy dates of one month sort as text.
        /// </summary>
        public static List<Dictionary<string, string>> GetConfHistoryData(string month, string year)
        {
            IEnumerable<Dictionary<string, string>> records = ConfHistoryHardwareChangeBusiness.GetProgramHardwareChangeDataByMonth(month, year)
                .Concat(ConfHistoryInitServiceBusiness.GetProgramInitServiceDataByMonth(month, year))
                .Concat(ConfHistoryStartupBusiness.GetProgramStartupDataByMonth(month, year))
                .Concat(ConfHistorySoftwareChangeBusiness.GetProgramSoftwareChangeDataByMonth(month, year))
                .Concat(ConfHistoryRestorePointBusiness.GetRestorePointDataByMonth(month, year))
                .Concat(ConfHistoryCriticalEvents.GetCriticalEventsDataByMonth(month, year));

            return records.GroupBy(r => r["Date"]).OrderBy(day => day.Key).Select(day =>
            {
                Dictionary<string, string> dic = new Dictionary<string, string>();
                dic["Date"] = day.Key;
                foreach (IGrouping<string, Dictionary<string, string>> type in day.GroupBy(r => r["Type"]))
                    dic[type.Key] = type.Count().ToString();
                dic["DIV"] = "DIV";
                return dic;
            }).ToList();
        }

        /// <summary>
        /// Reads every source again and logs what changed since the last reading.
        /// </summary>
        public static void GetConfHistoryForcedData()
        {
            ConfHistoryHardwareChangeBusiness.History.Refresh();
            ConfHistoryInitServiceBusiness.History.Refresh();
            ConfHistoryStartupBusiness.History.Refresh();
            ConfHistorySoftwareChangeBusiness.History.Refresh();
            ConfHistoryRestorePointBusiness.History.Refresh();
            ConfHistoryCriticalEvents.GetCriticalEventsData();
        }
    }
}
