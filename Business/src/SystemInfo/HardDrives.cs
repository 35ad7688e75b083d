/*
 * Produces one string-keyed property map per non-boot disk partition, for display. The data comes
 * from three WMI sources: Win32_DiskPartition for the partitions, Win32_DiskDrive for the physical
 * drive, and MSStorageDriver_ATAPISmartData under root\WMI for S.M.A.R.T. attributes. Drive-level
 * fields, including the S.M.A.R.T. values, are read only when a partition's disk index differs
 * from the previous partition's. As a result, the first partition in each run of the same disk
 * carries the drive data, and later partitions carry only their volume fields. SmartAttribute and
 * SmartData turn the raw VendorSpecific byte array into records keyed by attribute type.
 */
using Evritra.TVT.BlueScreen.Entity;
using System;
using System.Collections.Generic;
using System.Linq;
using System.Management;
using System.Runtime.InteropServices;
using Util;

namespace Business.SystemInfo
{
    public class HardDrives
    {
        /// <summary>
        /// Obtém as informações de discos
        /// </summary>
        /// <returns><see cref="List<Dictionary<string,string>>"/></returns>
        public static List<Dictionary<string, string>> GetHardDrive()
        {
            List<Dictionary<string, string>> hardDrive = new List<Dictionary<string, string>>();
            // Passed by value to both helpers, so their additions to it do not change this local.
            long sizeHardDrive = 0;

            string query = "SELECT * FROM Win32_DiskPartition WHERE BootPartition = 'False' ";
            ManagementObjectSearcher objSearcher = new ManagementObjectSearcher("root\\CIMV2", query);
            // Starts empty, so the first partition reads drive data unless its DiskIndex also
            // reads as empty.
            string diskIndex = string.Empty;

            foreach (ManagementObject result in objSearcher.Get())
            {
                Dictionary<string, string> properties = new Dictionary<string, string>();               
               
                // Drive data is re-read whenever the index changes. If WMI returns a disk's
                // partitions in separate runs, that drive is queried again.
                if (diskIndex != Util.Util.GetValue(result["DiskIndex"]))
                {
                    diskIndex = Util.Util.GetValue(result["DiskIndex"]);
                    GetInformationHD(sizeHardDrive, properties, diskIndex);                 
                }
                string index = Util.Util.GetValue(result["Index"]);

                // int.Parse throws FormatException on a non-numeric index; nothing here catches
                // it.
                GetInformationPartitions(hardDrive, sizeHardDrive, properties, int.Parse(index), int.Parse(diskIndex));
                // Every map ends with a "DIV" entry, including partitions that matched no logical
                // disk and carry little else.
                properties["DIV"] = "DIV";
                hardDrive.Add(properties);
            }
            return hardDrive;
        }

        /// <summary>
        /// Looks up the logical disk whose partition and disk indexes both equal the given ones,
        /// compared as strings, and copies its volume fields into properties. If several match, the
        /// last one wins. If none matches, properties is left as it was. A map without "Part_Index"
        /// or "Dsk_Index" throws KeyNotFoundException.
        /// </summary>
        private static void GetInformationPartitions(List<Dictionary<string, string>> list, double sizeHardDrive, Dictionary<string, string> properties, int index, int disk_index)
        {
            List<Dictionary<string, string>> logicalDisks = new List<Dictionary<string, string>>();           

            logicalDisks = HardDriveBusiness.GetLogicalDisks();

            foreach (Dictionary<string, string> item in logicalDisks)
            {
                if (item["Part_Index"] == index.ToString() && item["Dsk_Index"] == disk_index.ToString())
                {                    
                    double size = Util.Util.ConvertBytesToMegabytes(Util.Util.GetValueFloat(item["Size"]));
                    double freeSpace = Util.Util.ConvertBytesToMegabytes(Util.Util.GetValueFloat(item["FreeSpace"]));
                    // Used space is derived as size minus free space, both after the same
                    // conversion.
                    double usedSpace = size - freeSpace;
                    sizeHardDrive = sizeHardDrive + size;
                    properties["DriveLetter"] = Util.Util.GetValue(item["Caption"]);
                    properties["VolumeSerialNumber"] = Util.Util.GetValue(item["VolumeSerialNumber"]);
                    properties["FileSystem"] = Util.Util.GetValue(item["FileSystem"]);
                    // The values round-trip through strings in the current culture before
                    // decimal.Parse. "n2" gives two decimals with group separators.
                    properties["VolumeCapacity"] = Util.Util.ConvertBytesToGigabytes(decimal.Parse(size.ToString())).ToString("n2") + "GB";
                    properties["VolumeFreeSpace"] = Util.Util.ConvertBytesToGigabytes(decimal.Parse(freeSpace.ToString())).ToString("n2") + "GB";
                    properties["VolumeUsedSpace"] = Util.Util.ConvertBytesToGigabytes(decimal.Parse(usedSpace.ToString())).ToString("n2") + "GB";                    
                    // Marks maps that received volume data.
                    properties["FirstDisk"] = "OK";                   
                }
              
            }
        }


