/*
 * Holds one disk drive's attributes as strings, with Primary as the only flag, and nests the
 * drive's logical disks in a list. Util.ConvertToListDictionary flattens an object like this into
 * keys such as "LogicalDisks.0.Caption" and "LogicalDisks.1.Caption". A null LogicalDisks becomes
 * the single key "LogicalDisks" with an empty value. An empty list adds no key.
 */
using System.Collections.Generic;

namespace Entity
{
    /// <summary>
    /// One disk drive with its logical disks; values are text as read.
    /// </summary>
    public class StorageDeviceInfo
    {
        public string Caption { get; set; }
        public string DeviceID { get; set; }
        public string Index { get; set; }
        public string IndexFake { get; set; }
        public string InterfaceType { get; set; }
        public string MediaType { get; set; }
        public string Partitions { get; set; }
        public string Size { get; set; }
        public string Status { get; set; }
        public string TotalCylinders { get; set; }
        public string TotalHeads { get; set; }
        public string TotalSectors { get; set; }
        public string TotalTracks { get; set; }
        public string TracksPerCylinder { get; set; }
        public string BytesPerSector { get; set; }
        public string SerialNumber { get; set; }
        public string UID { get; set; }
        public string FreeSpace { get; set; }
        public bool Primary { get; set; }
        public List<LogicalDiskInfo> LogicalDisks { get; set; }
    }
}
