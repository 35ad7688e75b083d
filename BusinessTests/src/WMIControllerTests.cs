/*
 * Calls the RenvoVel controllers' hardware methods by name through Lib.InvokeMethod, each test on
 * a Machine filled with WMI instances, registry values and files. Small string builders turn
 * name/value pairs into the instance, class and namespace XML that wmi.xml uses. DISKS holds one
 * shared layout of drives, partitions, volumes and the associations between them for the storage
 * tests. Answers are lists of string dictionaries. Rows and Fields flatten them into '|'-joined
 * strings, writing "-" for a missing key, so whole answers compare as lists of strings, including
 * rows that lack some fields.
 */
using System;
using System.Collections.Generic;
using System.Globalization;
using System.Linq;
using System.Security;
using Microsoft.Win32;
using NUnit.Framework;
using RenvoVel;

namespace BusinessTests
{
    /// <summary>
    /// The hardware jobs (identity, processors, disks, operating system, network, USB, memory,
    /// storage, defragmentation, diagnostics disk list), each called as the command relay calls
    /// it, on a machine made for the test.
    /// </summary>
    [TestFixture]
    public class WMIControllerTests
    {
        /// <summary>
        /// 2^30 bytes. Sizes in the fixtures and the expected answers are whole multiples of it.
        /// </summary>
        private const long GIB = 1073741824;

        /// <summary>
        /// An IDE disk with a boot partition, C: (15 of 200 GiB free) and D: (10 of 20 GiB free),
        /// and a USB stick with E: (29 of 30 GiB free, removable).
        /// </summary>
        private static readonly string[] DISKS =
        {
            "Win32_DiskDrive", I("DeviceID", @"\\.\PHYSICALDRIVE0", "Index:uint32", "0", "InterfaceType", "IDE", "Caption", "SSD 256", "Model", "SSD 256",
                    "SerialNumber", "S0001", "FirmwareRevision", "1.0", "MediaType", "Fixed hard disk media", "Size:uint64", "256060514304",
                    "PNPDeviceID", @"IDE\DISKSSD_256\4&1A2B&0&0.0.0")
                + I("DeviceID", @"\\.\PHYSICALDRIVE1", "Index:uint32", "1", "InterfaceType", "USB", "Caption", "USB Stick", "MediaType", "Removable Media", "Size:uint64", (30 * GIB).ToString()),
            "Win32_DiskPartition", Partition(0, 0, true) + Partition(0, 1, false) + Partition(0, 2, false) + Partition(1, 0, false),
            "Win32_DiskDriveToDiskPartition", Link("Win32_DiskDrive", @"\\\\.\\PHYSICALDRIVE0", "Win32_DiskPartition", "Disk #0, Partition #0")
                + Link("Win32_DiskDrive", @"\\\\.\\PHYSICALDRIVE0", "Win32_DiskPartition", "Disk #0, Partition #1")
                + Link("Win32_DiskDrive", @"\\\\.\\PHYSICALDRIVE0", "Win32_DiskPartition", "Disk #0, Partition #2")
                + Link("Win32_DiskDrive", @"\\\\.\\PHYSICALDRIVE1", "Win32_DiskPartition", "Disk #1, Partition #0"),
            "Win32_LogicalDisk", Volume("C:", "OS", 3, 200, 15) + Volume("D:", "DATA", 3, 20, 10) + Volume("E:", "STICK", 2, 30, 29),
            "Win32_LogicalDiskToPartition", Link("Win32_DiskPartition", "Disk #0, Partition #1", "Win32_LogicalDisk", "C:")
                + Link("Win32_DiskPartition", "Disk #0, Partition #2", "Win32_LogicalDisk", "D:")
                + Link("Win32_DiskPartition", "Disk #1, Partition #0", "Win32_LogicalDisk", "E:"),
        };

