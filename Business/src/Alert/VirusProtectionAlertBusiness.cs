using System.Collections.Generic;
using Entity;

namespace Business.Alert
{
    public sealed class VirusProtectionAlertBusiness : AlertBusiness
    {
        /// <summary>
        /// Adds the alert of the antivirus product AntiVirusBusiness reports, if it has one;
        /// returns null otherwise.
        /// </summary>
        protected override List<Entity.Alert> Create()
        {
            foreach (AntiVirus antivirus in new AntiVirusBusiness().GetInformation())
                if (antivirus.Alert != null)
                    Alerts.Add(antivirus.Alert);

            return Alerts.Count == 0 ? null : Alerts;
        }
    }
}