        /// <summary>
        /// Only drives whose InterfaceType is IDE and whose Index matches are returned, so other
        /// drives add no drive-level fields. If several rows match, later rows overwrite earlier
        /// ones.
        /// </summary>
        private static void GetInformationHD(long sizeHardDrive, Dictionary<string, string> properties, string diskIndex)
        {
            // The index is escaped before being placed inside the quoted WQL literal.
            string query = "SELECT * FROM Win32_DiskDrive WHERE InterfaceType='IDE' and Index = '" + EscapeWqlValue(diskIndex) + "'";
            ManagementObjectSearcher objSearcher = new ManagementObjectSearcher("root\\CIMV2", query);
            ManagementObjectCollection results = objSearcher.Get();

            foreach (ManagementObject result in results)
            {
                //Propriedades referentes ao disco físico
                properties["Identification"] = Util.Util.GetValue(result["Caption"]);
                properties["Type"] = Util.Util.GetValue(result["InterfaceType"]);
                properties["Vendor"] = Util.Util.GetValue(result["Manufacturer"]);
                properties["ModelNumber"] = Util.Util.GetValue(result["Model"]);
                properties["SerialNumber"] = Util.Util.GetValue(result["SerialNumber"]);
                properties["FirmwareRevision"] = Util.Util.GetValue(result["FirmwareRevision"]);
                properties["Size"] = (Util.Util.ConvertBytesToMegabytes(Util.Util.GetValueFloat(result["Size"])) / 1024).ToString("n2");


                // MarketedSize uses decimal units (1000³). For example, 500107862016 bytes gives
                // 500.107862016, which "n0" renders as "500GB". The earlier Size field divides by
                // 1024 instead. decimal.Parse throws if Size reads as empty.
                Decimal size = decimal.Parse(Util.Util.GetValue(result["Size"]));
                Decimal hdSize = size / 1000 / 1000 / 1000;

              
                properties["MarketedSize"] = hdSize.ToString("n0") + "GB";
                // These keys always get the value GetValue returns for an empty string.
                properties["CacheSize"] = Util.Util.GetValue(string.Empty);
                properties["PhysicalSectorSize"] = Util.Util.GetValue(string.Empty);
                properties["LogicalSectorSize"] = Util.Util.GetValue(string.Empty);
                properties["LogicalSectorCount"] = Util.Util.GetValue(string.Empty);
                properties["SupportedStandards"] = Util.Util.GetValue(string.Empty);
                properties["SupportedTransports"] = Util.Util.GetValue(string.Empty);
                properties["NegotiatedSignalingSpeed"] = Util.Util.GetValue(string.Empty);
                properties["FormFactor"] = Util.Util.GetValue(string.Empty);
                properties["RotationRate"] = Util.Util.GetValue(string.Empty); ;

                //Temperatura do Disco
                GetTemperatureInformation(properties, Util.Util.GetValue(result["PNPDeviceID"]));

                //Propriedades referentes a adminitração do disco
                properties["Status"] = Util.Util.GetValue(string.Empty);
                properties["MasterPasswordCapability"] = Util.Util.GetValue(string.Empty); ;
                properties["EraseTime"] = Util.Util.GetValue(string.Empty); ;
                properties["ExcessivePasswordAttempts"] = Util.Util.GetValue(string.Empty); ;
            }
        }

