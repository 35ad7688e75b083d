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
        private const string SECURITY_CENTER = "<wmi><namespace name=\"root\\SecurityCenter2\"><class name=\"{0}\">"
            + "<instance><p name=\"displayName\">Alpha</p><p name=\"productState\" type=\"uint32\">262144</p></instance>"
            + "<instance><p name=\"displayName\">Beta</p><p name=\"productState\" type=\"uint32\">266240</p></instance></class></namespace></wmi>";

        [TestCase("CdRomDrive", "Win32_CDROMDrive", "Drive")]
        public void WmiSection_RowPerInstance(string section, string wmiClass, string field)
        {
            using (Machine machine = new Machine())
            {
                Assert.IsEmpty(SystemInfo(section));

                machine.Wmi(wmiClass, "<instance><p name=\"" + field + "\">one</p></instance><instance><p name=\"" + field + "\">two</p></instance>");
                CollectionAssert.AreEqual(new[] { "one|DIV", "two|DIV" }, Fields(SystemInfo(section), field, "DIV"));
            }
        }

        [Test]
        public void Antivirus_TheProductScanningAndUpToDate()
        {
            using (new Machine().Write("wmi.xml", string.Format(SECURITY_CENTER, "AntivirusProduct")))
            {
                CollectionAssert.AreEqual(new[] { "Beta|true|true|true" }, Fields(SystemInfo("Antivirus"), "ProductName", "AntivirusInstalled", "ScanningStatusEnabled", "UpToDateStatus"));
                CollectionAssert.AreEqual(new[] { "Beta|DIV" }, Fields(Lib.InvokeMethod("RenvoVel", "WMIController", "GetAntivirusesData", new object[0]), "ProductName", "DIV"));
            }
        }

        [Test]
        public void Firewall_TheEnabledOneOverTheDisabledWindowsFirewall()
        {
            const string POLICY = @"SYSTEM\CurrentControlSet\services\SharedAccess\Parameters\FirewallPolicy\";
            using (Machine machine = new Machine().Write("wmi.xml", string.Format(SECURITY_CENTER, "FirewallProduct")))
            {
                machine.Registry(POLICY + "StandardProfile", "EnableFirewall", 1).Registry(POLICY + "PublicProfile", "EnableFirewall", 0);
                CollectionAssert.AreEqual(new[] { "Beta|true|false" }, Fields(SystemInfo("Firewall"), "ProductName", "Enabled", "Native"));
            }
        }

        [Test]
        public void InstalledPrograms_BothViewsAndOnlyNamedEntries()
        {
            using (Machine machine = new Machine())
            {
                machine.Registry(@"SOFTWARE\Microsoft\Windows\CurrentVersion\Uninstall\SystemInfoTestOne", "DisplayName", "SystemInfoTest One", "DisplayVersion", "1.0")
                    .Registry(@"SOFTWARE\Wow6432Node\Microsoft\Windows\CurrentVersion\Uninstall\SystemInfoTestTwo", "DisplayName", "SystemInfoTest Two", "Publisher", "Two Inc")
                    .Registry(@"SOFTWARE\Microsoft\Windows\CurrentVersion\Uninstall\SystemInfoTestPatch", "DisplayVersion", "9");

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
                machine.Registry(CLIENTS + "ONE.EXE", "", "One Browser").Registry(CLIENTS + @"ONE.EXE\shell\open\command", "", "\"C:\\One\\one.exe\"")
                    .Registry(CLIENTS + "TWO.EXE", "", "Two Browser").Registry(CLIENTS + @"TWO.EXE\shell\open\command", "", "C:\\Two\\two.exe");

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
                CollectionAssert.AreEqual(new[] { "False|" }, Fields(SystemInfo("FingerPrint"), "HasFingerprint", "PathSoftware"));
            }
        }

        /// <summary>
        /// Each row's fields joined with '|'.
        /// </summary>
        private static IEnumerable<string> Fields(List<Dictionary<string, string>> rows, params string[] fields)
        {
            return rows.Select(row => string.Join("|", fields.Select(field => row[field])));
        }

        /// <summary>
        /// The rows WMIController.GetSystemInfo&lt;section&gt; answers, called as the command relay calls it.
        /// </summary>
        private static List<Dictionary<string, string>> SystemInfo(string section)
        {
            return Lib.InvokeMethod("RenvoVel", "WMIController", "GetSystemInfo" + section, new object[0]);
        }
    }
}