        /// <summary>
        /// Builds one event in the Windows event XML schema from the Diagnosis-PLA provider. The
        /// time is converted to UTC and written in round-trip "o" format. Data is appended after
        /// the System element, inside Event.
        /// </summary>
        private static string PlaEvent(int id, DateTime time, string data)
        {
            return "<Event xmlns='http://schemas.microsoft.com/win/2004/08/events/event'><System><Provider Name='Microsoft-Windows-Diagnosis-PLA'/><EventID>" + id + "</EventID>"
                + "<TimeCreated SystemTime='" + time.ToUniversalTime().ToString("o") + "'/><Execution ProcessID='4242' ThreadID='1'/></System>" + data + "</Event>";
        }

        [Test]
        public void Win32_BIOS_AndInitValues_TheMachinesIdentity()
        {
            // ChassisTypes 10 is expected to read as "Portable".
            using (new Machine().Wmi("Win32_BIOS", I("SerialNumber", "PF0TEST1", "SMBIOSBIOSVersion", "N1ET50W"),
                "Win32_ComputerSystemProduct", I("Name", "MT01", "Version", "Series 5 Pro"), "Win32_SystemEnclosure", I("ChassisTypes:uint16[]", "10")))
            {
                // Single() also asserts that exactly one row comes back.
                Assert.AreEqual("PF0TEST1|N1ET50W", Fields(Call("WMIController", "Win32_BIOS").Single(), "SerialNumber", "SMBIOSBIOSVersion"));
                // MachineType and MachineTypeExtension are both expected as "Series", the first
                // word of the product Version "Series 5 Pro".
                Assert.AreEqual("Series|Series|Portable", Fields(Call("WMIController", "InitValues").Single(), "MachineType", "MachineTypeExtension", "ChassisTypes"));
            }
        }

        [Test]
        public void GetCPUs_AndGetSystemInfoProcessors_ARowPerProcessorThenPerCache()
        {
            string cpu = "Name,Core 8650U,NumberOfCores:uint32,4,NumberOfLogicalProcessors:uint32,8";
            using (Machine machine = new Machine())
            {
                // Processors and caches go in root\CIMV2 and the thermal zone in root\WMI, both in
                // one wmi.xml.
                machine.Write("wmi.xml", "<wmi>" + Wmi(@"root\CIMV2", "Win32_Processor", I(("DeviceID,CPU0," + cpu).Split(',')) + I(("DeviceID,CPU1," + cpu).Split(',')),
                        "Win32_CacheMemory", I("Purpose", "L1 Cache", "Level:uint16", "3", "CacheType:uint16", "4", "MaxCacheSize:uint32", "256", "Associativity:uint16", "7")
                            + I("Purpose", "L3 Cache", "Level:uint16", "5", "CacheType:uint16", "5", "MaxCacheSize:uint32", "8192", "Associativity:uint16", "14"))
                    + Wmi(@"root\WMI", "MSAcpi_ThermalZoneTemperature", I("CurrentTemperature:uint32", "3132")) + "</wmi>");

                // GetCPUs answers one row per processor.
                CollectionAssert.AreEqual(new[] { "CPU0|8|DIV", "CPU1|8|DIV" }, Rows(Call("WMIController", "GetCPUs"), "DeviceID", "NumberOfLogicalProcessors", "DIV"));
                // GetSystemInfoProcessors answers one row per cache, repeating the processor
                // fields. Quantity 2 counts the processors. Temperature 40 comes from the thermal
                // zone's 3132 tenths of a kelvin: 313.2 K − 273.15 = 40.05, shown as 40. The
                // numeric Level, CacheType and Associativity come back as the names shown.
                CollectionAssert.AreEqual(new[] { "Core 8650U|4|2|8|40|L1 Cache|L1|Data|256|8 way Set Associative|DIV", "Core 8650U|4|2|8|40|L3 Cache|L3|Unified|8192|20 way Set Associative|DIV" },
                    Rows(Call("WMIController", "GetSystemInfoProcessors"), "NameProcessor", "Cores", "Quantity", "Threads", "Temperature", "Name", "Level", "Type", "Size", "Associativity", "DIV"));
            }
        }

