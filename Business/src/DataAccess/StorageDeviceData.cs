/*
 * Reads disk hardware and volume information from WMI and flattens each result object into
 * string-valued entity objects. GetStorageDevice lists physical drives and gives each one a
 * per-interface sequence number. GetLogicalDisk then takes one of those drives, walks WMI
 * associations from the drive to its partitions to their logical disks, and copies drive fields
 * onto each logical disk. GetVolumes lists volumes separately and lazily. The private Query
 * methods only build searchers, and no query runs until Get() is called on them.
 */
using System.Collections.Generic;
using System.Management;
using Entity;
using Business.DataAccess.Interfaces;
using System;

namespace Business.DataAccess
{
    using Util=Util.Util;

    public class StorageDeviceData : Data, IStorageDeviceData
    {
        /// <summary>
        /// IndexFake numbers IDE drives 0, 1, 2 in enumeration order, and every other interface
        /// type shares a second counter. Drives reported as IDE, USB, IDE, SCSI therefore get 0, 0,
        /// 1, 1.
        /// </summary>
        public List<StorageDeviceInfo> GetStorageDevice()
        {
            short ide = 0;
            short scsi = 0;
            short indexFake = 0;
            // uid is never changed, so every device gets an empty UID.
            string uid ="";
            List<StorageDeviceInfo> lstResult = new List<StorageDeviceInfo>();
            ManagementObjectSearcher mos = QueryDiskDrives();
            foreach (ManagementObject mo in mos.Get())
            {
                StorageDeviceInfo device = new StorageDeviceInfo();

                device.Caption = Util.GetValue(mo["Caption"]);
                device.DeviceID = Util.GetValue(mo["DeviceID"]);
                device.InterfaceType = Util.GetValue(mo["InterfaceType"]);
                device.MediaType = Util.GetValue(mo["MediaType"]);
                device.Partitions = Util.GetValue(mo["Partitions"]);
                device.Size = Util.GetValue(mo["Size"]);
                device.Status = Util.GetValue(mo["Status"]);
                device.TotalCylinders = Util.GetValue(mo["TotalCylinders"]);
                device.TotalHeads = Util.GetValue(mo["TotalHeads"]);
                device.TotalSectors = Util.GetValue(mo["TotalSectors"]);
                device.TotalTracks = Util.GetValue(mo["TotalTracks"]);
                device.TracksPerCylinder = Util.GetValue(mo["TracksPerCylinder"]);
                device.BytesPerSector = Util.GetValue(mo["BytesPerSector"]);
                device.SerialNumber = Util.GetValue(mo["SerialNumber"]);
                device.UID = uid;
                device.Index = Util.GetValue(mo["Index"]);

                // Only the exact string "IDE" selects the first counter; any other value,
                // including an empty one, uses the second.
                if (device.InterfaceType == "IDE")
                {
                    indexFake = ide;
                    ide++;
                }
                else
                {
                    indexFake = scsi;
                    scsi++;
                }

                device.IndexFake = indexFake.ToString();

                // Starts empty so GetLogicalDisk can Clear it; a device whose LogicalDisks is null
                // would make that call throw.
                device.LogicalDisks = new List<LogicalDiskInfo>();
                lstResult.Add(device);
            }
            return lstResult;
        }

        /// <summary>
        /// Clears storageDevice.LogicalDisks but fills and returns a separate list, so a caller
        /// that wants the disks on the device must assign the result back. One partition query runs
        /// per drive and one logical-disk query runs per partition. Partitions with no logical disk
        /// contribute nothing.
        /// </summary>
        public List<LogicalDiskInfo> GetLogicalDisk(StorageDeviceInfo storageDevice)
        {
            ManagementObjectSearcher mosPartition;
            ManagementObjectSearcher mosLogicalDisk;
            List<LogicalDiskInfo> lstResult = new List<LogicalDiskInfo>();
            storageDevice.LogicalDisks.Clear();
            mosPartition = QueryDiskPartition(storageDevice.DeviceID);
            foreach (ManagementObject moPartition in mosPartition.Get())
            {
                mosLogicalDisk = QueryLogicalDisk(Util.GetValue(moPartition["DeviceID"]));
                foreach (ManagementObject moLogicalDisk in mosLogicalDisk.Get())
                {
                    LogicalDiskInfo disk = new LogicalDiskInfo();
                    disk.Caption = Util.GetValue(moLogicalDisk["Caption"]);
                    disk.Description = Util.GetValue(moLogicalDisk["Description"]);
                    disk.DeviceID = Util.GetValue(moLogicalDisk["DeviceID"]);
                    disk.DriveType = Util.GetValue(moLogicalDisk["DriveType"]);
                    disk.FileSystem = Util.GetValue(moLogicalDisk["FileSystem"]);
                    disk.FreeSpace = Util.GetValue(moLogicalDisk["FreeSpace"]);
                    disk.Size = Util.GetValue(moLogicalDisk["Size"]);
                    disk.VolumeDirty = Util.GetValue(moLogicalDisk["VolumeDirty"]);
                    disk.VolumeName = Util.GetValue(moLogicalDisk["VolumeName"]);
                    disk.VolumeSerialNumber = Util.GetValue(moLogicalDisk["VolumeSerialNumber"]);
                    // The drive's DeviceID, InterfaceType, Index and IndexFake are copied onto
                    // every logical disk, so each entry can be matched to its drive without the
                    // device object.
                    disk.Dsk_DeviceID = storageDevice.DeviceID;
                    disk.Dsk_InterfaceType = storageDevice.InterfaceType;
                    disk.Dsk_Index = storageDevice.Index;
                    // Part_Index comes from the partition, not the logical disk, and links each
                    // entry back to the partition it sits on.
                    disk.Part_Index = Util.GetValue(moPartition["Index"]);
                    disk.Dsk_IndexFake = storageDevice.IndexFake;
                    lstResult.Add(disk);
                }
            }
            return lstResult;
        }

