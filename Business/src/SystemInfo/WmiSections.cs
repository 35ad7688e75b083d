/*
 * Each class here wraps one Rows.Wmi call: the property names it passes become both the SELECT
 * list of a root\CIMV2 query on the named class and the keys of the rows it returns, so a row
 * holds exactly those fields plus DIV. No section filters, sorts or converts anything, and the
 * rows come in the order the query yields them.
 */
namespace Business.SystemInfo
{
    using System.Collections.Generic;

    // The sections read straight from WMI: one row per instance of the class, with the fields
    // under their WMI property names.

    public static class CdRomDrive
    {
        /// <summary>
        /// The method is named GetDiskDrive, but its query is on Win32_CDROMDrive, so callers reach
        /// the optical drives through this name.
        /// </summary>
        public static List<Dictionary<string, string>> GetDiskDrive() => Rows.Wmi("Win32_CDROMDrive", "Name", "Drive", "Manufacturer", "MediaType");
    }

    public static class Display
    {
        public static List<Dictionary<string, string>> GetDisplay() => Rows.Wmi("Win32_DesktopMonitor", "Name", "MonitorManufacturer", "ScreenWidth", "ScreenHeight");
    }

    public static class Keyboard
    {
        public static List<Dictionary<string, string>> GetKeyboard() => Rows.Wmi("Win32_Keyboard", "Name", "Description");
    }

    public static class Memory
    {
        /// <summary>
        /// Capacity and Speed come through as the text of the raw WMI values; nothing here converts
        /// them to other units.
        /// </summary>
        public static List<Dictionary<string, string>> GetMemory() => Rows.Wmi("Win32_PhysicalMemory", "BankLabel", "Capacity", "Manufacturer", "MemoryType", "Speed");
    }

    public static class Motherboard
    {
        public static List<Dictionary<string, string>> GetMotherboard() => Rows.Wmi("Win32_BaseBoard", "Manufacturer", "Product", "Version", "SerialNumber");
    }

    public static class Mouse
    {
        public static List<Dictionary<string, string>> GetMouse() => Rows.Wmi("Win32_PointingDevice", "Name", "Manufacturer");
    }

    public static class SoundCard
    {
        public static List<Dictionary<string, string>> GetSoundCard() => Rows.Wmi("Win32_SoundDevice", "Name", "Manufacturer");
    }

    public static class StartupPrograms
    {
        public static List<Dictionary<string, string>> GetStartupPrograms() => Rows.Wmi("Win32_StartupCommand", "Name", "Command", "Location", "User");
    }

    public static class VideoCard
    {
        public static List<Dictionary<string, string>> GetVideoCard() => Rows.Wmi("Win32_VideoController", "Name", "AdapterRAM", "DriverVersion");
    }

    public static class Printers
    {
        /// <summary>
        /// Default is passed on as text, so a consumer gets the boolean as Util.GetValue renders it
        /// rather than a bool.
        /// </summary>
        public static List<Dictionary<string, string>> GetPrinters() => Rows.Wmi("Win32_Printer", "Name", "DriverName", "PortName", "Default");
    }
}
