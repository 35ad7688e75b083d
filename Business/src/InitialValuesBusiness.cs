using System;
using System.Collections.Generic;
using System.Management;
using Business.DataAccess;
using Business.DataAccess.Interfaces;
using Entity;

namespace Business
{
    using Util;

    /// <summary>
    /// The machine's initial values. The statics are the machine facts the other classes ask
    /// for; each reads WMI again on every call.
    /// </summary>
    public class InitialValuesBusiness : Business<InitialValuesInfo, IInitialValuesData>
    {
        public InitialValuesBusiness()
        {
            this.bk = new InitialValuesData();
        }

        public static bool Is64BitOperatingSystem
        {
            get { return InitialValuesData.Is64BitOperatingSystem; }
        }

        /// <summary>
        /// One entry with MachineType (ThinkPad, Think, IdeaPad…), MachineTypeExtension
        /// (ThinkPadEdge or the MachineType) and ChassisTypes (Portable or Desktop).
        /// </summary>
        public static List<Dictionary<string, string>> InitValues()
        {
            InitialValuesInfo info = new InitialValuesData().GetProductInfo(new InitialValuesInfo());
            Dictionary<string, string> values = new Dictionary<string, string>();
            values.Add("MachineType", info.MachineType);
            values.Add("MachineTypeExtension", info.MachineTypeExtension);
            values.Add("ChassisTypes", info.ChassisTypes);
            values.Add("DIV", "DIV");
            return new List<Dictionary<string, string>> { values };
        }

        /// <summary>
        /// True from Windows 8 (version 6.2) on.
        /// </summary>
        public static bool IsWin8()
        {
            ManagementObject os = InitialValuesData.First("SELECT Version FROM Win32_OperatingSystem");
            Version version;
            return os != null && Version.TryParse(Util.GetValue(os["Version"]), out version) && version >= new Version(6, 2);
        }

        public static string GetSerialNumber()
        {
            return new InitialValuesData().GetSerialNumber(new InitialValuesInfo()).SerialNumber;
        }

        /// <summary>
        /// "MaxMemoryCapacity:&lt;KB&gt;" followed by CRLF: the summed MaxCapacity of the
        /// Win32_PhysicalMemoryArray instances. Empty text when there is none.
        /// </summary>
        public static string RunCmd3()
        {
            long maxCapacity = 0;
            bool found = false;
            foreach (ManagementObject array in new ManagementObjectSearcher("root\\CIMV2", "SELECT MaxCapacity FROM Win32_PhysicalMemoryArray").Get())
            {
                found = true;
                maxCapacity += Util.GetValueFloat(array["MaxCapacity"]);
            }
            return found ? "MaxMemoryCapacity:" + maxCapacity + "\r\n" : "";
        }

        public override InitialValuesInfo GetInformation()
        {
            InitialValuesInfo info = new InitialValuesInfo();
            bk.GetProductInfo(info);
            bk.GetSerialNumber(info);
            bk.GetDataFromBIOS(info);
            bk.GetOS(info);
            bk.GetCurrentConfigs(info);
            bk.GetDataFromSettingsXML(info);
            return info;
        }
    }
}
