/*
 * Builds the list of storage devices with their formatted logical disks, and derives
 * low-free-space alerts from that list. GetInformation first collects the system volumes. It then
 * takes each device returned by bk.GetStorageDevice, fills in its logical disks and gives each
 * non-removable disk an alert. For every system volume that shares a physical disk with one of the
 * device's volumes, it appends a synthesized entry, and it drops devices left with no logical
 * disks. CheckForVisibles works per device and GetMainAlert across all devices; each picks the
 * first critical alert, or else the first other alert. ManagementException is swallowed
 * throughout, so WMI failures yield partial or empty lists rather than errors.
 */
using Business.DataAccess;
using Business.DataAccess.Interfaces;
using Entity;
using System;
using System.Collections.Generic;
using System.Linq;
using System.Management;

namespace Business
{
    public class StorageDeviceBusiness : Business<List<StorageDeviceInfo>, IStorageDeviceData>
    {
        /// <summary>
        /// Thresholds are percentages of free space. Below ALMOST_FULL a disk gets an alert, and
        /// below FULL that alert is critical.
        /// </summary>
        const double FULL = 10;
        const double ALMOST_FULL = 20;

        /// <summary>
        /// Construtor para uso de classe sem injecao de dependencia
        /// </summary>
        public StorageDeviceBusiness()
        {
            this.bk = new StorageDeviceData();
        }

        public StorageDeviceBusiness(IStorageDeviceData data)
            : base(data)
        {
        }

        public override CustomFlagsEnum GetFlag()
        {
            return CustomFlagsEnum.System_ShowStorageDevices;
        }

        /// <summary>
        /// Returns a fresh read on every call; nothing is cached, so GetMainAlert queries the
        /// system again.
        /// </summary>
        public override List<StorageDeviceInfo> GetInformation()
        {
            // System volumes are gathered first because GetStorageDevices needs them to append the
            // extra entries to each device.
            List<SystemVolumeInfo> systemVolumes = GetSystemVolumes();
            return GetStorageDevices(systemVolumes);
        }

        /// <summary>
        /// Marks at most one alert per device as Visible: the first critical one or, if there is
        /// none, the first alert found. Other alerts keep their current Visible value, and the list
        /// is changed in place and returned.
        /// </summary>
        public List<StorageDeviceInfo> CheckForVisibles(List<StorageDeviceInfo> list)
        {
            Entity.Alert alertToShow = null;

            if (list != null && list.Count > 0)
            {
                foreach (StorageDeviceInfo oStorageDevice in list)
                {
                    if (oStorageDevice.LogicalDisks != null && oStorageDevice.LogicalDisks.Count > 0)
                    {
                        foreach (LogicalDiskInfo logicalDisk in oStorageDevice.LogicalDisks)
                        {
                            if (logicalDisk.Alert != null)
                            {
                                // A critical alert wins at once and ends the scan of this device's
                                // disks; earlier non-critical picks are overridden.
                                if (logicalDisk.Alert.Type == "Critical")
                                {
                                    alertToShow = logicalDisk.Alert;
                                    logicalDisk.Alert.Visible = true;
                                    break;
                                }
                                else if (alertToShow == null)
                                {
                                    alertToShow = logicalDisk.Alert;
                                }
                            }
                        }

                        if (alertToShow != null)
                        {
                            alertToShow.Visible = true;
                            // Reset so a device's choice does not carry over to the next device.
                            alertToShow = null;
                        }
                    }
                }
            }

            return list;
        }

        /// <summary>
        /// Rebuilds the device list and returns a single alert over all devices, or null. An alert
        /// is skipped when the alerts list has an entry with the same Id and RemindMeType above -1.
        /// Among the rest, the first critical alert wins; otherwise the first non-critical one
        /// wins. A null alerts list throws ArgumentNullException from Any once a disk with an alert
        /// is reached.
        /// </summary>
        public override Entity.Alert GetMainAlert(List<Entity.Alert> alerts)
        {
            List<StorageDeviceInfo> storageDevices = this.GetInformation();
            Entity.Alert hdCriticalAlert = null;
            Boolean breakLoop = false;

            if (storageDevices != null && storageDevices.Count > 0)
            {
                foreach (StorageDeviceInfo oStorageDevice in storageDevices)
                {
                    // LogicalDisks is non-null here because GetStorageDevices keeps only devices
                    // with at least one logical disk.
                    foreach (LogicalDiskInfo logicalDisk in oStorageDevice.LogicalDisks)
                    {
                        if (logicalDisk.Alert == null || alerts.Any(a => a.RemindMeType > -1 && a.Id == logicalDisk.Alert.Id))
                        {
                            continue;
                        }
                        else if (logicalDisk.Alert.Type == "Critical")
                        {
                            hdCriticalAlert = logicalDisk.Alert;
                            breakLoop = true;
                            break;
                        }
                        else if (hdCriticalAlert == null)
                        {
                            hdCriticalAlert = logicalDisk.Alert;
                        }
                    }

                    // breakLoop carries the inner break outward, so the first critical alert found
                    // stops the whole search.
                    if (breakLoop)
                    {
                        break;
                    }
                }
            }

            return hdCriticalAlert;
        }