        /// <summary>
        /// Backslashes are doubled before quotes are escaped. Reversing the order would double the
        /// backslash added in front of each quote. For example, a'b becomes a\'b and a\b becomes
        /// a\\b. Null is returned as null.
        /// </summary>
        private static string EscapeWqlValue(string value)
        {
            return value == null ? null : value.Replace("\\", "\\\\").Replace("'", "\\'");
        }

        /// <summary>
        /// Copies the S.M.A.R.T. record of the drive with this PNPDeviceID into the map. "NOT
        /// SUPPORTED" blanks every field. Any other ManagementException only adds an "ERRO" key,
        /// and exceptions of other types propagate.
        /// </summary>
        private static void GetTemperatureInformation(Dictionary<string, string> properties, string pnpDeviceId)
        {
            try
            {
                // Every drive's S.M.A.R.T. record is fetched, and the loop below keeps the one
                // whose InstanceName matches.
                string query = " SELECT * FROM MSStorageDriver_ATAPISmartData ";
                ManagementObjectSearcher objSearcher = new ManagementObjectSearcher("root\\WMI", query);
                ManagementObjectCollection results = objSearcher.Get();

                foreach (ManagementObject result in results)
                {
                    // A drive's record is named by its PNPDeviceID followed by "_0", in any case.
                    if (!Util.Util.GetValue(result["InstanceName"]).StartsWith(pnpDeviceId + "_", StringComparison.OrdinalIgnoreCase))
                        continue;

                    // The cast yields null if the property is absent, and then the parsing below
                    // throws NullReferenceException, which the catch does not handle.
                    byte[] arrVendorSpecific = (byte[])result["VendorSpecific"];

                    // Parses the raw attribute table.
                    SmartData smartData = new SmartData(arrVendorSpecific);

                    // The temperature attribute (194) holds the current temperature in raw byte 0
                    // and the maximum in raw byte 3.
                    string temperaturaDisk = string.Empty;
                    string maxTemp = string.Empty;
                    // Presence is checked first because the SmartData indexer throws
                    // KeyNotFoundException for a missing type.
                    if (smartData.Attributes.Where(a => a.AttributeType == (SmartAttributeType)0xC2).Count() > 0)
                    {
                        temperaturaDisk = smartData[(SmartAttributeType)0xC2].VendorData[1].ToString();
                        maxTemp = smartData[(SmartAttributeType)0xC2].VendorData[4].ToString();
                    }

                    properties["Temperature"] = temperaturaDisk;
                    properties["MaximumTemperaturePowerCycle"] = maxTemp;
                    // These keys are always set to empty when a matching record is found.
                    properties["MaximumTemperatureLifetime"] = "";
                    properties["MinimumTemperaturePowerCycle"] = "";
                    properties["MinimumTemperatureLifetime"] = "";
                    properties["MaximumRecommended"] = "";
                    properties["MaximumTemperatureLimit"] = "";
                    properties["MinimumRecommended"] = "";
                    properties["MinimumTemperatureLimit"] = "";

                    // Single cannot see more than one match, because SmartData stores attributes
                    // in a dictionary keyed by type.
                    if (smartData.Attributes.Where(a => a.AttributeType == SmartAttributeType.PowerCycleCount).Count() > 0)
                        properties["PowerCycles"] = smartData.Attributes.Where(a => a.AttributeType == SmartAttributeType.PowerCycleCount).Single().RawValue.ToString();
                    else
                        properties["PowerCycles"] = string.Empty;
                    
                    if (smartData.Attributes.Where(a => a.AttributeType == SmartAttributeType.PowerOnHoursPOH).Count() > 0)
                        properties["PowerOnHours"] = smartData.Attributes.Where(a => a.AttributeType == SmartAttributeType.PowerOnHoursPOH).Single().RawValue.ToString();
                    else
                        properties["PowerOnHours"] = string.Empty; 
                        
                    if (smartData.Attributes.Where(a => a.AttributeType == SmartAttributeType.LoadCycleCount).Count() > 0)
                        properties["LoadCycleCount"] = smartData.Attributes.Where(a => a.AttributeType == SmartAttributeType.LoadCycleCount).Single().RawValue.ToString();
                    else
                        properties["LoadCycleCount"] = string.Empty; 
                        
                    if (smartData.Attributes.Where(a => a.AttributeType == SmartAttributeType.ReallocationEventCount).Count() > 0)
                        properties["Reallocations"] = smartData.Attributes.Where(a => a.AttributeType == SmartAttributeType.ReallocationEventCount).Single().RawValue.ToString();
                    else
                        properties["Reallocations"] = string.Empty; 
                        
                    // 197: current pending sector count.
                    if (smartData.Attributes.Where(a => a.AttributeType == (SmartAttributeType)0xC5).Count() > 0)
                        properties["PendingReallocationCount"] = smartData.Attributes.Where(a => a.AttributeType == (SmartAttributeType)0xC5).Single().RawValue.ToString();
                    else
                        properties["PendingReallocationCount"] = string.Empty; 
                        
                    if (smartData.Attributes.Where(a => a.AttributeType == SmartAttributeType.UncorrectableSectorCount).Count() > 0)
                        properties["OfflineScanUncorrectableErrors"] = smartData.Attributes.Where(a => a.AttributeType == SmartAttributeType.UncorrectableSectorCount).Single().RawValue.ToString();
                    else
                        properties["OfflineScanUncorrectableErrors"] = string.Empty; 
                        
                    if (smartData.Attributes.Where(a => a.AttributeType == SmartAttributeType.UltraDMACRCErrorCount).Count() > 0)
                        properties["UltraDMACRCErrors"] = smartData.Attributes.Where(a => a.AttributeType == SmartAttributeType.UltraDMACRCErrorCount).Single().RawValue.ToString();
                    else
                        properties["UltraDMACRCErrors"] = string.Empty; 
                        
                    // This key reads the normalized Value byte rather than RawValue.
                    if (smartData.Attributes.Where(a => a.AttributeType == SmartAttributeType.AirflowTemperatureWDC).Count() > 0)
                        properties["SMARTMaximumTemperatureLifetime"] = smartData.Attributes.Where(a => a.AttributeType == SmartAttributeType.AirflowTemperatureWDC).Single().Value.ToString();
                    else
                        properties["SMARTMaximumTemperatureLifetime"] = string.Empty; 
                        
                    if (smartData.Attributes.Where(a => a.AttributeType == SmartAttributeType.AirflowTemperatureWDC).Count() > 0)
                        properties["SMARTMinimumTemperatureLifetime"] = smartData.Attributes.Where(a => a.AttributeType == SmartAttributeType.AirflowTemperatureWDC).Single().Value.ToString();
                    else
                        properties["SMARTMinimumTemperatureLifetime"] = string.Empty; 
                        
                    if (smartData.Attributes.Where(a => a.AttributeType == SmartAttributeType.StartStopCount).Count() > 0)
                        properties["StartStopCount"] = smartData.Attributes.Where(a => a.AttributeType == SmartAttributeType.StartStopCount).Single().RawValue.ToString();
                    else
                        properties["StartStopCount"] = string.Empty;  
                        
                    // Only the drive's first record is used.
                    break; 
                }
            }
            catch (ManagementException ex)
            {
                // Matching ignores case and surrounding spaces, so " not supported" also takes
                // this branch.
                if (ex.Message.ToUpper().Trim() == "NOT SUPPORTED")
                {
                    properties["Temperature"] = "";
                    properties["MaximumTemperaturePowerCycle"] = "";
                    properties["MaximumTemperatureLifetime"] = "";
                    properties["MinimumTemperaturePowerCycle"] = "";
                    properties["MinimumTemperatureLifetime"] = "";
                    properties["MaximumRecommended"] = "";
                    properties["MaximumTemperatureLimit"] = "";
                    properties["MinimumRecommended"] = "";
                    properties["MinimumTemperatureLimit"] = "";
                    properties["PowerCycles"] = "";
                    properties["PowerOnHours"] = "";
                    properties["LoadCycleCount"] = "";
                    properties["Reallocations"] = "";
                    properties["PendingReallocationCount"] = "";
                    properties["OfflineScanUncorrectableErrors"] = "";
                    properties["UltraDMACRCErrors"] = "";
                    properties["SMARTMaximumTemperatureLifetime"] = "";
                    properties["SMARTMinimumTemperatureLifetime"] = "";
                    properties["StartStopCount"] = "";
                }
                else
                {
                    // Only this key is added; none of the S.M.A.R.T. keys are set on this path.
                    properties["ERRO"] = ex.Message + " - " + ex.StackTrace;
                }
            }
        }
    }

