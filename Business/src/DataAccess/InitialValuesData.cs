using System;
using System.Globalization;
using System.Linq;
using System.Management;
using System.Xml;
using Business.DataAccess.Interfaces;
using Entity;
using Entity.DataConstants.Resources;
using Microsoft.Win32;

namespace Business.DataAccess
{
    using Util;

    /// <summary>
    /// The machine's initial values: product, chassis, OS and BIOS from WMI, the user's display
    /// settings from the registry, and whether settings.xml can be read.
    /// </summary>
    public class InitialValuesData : Data, IInitialValuesData
    {
        private const string WMI_ROOT_PATH = "root\\CIMV2";

        /// <summary>
        /// SMBIOS chassis types of portable machines: portable, laptop, notebook, hand held, sub
        /// notebook, tablet, convertible, detachable.
        /// </summary>
        private static readonly int[] PORTABLE_CHASSIS = { 8, 9, 10, 11, 14, 30, 31, 32 };

        /// <summary>
        /// Bitness of the operating system (Win32_OperatingSystem.OSArchitecture), not of this
        /// process; Environment's answer when WMI has no operating system.
        /// </summary>
        public static bool Is64BitOperatingSystem
        {
            get
            {
                ManagementObject os = First("SELECT OSArchitecture FROM Win32_OperatingSystem");
                return os == null ? Environment.Is64BitOperatingSystem : Util.GetValue(os["OSArchitecture"]).Contains("64");
            }
        }

        /// <summary>
        /// The first instance the query returns, or null.
        /// </summary>
        internal static ManagementObject First(string query)
        {
            return ConfHistory.Wmi(WMI_ROOT_PATH, query).FirstOrDefault();
        }

        /// <summary>
        /// UI cultures, high contrast (bit 1 of HKCU Control Panel\Accessibility\HighContrast
        /// Flags) and whether a fingerprint sensor is attached, as "True"/"False".
        /// </summary>
        public InitialValuesInfo GetCurrentConfigs(InitialValuesInfo info)
        {
            info.InstalledUICulture = CultureInfo.InstalledUICulture.Name;
            info.CurrentUICulture = CultureInfo.CurrentUICulture.Name;

            int flags;
            using (RegistryKey key = Registry.CurrentUser.OpenSubKey(@"Control Panel\Accessibility\HighContrast"))
                int.TryParse(key == null ? "" : Util.GetValue(key.GetValue("Flags")), out flags);
            info.HighContrast = ((flags & 1) == 1).ToString();

            try
            {
                info.HaveFingerPrinter = (new FingerPrintData().GetSensor() != FingerPrintSensorEnum.No_Sensor).ToString();
            }
            catch (Exception)
            {
                // No USB enumeration key: no sensor.
                info.HaveFingerPrinter = false.ToString();
            }
            return info;
        }

        public InitialValuesInfo GetOS(InitialValuesInfo info)
        {
            ManagementObject os = First("SELECT Caption, SystemDirectory FROM Win32_OperatingSystem");
            info.OS = os == null ? "" : Util.GetValue(os["Caption"]);
            info.SystemDirectory = os == null ? "" : Util.GetValue(os["SystemDirectory"]);
            return info;
        }

        /// <summary>
        /// Product (machine type and model) and family from Win32_ComputerSystemProduct Name and
        /// Version, manufacturer from Win32_ComputerSystem, "Portable"/"Desktop" from the first
        /// Win32_SystemEnclosure chassis type.
        /// </summary>
        public InitialValuesInfo GetProductInfo(InitialValuesInfo info)
        {
            ManagementObject product = First("SELECT Name, Version FROM Win32_ComputerSystemProduct");
            ManagementObject system = First("SELECT Manufacturer FROM Win32_ComputerSystem");
            ManagementObject enclosure = First("SELECT ChassisTypes FROM Win32_SystemEnclosure");

            string version = product == null ? "" : Util.GetValue(product["Version"]).Trim();
            info.Product = product == null ? "" : Util.GetValue(product["Name"]);
            info.Manufacturer = system == null ? "" : Util.GetValue(system["Manufacturer"]);
            info.MachineType = GetMachineType(version);
            info.MachineTypeExtension = info.MachineType == "ThinkPad" && version.IndexOf(" Edge", StringComparison.OrdinalIgnoreCase) >= 0
                ? "ThinkPadEdge" : info.MachineType;

            Array types = enclosure == null ? null : enclosure["ChassisTypes"] as Array;
            int chassis;
            int.TryParse(types == null || types.Length == 0 ? "" : Util.GetValue(types.GetValue(0)), out chassis);
            info.ChassisTypes = Array.IndexOf(PORTABLE_CHASSIS, chassis) >= 0 ? ChassisTypeEnum.NOTEBOOK : ChassisTypeEnum.DESKTOP;
            return info;
        }

        public InitialValuesInfo GetSerialNumber(InitialValuesInfo info)
        {
            ManagementObject bios = First("SELECT SerialNumber FROM Win32_BIOS");
            info.SerialNumber = bios == null ? "" : Util.GetValue(bios["SerialNumber"]).Trim();
            return info;
        }

        /// <summary>
        /// ERRO holds why settings.xml cannot be read, and stays null when it can.
        /// </summary>
        public InitialValuesInfo GetDataFromSettingsXML(InitialValuesInfo info)
        {
            try
            {
                XmlDocument settings = new XmlDocument();
                settings.XmlResolver = null;
                settings.Load(Util.GetAppDataFolder() + ResourceFolders.LOCAL_STORE + "settings.xml");
                if (settings["config"] == null)
                    info.ERRO = "settings.xml has no config element";
            }
            catch (Exception ex)
            {
                info.ERRO = ex.Message;
            }
            return info;
        }

        public InitialValuesInfo GetDataFromBIOS(InitialValuesInfo info)
        {
            ManagementObject bios = First("SELECT SMBIOSBIOSVersion FROM Win32_BIOS");
            info.SMBIOSBIOSVersion = bios == null ? "" : Util.GetValue(bios["SMBIOSBIOSVersion"]);
            return info;
        }

        /// <summary>
        /// The family is the first word of the product version: "ThinkPad Series 5" gives ThinkPad,
        /// other Think* words give Think, Idea* words give IdeaPad; any other word is kept.
        /// </summary>
        private static string GetMachineType(string version)
        {
            string family = version.Split(' ')[0];
            if (family.Equals("ThinkPad", StringComparison.OrdinalIgnoreCase))
                return "ThinkPad";
            if (family.StartsWith("Think", StringComparison.OrdinalIgnoreCase))
                return "Think";
            if (family.StartsWith("Idea", StringComparison.OrdinalIgnoreCase))
                return "IdeaPad";
            return family;
        }
    }
}
