using System.Collections.Generic;
using Entity;

namespace Business.Alert
{
    public sealed class BatteryAlertBusiness : AlertBusiness
    {
        /// <summary>
        /// Adds the alert of each battery that has one; returns null when none has.
        /// </summary>
        protected override List<Entity.Alert> Create()
        {
            foreach (BatteryInfo battery in new BatteryBusiness().GetInformation())
                if (battery.Alert != null)
                    Alerts.Add(battery.Alert);

            return Alerts.Count == 0 ? null : Alerts;
        }
    }
}
