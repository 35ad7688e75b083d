/*
 * Collects one property dictionary for each connected USB device. GetInputDevices refreshes a
 * UsbBus and hands each controller to AddController, which passes its hubs to AddHub. AddHub
 * checks storage devices against WMI disk drives and sends the rest to AddDevice, which recurses
 * back into AddHub for nested hubs, so the tree is walked depth first. Each device row gets its
 * name, manufacturer, speed, USB version and the driver details filled in by GetDriverInformation.
 * The only shared state is the result list, which is passed down through every call and appended
 * to in walk order.
 */
using System;
using System.Collections.Generic;
using NativeUsbLib;
using System.Management;
using WindowsRegistry;

namespace Business.SystemInfo
{
    using Util;

    /// <summary>
    /// Lists connected USB devices with their driver details by walking every controller and hub.
    /// </summary>
    public class InputDevices
    {
        /// <summary>
        /// Returns an empty list when the bus reports no controllers. Rows follow the order in
        /// which controllers, hubs and devices are enumerated.
        /// </summary>
        public static List<Dictionary<string, string>> GetInputDevices()
        {
            List<Dictionary<string, string>> _list = new List<Dictionary<string, string>>();

            UsbBus _usb = new UsbBus();

            _usb.Refresh();

            foreach (UsbController _controller in _usb.Controller)
            {
                AddController(_list, _controller);
            }

            return _list;
        }

        private static void AddController(List<Dictionary<string, string>> list, UsbController controller)
        {
            // A null controller adds nothing; the same holds for a null hub in AddHub and a null
            // device in AddDevice.
            if (controller != null)
            {
                foreach (UsbHub _hub in controller.Hubs)
                {
                    AddHub(list, _hub);
                }
            }
        }

        private static void AddHub(List<Dictionary<string, string>> list, UsbHub hub)
        {
            if (hub != null)
            {
                foreach (Device _device in hub.Devices)
                {
                    ManagementObjectSearcher _moc;

                    // A storage device is added once if a disk drive's PNPDeviceID contains its
                    // serial number, and skipped when none does. An empty serial number matches
                    // every drive.
                    if (_device.DeviceDescription.ToLower().IndexOf("storage") >= 0)
                    {
                        // A new disk-drive query runs for each storage device, so a hub with three
                        // storage devices queries WMI three times.
                        _moc =
                            new ManagementObjectSearcher(@"root\CIMV2",
                                "SELECT Caption,DeviceID,Index,PNPDeviceID FROM Win32_DiskDrive");

                        foreach (ManagementObject _mo in _moc.Get())
                        {
                            // The match is a case-sensitive substring search, and a null
                            // SerialNumber makes IndexOf throw, which ends the whole listing.
                            if (Util.GetValue(_mo["PNPDeviceID"]).IndexOf(_device.SerialNumber) >= 0)
                            {
                                AddDevice(list, _device);
                                break;
                            }
                        }
                    }
                    else
                    {
                        AddDevice(list, _device);
                    }
                }
            }
        }

        private static void AddDevice(List<Dictionary<string, string>> list, Device device)
        {
            // The dictionary is created before the null and hub checks but is listed only for
            // connected devices that are not hubs; in every other case it is dropped.
            Dictionary<string, string> properties = new Dictionary<string, string>();

            if (device != null)
            {
                // Hubs are walked recursively instead of being listed as devices.
                if (device is UsbHub)
                {
                    AddHub(list, (UsbHub)device);
                }
                else
                {
                    // A device that reports itself as not connected produces no row.
                    if (device.IsConnected)
                    {
                        properties["Name"] = Util.GetValue(device.DeviceDescription);
                        properties["DeviceManufacturer"] = Util.GetValue(device.Manufacturer);

                        #region Device Version
                        // Always written as an empty string, so every row still has this key.
                        properties["DeviceVersion"] = "";
                        #endregion

                        #region Device Speed
                        // The speed string is stored as reported. For example, "UsbHighSpeed"
                        // gives USBVersion "2.0", while both low and full speed give "1.1".
                        properties["USBDeviceSpeed"] = device.Speed;

                               // Speed strings without a match, such as unknown speeds, leave
                               // USBVersion unset.
                               if (device.Speed == "UsbLowSpeed")
                        {
                            properties["USBVersion"] = "1.1";
                        }
                               else if (device.Speed == "UsbFullSpeed")
                               {
                                   properties["USBVersion"] = "1.1";
                               }
                               else if (device.Speed == "UsbHighSpeed")
                               {
                                   properties["USBVersion"] = "2.0";
                               }
                               else if (device.Speed == "SuperSpeed")
                               {
                                   properties["USBVersion"] = "3.0";
                               }
                        #endregion

                        // Adds the Driver, DriverProvider and DriverVersion keys to this same
                        // dictionary before it is added to the list.
                        GetDriverInformation(device.DriverKey, properties);

                        // Every listed row carries this fixed entry alongside its data keys.
                        properties["DIV"] = "DIV";

                        list.Add(properties);
                    }
                }
            }
        }

