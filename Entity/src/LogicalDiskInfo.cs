/*
 * Stores sixteen strings and an Alert reference. The strings cover volume fields, four
 * Dsk_-prefixed fields, Part_Index and BootVolume. Each property is a pass-through over its field
 * with no derived values. Nothing keeps FreeSpace within Size or checks that a Dsk_ value matches
 * the volume it sits beside.
 */
namespace Entity
{
    /// <summary>
    /// One logical disk with the disk and partition it lies on; values are text as read.
    /// </summary>
    public class LogicalDiskInfo
    {
        private string _Caption;

        public string Caption
        {
            get { return _Caption; }
            set { _Caption = value; }
        }

        private string _Description;

        public string Description
        {
            get { return _Description; }
            set { _Description = value; }
        }

        private string _DeviceID;

        public string DeviceID
        {
            get { return _DeviceID; }
            set { _DeviceID = value; }
        }

        /// <summary>
        /// This is compared as text, so any test against it must match the exact string the writer
        /// stored.
        /// </summary>
        private string _DriveType;

        public string DriveType
        {
            get { return _DriveType; }
            set { _DriveType = value; }
        }

        private string _FileSystem;

        public string FileSystem
        {
            get { return _FileSystem; }
            set { _FileSystem = value; }
        }

        /// <summary>
        /// Free-space arithmetic needs parsing first. With FreeSpace "500" and Size "1000", a
        /// percentage needs both converted to numbers, and as strings "500" orders after "1000".
        /// </summary>
        private string _FreeSpace;

        public string FreeSpace
        {
            get { return _FreeSpace; }
            set { _FreeSpace = value; }
        }

        private string _Size;

        public string Size
        {
            get { return _Size; }
            set { _Size = value; }
        }

        private string _VolumeDirty;

        public string VolumeDirty
        {
            get { return _VolumeDirty; }
            set { _VolumeDirty = value; }
        }

        private string _VolumeName;

        public string VolumeName
        {
            get { return _VolumeName; }
            set { _VolumeName = value; }
        }

        private string _VolumeSerialNumber;

        public string VolumeSerialNumber
        {
            get { return _VolumeSerialNumber; }
            set { _VolumeSerialNumber = value; }
        }

        private string _Dsk_DeviceID;

        public string Dsk_DeviceID
        {
            get { return _Dsk_DeviceID; }
            set { _Dsk_DeviceID = value; }
        }

        private string _Dsk_InterfaceType;

        public string Dsk_InterfaceType
        {
            get { return _Dsk_InterfaceType; }
            set { _Dsk_InterfaceType = value; }
        }

        /// <summary>
        /// Dsk_Index and Part_Index are text. Using them as numbers needs parsing, and null here
        /// means unset rather than index 0.
        /// </summary>
        private string _Dsk_Index;

        public string Dsk_Index
        {
            get { return _Dsk_Index; }
            set { _Dsk_Index = value; }
        }

        private string _Part_Index;

        public string Part_Index
        {
            get { return _Part_Index; }
            set { _Part_Index = value; }
        }

        /// <summary>
        /// This is separate from Dsk_Index, and setting one never updates the other.
        /// </summary>
        private string _Dsk_IndexFake;

        public string Dsk_IndexFake
        {
            get { return _Dsk_IndexFake; }
            set { _Dsk_IndexFake = value; }
        }

        private string _BootVolume;

        public string BootVolume
        {
            get { return _BootVolume; }
            set { _BootVolume = value; }
        }

        /// <summary>
        /// This is null until assigned, so a reader must check it before use.
        /// </summary>
        private Alert _Alert;

        public Alert Alert
        {
            get { return _Alert; }
            set { _Alert = value; }
        }
    }
}
