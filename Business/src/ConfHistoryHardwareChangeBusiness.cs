/*
 * Plugs device-specific delegates into the generic ConfHistory, so each refresh reads every
 * Win32_PnPEntity, matches devices across readings by DeviceID and logs a Status change with both
 * the old and the new value. The two query methods never read WMI. They only filter the saved log
 * by a calendar day or month, so new entries appear only after History.Refresh has run, as it does
 * from ConfHistoryBusiness.GetConfHistoryForcedData.
 */
using System.Collections.Generic;
using System.Linq;

namespace Business
{
    using Util;

    /// <summary>
    /// History of the devices (Win32_PnPEntity): devices added or removed, and changes of their Status.
    /// </summary>
    public static class ConfHistoryHardwareChangeBusiness
    {
        /// <summary>
        /// For a REMOVED entry current is null, so the name, id and status come from the last
        /// reading, OldValue holds the last Status and NewValue stays null. ADDED is the reverse. A
        /// missing or unreadable InstallDate parses to MinValue, so the ADDED entry takes the
        /// refresh time.
        /// </summary>
        internal static readonly ConfHistory<HardwareChange, HardwareChangeLOG> History = new ConfHistory<HardwareChange, HardwareChangeLOG>("HardwareChange")
        {
            Read = () => ConfHistory.Wmi(@"root\CIMV2", "SELECT * FROM Win32_PnPEntity").Select(o => new HardwareChange
            {
                Name = Util.GetValue(o["Name"]),
                Description = Util.GetValue(o["Description"]),
                Manufacturer = Util.GetValue(o["Manufacturer"]),
                DeviceId = Util.GetValue(o["DeviceID"]),
                Status = Util.GetValue(o["Status"]),
                Service = Util.GetValue(o["Service"]),
                Date = ConfHistory.Date(o["InstallDate"])
            }),
            Key = h => h.DeviceId,
            Watched = h => h.Status,
            Since = h => h.Date,
            Change = (last, current, command, date) => new HardwareChangeLOG
            {
                Name = (current ?? last).Name,
                DeviceId = (current ?? last).DeviceId,
                Status = (current ?? last).Status,
                Command = command,
                Date = date,
                NamePropertieChanged = command == ConfHistory.CHANGED ? "Status" : null,
                OldValue = last == null ? null : last.Status,
                NewValue = current == null ? null : current.Status
            },
            DateOf = l => l.Date,
            Describe = l => new[] { l.Name, l.Command, "DeviceId", l.DeviceId, "OldValue", l.OldValue, "NewValue", l.NewValue }
        };

        /// <summary>
        /// Day, month and year go through int.Parse and new DateTime, so non-numeric text or a day
        /// past the month's end throws instead of returning an empty list.
        /// </summary>
        public static List<Dictionary<string, string>> GetProgramHardwareChangeDataByDay(string day, string month, string year)
        {
            return History.ByDay(day, month, year);
        }

        public static List<Dictionary<string, string>> GetProgramHardwareChangeDataByMonth(string month, string year)
        {
            return History.ByMonth(month, year);
        }
    }
}