        /// <summary>
        /// SMART records of 12 bytes (id, 2 flag bytes, value, worst, 6 raw bytes, 1 reserved)
        /// after the 2-byte version, for the disk's PNPDeviceID; the counts are raw, and the
        /// temperature record (194, here the 17th) holds the current temperature in raw byte 0
        /// (offset 199) and the maximum in raw byte 3 (offset 202).
        /// </summary>
        [Test]
        public void GetSystemInfoHardDrive_ARowPerPartitionTheFirstWithDiskAndSmart()
        {
            // 2 + 12 × 17 = 206 bytes holds 17 records. Record 16 starts at 194, so its value is
            // at 197 and its raw bytes 0 and 3 are at 199 and 202.
            byte[] smart = new byte[2 + 12 * 17];
            // Each entry is a record slot, an attribute id, a value byte and raw byte 0. The hex
            // ids are 9, 12, 197, 190 and 194.
            int[][] records = { new[] { 0, 0x09, 98, 201 }, new[] { 1, 0x0C, 97, 56 }, new[] { 2, 0xC5, 100, 3 }, new[] { 3, 0xBE, 65, 0 }, new[] { 16, 0xC2, 35, 35 } };
            foreach (int[] r in records)
            {
                smart[2 + 12 * r[0]] = (byte)r[1];
                smart[2 + 12 * r[0] + 3] = (byte)r[2];
                // Each record's worst byte is set to 1.
                smart[2 + 12 * r[0] + 4] = 1;
                smart[2 + 12 * r[0] + 5] = (byte)r[3];
            }
            // Raw byte 3 of the 194 record, the maximum temperature that the expected row shows as
            // 52.
            smart[202] = 52;
            using (Machine machine = new Machine())
            {
                // The SMART InstanceName is lower-case where the disk's PNPDeviceID is upper-case,
                // with "_0" appended.
                machine.Write("wmi.xml", "<wmi>" + Wmi(@"root\CIMV2", DISKS) + Wmi(@"root\WMI", "MSStorageDriver_ATAPISmartData",
                    I("InstanceName", @"IDE\DiskSSD_256\4&1a2b&0&0.0.0_0", "VendorSpecific:uint8[]", string.Join(" ", smart))) + "</wmi>");

                // Size is 256060514304 / 2^30 ≈ 238.47. The first row carries the disk and SMART
                // fields. Attribute 190 supplies 65 through its value byte. Later volumes repeat
                // none of them and show "-". The boot partition has no logical disk and no row.
                // Used space is the capacity minus free space (200 − 15 = 185 GB), and E: on the
                // USB disk still gets a row.
                CollectionAssert.AreEqual(new[]
                {
                    "SSD 256|238.47|256GB|35|52|201|56|3|65|C:|200.00GB|15.00GB|185.00GB|DIV",
                    "-|-|-|-|-|-|-|-|-|D:|20.00GB|10.00GB|10.00GB|DIV",
                    "-|-|-|-|-|-|-|-|-|E:|30.00GB|29.00GB|1.00GB|DIV",
                }, Rows(Call("WMIController", "GetSystemInfoHardDrive"), "Identification", "Size", "MarketedSize", "Temperature", "MaximumTemperaturePowerCycle",
                    "PowerOnHours", "PowerCycles", "PendingReallocationCount", "SMARTMaximumTemperatureLifetime", "DriveLetter", "VolumeCapacity", "VolumeFreeSpace", "VolumeUsedSpace", "DIV"));
            }
        }

