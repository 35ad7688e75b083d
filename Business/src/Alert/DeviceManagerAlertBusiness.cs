/*
 * Builds the device manager alert: when the device manager lookup reports any problem device, one
 * non-critical alert is added to the inherited Alerts list, and an empty list comes back as null.
 */
using System;
using System.Collections.Generic;
using Entity;
using Util;

namespace Business.Alert
{
    public sealed class DeviceManagerAlertBusiness : AlertBusiness
    {
        /// <summary>
        /// Raises one non-critical alert when any device manager problem is reported.
        /// </summary>
        protected override List<Entity.Alert> Create()
        {
            Entity.Alert alert;
            var problemDevices = ManagerDeviceBusiness.GetDeviceManager();
            
            // Only the count matters, so one problem device or many gives the same single alert,
            // with no device details in it.
            if (problemDevices.Count > 0)
            {
                alert = new Entity.Alert
                {
                    Id = "DeviceManager",
                    Title = "DeviceManagerAlert",
                    Category = "DeviceManager",
                    Module = "deviceManagerScreen",
                    Menu = "checkup",
                    Img = "deviceManagerAlert",
                    TargetPipe = null,
                    Ignored = false,
                    Visible = true,
                    Type = "NonCritical",
                    Description = "DeviceManagerAlertProblem"
                };

                Alerts.Add(alert);
            }
            
            // Returns null instead of an empty list, so callers check for null to mean no alert.
            return Alerts.Count == 0 ? null : Alerts;
        }
    }
}
