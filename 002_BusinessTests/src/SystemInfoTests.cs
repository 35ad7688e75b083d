using System;
using System.Collections.Generic;
using System.Linq;
using Business.SystemInfo;
using Microsoft.Win32;
using NUnit.Framework;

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

        [TestCase("Win32_CDROMDrive", "Drive")]
        [TestCase("Win32_DesktopMonitor", "ScreenWidth")]
        [TestCase("Win32_Keyboard", "Name")]
        [TestCase("Win32_PhysicalMemory", "Capacity")]
        [TestCase("Win32_BaseBoard", "Product")]
        [TestCase("Win32_PointingDevice", "Manufacturer")]
        [TestCase("Win32_SoundDevice", "Name")]
        [TestCase("Win32_StartupCommand", "Command")]
        [TestCase("Win32_VideoController", "AdapterRAM")]
        [TestCase("Win32_Printer", "PortName")]
        public void WmiSection_RowPerInstance(string wmiClass, string field)
        {
            using (Machine machine = new Machine())
            {
                Func<List<Dictionary<string, string>>> section = WmiSections[wmiClass];
                Assert.IsEmpty(section());

                machine.Wmi(wmiClass, "<instance><p name=\"" + field + "\">one</p></instance><instance><p name=\"" + field + "\">two</p></instance>");
                CollectionAssert.AreEqual(new[] { "one|DIV", "two|DIV" }, Fields(section(), field, "DIV"));
            }
        }

        [Test]
        public void Antivirus_TheProductScanningAndUpToDate()
        {
            using (new Machine().Write("wmi.xml", string.Format(SECURITY_CENTER, "AntivirusProduct")))
                CollectionAssert.AreEqual(new[] { "Beta|true|true|true" }, Fields(Antivirus.GetAntivirus(), "ProductName", "AntivirusInstalled", "ScanningStatusEnabled", "UpToDateStatus"));
        }

        [Test]
        public void Firewall_TheEnabledOneOverTheDisabledWindowsFirewall()
        {
            const string POLICY = @"SYSTEM\CurrentControlSet\services\SharedAccess\Parameters\FirewallPolicy\";
            using (new Machine().Write("wmi.xml", string.Format(SECURITY_CENTER, "FirewallProduct")))
            using (Hklm registry = new Hklm())
            {
                registry.Key(POLICY + "StandardProfile", "EnableFirewall", 1).Key(POLICY + "PublicProfile", "EnableFirewall", 0);
                CollectionAssert.AreEqual(new[] { "Beta|true|false" }, Fields(Firewall.GetFirewall(), "ProductName", "Enabled", "Native"));
            }
        }

        [Test]
        public void InstalledPrograms_BothViewsAndOnlyNamedEntries()
        {
            using (new Machine())
            using (Hklm registry = new Hklm())
            {
                registry.Key(@"SOFTWARE\Microsoft\Windows\CurrentVersion\Uninstall\SystemInfoTestOne", "DisplayName", "SystemInfoTest One", "DisplayVersion", "1.0")
                    .Key(@"SOFTWARE\Wow6432Node\Microsoft\Windows\CurrentVersion\Uninstall\SystemInfoTestTwo", "DisplayName", "SystemInfoTest Two", "Publisher", "Two Inc")
                    .Key(@"SOFTWARE\Microsoft\Windows\CurrentVersion\Uninstall\SystemInfoTestPatch", "DisplayVersion", "9");

                CollectionAssert.AreEqual(new[] { "SystemInfoTest One|1.0|", "SystemInfoTest Two||Two Inc" },
                    Fields(InstalledPrograms.GetInstalledPrograms(), "DisplayName", "DisplayVersion", "Publisher").Where(program => program.StartsWith("SystemInfoTest")));
            }
        }

        [Test]
        public void WebBrowsers_NameAndProgramOfEachRegisteredBrowser()
        {
            const string CLIENTS = @"SOFTWARE\Clients\StartMenuInternet\";
            using (new Machine())
            using (Hklm registry = new Hklm())
            {
                Assert.IsEmpty(WebBrowsers.GetWebBrowsers());
                registry.Key(CLIENTS + "ONE.EXE", "", "One Browser").Key(CLIENTS + @"ONE.EXE\shell\open\command", "", "\"C:\\One\\one.exe\"")
                    .Key(CLIENTS + "TWO.EXE", "", "Two Browser").Key(CLIENTS + @"TWO.EXE\shell\open\command", "", "C:\\Two\\two.exe");

                CollectionAssert.AreEqual(new[] { "One Browser|C:\\One\\one.exe", "Two Browser|C:\\Two\\two.exe" }, Fields(WebBrowsers.GetWebBrowsers(), "Name", "Path"));
            }
        }

        [Test]
        public void Battery_EachBatteryThePowerManagerReads()
        {
            using (Machine machine = new Machine())
            using (Hklm registry = new Hklm())
            {
                registry.Key(@"SOFTWARE\Evritra\PWRMGRV\Path", "", machine.Folder);
                machine.Write("battery.xml", "<batteries installPath=\"" + machine.Folder + "\">"
                    + "<battery index=\"1\" health=\"Green\" name=\"Main\" percent=\"80\" designCapacity=\"50000\" fullChargeCapacity=\"42000\" genuine=\"true\"/>"
                    + "<battery index=\"2\" health=\"Green\" name=\"Second\" percent=\"20\" designCapacity=\"24000\" fullChargeCapacity=\"23000\" genuine=\"true\"/></batteries>");

                CollectionAssert.AreEqual(new[] { "main|Main|80 %|42000", "second|Second|20 %|23000" },
                    Fields(Battery.GetBattery(), "BatteryNo", "DeviceName", "AtualCharge", "FullChargeCapacity"));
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
        /// The sections read from one WMI class each, by that class.
        /// </summary>
        private static readonly Dictionary<string, Func<List<Dictionary<string, string>>>> WmiSections = new Dictionary<string, Func<List<Dictionary<string, string>>>>
        {
            { "Win32_CDROMDrive", CdRomDrive.GetDiskDrive }, { "Win32_DesktopMonitor", Display.GetDisplay },
            { "Win32_Keyboard", Keyboard.GetKeyboard }, { "Win32_PhysicalMemory", Memory.GetMemory },
            { "Win32_BaseBoard", Motherboard.GetMotherboard }, { "Win32_PointingDevice", Mouse.GetMouse },
            { "Win32_SoundDevice", SoundCard.GetSoundCard }, { "Win32_StartupCommand", StartupPrograms.GetStartupPrograms },
            { "Win32_VideoController", VideoCard.GetVideoCard }, { "Win32_Printer", Printers.GetPrinters },
        };

        /// <summary>
        /// Keys written under HKEY_LOCAL_MACHINE for one test, deleted after it.
        /// </summary>
        private sealed class Hklm : IDisposable
        {
            private readonly List<string> paths = new List<string>();

            public Hklm Key(string path, params object[] namesAndValues)
            {
                using (RegistryKey key = Registry.LocalMachine.CreateSubKey(path))
                    for (int i = 0; i < namesAndValues.Length; i += 2)
                        key.SetValue((string)namesAndValues[i], namesAndValues[i + 1]);
                paths.Add(path);
                return this;
            }

            public void Dispose()
            {
                paths.ForEach(path => Registry.LocalMachine.DeleteSubKeyTree(path, false));
            }
        }
    }
}