    /// <summary>
    /// Field layout for one 12-byte attribute record, marshalled sequentially without padding:
    /// type, flags, value and 8 vendor bytes. AttributeType must stay a byte-sized enum for the
    /// sizes to add up.
    /// </summary>
    [StructLayout(LayoutKind.Sequential, Pack = 1)]
    public struct SmartAttribute
    {
        public SmartAttributeType AttributeType;
        public UInt16 Flags;
        public byte Value;
        [MarshalAs(UnmanagedType.ByValArray, SizeConst = 8)]
        public byte[] VendorData;

        /// <summary>
        /// The count in the raw bytes after the worst value: the low four of the six, little-endian.
        /// </summary>
        public UInt32 RawValue { get { return BitConverter.ToUInt32(VendorData, 1); } }

        /// <summary>
        /// Advisory and FailureImminent test bit 0 and are always opposites. OnlineDataCollection
        /// tests bit 1. PtrToStructure reads Flags in the machine's byte order.
        /// </summary>
        public bool Advisory { get { return (Flags & 0x0001) == 0; } }
        public bool FailureImminent { get { return (Flags & 0x0001) == 1; } }
        public bool OnlineDataCollection { get { return (Flags & 0x0002) == 2; } }
    }

    /// <summary>
    /// Parsed view of one drive's VendorSpecific array: a 2-byte version header followed by 12-byte
    /// attribute records.
    /// </summary>
    public class SmartData
    {
        private readonly Dictionary<SmartAttributeType, SmartAttribute> attributes;
        private readonly UInt16 structureVersion;

