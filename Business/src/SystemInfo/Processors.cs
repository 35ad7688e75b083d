/*
 * Uses WMI to describe the machine's caches. GetProcessors returns one dictionary per
 * Win32_CacheMemory instance. GetInformationProcessor first fills each dictionary with
 * Win32_Processor details and a thermal-zone temperature, then GetProcessors adds that cache's own
 * fields. The private enums turn numeric WMI codes into readable names. Several processor keys are
 * always set to empty strings.
 */
using System;
using System.Collections.Generic;
using System.Management;


namespace Business.SystemInfo
{
    using Util;

    public class Processors
    {
        #region Enums

        /// <summary>
        /// Values follow the Win32_CacheMemory Level codes (Primary, Secondary, Tertiary); any other
        /// code prints as its number.
        /// </summary>
        private enum ECacheLevel
        {
            L1 = 3,
            L2 = 4,
            L3 = 5
        }

        /// <summary>
        /// Mirrors the Win32_CacheMemory Associativity codes. Names that begin with an underscore
        /// only become readable once GetProcessors replaces the underscores with spaces.
        /// </summary>
        private enum EAssociative
        {
            Other = 1,
            Unknown = 2,
            Direct_Mapped = 3,
            _2_way_Set_Associative = 4,
            _4_way_Set_Associative = 5,
            Fully_Associative = 6,
            _8_way_Set_Associative = 7,
            _16_way_Set_Associative = 8,
            _12_way_Set_Associative = 9,
            _24_way_Set_Associative = 10,
            _32_way_Set_Associative = 11,
            _48_way_Set_Associative = 12,
            _64_way_Set_Associative = 13,
            _20_way_Set_Associative = 14
        }

        /// <summary>
        /// Mirrors the Win32_CacheMemory CacheType codes; any other code prints as its number.
        /// </summary>
        private enum ECacheType
        {
            Other = 1,
            Unknown = 2,
            Instruction = 3,
            Data = 4,
            Unified = 5
        }

        #endregion


        /// <summary>
        /// The processor and temperature queries run again for every cache row, so each row repeats
        /// the same processor details.
        /// </summary>
        public static List<Dictionary<string, string>> GetProcessors()
        {
            List<Dictionary<string, string>> _listProcessors = new List<Dictionary<string, string>>();

            string query = "SELECT * FROM Win32_CacheMemory ";

            ManagementObjectSearcher moc =
                new ManagementObjectSearcher(@"root\CIMV2", query);

            ManagementObjectCollection moe = moc.Get();

            Dictionary<string, string> properties;

            foreach (ManagementObject mo in moe)
            {
                properties = new Dictionary<string, string>();

                // Processor keys are filled before the cache keys. The two sets of key names do
                // not overlap, so neither overwrites the other.
                GetInformationProcessor(properties);

                properties["Name"] = Util.GetValue(mo["Purpose"]);

                // Casting an undefined code to the enum does not fail; ToString then returns the
                // number, for example "7".
                properties["Level"] = ((ECacheLevel)Util.GetValueInt(mo["Level"])).ToString();

                properties["Type"] = ((ECacheType)Util.GetValueInt(mo["CacheType"])).ToString();

                properties["Size"] = Util.GetValue(mo["MaxCacheSize"]);

                // For example, code 5 gives "_4_way_Set_Associative", which becomes "4 way Set
                // Associative".
                properties["Associativity"] =
                    ((EAssociative)Util.GetValueInt(mo["Associativity"])).ToString().Replace("_", " ").Trim();

                properties["LineSize"] = Util.GetValue(mo["LineSize"]);

                properties["DIV"] = "DIV";

                _listProcessors.Add(properties);
            }

            return _listProcessors;
        }

        private static void GetInformationProcessor(Dictionary<string, string> properties)
        {
            string query = "SELECT * FROM Win32_Processor ";

            ManagementObjectSearcher moc =
                new ManagementObjectSearcher(@"root\CIMV2", query);

            ManagementObjectCollection moe = moc.Get();

            // With several processors, each pass overwrites the same keys, so the last processor's
            // values remain while Quantity holds the processor count.
            foreach (ManagementObject mo in moe)
            {
                properties["NameProcessor"] = Util.GetValue(mo["Name"]);
                properties["Cores"] = Util.GetValue(mo["NumberOfCores"]);
                // Counting the collection gives the number of Win32_Processor instances, for
                // example "2" on a two-socket machine.
                properties["Quantity"] = moe.Count.ToString();
                properties["Threads"] = Util.GetValue(mo["NumberOfLogicalProcessors"]);
                properties["Signature"] = string.Empty;
                properties["Family"] = Util.GetValue(mo["Family"]);
                properties["Model"] = string.Empty;
                properties["Revision"] = Util.GetValue(mo["Revision"]);

                // The thermal query runs once per processor, inside this loop.
                properties["Temperature"] = GetTemperatute();

                properties["Technology"] = string.Empty;
                properties["Features"] = string.Empty;

                properties["MaxQualifiedSpeed"] = Util.GetValue(string.Empty);
                properties["CurrentSpeed"] = Util.GetValue(string.Empty);
                properties["Multiplier"] = Util.GetValue(string.Empty);
                properties["BusSpeed"] = Util.GetValue(string.Empty);
                properties["MaxTurboBoostSpeed"] = string.Empty;
                properties["MaxTurboBoostRatio"] = string.Empty;

                properties["ThreadsCore0"] = Util.GetValue(string.Empty);
                properties["TemperatureCore0"] = Util.GetValue(string.Empty);
                properties["ThreadsCore1"] = Util.GetValue(string.Empty);
                properties["TemperatureCore1"] = Util.GetValue(string.Empty);
            }
        }        

        /// <summary>
        /// Only the first thermal zone returned is used.
        /// </summary>
        private static string GetTemperatute()
        {
            try
            {
                string query = "SELECT * FROM MSAcpi_ThermalZoneTemperature";

                ManagementObjectSearcher moc =
                    new ManagementObjectSearcher(@"root\WMI", query);

                ManagementObjectCollection moe = moc.Get();

                foreach (ManagementObject mo in moe)
                {
                    // CurrentTemperature is reported in tenths of a kelvin, 2732 being 0 Celsius;
                    // the integer division drops the fraction, so 3132 becomes "40".
                    long _temp = Util.GetValueFloat(mo["CurrentTemperature"]);                    
                    _temp = ((_temp - 2732) / 10);
                    return _temp.ToString();
                }              
                // No thermal zones gives an empty string, just like a failed query.
                return string.Empty;
            }
            catch
            {
                // Any exception from the WMI query or the conversion also yields an empty string,
                // so callers never see a failure here.
                return string.Empty;
            }       
        }        

    }
}