        /// <summary>
        /// Reads driver details from the device's class key under ControlSet001, first through the
        /// 64-bit registry view and then falling back to the 32-bit view when the value comes back
        /// empty.
        /// </summary>
        private static void GetDriverInformation(string vDeviceDriverKey, Dictionary<string, string> properties)
        {
            // Each of the four values uses the same pattern under the same key path: the 32-bit
            // read runs only when the 64-bit read returns exactly the empty string.
            string Device_Driver = "";
            Device_Driver = RegistryClass64.GetRegKey64(RegistryClass64.HKEY_LOCAL_MACHINE, @"SYSTEM\ControlSet001\Control\Class\" + vDeviceDriverKey, "DriverDesc");
            if (Device_Driver == "")
            {
                Device_Driver = RegistryClass64.GetRegKey32(RegistryClass64.HKEY_LOCAL_MACHINE, @"SYSTEM\ControlSet001\Control\Class\" + vDeviceDriverKey, "DriverDesc");
            }

            string _DriverVersion = "";
            _DriverVersion = RegistryClass64.GetRegKey64(RegistryClass64.HKEY_LOCAL_MACHINE, @"SYSTEM\ControlSet001\Control\Class\" + vDeviceDriverKey, "DriverVersion");
            if (_DriverVersion == "")
            {
                _DriverVersion = RegistryClass64.GetRegKey32(RegistryClass64.HKEY_LOCAL_MACHINE, @"SYSTEM\ControlSet001\Control\Class\" + vDeviceDriverKey, "DriverVersion");
            }

            string _DriverDate = "";
            _DriverDate = RegistryClass64.GetRegKey64(RegistryClass64.HKEY_LOCAL_MACHINE, @"SYSTEM\ControlSet001\Control\Class\" + vDeviceDriverKey, "DriverDate");
            if (_DriverDate == "")
            {
                _DriverDate = RegistryClass64.GetRegKey32(RegistryClass64.HKEY_LOCAL_MACHINE, @"SYSTEM\ControlSet001\Control\Class\" + vDeviceDriverKey, "DriverDate");
            }

            string Device_DriverProvider = "";
            Device_DriverProvider = RegistryClass64.GetRegKey64(RegistryClass64.HKEY_LOCAL_MACHINE, @"SYSTEM\ControlSet001\Control\Class\" + vDeviceDriverKey, "ProviderName");
            if (Device_DriverProvider == "")
            {
                Device_DriverProvider = RegistryClass64.GetRegKey32(RegistryClass64.HKEY_LOCAL_MACHINE, @"SYSTEM\ControlSet001\Control\Class\" + vDeviceDriverKey, "ProviderName");
            }

            // Driver and provider are stored as read, so either can be empty when both registry
            // views lack the value.
            properties["Driver"] = Device_Driver;            

            properties["DriverProvider"] = Device_DriverProvider;

            // Version and date are joined with a space. When both are missing, the value is a
            // single space.
            properties["DriverVersion"] = _DriverVersion + " " + _DriverDate;

        }
        
    }

}