        /// <summary>
        /// Reads records from offset 2 in 12-byte steps until the end of the array. This expects
        /// the length minus 2 to be a multiple of 12; a trailing partial record makes Marshal.Copy
        /// throw ArgumentException. Records of type 0, FreeFallProtection or 0xFF are dropped. A
        /// repeated type overwrites the earlier record.
        /// </summary>
        public SmartData(byte[] arrVendorSpecific)
        {
            attributes = new Dictionary<SmartAttributeType, SmartAttribute>();
            int offset = 2;
            while (offset < arrVendorSpecific.Length)
            {
                var attribute = FromBytes<SmartAttribute>(arrVendorSpecific, ref offset, 12);
                if (attribute.AttributeType != 0
                    && attribute.AttributeType != SmartAttributeType.FreeFallProtection
                    && attribute.AttributeType != (SmartAttributeType)0xFF)
                {
                    attributes[attribute.AttributeType] = attribute;
                }
            }
            // Big-endian from the first two bytes. For example, bytes 1 and 2 give 1 × 256 + 2 =
            // 258.
            structureVersion = (UInt16)(arrVendorSpecific[0] * 256 + arrVendorSpecific[1]);
        }

        public UInt16 StructureVersion { get { return structureVersion; } }
        /// <summary>
        /// Throws KeyNotFoundException for a type that is absent, so callers check Attributes
        /// first.
        /// </summary>
        public SmartAttribute this[SmartAttributeType v] { get { return attributes[v]; } }
        /// <summary>
        /// Dictionary value order, which is not guaranteed to follow the array order.
        /// </summary>
        public IEnumerable<SmartAttribute> Attributes { get { return attributes.Values; } }

        /// <summary>
        /// Copies count bytes starting at offset into an unmanaged buffer and marshals them into T.
        /// The offset is advanced before the conversion, so it moves on even if PtrToStructure
        /// throws. The buffer is freed in finally, and freeing is skipped only when AllocHGlobal
        /// itself failed.
        /// </summary>
        private static T FromBytes<T>(byte[] bytearray, ref int offset, int count)
        {
            IntPtr ptr = IntPtr.Zero;
            try
            {
                ptr = Marshal.AllocHGlobal(count);
                Marshal.Copy(bytearray, offset, ptr, count);
                offset += count;
                return (T)Marshal.PtrToStructure(ptr, typeof(T));
            }
            finally
            {
                if (ptr != IntPtr.Zero)
                    Marshal.FreeHGlobal(ptr);
            }
        }

    }
}
