using System.Collections.Generic;

namespace Business.Alert
{
    public sealed class WarrantyAlertBusiness : AlertBusiness
    {
        /// <summary>
        /// Adds the warranty's alert, read from the cache when there is one, or else from the
        /// server; returns null when the warranty has no alert.
        /// </summary>
        protected override List<Entity.Alert> Create()
        {
            Entity.Alert alert = new WarrantyBusiness().GetInformation().Alert;
            if (alert != null)
                Alerts.Add(alert);

            return Alerts.Count == 0 ? null : Alerts;
        }
    }
}