        [Test]
        public void GetSystemInfoOperatingSystem_WmiScoresAndLastUpdateCheck()
        {
            // Builds one Windows Update client event with the given id and UTC time.
            Func<int, string, string> update = (id, time) => "<Event xmlns=\"http://schemas.microsoft.com/win/2004/08/events/event\"><System><EventID>" + id
                + "</EventID><TimeCreated SystemTime=\"" + time + "\"/></System></Event>";
            using (new Machine().Wmi("Win32_OperatingSystem", I("Caption", "Windows 10 Pro", "BuildNumber", "19045", "CSName", "PC-01"),
                    "Win32_WinSAT", I("CPUScore:real32", "5.9", "MemoryScore:real32", "7.9", "GraphicsScore:real32", "6.2", "D3DScore:real32", "9.9",
                        "DiskScore:real32", "8.1", "WinSPRLevel:real32", "5.9", "WinSATAssessmentState:uint32", "2"))
                .Write("eventlog/Microsoft-Windows-WindowsUpdateClient%4Operational.xml", "<Events>" + update(40, "2024-05-01T10:00:00Z")
                    + update(40, "2024-05-03T08:30:00Z") + update(41, "2024-05-04T09:00:00Z") + "</Events>"))
            {
                // The expected last check is the later id-40 event (May 3, 08:30 UTC), not the
                // later id-41 event. It is shown in local time in en-US format.
                string lastChecked = new DateTime(2024, 5, 3, 8, 30, 0, DateTimeKind.Utc).ToLocalTime().ToString("MM/dd/yyyy HH:mm:ss", new CultureInfo("en-US"));

                // BaseScore comes from WinSPRLevel, and WinSATAssessmentState 2 is expected as
                // "Incoherent With Hardware".
                Assert.AreEqual("Windows 10 Pro|19045|PC-01|5.9|5.9|6.2|9.9|Incoherent With Hardware|" + lastChecked + "|DIV",
                    Fields(Call("WMIController", "GetSystemInfoOperatingSystem").Single(), "Name", "BuildNumber", "SystemName", "BaseScore", "ProcessorSubscore",
                        "GraphicsAeroSubscore", "GamingGraphicsSubscore", "AssessmentState", "Lastchecked", "DIV"));
            }
        }

        /// <summary>
        /// A connected wired adapter with its configuration and driver, a wireless one on a
        /// secured network, and a VPN and a disabled adapter that are left out.
        /// </summary>
        [Test]
        public void GetSystemInfoNetworkCard_EnabledAdaptersWithConfigurationDriverAndWireless()
        {
            // WIRED ties the wired adapter to its signed driver, and GUID ties the wireless
            // adapter to its wlan.xml interface.
            const string WIRED = "PCI\\VEN_8086&DEV_15D7\\3&1", GUID = "6A1E3C2B-0000-4000-8000-00000000000B";
            using (new Machine().Wmi(
                    "Win32_NetworkAdapter", Adapter("Ethernet", "00:11:22:33:44:55", "2", "true", "{6A1E3C2B-0000-4000-8000-00000000000A}", WIRED)
                        + Adapter("Wireless AC", "66:77:88:99:AA:BB", "2", "true", "{" + GUID + "}", "PCI\\VEN_8086&DEV_24FD\\4&2")
                        + Adapter("VPN Client", "00:00:00:00:00:01", "2", "true", "{00000000-0000-0000-0000-000000000001}", "ROOT\\NET\\0000")
                        + Adapter("Disabled", "00:00:00:00:00:02", "0", "false", "{00000000-0000-0000-0000-000000000002}", "PCI\\0"),
                    "Win32_NetworkAdapterConfiguration", I("MACAddress", "00:11:22:33:44:55", "IPEnabled:boolean", "true", "IPAddress:string[]", "192.168.1.10 fe80::1",
                        "IPSubnet:string[]", "255.255.255.0 64", "DefaultIPGateway:string[]", "192.168.1.1", "DHCPEnabled:boolean", "true", "DHCPServer", "192.168.1.1"),
                    "Win32_PnPSignedDriver", I("DeviceID", WIRED, "DriverProviderName", "Intel", "DriverVersion", "12.19.1.32"))
                .Write("wlan.xml", "<wlan><interface guid=\"" + GUID + "\" profileName=\"HomeNet\" securityEnabled=\"true\"/></wlan>")
                .Write("route", "Iface\tDestination\tGateway\tFlags\tRefCnt\tUse\tMetric\tMask\nwan0\t00000000\t0102A8C0\t0003\t0\t0\t0\t00000000\n"))
            {
                // The wired row takes the first IPv4 address and mask of the configuration found
                // by its MAC address, and the driver found by its PnP id. The wireless row has no
                // configuration, so those fields are empty, and its profile and security come from
                // wlan.xml. The VPN and disabled adapters yield no rows, and both connected rows
                // report Internet access.
                CollectionAssert.AreEqual(new[]
                {
                    "Ethernet|Connected|192.168.1.10|255.255.255.0|192.168.1.1|True|WIRED|||Intel|12.19.1.32|True|Internet",
                    "Wireless AC|Connected|||||WIRELESS|True|HomeNet|||True|Internet",
                }, Rows(Call("WMIController", "GetSystemInfoNetworkCard"), "DeviceName", "Status", "IP", "Mask", "DefaultGateway", "DHCPEnabled", "NetworkType",
                    "WirelessSecurity", "WirelessName", "DriverProvider", "DriverVersion", "IsConnectedToInternet", "TypeAccess"));
            }
        }

