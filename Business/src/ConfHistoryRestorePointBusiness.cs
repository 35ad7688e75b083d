using System.Collections.Generic;
using System.Linq;

namespace Business
{
    using Util;

    /// <summary>
    /// History of the system restore points (root\default SystemRestore), kept as ConfHistoryCriticalEvents keeps
    /// the critical events: each new point is logged once, with its creation time.
    /// </summary>
    public static class ConfHistoryRestorePointBusiness
    {
        internal static readonly ConfHistory<RestorePoint, RestorePointLOG> History = new ConfHistory<RestorePoint, RestorePointLOG>("RestorePoint")
        {
            Read = () => ConfHistory.Wmi(@"root\default", "SELECT * FROM SystemRestore").Select(o => new RestorePoint
            {
                Description = Util.GetValue(o["Description"]),
                DateEvent = ConfHistory.Date(o["CreationTime"])
            }),
            Key = r => r.DateEvent.Ticks + "|" + r.Description,
            Since = r => r.DateEvent,
            Change = (last, current, command, date) => current == null ? null : new RestorePointLOG { Description = current.Description, DateEvent = date },
            DateOf = l => l.DateEvent,
            Describe = l => new[] { l.Description, ConfHistory.ADDED }
        };

        /// <summary>
        /// The saved history; empty when none was saved yet.
        /// </summary>
        public static List<RestorePointLOG> GetListStartLastLOG()
        {
            return History.Log();
        }

        public static List<Dictionary<string, string>> GetRestorePointDataByDay(string day, string month, string year)
        {
            return History.ByDay(day, month, year);
        }

        public static List<Dictionary<string, string>> GetRestorePointDataByMonth(string month, string year)
        {
            return History.ByMonth(month, year);
        }
    }
}
