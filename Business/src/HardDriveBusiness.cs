/*
 * Queries WMI for physical disks, partitions, logical disks and volumes, and returns each result
 * as a list of string dictionaries, one per object, each ending with a "DIV" entry. A failure adds
 * a row with only the key "ERRO", holding the message and stack trace, so callers must check for
 * that key. GetLogicalDisks walks from each disk through its partitions to its logical disks. Its
 * rows feed the free-space and used-space totals and GetDeviceID. GetDeviceID maps a system volume
 * to the physical disk of another volume whose device ID matches it.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Management;
using Util;
using Entity;

namespace Business
{
    /// <summary>
    /// Marked Obsolete, so every call site gets a compiler warning. Every member is static and
    /// keeps no state between calls.
    /// </summary>
    [Obsolete]
    public class HardDriveBusiness
    {
        /// <summary>
        /// Produces one row per logical disk reached through disk-to-partition-to-logical-disk
        /// associations. Disks or partitions with no logical disk add no row. Only
        /// ManagementException is caught; other exceptions reach the caller.
        /// </summary>
        public static List<Dictionary<string, string>> GetLogicalDisks(bool retryNotFound = true)
        {
            List<Dictionary<string, string>> list = new List<Dictionary<string, string>>();
            Dictionary<string, string> dic = new Dictionary<string, string>();

            try
            {
                ManagementObjectSearcher diskDrive = new ManagementObjectSearcher(@"root\CIMV2",
                "SELECT Caption,DeviceID,Index,InterfaceType,MediaType,Partitions,Size,Status,TotalCylinders,TotalHeads,TotalSectors,TotalTracks,TracksPerCylinder FROM Win32_DiskDrive");

                // IDE disks and all other interfaces are counted separately. For example, disks of
                // type SCSI, IDE and USB get Dsk_IndexFake values 0, 0 and 1.
                short dsk_index_IDE = 0;
                short dsk_index_SATA = 0;
                short dsk_index = 0; 
                
                foreach (ManagementObject DiskDrive in diskDrive.Get())
                {
                    
                    if (Util.Util.GetValue(DiskDrive["InterfaceType"]) == "IDE")
                        dsk_index = dsk_index_IDE;
                    else
                        dsk_index = dsk_index_SATA;

                    ObjectQuery associatorsQuery = new ObjectQuery("ASSOCIATORS OF {Win32_DiskDrive.DeviceID='" + DiskDrive["DeviceID"] + "'} WHERE AssocClass = Win32_DiskDriveToDiskPartition");
                    // Reusing diskDrive does not disturb the outer foreach, which already holds
                    // the collection from the first Get() call.
                    diskDrive = new ManagementObjectSearcher(associatorsQuery);

                    foreach (ManagementObject partition in diskDrive.Get())
                    {
                        associatorsQuery = new ObjectQuery("ASSOCIATORS OF {Win32_DiskPartition.DeviceID='" + partition["DeviceID"] + "'} WHERE AssocClass = Win32_LogicalDiskToPartition");
                        diskDrive = new ManagementObjectSearcher(associatorsQuery);
                        foreach (ManagementObject logicalDriver in diskDrive.Get())
                        {
                            // Dictionary.Add throws on a duplicate key, which is why a fresh
                            // dictionary is created after each row.
                            dic.Add("Caption", Util.Util.GetValue(logicalDriver["Caption"]));
                            dic.Add("Description", Util.Util.GetValue(logicalDriver["Description"]));
                            dic.Add("DeviceID", Util.Util.GetValue(logicalDriver["DeviceID"]));
                            dic.Add("DriveType", Util.Util.GetValue(logicalDriver["DriveType"]));
                            dic.Add("FileSystem", Util.Util.GetValue(Util.Util.GetValue(logicalDriver["FileSystem"])));
                            dic.Add("FreeSpace", Util.Util.GetValue(logicalDriver["FreeSpace"]));
                            dic.Add("Size", Util.Util.GetValue(logicalDriver["Size"]));
                            dic.Add("VolumeDirty", Util.Util.GetValue(logicalDriver["VolumeDirty"]));
                            dic.Add("VolumeName", Util.Util.GetValue(logicalDriver["VolumeName"]));
                            dic.Add("VolumeSerialNumber", Util.Util.GetValue(logicalDriver["VolumeSerialNumber"]));
                            dic.Add("Dsk_DeviceID", Util.Util.GetValue(DiskDrive["DeviceID"]));
                            dic.Add("Dsk_InterfaceType", Util.Util.GetValue(DiskDrive["InterfaceType"]));
                            dic.Add("Dsk_Index", Util.Util.GetValue(DiskDrive["Index"]));
                            dic.Add("Part_Index", Util.Util.GetValue(partition["Index"]));
                            dic.Add("Dsk_IndexFake", dsk_index.ToString());

                            dic.Add("DIV", "DIV");
                            list.Add(dic);
                            dic = new Dictionary<string, string>();
                        }

                    }
                    // The counter advances only after all rows for this disk are written, so they
                    // all carry the same Dsk_IndexFake.
                    if (Util.Util.GetValue(DiskDrive["InterfaceType"]) == "IDE")
                        dsk_index_IDE++ ;
                    else
                        dsk_index_SATA++ ;
                }
            }
            catch (ManagementException ex)
            {
                // Only a first message containing "Not found" leads to another attempt; a second
                // one, or any other ManagementException, returns the rows gathered so far plus the
                // error row.
                if (!retryNotFound || !ex.Message.Contains("Not found"))
                {
                    // If the failure came mid-row, the error row also carries the keys already
                    // added to dic.
                    dic.Add("ERRO", ex.Message + " - " + ex.StackTrace);
                    list.Add(dic);
                    return list;
                }
                else
                {
                    // The retry walks every disk again, once.
                    return GetLogicalDisks(false);
                }
            }

            return list;
        }

        /// <summary>
        /// Returns a one-row list holding the logical-disk row with the most free space. Rows with
        /// DriveType 2, the Win32_LogicalDisk value for removable disks, are skipped.
        /// </summary>
        public static List<Dictionary<string, string>> GetLogicalMoreFreeSpace()
        {
            List<Dictionary<string, string>> list = new List<Dictionary<string, string>>();
            long bytes = 0;
            long maxFreeBytes = 0;
            Dictionary<string, string> max = null;
            Dictionary<string, string> dic = new Dictionary<string, string>();
            try
            {
                foreach (Dictionary<string, string> dicLogic in GetLogicalDisks())
                {
                    if (dicLogic["DriveType"] != (2).ToString())
                    {
                        bytes = Convert.ToInt64(dicLogic["FreeSpace"]);
                        // The strict comparison keeps the first drive on a tie. If no drive has
                        // more than 0 bytes free, max stays null and the list holds a single null.
                        if (maxFreeBytes < bytes)
                        {
                            maxFreeBytes = bytes;
                            max = dicLogic;
                        }
                    }
                }
                list.Add(max);
                return list;
            }
            catch (Exception ex)
            {
                // An "ERRO" row from GetLogicalDisks has no "DriveType" key, so the lookup throws
                // and ends up here as a new error row.
                dic.Add("ERRO", ex.Message + " - " + ex.StackTrace);
                list.Add(dic);
                return list;
            }
        }

        /// <summary>
        /// Returns every logical-disk-to-partition association as raw WMI reference strings with
        /// start and end addresses.
        /// </summary>
        public static List<Dictionary<string, string>> GetLogicalDiskToPartitions()
        {
            List<Dictionary<string, string>> list = new List<Dictionary<string, string>>();
            Dictionary<string, string> dic = new Dictionary<string, string>();

            try
            {
                ManagementObjectSearcher objLogicalDiskToPartition = new ManagementObjectSearcher(@"root\CIMV2",
                "SELECT * FROM Win32_LogicalDiskToPartition");

                foreach (ManagementObject LogicalDiskToPartition in objLogicalDiskToPartition.Get())
                {
                    dic.Add("Antecedent", Util.Util.GetValue(LogicalDiskToPartition["Antecedent"]));
                    dic.Add("Dependent", Util.Util.GetValue(LogicalDiskToPartition["Dependent"]));
                    dic.Add("EndingAddress", Util.Util.GetValue(LogicalDiskToPartition["EndingAddress"]));
                    dic.Add("StartingAddress", Util.Util.GetValue(LogicalDiskToPartition["StartingAddress"]));

                    dic.Add("DIV", "DIV");
                    list.Add(dic);
                    dic = new Dictionary<string, string>();
                }

            }
            catch (ManagementException ex)
            {
                dic.Add("ERRO", ex.Message + " - " + ex.StackTrace);
                list.Add(dic);
                return list;
            }

            return list;
        }

        /// <summary>
        /// Returns system volumes only. Each DeviceID is replaced by the physical disk ID that
        /// GetDeviceID derives, rather than the volume's own ID. Every exception is caught here,
        /// including those raised inside GetDeviceID.
        /// </summary>
        public static List<Dictionary<string, string>> GetSystemVolumes()
        {
            List<Dictionary<string, string>> list = new List<Dictionary<string, string>>();
            Dictionary<string, string> dic = new Dictionary<string, string>();
            
            try
            {
                ManagementObjectSearcher systemVolume = new ManagementObjectSearcher(@"root\CIMV2",
                "SELECT Caption,BootVolume,DeviceID,DriveType,FileSystem,FreeSpace,Capacity,Label,SystemVolume FROM Win32_Volume  where SystemVolume='True'");

                foreach (ManagementObject SystemVolume in systemVolume.Get())
                {
                    dic.Add("Caption", Util.Util.GetValue(SystemVolume["Caption"]));
                    dic.Add("BootVolume", Util.Util.GetValue(SystemVolume["BootVolume"]));
                    // GetDeviceID re-queries all logical disks and all volumes, so this costs two
                    // full WMI walks per system volume.
                    dic.Add("DeviceID", GetDeviceID(Util.Util.GetValue(SystemVolume["Caption"]),
                        Util.Util.GetValue(SystemVolume["DeviceID"])));
                    dic.Add("DriveType", Util.Util.GetValue(SystemVolume["DriveType"]));
                    dic.Add("FileSystem", Util.Util.GetValue(Util.Util.GetValue(SystemVolume["FileSystem"])));
                    dic.Add("FreeSpace", Util.Util.GetValue(SystemVolume["FreeSpace"]));
                    dic.Add("Capacity", Util.Util.GetValue(SystemVolume["Capacity"]));
                    dic.Add("Label", Util.Util.GetValue(SystemVolume["Label"]));
                    dic.Add("SystemVolume", Util.Util.GetValue(SystemVolume["SystemVolume"]));
                    dic.Add("DIV", "DIV");
                    list.Add(dic);
                    dic = new Dictionary<string, string>();
                }

            }
            catch (Exception ex)
            {
                dic.Add("ERRO", ex.Message + " - " + ex.StackTrace);
                list.Add(dic);
                return list;
            }

            return list;
        }

        /// <summary>
        /// Returns one row per WMI partition with its disk index, partition index and size.
        /// </summary>
        public static List<Dictionary<string, string>> GetDiskPartitions()
        {
            List<Dictionary<string, string>> list = new List<Dictionary<string, string>>();
            Dictionary<string, string> dic = new Dictionary<string, string>();

            try
            {
                ManagementObjectSearcher diskPartiton = new ManagementObjectSearcher(@"root\CIMV2",
                "SELECT DeviceID,DiskIndex,Index,Size FROM Win32_DiskPartition");

                foreach (ManagementObject DiskPartiton in diskPartiton.Get())
                {
                    dic.Add("DeviceID", Util.Util.GetValue(DiskPartiton["DeviceID"]));
                    dic.Add("DiskIndex", Util.Util.GetValue(DiskPartiton["DiskIndex"]));
                    dic.Add("Index", Util.Util.GetValue(DiskPartiton["Index"]));
                    dic.Add("Size", Util.Util.GetValue(DiskPartiton["Size"]));

                    dic.Add("DIV", "DIV");
                    list.Add(dic);
                    dic = new Dictionary<string, string>();
                }

            }
            catch (ManagementException ex)
            {
                dic.Add("ERRO", ex.Message + " - " + ex.StackTrace);
                list.Add(dic);
                return list;
            }

            return list;
        }

        /// <summary>
        /// Returns one row per physical disk and marks whether lstIndexTestable lists its WMI
        /// Index.
        /// </summary>
        public static List<Dictionary<string, string>> GetDiskDrives(List<DiskDiag> lstIndexTestable)
        {
            List<Dictionary<string, string>> list = new List<Dictionary<string, string>>();
            Dictionary<string, string> dic = new Dictionary<string, string>();

            try
            {
                ManagementObjectSearcher diskDrive = new ManagementObjectSearcher(@"root\CIMV2",
                "SELECT Caption,DeviceID,Index,InterfaceType,MediaType,Partitions,Size,Status,TotalCylinders,TotalHeads,TotalSectors,TotalTracks,TracksPerCylinder, BytesPerSector, SerialNumber FROM Win32_DiskDrive");
                short dsk_index_IDE = 0;
                short dsk_index_SATA = 0;
                short dsk_index = 0;
                string findIndex = "0";
                string findUID = "";

                foreach (ManagementObject DiskDrive in diskDrive.Get())
                {
                   
                    if (Util.Util.GetValue(DiskDrive["InterfaceType"]) == "IDE")
                        dsk_index = dsk_index_IDE;
                    else
                        dsk_index = dsk_index_SATA;
                    // Reset for each disk so that one disk's match does not carry over to the
                    // next.
                    findIndex = "0";
                    findUID = "";
                    foreach (DiskDiag testable in lstIndexTestable)
                    {
                        // The Index comparison is a string equality. When several entries share an
                        // index, the last one's Uid is kept.
                        if (testable.Index == Util.Util.GetValue(DiskDrive["Index"]))
                        {
                            findIndex = "1";
                            findUID = testable.Uid;
                        }
                    }
                    dic.Add("Caption", Util.Util.GetValue(DiskDrive["Caption"]));
                    dic.Add("DeviceID", Util.Util.GetValue(DiskDrive["DeviceID"]));
                    dic.Add("Index", Util.Util.GetValue(DiskDrive["Index"]));
                    // IndexFake follows the same per-interface counting as Dsk_IndexFake in
                    // GetLogicalDisks.
                    dic.Add("IndexFake", dsk_index.ToString());
                    dic.Add("InterfaceType", Util.Util.GetValue(DiskDrive["InterfaceType"]));
                    dic.Add("MediaType", Util.Util.GetValue(DiskDrive["MediaType"]));
                    dic.Add("Partitions", Util.Util.GetValue(DiskDrive["Partitions"]));
                    dic.Add("Size", Util.Util.GetValue(DiskDrive["Size"]));
                    dic.Add("Status", Util.Util.GetValue(DiskDrive["Status"]));
                    dic.Add("TotalCylinders", Util.Util.GetValue(DiskDrive["TotalCylinders"]));
                    dic.Add("TotalHeads", Util.Util.GetValue(DiskDrive["TotalHeads"]));
                    dic.Add("TotalSectors", Util.Util.GetValue(DiskDrive["TotalSectors"]));
                    dic.Add("TotalTracks", Util.Util.GetValue(DiskDrive["TotalTracks"]));
                    dic.Add("TracksPerCylinder", Util.Util.GetValue(DiskDrive["TracksPerCylinder"]));
                    dic.Add("BytesPerSector", Util.Util.GetValue(DiskDrive["BytesPerSector"]));
                    dic.Add("SerialNumber", Util.Util.GetValue(DiskDrive["SerialNumber"]));

                    dic.Add("Testable", findIndex);
                    dic.Add("UID", findUID);

                    dic.Add("DIV", "DIV");
                    list.Add(dic);
                    dic = new Dictionary<string, string>();
                    if (Util.Util.GetValue(DiskDrive["InterfaceType"]) == "IDE")
                        dsk_index_IDE++;
                    else
                        dsk_index_SATA++;
                }

            }
            catch (ManagementException ex)
            {
                dic.Add("ERRO", ex.Message + " - " + ex.StackTrace);
                list.Add(dic);
                return list;
            }

            return list;
        }

        /// <summary>
        /// Returns a one-row list whose TotalUsedSpace is size minus free space, summed over
        /// non-removable logical disks on IDE-interface disks only.
        /// </summary>
        public static List<Dictionary<string, string>> GetTotalUsedSpace()
        {
            List<Dictionary<string, string>> list = new List<Dictionary<string, string>>();
            long bytesUsed = 0;
            long bytesFree = 0;
            long bytesSize = 0;
            Dictionary<string, string> dic = new Dictionary<string, string>();
            try
            {
                foreach (Dictionary<string, string> dicLogic in GetLogicalDisks())
                {
                    if (dicLogic["DriveType"] != (2).ToString() && dicLogic["Dsk_InterfaceType"] == "IDE")
                    {
                        bytesFree += Convert.ToInt64(dicLogic["FreeSpace"]);
                        bytesSize += Convert.ToInt64(dicLogic["Size"]);
                    }
                }
                // For example, C: with 500 bytes total and 200 free plus D: with 300 total and 100
                // free gives 800 minus 300, which is 500. With no matching drive, the total is
                // "0".
                bytesUsed = bytesSize - bytesFree;
                dic.Add("TotalUsedSpace", bytesUsed.ToString());
                list.Add(dic);
                return list;
            }
            catch (Exception ex)
            {
                dic.Add("ERRO", ex.Message + " - " + ex.StackTrace);
                list.Add(dic);
                return list;
            }
        }

        /// <summary>
        /// Like GetSystemVolumes but unfiltered, with the raw volume DeviceID. GetDeviceID uses it
        /// to find sibling volumes.
        /// </summary>
        private static List<Dictionary<string, string>> GetAllPartitionsFromVolume()
        {
            List<Dictionary<string, string>> list = new List<Dictionary<string, string>>();
            Dictionary<string, string> dic = new Dictionary<string, string>();
            try
            {
                ManagementObjectSearcher disksVolume = 
                    new ManagementObjectSearcher(@"root\CIMV2", 
                    "SELECT Caption,BootVolume,DeviceID,DriveType,FileSystem,FreeSpace,Capacity,Label,SystemVolume FROM Win32_Volume ");

                foreach (ManagementObject diskVolume in disksVolume.Get())
                {
                    dic.Add("Caption", Util.Util.GetValue(diskVolume["Caption"]));
                    dic.Add("BootVolume", Util.Util.GetValue(diskVolume["BootVolume"]));
                    dic.Add("DeviceID", Util.Util.GetValue(diskVolume["DeviceID"]));
                    dic.Add("DriveType", Util.Util.GetValue(diskVolume["DriveType"]));
                    dic.Add("FileSystem", Util.Util.GetValue(Util.Util.GetValue(diskVolume["FileSystem"])));
                    dic.Add("FreeSpace", Util.Util.GetValue(diskVolume["FreeSpace"]));
                    dic.Add("Capacity", Util.Util.GetValue(diskVolume["Capacity"]));
                    dic.Add("Label", Util.Util.GetValue(diskVolume["Label"]));
                    dic.Add("SystemVolume", Util.Util.GetValue(diskVolume["SystemVolume"]));
                    dic.Add("DIV", "DIV");
                    list.Add(dic);
                    dic = new Dictionary<string, string>();
                }
                return list;
            }
            catch (ManagementException ex)
            {
                dic.Add("ERRO", ex.Message + " - " + ex.StackTrace);
                list.Add(dic);
                return list;
            }
        }

        /// <summary>
        /// Returns the Dsk_DeviceID of the physical disk behind another volume whose DeviceID
        /// matches deviceId, or an empty string.
        /// </summary>
        public static string GetDeviceID(string caption, string deviceId)
        {
            List<Dictionary<string, string>> logicalDisks = GetLogicalDisks();

            List<Dictionary<string, string>> listAllPartitionsFromVolume = GetAllPartitionsFromVolume();

            String alternativeCaption = String.Empty;
            String alternativeCaption_caption = String.Empty;
            String alternativeCaption_deviceId = String.Empty;
            String alternativeDeviceId = String.Empty;
            foreach (Dictionary<string, string> diskVolume in listAllPartitionsFromVolume)
            {
                // An "ERRO" row from either list has no "Caption" key, so this indexer throws
                // KeyNotFoundException, which GetSystemVolumes turns into its error row.
                alternativeCaption_caption = diskVolume["Caption"];
                alternativeCaption_deviceId = diskVolume["DeviceID"];
                // The first volume with a different caption that passes IsSameDevice wins.
                if (alternativeCaption_caption != caption &&
                    IsSameDevice(alternativeCaption_deviceId, deviceId))
                {
                    alternativeCaption = alternativeCaption_caption;
                    break;
                }
            }

            foreach (Dictionary<string, string> logicalDisk in logicalDisks)
            {
                // This is a substring test, so a volume caption "C:\" matches a logical disk
                // caption "C:". With no sibling found, alternativeCaption is empty and matches
                // only an empty logical-disk caption.
                if (alternativeCaption.Contains(logicalDisk["Caption"]))
                {
                    alternativeDeviceId = logicalDisk["Dsk_DeviceID"];
                    break;
                }
            }
            
            return alternativeDeviceId;
        }

        /// <summary>
        /// Compares the fifth '-'-separated segment of two IDs, so "a-b-c-d-E" and "v-w-x-y-E"
        /// match.
        /// </summary>
        private static bool IsSameDevice(String deviceId1, String deviceId2)
        {
            String[] disk1Id = deviceId1.Split(new char[] { '-' });
            String[] disk2Id = deviceId2.Split(new char[] { '-' });

            try
            {
                // An ID with fewer than five segments raises IndexOutOfRangeException, which turns
                // into false.
                return disk1Id[4].Equals(disk2Id[4]);
            }
            catch (Exception)
            {
                return false;
            }

        }
    }
}
