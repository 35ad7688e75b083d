/*
 * Holds one volume's attributes as strings, so FreeSpace and Capacity must be parsed before any
 * arithmetic. Util.GetValueFloat does this and reads null or empty text as 0.
 */
namespace Entity
{
    /// <summary>
    /// One volume, values as text.
    /// </summary>
    public class SystemVolumeInfo
    {
        public string Caption { get; set; }
        public string CaptionToCompareDisk { get; set; }
        public string BootVolume { get; set; }
        public string DeviceID { get; set; }
        public string DriveType { get; set; }
        public string FileSystem { get; set; }
        public string FreeSpace { get; set; }
        public string Capacity { get; set; }
        public string Label { get; set; }
        public string SystemVolume { get; set; }
    }
}