        /// <summary>
        /// A ManagementException stops the loop, and the devices already collected are still
        /// returned. Exceptions of other types propagate.
        /// </summary>
        private List<StorageDeviceInfo> GetStorageDevices(List<SystemVolumeInfo> systemVolumes)
        {
            List<StorageDeviceInfo> listStorage = new List<StorageDeviceInfo>();
            try
            {
                List<StorageDeviceInfo> lstDeviceList = bk.GetStorageDevice();

                foreach (StorageDeviceInfo item in lstDeviceList)
                {
                    // Called for its side effects. It fills item.LogicalDisks, Primary and
                    // FreeSpace, and the devices skipped by the filter below are those whose disk
                    // read added nothing.
                    GetLogicalDisks(item);
                    if (systemVolumes.Count > 0)
                        GetLogicalDisksFromSystemVolume(item, systemVolumes);
                    if (item.LogicalDisks != null && item.LogicalDisks.Count > 0)
                        listStorage.Add(item);
                }
            }
            catch (ManagementException)
            {
            }

            return listStorage.ToList();
        }

        /// <summary>
        /// Keeps only volumes with a file system and sums their free space as a decimal string.
        /// Primary is set when any volume's caption is exactly "C:", compared case-sensitively. If
        /// a ManagementException occurs, diskDrive keeps its earlier values. A non-numeric
        /// FreeSpace throws FormatException, which is not caught here.
        /// </summary>
        private List<LogicalDiskInfo> GetLogicalDisks(StorageDeviceInfo diskDrive)
        {
            List<LogicalDiskInfo> volumes = new List<LogicalDiskInfo>();
            Int64 FreeSpace = 0;
            bool bIsC = false;
            try
            {
                List<LogicalDiskInfo> lstVolumes = bk.GetLogicalDisk(diskDrive);
                foreach (LogicalDiskInfo item in lstVolumes)
                {
                    if (!string.IsNullOrEmpty(item.FileSystem))
                    {
                        FreeSpace += Int64.Parse(item.FreeSpace);

                        // Removable media never get free-space alerts.
                        if (!diskDrive.MediaType.Equals("Removable Media"))
                            item.Alert = GetAlert(item);
                        
                        if (item.Caption.Equals("C:"))
                            bIsC = true;

                        volumes.Add(item);
                    }
                }

                diskDrive.LogicalDisks = volumes.ToList();
                diskDrive.Primary = bIsC;
                diskDrive.FreeSpace = FreeSpace.ToString();
            }
            catch (ManagementException)
            {
            }

            return volumes.ToList();
        }

        /// <summary>
        /// Returns only volumes whose SystemVolume text is "True". Each gets CaptionToCompareDisk
        /// set to the caption of another volume on the same physical disk with the same drive type,
        /// or to its own caption if none matches.
        /// </summary>
        private List<SystemVolumeInfo> GetSystemVolumes()
        {
            List<SystemVolumeInfo> result = new List<SystemVolumeInfo>();

            List<SystemVolumeInfo> lstVolumes = new List<SystemVolumeInfo>();
            try
            {
                foreach (SystemVolumeInfo volume in bk.GetVolumes())
                {
                    lstVolumes.Add(volume);
                    if (volume.SystemVolume == "True")
                    {
                        result.Add(volume);
                    }
                }

                if (result.Count > 0)
                {
                    foreach (SystemVolumeInfo volume in result)
                    {
                        volume.CaptionToCompareDisk = GetCaptionFromSameDeviceVolume(volume.Caption,
                            volume.DeviceID, lstVolumes.ToList(), volume.DriveType);
                    }
                }
            }
            catch (ManagementException)
            {
            }

            return result;
        }

