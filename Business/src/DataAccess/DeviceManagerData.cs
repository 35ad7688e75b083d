/*
 * Lists Plug and Play devices that WMI reports in the 'Error' state and turns each row into a
 * DeviceManagerInfo. Each entry's Status token says whether the device looks not installed or
 * disabled.
 */
using System.Collections.Generic;
using System.Text;
using Entity;
using Business.DataAccess.Interfaces;
using System.Management;
using System;
using Microsoft.Win32;

namespace Business.DataAccess
{
    using Util;

    public class DeviceManagerData : Data, IDeviceManagerData
    {
        public List<DeviceManagerInfo> GetDeviceManager()
        {
            List<DeviceManagerInfo> lstDeviceManager = new List<DeviceManagerInfo>();
            DeviceManagerInfo dmi = new DeviceManagerInfo();
            StringBuilder sbQuery = new StringBuilder();

            sbQuery.Append("SELECT Manufacturer, DeviceId, Status, Description, Name FROM Win32_PnPEntity ");
            // In WQL, AND binds tighter than OR, so this query also returns any device with a null
            // Description, whatever its Status.
            sbQuery.Append("WHERE Status = 'Error' AND NOT Description LIKE '%VPN%' AND NOT Description LIKE '%AGN%' OR Description IS NULL ");
            ManagementObjectSearcher objectSearcher = new System.Management.ManagementObjectSearcher("root\\CIMV2", sbQuery.ToString());

            string Name;
            string Manufacturer;
            string Status;

            foreach (ManagementObject mObj in objectSearcher.Get())
            {
                Name = Util.GetValue(mObj["Name"]);
                Manufacturer = Util.GetValue(mObj["Manufacturer"]);

                // A device with no manufacturer is treated as not installed, and one with a
                // manufacturer as disabled.
                Status = "DeviceManagerNotInstalled";
                if (Manufacturer != String.Empty)
                    Status = "DeviceManagerDisabled";
                
                dmi.DeviceId = Util.GetValue(mObj["DeviceId"]);
                dmi.Name = Name;
                dmi.Description = Util.GetValue(mObj["Description"]);
                dmi.Status = Status;
                lstDeviceManager.Add(dmi);
                // Creating a new instance for each row keeps every list entry a separate object
                // instead of one shared object overwritten each time.
                dmi = new DeviceManagerInfo();
            }

            return lstDeviceManager;

        }
    }
}
