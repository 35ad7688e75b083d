using System;
using System.Collections.Generic;
using System.Linq;
using System.Xml.Serialization;
using Entity;
using Business.DataAccess;
namespace Business
{
    /// <summary>
    /// Turns device manager data into one fixed non-critical alert per device entry.
    /// </summary>
    public class DeviceManagerBusiness : Business<List<DeviceManagerInfo>, DataAccess.Interfaces.IDeviceManagerData>
    {
        public DeviceManagerBusiness()
        {
            bk = new DeviceManagerData();
        }
        public DeviceManagerBusiness(DataAccess.Interfaces.IDeviceManagerData dmData) : base(dmData)
        {

        }
        public override CustomFlagsEnum GetFlag()
        {
            return CustomFlagsEnum.Checkup_ShowDeviceManagerAlert_SA;
        }

        /// <summary>
        /// Get main alert based on a list of existing alerts
        /// </summary>
        /// <param name="alerts">List of alert objects</param>
        public override Entity.Alert GetMainAlert(List<Entity.Alert> alerts)
        {
            Entity.Alert mainAlert;
            var deviceManagerInfoList = GetInformation();
            mainAlert = null;

            // Only the first entry's alert is considered. It is suppressed when an existing alert
            // with the same id has a RemindMeType of 0 or more.
            if (deviceManagerInfoList != null && deviceManagerInfoList.Count > 0 && deviceManagerInfoList[0].Alert != null && !alerts.Any(a => a.RemindMeType > -1 && a.Id == deviceManagerInfoList[0].Alert.Id))
            {
                mainAlert = deviceManagerInfoList[0].Alert;
            }

            return mainAlert;
        }

        /// <summary>
        /// Retrive the list of devices under DeviceManagerInfo class
        /// </summary>
        /// <returns>
        /// List of devices under DeviceManagerInfo class
        /// </returns>
        public override List<DeviceManagerInfo> GetInformation()
        {
            // Alerts are rebuilt on every call, so each entry gets a fresh Alert object.
            List<DeviceManagerInfo> deviceManagers = bk.GetDeviceManager();

            foreach (DeviceManagerInfo deviceManager in deviceManagers)
            {
                SetAlert(deviceManager);
            }

            return deviceManagers;
        }

        /// <summary>
        /// Set the alert object of a DeviceManagerInfo object
        /// </summary>
        /// <param name="deviceManager">DeviceManagerInfo object to create an alert</param>
        private void SetAlert(DeviceManagerInfo deviceManager)
        {
            // Every device entry gets the same alert content; identity comes from the fixed Id
            // "DeviceManager", which is the value GetMainAlert matches against.
            Entity.Alert alert = new Entity.Alert()
            {
                Id = "DeviceManager",
                Title = "DeviceManagerAlert",
                Category = "DeviceManager",
                Module = "deviceManagerScreen",
                Menu = "checkup",
                ImgToken = "deviceManagerAlert",
                TargetPipe = null,
                Ignored = false,
                Visible = true,
                Type = "NonCritical",
                Description = "DeviceManagerAlertProblem",
            };

            deviceManager.Alert = alert;
        }
    }
}
