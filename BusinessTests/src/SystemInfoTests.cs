/*
 * Calls WMIController's GetSystemInfo<section> methods in RenvoVel by name through
 * Lib.InvokeMethod and checks the rows they return. Each call runs on a Machine holding the WMI
 * instances, registry values and files that the test supplies. Each row is a string dictionary.
 * Fields joins the chosen keys of every row with '|', so a whole answer compares as one list of
 * strings. Building the Machine inside using scopes its data to a single test.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using Microsoft.Win32;
using NUnit.Framework;
using RenvoVel;

namespace BusinessTests
{
    /// <summary>
    /// The system information sections: one row per item, closed by DIV.
    /// </summary>
    [TestFixture]
    public class SystemInfoTests
    {
        /// <summary>
        /// A Security Center WMI template whose {0} is filled with the product class name. It holds
        /// two products, Alpha and Beta, with different productState values. It contains no other
        /// braces, so string.Format only replaces the class name.
        /// </summary>
        private const string SECURITY_CENTER = "<wmi><namespace name=\"root\\SecurityCenter2\"><class name=\"{0}\">"
            + "<instance><p name=\"displayName\">Alpha</p><p name=\"productState\" type=\"uint32\">262144</p></instance>"
            + "<instance><p name=\"displayName\">Beta</p><p name=\"productState\" type=\"uint32\">266240</p></instance></class></namespace></wmi>";

        /// <summary>
        /// Each TestCase names the section, the WMI class it reads and one field of that class.
        /// More cases can reuse the same check.
        /// </summary>
        [TestCase("CdRomDrive", "Win32_CDROMDrive", "Drive")]
        public void WmiSection_RowPerInstance(string section, string wmiClass, string field)
        {
            using (Machine machine = new Machine())
            {
                // With no instances added, the section answers an empty list, not an error.
                Assert.IsEmpty(SystemInfo(section));

                // The instances are added after the first call, and the second call sees them, so
                // the section reads its data again on each call.
                machine.Wmi(wmiClass, "<instance><p name=\"" + field + "\">one</p></instance><instance><p name=\"" + field + "\">two</p></instance>");
                // Each instance yields one row, and every row carries a DIV key whose value is
                // "DIV".
                CollectionAssert.AreEqual(new[] { "one|DIV", "two|DIV" }, Fields(SystemInfo(section), field, "DIV"));
            }
        }

        [Test]
        public void Antivirus_TheProductScanningAndUpToDate()
        {
            using (new Machine().Write("wmi.xml", string.Format(SECURITY_CENTER, "AntivirusProduct")))
            {
                // Of the two products, only Beta is expected, with all three flags true; Alpha's
                // productState leaves it out. GetAntivirusesData is expected to name the same
                // single product.
                CollectionAssert.AreEqual(new[] { "Beta|true|true|true" }, Fields(SystemInfo("Antivirus"), "ProductName", "AntivirusInstalled", "ScanningStatusEnabled", "UpToDateStatus"));
                CollectionAssert.AreEqual(new[] { "Beta|DIV" }, Fields(Lib.InvokeMethod("RenvoVel", "WMIController", "GetAntivirusesData", new object[0]), "ProductName", "DIV"));
            }
        }

        [Test]
        public void Firewall_TheEnabledOneOverTheDisabledWindowsFirewall()
        {
            // The trailing backslash lets a profile name be appended directly.
            const string POLICY = @"SYSTEM\CurrentControlSet\services\SharedAccess\Parameters\FirewallPolicy\";
            using (Machine machine = new Machine().Write("wmi.xml", string.Format(SECURITY_CENTER, "FirewallProduct")))
            {
                // The standard profile is enabled and the public one disabled. The expected row
                // reports Beta as enabled with Native false.
                machine.Registry(POLICY + "StandardProfile", "EnableFirewall", 1).Registry(POLICY + "PublicProfile", "EnableFirewall", 0);
                CollectionAssert.AreEqual(new[] { "Beta|true|false" }, Fields(SystemInfo("Firewall"), "ProductName", "Enabled", "Native"));
            }
        }

        [Test]
        public void InstalledPrograms_BothViewsAndOnlyNamedEntries()
        {
            using (Machine machine = new Machine())
            {
                // There are three uninstall keys. One in the 64-bit view has a name and a version,
                // one under Wow6432Node has a name and a publisher, and one has no DisplayName.
                machine.Registry(@"SOFTWARE\Microsoft\Windows\CurrentVersion\Uninstall\SystemInfoTestOne", "DisplayName", "SystemInfoTest One", "DisplayVersion", "1.0")
                    .Registry(@"SOFTWARE\Wow6432Node\Microsoft\Windows\CurrentVersion\Uninstall\SystemInfoTestTwo", "DisplayName", "SystemInfoTest Two", "Publisher", "Two Inc")
                    .Registry(@"SOFTWARE\Microsoft\Windows\CurrentVersion\Uninstall\SystemInfoTestPatch", "DisplayVersion", "9");

                // Both named entries appear, with their missing fields as empty strings, and the
                // unnamed key yields no row. The Where filter ignores any other entries the
                // section returns.
                CollectionAssert.AreEqual(new[] { "SystemInfoTest One|1.0|", "SystemInfoTest Two||Two Inc" },
                    Fields(SystemInfo("InstalledPrograms"), "DisplayName", "DisplayVersion", "Publisher").Where(program => program.StartsWith("SystemInfoTest")));
            }
        }

        [Test]
        public void WebBrowsers_NameAndProgramOfEachRegisteredBrowser()
        {
            const string CLIENTS = @"SOFTWARE\Clients\StartMenuInternet\";
            using (Machine machine = new Machine())
            {
                Assert.IsEmpty(SystemInfo("WebBrowsers"));
                // The empty value name sets each key's default value. The first command path is
                // quoted, the second is not.
                machine.Registry(CLIENTS + "ONE.EXE", "", "One Browser").Registry(CLIENTS + @"ONE.EXE\shell\open\command", "", "\"C:\\One\\one.exe\"")
                    .Registry(CLIENTS + "TWO.EXE", "", "Two Browser").Registry(CLIENTS + @"TWO.EXE\shell\open\command", "", "C:\\Two\\two.exe");

                // The browser path comes back without the surrounding quotes in both cases.
                CollectionAssert.AreEqual(new[] { "One Browser|C:\\One\\one.exe", "Two Browser|C:\\Two\\two.exe" }, Fields(SystemInfo("WebBrowsers"), "Name", "Path"));
            }
        }

        /// <summary>
        /// The one USB device is not among the known fingerprint sensors: the no-reader answer.
        /// </summary>
        [Test]
        public void FingerPrint_NoReaderAmongTheUsbDevices()
        {
            using (Machine machine = new Machine().Wmi("Win32_ComputerSystemProduct", "<instance><p name=\"Version\">ThinkPad Series 5</p></instance>"))
            {
                machine.Registry(@"SYSTEM\CurrentControlSet\Enum\USB\VID_046D&PID_C077");
                // The expected answer is a single row: HasFingerprint "False" and an empty
                // PathSoftware.
                CollectionAssert.AreEqual(new[] { "False|" }, Fields(SystemInfo("FingerPrint"), "HasFingerprint", "PathSoftware"));
            }
        }

        /// <summary>
        /// Two IDE disks, each with its own S.M.A.R.T. record (named by the disk's PNPDeviceID and
        /// "_0"), listed in the other order and with the attributes in another order each: every
        /// disk shows its own temperature (194, raw bytes 0 and 3) and raw counts of power-on
        /// hours (9), power cycles (12) and pending sectors (197, not the reallocated 5).
        /// </summary>
        [Test]
        public void HardDrive_EachDiskItsOwnSmartAttributesFoundByIdWithRawCounts()
        {
            // Three XML fragments, one per WMI class, built up over both disks.
            string disks = "", partitions = "", smart = "";
            // Each triple is an attribute id, its value byte and a 32-bit raw count. For 194, the
            // raw count packs the current temperature into byte 0 and the maximum into byte 3: 35
            // | 52 << 24 puts 35 in byte 0 and 52 in byte 3.
            int[][][] records =
            {
                new[] { new[] { 9, 98, 1234 }, new[] { 12, 97, 56 }, new[] { 5, 100, 3 }, new[] { 197, 100, 7 }, new[] { 194, 35, 35 | 52 << 24 } },
                new[] { new[] { 194, 41, 41 | 60 << 24 }, new[] { 197, 100, 2 }, new[] { 12, 99, 300 }, new[] { 9, 77, 20000 } },
            };
            for (int disk = 0; disk < 2; disk++)
            {
                // 362 bytes hold the 2-byte version plus room for 30 records of 12 bytes (2 + 12 ×
                // 30). The unused records stay zero.
                byte[] data = new byte[362];
                for (int i = 0; i < records[disk].Length; i++)
                {
                    // Within a record, the id sits at offset 0, the value at +3 and the raw count
                    // from +5. For disk 0, record 4 (id 194) starts at byte 50, so its value is at
                    // 53 and its raw bytes are 55 to 58.
                    data[2 + 12 * i] = (byte)records[disk][i][0];
                    data[2 + 12 * i + 3] = (byte)records[disk][i][1];
                    // BitConverter writes in the machine's byte order. On a little-endian machine,
                    // the low byte (the current temperature) lands first.
                    BitConverter.GetBytes(records[disk][i][2]).CopyTo(data, 2 + 12 * i + 5);
                }
                // The '&' characters in PNPDeviceID are written as &amp; because the string is
                // inserted into XML unescaped.
                disks += "<instance><p name=\"DeviceID\">\\\\.\\PHYSICALDRIVE" + disk + "</p><p name=\"Index\" type=\"uint32\">" + disk
                    + "</p><p name=\"InterfaceType\">IDE</p><p name=\"Caption\">Disk " + disk + "</p><p name=\"Size\" type=\"uint64\">256060514304</p>"
                    + "<p name=\"PNPDeviceID\">IDE\\DISKSSD\\4&amp;1A2B&amp;0&amp;" + disk + ".0.0</p></instance>";
                partitions += "<instance><p name=\"DiskIndex\" type=\"uint32\">" + disk + "</p><p name=\"Index\" type=\"uint32\">0</p><p name=\"BootPartition\" type=\"boolean\">false</p></instance>";
                // The InstanceName differs from the disk's PNPDeviceID in letter case and in the
                // "_0" suffix. Prepending each record lists disk 1 before disk 0.
                smart = "<instance><p name=\"InstanceName\">IDE\\DiskSSD\\4&amp;1a2b&amp;0&amp;" + disk + ".0.0_0</p><p name=\"VendorSpecific\" type=\"uint8[]\">"
                    + string.Join(" ", data) + "</p></instance>" + smart;
            }
            using (new Machine().Write("wmi.xml", "<wmi><namespace name=\"root\\CIMV2\"><class name=\"Win32_DiskDrive\">" + disks + "</class><class name=\"Win32_DiskPartition\">" + partitions
                + "</class></namespace><namespace name=\"root\\WMI\"><class name=\"MSStorageDriver_ATAPISmartData\">" + smart + "</class></namespace></wmi>"))
            {
                // Each disk must show its own numbers: 35 and 52 for disk 0, 41 and 60 for disk 1.
                // Pending sectors are 7 and 2, the raw counts of attribute 197, not those of
                // attribute 5.
                CollectionAssert.AreEqual(new[] { "Disk 0|35|52|1234|56|7", "Disk 1|41|60|20000|300|2" }, Fields(SystemInfo("HardDrive"), "Identification", "Temperature",
                    "MaximumTemperaturePowerCycle", "PowerOnHours", "PowerCycles", "PendingReallocationCount"));
            }
        }

        /// <summary>
        /// Each row's fields joined with '|'.
        /// </summary>
        private static IEnumerable<string> Fields(List<Dictionary<string, string>> rows, params string[] fields)
        {
            // row[field] throws KeyNotFoundException when a row lacks a field, so a missing key
            // fails the test.
            return rows.Select(row => string.Join("|", fields.Select(field => row[field])));
        }

        /// <summary>
        /// The rows WMIController.GetSystemInfo&lt;section&gt; answers, called as the command relay calls it.
        /// </summary>
        private static List<Dictionary<string, string>> SystemInfo(string section)
        {
            // The method name is "GetSystemInfo" with the section appended, called with no
            // arguments.
            return Lib.InvokeMethod("RenvoVel", "WMIController", "GetSystemInfo" + section, new object[0]);
        }
    }
}