        /// <summary>
        /// A keyboard, a storage device that is one of the disk drives, one that is not, a
        /// disconnected device and a hub with a device.
        /// </summary>
        [Test]
        public void GetSystemInfoInputDevices_ConnectedDevicesThroughHubsWithTheirDrivers()
        {
            // The keyboard's driverKey in usb.xml ("{…}\0000") is looked up as this Class key plus
            // its subkey.
            const string CLASS = @"SYSTEM\ControlSet001\Control\Class\{7e0c5b4e-0000-4000-8000-0000000000a1}";
            // The disk drive's PNPDeviceID ends in the serial AA11, which matches one of the two
            // mass storage devices.
            using (Machine machine = new Machine().Wmi("Win32_DiskDrive", I("DeviceID", @"\\.\PHYSICALDRIVE1", "PNPDeviceID", @"USBSTOR\DISK&VEN_X\AA11&0"))
                .Write("usb.xml", "<usb><controller><hub description=\"Root Hub\">"
                    + "<device description=\"USB Keyboard\" manufacturer=\"Keys Inc\" speed=\"UsbLowSpeed\" driverKey=\"{7e0c5b4e-0000-4000-8000-0000000000a1}\\0000\"/>"
                    + "<device description=\"USB Mass Storage Device\" serial=\"AA11\" speed=\"UsbHighSpeed\"/><device description=\"USB Mass Storage Device\" serial=\"BB22\"/>"
                    + "<device description=\"Unplugged\" connected=\"false\"/><hub description=\"Hub\"><device description=\"Camera\" speed=\"SuperSpeed\"/></hub>"
                    + "</hub></controller></usb>"))
            {
                // The driver description, version and provider are read from the key named by the
                // keyboard's driverKey.
                machine.Registry(CLASS + @"\0000", "DriverDesc", "HID Keyboard Device", "DriverVersion", "10.0.1", "ProviderName", "Microsoft");

                // Three rows are expected: the keyboard, the AA11 storage device (the UsbHighSpeed
                // one) and the camera behind the inner hub. The hubs, the unplugged device and the
                // BB22 device get no row. Speeds map to USB versions 1.1, 2.0 and 3.0, and
                // DriverVersion carries a trailing space, alone when there is no driver.
                CollectionAssert.AreEqual(new[]
                {
                    "USB Keyboard|Keys Inc|UsbLowSpeed|1.1|HID Keyboard Device|Microsoft|10.0.1 |DIV",
                    "USB Mass Storage Device||UsbHighSpeed|2.0||| |DIV",
                    "Camera||SuperSpeed|3.0||| |DIV",
                }, Rows(Call("WMIController", "GetSystemInfoInputDevices"), "Name", "DeviceManufacturer", "USBDeviceSpeed", "USBVersion", "Driver", "DriverProvider", "DriverVersion", "DIV"));
            }
        }