        /// <summary>
        /// Free percentage = 100 × FreeSpace / Size, both parsed as doubles. For example, 15 GB
        /// free of 100 GB gives 15: that is below 20 but not below 10, so the alert is NonCritical.
        /// At 8 GB free it is Critical. A zero Size gives Infinity or NaN, and neither compares
        /// below 20, so no alert. The Id combines the device id and caption, which makes it stable
        /// across reads and lets GetMainAlert match it against stored alerts.
        /// </summary>
        public Entity.Alert GetAlert(LogicalDiskInfo logicalDisk)
        {
            Entity.Alert objAlert = null;
            if (logicalDisk != null && logicalDisk.VolumeName != null && !logicalDisk.VolumeName.Equals("EVRITRA_RECOVERY"))
            {
                double freeSpacePercentage = (100 * Convert.ToDouble(logicalDisk.FreeSpace)) / (Convert.ToDouble(logicalDisk.Size)); 

                if (freeSpacePercentage < ALMOST_FULL)
                {
                    objAlert = new Entity.Alert();
                    objAlert.Id = "HDFreeSpace" + logicalDisk.Dsk_DeviceID + logicalDisk.Caption;
                    objAlert.Title = "AlertHDSpaceTitle";
                    objAlert.Category = "HDFreeSpace";
                    objAlert.Module = "hardDriveScreen";
                    objAlert.Menu = "system";
                    objAlert.Img = null;
                    objAlert.ImgToken = "hardDriveAlert";
                    objAlert.TargetPipe = logicalDisk.Dsk_DeviceID + "," + logicalDisk.Caption;
                    objAlert.Ignored = false;
                    objAlert.Visible = true;

                    if (freeSpacePercentage < FULL)
                    {
                        objAlert.Description = "AlertHDSpaceMsg2_Critical";
                        objAlert.Type = "Critical";
                    }
                    else
                    {
                        objAlert.Description = "AlertHDSpaceMsg2_NonCritical";
                        objAlert.Type = "NonCritical";
                    }
                }
            }

            return objAlert;
        }

        /// <summary>
        /// Returns the first other volume, in list order, that is on the same device with an equal
        /// drive type. It falls back to the given caption, so the result is never null for a
        /// non-null caption.
        /// </summary>
        private string GetCaptionFromSameDeviceVolume(string caption, string deviceId, List<SystemVolumeInfo> lstVolumes, string driveType)
        {
            foreach (SystemVolumeInfo volume in lstVolumes)
            {
                if (volume.Caption != caption && IsSameDevice(volume.DeviceID, deviceId) && driveType.Equals(volume.DriveType))
                {
                    return volume.Caption;
                }
            }
            return caption;
        }

        /// <summary>
        /// The break is required. Adding to disk.LogicalDisks while enumerating it would make the
        /// next MoveNext throw InvalidOperationException. It also limits each system volume to one
        /// appended entry per disk. The match is a substring test on CaptionToCompareDisk, not an
        /// equality check.
        /// </summary>
        private void GetLogicalDisksFromSystemVolume(StorageDeviceInfo disk, List<SystemVolumeInfo> systemVolumes)
        {
            foreach (SystemVolumeInfo systemVolume in systemVolumes)
            {
                foreach (LogicalDiskInfo LogicalDisk in disk.LogicalDisks)
                {
                    if (systemVolume.CaptionToCompareDisk.Contains(LogicalDisk.Caption))
                    {
                        disk.LogicalDisks.Add(SystemVolumeToLogicalDisk(systemVolume));
                        break;
                    }
                }
            }
        }

        /// <summary>
        /// Label becomes the caption and Capacity becomes Size. No Alert is set, so appended
        /// entries never raise alerts.
        /// </summary>
        private LogicalDiskInfo SystemVolumeToLogicalDisk(SystemVolumeInfo volume)
        {
            return new LogicalDiskInfo()
            {
                Caption = volume.Label,
                DeviceID = volume.DeviceID,
                DriveType = volume.DriveType,
                FileSystem = volume.FileSystem,
                FreeSpace = volume.FreeSpace,
                Size = volume.Capacity,
                BootVolume = volume.BootVolume
            };
        }

        /// <summary>
        /// Two ids count as the same device when their fifth '-'-separated segment is equal. For
        /// example, "a-b-c-d-X" and "p-q-r-s-X" match. Ids with fewer than five segments throw
        /// IndexOutOfRangeException, which the catch turns into false.
        /// </summary>
        private bool IsSameDevice(string deviceId1, string deviceId2)
        {
            var values = deviceId1.Split('-');
            var values2 = deviceId2.Split('-');

            try
            {
                return values[4] == values2[4];
            }
            catch (Exception)
            {
                return false;
            }
        }
    }
}
