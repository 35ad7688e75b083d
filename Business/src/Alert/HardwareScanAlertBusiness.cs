/*
 * Builds the hardware-scan alert for the checkup menu from the last hardware scan status that
 * DiagDataBusiness reports. It picks that alert as the main alert unless the caller's list already
 * holds a reminded alert with the same Id. A status of "diagError" gives a Critical alert and
 * "neverRunDiag" gives a NonCritical one; any other status gives no alert. IsValid ties the whole
 * alert to the custom flag returned by GetFlag.
 */
using System;
using System.Collections.Generic;
using Business.DataAccess.Interfaces;
using Business.DataAccess;
using Entity;
using System.Linq;

namespace Business.Alert
{
    public sealed class HardwareScanAlertBusiness : AlertBusiness, IBusiness
    {     
        public CustomFlagsEnum GetFlag() { return CustomFlagsEnum.Checkup_ShowHardwareScanAlert_SA; }

        protected override List<Entity.Alert> Create()
        {
            // Each check reads the status through DiagDataBusiness again, so one call can make up
            // to four reads.
            if (HasErrorInLastScan() || DiagNeverRan())
            {
                Entity.Alert alert = new Entity.Alert();

                alert.Id = "DiagnosticPerformance";

                if (HasErrorInLastScan())
                {
                    alert.Description = "HardwareCheckAlertDescription";
                    alert.Type = "Critical";
                }
                else if (DiagNeverRan())
                {
                    alert.Description = "HardwareCheckAlertNeverRun";
                    alert.Type = "NonCritical";
                }

                alert.Title = "HardwareCheckAlertTitle";
                alert.Category = "DiagnosticPerformance";
                alert.Module = "hardwareCheckScreen";
                alert.Menu = "checkup";
                alert.TargetPipe = null;
                alert.Ignored = false;
                alert.Visible = true;
                alert.Img = "diagAlert";

                Alerts.Add(alert);
            }

            // An empty list is turned into null, and GetMainAlert checks for that null.
            return Alerts.Count == 0 ? null : Alerts;
        }

        private bool HasErrorInLastScan()
        {
            return (DiagDataBusiness.GetLashHardwareScanStatus() == "diagError");
        }

        private bool DiagNeverRan()
        {
            return (DiagDataBusiness.GetLashHardwareScanStatus() == "neverRunDiag");
        }

        public bool IsValid()
        {
            return LargeEnterpriseBusiness.IsCustomFlagEnabled(GetFlag());
        } 

        public Entity.Alert GetMainAlert(List<Entity.Alert> alerts)
        {
            List<Entity.Alert> hwAlerts = Create();
            Entity.Alert alert = null;
            if(hwAlerts != null && hwAlerts.Count > 0)
            {
                // Only the first created alert is considered. It is suppressed when an entry in
                // alerts has the same Id and a RemindMeType greater than -1; an entry with -1 does
                // not suppress it.
                if(!alerts.Any(x => x.RemindMeType > -1 && x.Id == hwAlerts[0].Id))
                {
                    alert = hwAlerts[0];
                }
            }
            return alert;
        }
    }
}