        [Test]
        public void GetTotalUsedSpace_AndGetLogicalMoreFreeSpace_FixedDisksOnly()
        {
            using (new Machine().Wmi(DISKS))
            {
                // Only DriveType 3 volumes count: C: uses 185 GiB and D: uses 10 GiB. E: is type 2
                // and is left out.
                Assert.AreEqual((185 * GIB + 10 * GIB).ToString(), Call("WMIController", "GetTotalUsedSpace").Single()["TotalUsedSpace"]);
                // Of the fixed volumes, C: with 15 GiB free beats D: with 10 GiB.
                Assert.AreEqual("C:|" + 15 * GIB, Fields(Call("WMIController", "GetLogicalMoreFreeSpace").Single(), "Caption", "FreeSpace"));
            }
        }

        /// <summary>
        /// Through the command relay the typed answer comes as one row per disk, its logical
        /// disks as LogicalDisks.0.* keys.
        /// </summary>
        [Test]
        public void GetStorageDeviceInfo_DisksWithTheirFreeSpace()
        {
            // FreeSpace sums each disk's volumes: 15 + 10 = 25 GiB for the SSD and 29 GiB for the
            // stick. Only the SSD, the disk holding the boot partition, is expected as Primary.
            using (new Machine().Wmi(DISKS))
                CollectionAssert.AreEqual(new[] { "SSD 256|IDE|0|" + 25 * GIB + "|True", "USB Stick|USB|0|" + 29 * GIB + "|False" },
                    Rows(Call("SystemController", "GetStorageDeviceInfo"), "Caption", "InterfaceType", "IndexFake", "FreeSpace", "Primary"));
        }

        [Test]
        public void GetMemoryInfo_GetPhysicalMemories_GetPhysicalMemoryArrays()
        {
            string module = "Manufacturer,Samsung,MemoryType:uint16,0,Speed:uint32,2400";
            // MaxCapacity is in kilobytes: 16777216 KB is 16 GiB, the expected maxMemory.
            // totalMachineMemory adds the modules, 4 + 8 = 12 GiB. The PLA log puts five threshold
            // events at 23:30 yesterday, ten seconds apart, and one at 00:01 today.
            using (new Machine().Wmi("Win32_OperatingSystem", I("OSArchitecture", "64-bit"),
                    "Win32_PhysicalMemoryArray", I("MaxCapacity:uint32", "16777216", "MemoryDevices:uint16", "2"),
                    "Win32_PhysicalMemory", I(("BankLabel,BANK 0,Capacity:uint64," + 4 * GIB + "," + module).Split(','))
                        + I(("BankLabel,BANK 2,Capacity:uint64," + 8 * GIB + "," + module).Split(',')))
                .Write("eventlog/Microsoft-Windows-Diagnosis-Pla%4Operational.xml", "<Events>" + PlaEvent(1003, DateTime.Today.AddDays(-2),
                    "<UserData><DataCollectorSetStart><Name>LORRILIA Memory</Name></DataCollectorSetStart></UserData>")
                    + string.Concat(Enumerable.Range(0, 5).Select(i => PlaEvent(2031, DateTime.Today.AddMinutes(-30).AddSeconds(10 * i), "")))
                    + PlaEvent(2031, DateTime.Today.AddMinutes(1), "") + "</Events>"))
            {
                // Five threshold events late yesterday, one today: yesterday's window holds five.
                Assert.AreEqual(16 * GIB + "|" + 16 * GIB + "|2|" + 12 * GIB + "|AlertMemory5x", Fields(Call("SystemController", "GetMemoryInfo").Single(),
                    "maxMemory", "maxSlotMemory", "numberOfSlots", "totalMachineMemory", "Alert.Description"));
                // GetPhysicalMemories answers one row per module.
                CollectionAssert.AreEqual(new[] { "BANK 0|" + 4 * GIB + "|Samsung|2400|DIV", "BANK 2|" + 8 * GIB + "|Samsung|2400|DIV" },
                    Rows(Call("WMIController", "GetPhysicalMemories"), "BankLabel", "Capacity", "Manufacturer", "Speed", "DIV"));
                // GetPhysicalMemoryArrays passes MaxCapacity through in kilobytes, unconverted.
                Assert.AreEqual("16777216|2|DIV", Fields(Call("WMIController", "GetPhysicalMemoryArrays").Single(), "MaxCapacity", "MemoryDevices", "DIV"));
            }
        }

