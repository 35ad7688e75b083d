using System.Collections.Generic;
using System.Linq;

namespace Business
{
    using Util;

    /// <summary>
    /// History of the startup programs (Win32_StartupCommand): an entry added or removed, named by name, location
    /// and command line. The source gives no dates, so each change bears the time of the refresh that found it.
    /// </summary>
    public static class ConfHistoryStartupBusiness
    {
        internal static readonly ConfHistory<InitialServices, InitialServicesLOG> History = ConfHistoryInitServiceBusiness.Of("Startup", () =>
            ConfHistory.Wmi(@"root\CIMV2", "SELECT * FROM Win32_StartupCommand").Select(o => new InitialServices
            {
                Name = Util.GetValue(o["Name"]),
                Description = Util.GetValue(o["Location"]),
                Command = Util.GetValue(o["Command"]),
                State = Util.GetValue(o["User"])
            }), s => s.Name + "|" + s.Description + "|" + s.Command);

        public static List<Dictionary<string, string>> GetProgramStartupDataByDay(string day, string month, string year)
        {
            return History.ByDay(day, month, year);
        }

        public static List<Dictionary<string, string>> GetProgramStartupDataByMonth(string month, string year)
        {
            return History.ByMonth(month, year);
        }
    }
}