        /// <summary>
        /// Because this is an iterator, nothing is queried until the result is enumerated, and each
        /// new enumeration runs the Win32_Volume query again.
        /// </summary>
        public IEnumerable<SystemVolumeInfo> GetVolumes()
        {
            ManagementObjectSearcher mos = QuerySystemVolume();
            foreach (ManagementObject mo in mos.Get())
            {
                SystemVolumeInfo vol = new SystemVolumeInfo();
                vol.Caption = Util.GetValue(mo["Caption"]);
                vol.BootVolume = Util.GetValue(mo["BootVolume"]);
                vol.DriveType = Util.GetValue(mo["DriveType"]);
                vol.FileSystem = Util.GetValue(mo["FileSystem"]);
                vol.FreeSpace = Util.GetValue(mo["FreeSpace"]);
                vol.Capacity = Util.GetValue(mo["Capacity"]);
                vol.Label = Util.GetValue(mo["Label"]);
                vol.SystemVolume = Util.GetValue(mo["SystemVolume"]);
                vol.DeviceID = Util.GetValue(mo["DeviceID"]);
                yield return vol;
            }
        }

        private ManagementObjectSearcher QueryDiskDrives()
        {
            // The {0} placeholder is filled with the property list, so only these properties are
            // fetched; they are the ones GetStorageDevice reads.
            string strQuery = "SELECT {0} FROM Win32_DiskDrive";

            string propertyList = "Caption,DeviceID,Index,InterfaceType,MediaType,Partitions,Size,Status,TotalCylinders,TotalHeads,TotalSectors,TotalTracks,TracksPerCylinder, BytesPerSector, SerialNumber";

            strQuery = string.Format(strQuery, propertyList);

            return new ManagementObjectSearcher("root\\CIMV2", strQuery);
        }

        private ManagementObjectSearcher QueryDiskPartition(string diskId)
        {
            // Doubled braces are string.Format escapes that leave single braces around the WQL
            // object path. This association yields the partitions on the given drive.
            string strQuery = @"ASSOCIATORS OF {{Win32_DiskDrive.DeviceID='{0}'}} WHERE AssocClass = Win32_DiskDriveToDiskPartition";
            ObjectQuery objectQuery = new ObjectQuery(string.Format(strQuery, diskId));
            // No scope is passed, so the searcher uses the library's default management scope
            // instead of naming root\CIMV2 as QueryDiskDrives and QuerySystemVolume do.
            return new ManagementObjectSearcher(objectQuery);
        }

        private ManagementObjectSearcher QueryLogicalDisk(string partitionId)
        {
            // Same pattern one level down: yields the logical disks mapped onto the given
            // partition.
            string strQuery = @"ASSOCIATORS OF {{Win32_DiskPartition.DeviceID='{0}'}} WHERE AssocClass = Win32_LogicalDiskToPartition";
            ObjectQuery objectQuery = new ObjectQuery(string.Format(strQuery, partitionId));
            return new ManagementObjectSearcher(objectQuery);
        }

        private ManagementObjectSearcher QuerySystemVolume()
        {
            string strQuery = "SELECT {0} FROM Win32_Volume";

            // These are exactly the properties GetVolumes copies into each SystemVolumeInfo.
            string propertyList = "Caption,BootVolume,DeviceID,DriveType,FileSystem,FreeSpace,Capacity,Label,SystemVolume";

            strQuery = string.Format(strQuery, propertyList);

            return new ManagementObjectSearcher("root\\CIMV2", strQuery);
        }
    }
}