        /// <summary>
        /// Two data volumes, one not needing defragmentation, and a system volume.
        /// </summary>
        [Test]
        public void DefragAnalyzeVolumes_AndDefragAnalyzer_TheVolumesAnalysis()
        {
            // A volume counts as the system volume exactly when its caption is empty. Every volume
            // is NTFS with DriveType 3.
            Func<string, string, string, string> volume = (id, caption, recommended) => I("DeviceID", id, "Caption", caption, "SystemVolume:boolean",
                (caption == "").ToString(), "FileSystem", "NTFS", "DriveType:uint32", "3", "DefragRecommended:boolean", recommended);
            using (new Machine().Wmi("Win32_Volume", volume(@"\\?\Volume{00000001}\", @"C:\", "false") + volume(@"\\?\Volume{00000002}\", @"D:\", "true")
                + volume(@"\\?\Volume{00000003}\", "", "false")))
            {
                // Only C: is expected. Neither D:, whose DefragRecommended is true, nor the
                // captionless system volume appears.
                CollectionAssert.AreEqual(new[] { @"C:\|\\?\Volume{00000001}\|NTFS|False|DIV" },
                    Rows(Call("WMIMethodsController", "DefragAnalyzeVolumes"), "Caption", "DeviceID", "FileSystem", "SystemVolume", "DIV"));
            }
        }

        /// <summary>
        /// The diagnostics tool (App/ldiag/x64/cli.exe beside the tests) can test disk 0 only.
        /// </summary>
        [Test]
        public void GetDiskDrives_Diag_TheDisksMarkedTestableByTheTool()
        {
            // The storage module in diag.xml lists one device, INDEX 0 with ID WD-0.
            using (Machine machine = new Machine().Wmi(DISKS).Write("diag.xml", "<diag><module name=\"Storage\" token=\"storage\"><device ID=\"WD-0\" DISPLAY_NAME=\"SSD 256\" INDEX=\"0\"/></module></diag>"))
            {
                // The install path points at the test directory, where the tool sits beside the
                // tests.
                machine.Registry(@"SOFTWARE\Microsoft\Windows\CurrentVersion\App Paths\LORRILIA.exe", "Path", TestContext.CurrentContext.TestDirectory);

                // Disk 0 matches the tool's device by index, giving Testable 1 and UID WD-0. Disk
                // 1 has Testable 0 and an empty UID.
                CollectionAssert.AreEqual(new[] { "SSD 256|0|1|WD-0|DIV", "USB Stick|1|0||DIV" },
                    Rows(Call("WMIController", "GetDiskDrives_Diag"), "Caption", "Index", "Testable", "UID", "DIV"));
            }
        }

        /// <summary>
        /// Passes the controller and method names and the arguments straight to Lib.InvokeMethod in
        /// the RenvoVel assembly.
        /// </summary>
        private static List<Dictionary<string, string>> Call(string controller, string method, params object[] args)
        {
            return Lib.InvokeMethod("RenvoVel", controller, method, args);
        }

        /// <summary>
        /// The row's fields joined with '|', "-" for a field the row lacks.
        /// </summary>
        private static string Fields(Dictionary<string, string> row, params string[] fields)
        {
            return string.Join("|", fields.Select(field => row.ContainsKey(field) ? row[field] : "-"));
        }

        private static IEnumerable<string> Rows(List<Dictionary<string, string>> rows, params string[] fields)
        {
            return rows.Select(row => Fields(row, fields));
        }

        /// <summary>
        /// A WMI instance from name/value pairs; "Name:type" gives the property a CIM type.
        /// </summary>
        private static string I(params string[] nameValues)
        {
            // Integer division pairs the arguments, so an odd trailing name is dropped. Values are
            // escaped with SecurityElement.Escape, which turns the '&' in a PNPDeviceID into
            // &amp;, but names are not. For example, ("Index:uint32", "0") gives <p name="Index"
            // type="uint32">0</p>.
            return "<instance>" + string.Concat(Enumerable.Range(0, nameValues.Length / 2).Select(i =>
            {
                // Only names are split at ':', so values such as MAC addresses can contain colons.
                string[] name = nameValues[2 * i].Split(':');
                string value = nameValues[2 * i + 1];
                return "<p name=\"" + name[0] + "\"" + (name.Length > 1 ? " type=\"" + name[1] + "\"" : "") + ">"
                    + SecurityElement.Escape(value) + "</p>";
            })) + "</instance>";
        }

        /// <summary>
        /// One namespace of wmi.xml from ("Class", "&lt;instance&gt;…") pairs; several are joined
        /// inside &lt;wmi&gt;.
        /// </summary>
        private static string Wmi(string ns, params string[] classAndInstances)
        {
            // Integer division pairs the class names with their instance XML, so an odd trailing
            // argument is dropped.
            return "<namespace name=\"" + ns + "\">" + string.Concat(Enumerable.Range(0, classAndInstances.Length / 2)
                .Select(i => "<class name=\"" + classAndInstances[2 * i] + "\">" + classAndInstances[2 * i + 1] + "</class>")) + "</namespace>";
        }

        private static string Partition(int disk, int index, bool boot)
        {
            // The "Disk #d, Partition #i" DeviceID is the same text that Link uses to associate
            // partitions with drives and logical disks.
            return I("DeviceID", "Disk #" + disk + ", Partition #" + index, "DiskIndex:uint32", disk.ToString(), "Index:uint32", index.ToString(),
                "BootPartition:boolean", boot.ToString());
        }

        private static string Link(string fromClass, string fromId, string toClass, string toId)
        {
            // Writes an association instance whose Antecedent and Dependent are
            // "Class.DeviceID=\"id\"" references. DISKS doubles the drive ids' backslashes, as WMI
            // object paths escape them.
            return I("Antecedent", fromClass + ".DeviceID=\"" + fromId + "\"", "Dependent", toClass + ".DeviceID=\"" + toId + "\"");
        }

        private static string Volume(string caption, string name, int driveType, long sizeGib, long freeGib)
        {
            // DeviceID repeats the caption. Size and free space are given in GiB and stored in
            // bytes.
            return I("DeviceID", caption, "Caption", caption, "VolumeName", name, "DriveType:uint32", driveType.ToString(), "FileSystem", "NTFS",
                "Size:uint64", (sizeGib * GIB).ToString(), "FreeSpace:uint64", (freeGib * GIB).ToString());
        }

        private static string Adapter(string description, string mac, string status, string enabled, string guid, string pnp)
        {
            // NetConnectionID repeats the description. The tests pass status "2" for their enabled
            // adapters and "0" for the disabled one.
            return I("Description", description, "MACAddress", mac, "NetConnectionID", description, "NetConnectionStatus:uint16", status,
                "NetEnabled:boolean", enabled, "GUID", guid, "PNPDeviceID", pnp);
        }
    }
}
