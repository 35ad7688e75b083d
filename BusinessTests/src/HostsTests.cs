/*
 * Drives the RenvoVel controllers end to end against a prepared machine and checks what they
 * return. SetUp fills the Machine object with WMI instances, a route table, diagnostics XML and an
 * App Paths registry value, and TearDown disposes it, so each test starts from that state and may
 * overwrite parts of it. Most calls go through Call, which invokes a controller method by name and
 * returns rows of string dictionaries. Warranty and registration tests start StubServers.exe with
 * StartServers and end it with Stop, and diagnostics tests capture the tool's output through
 * RunDiag or a TCP port.
 */
using System;
using System.Collections.Generic;
using System.Diagnostics;
using System.IO;
using System.Linq;
using System.Net;
using System.Net.Sockets;
using System.Threading;
using Business;
using Entity;
using Microsoft.Win32;
using NUnit.Framework;
using RenvoVel;

namespace BusinessTests
{
    /// <summary>
    /// Jobs that end in the stand-ins for the Windows DLLs (stubs/native), the outside servers
    /// (StubServers.exe) and the diagnostics tool (App/ldiag/x64/cli.exe).
    /// </summary>
    [TestFixture]
    public class HostsTests
    {
        private const string APP_PATHS = @"SOFTWARE\Microsoft\Windows\CurrentVersion\App Paths\LORRILIA.exe";
        /// <summary>
        /// Header row in the /proc/net/route layout; each test appends the default route row after
        /// it.
        /// </summary>
        private const string ROUTE = "Iface\tDestination\tGateway\tFlags\tRefCnt\tUse\tMetric\tMask\n";
        /// <summary>
        /// Destination and mask 00000000 make this the default route; the route test alters only
        /// the flags field.
        /// </summary>
        private const string DEFAULT_ROUTE = "wan0\t00000000\t0102A8C0\t0003\t0\t0\t0\t00000000\n";
        /// <summary>
        /// Memory test 2.1.2 fails so RunDiag has a FAILED line to find; storage test 1.2.1 carries
        /// seconds="60", and the cancel and late-client tests pick it because they need a run still
        /// going when StopDiag is called.
        /// </summary>
        private const string DIAG = "<diag><module name=\"Memory\" token=\"memory\"><device ID=\"MEM0\" DISPLAY_NAME=\"DIMM 0\"/>"
            + "<test name=\"Quick memory test\" id=\"2.1.1\" result=\"PASSED\"/><test name=\"Pattern test\" id=\"2.1.2\" result=\"FAILED\"/></module>"
            + "<module name=\"Storage\" token=\"storage\"><device ID=\"WD-1\" DISPLAY_NAME=\"SSD 256 GB\" INDEX=\"0\"/>"
            + "<test name=\"SMART status\" id=\"1.1.1\" result=\"PASSED\"/><test name=\"Long read\" id=\"1.2.1\" result=\"PASSED\" seconds=\"60\"/></module></diag>";

        private Machine machine;

        [SetUp]
        public void SetUp()
        {
            // The serial PF0TEST1 set here must match the serial in the warranty and registration
            // data written later, or those lookups miss it.
            machine = new Machine().Wmi(
                "Win32_BIOS", "<instance><p name=\"SerialNumber\">PF0TEST1</p></instance>",
                "Win32_ComputerSystemProduct", "<instance><p name=\"Name\">MT01</p><p name=\"Version\">ThinkPad Series 5</p></instance>",
                "Win32_Battery", "<instance><p name=\"DeviceID\">BAT0</p><p name=\"Name\">Li-ion</p><p name=\"EstimatedChargeRemaining\" type=\"uint16\">80</p></instance>");
            machine.Write("route", ROUTE + DEFAULT_ROUTE).Write("diag.xml", DIAG);
            // The diagnostics tool is looked up under this Path value; the error-stream test
            // repoints it at its own scripts.
            machine.Registry(APP_PATHS, "Path", TestContext.CurrentContext.TestDirectory);
        }

        [TearDown]
        public void TearDown()
        {
            machine.Dispose();
        }

        /// <summary>
        /// Passes RenvoVel, the controller and method names and the arguments to Lib.InvokeMethod
        /// and returns its rows unchanged.
        /// </summary>
        private static List<Dictionary<string, string>> Call(string controller, string method, params object[] args)
        {
            return Lib.InvokeMethod("RenvoVel", controller, method, args);
        }

        /// <summary>
        /// Starts the outside servers on a free loopback port and points both settings at it.
        /// </summary>
        private static Process StartServers()
        {
            // Port 0 lets the system pick a free loopback port; the listener is stopped right away
            // so StubServers.exe can bind that port itself.
            TcpListener probe = new TcpListener(IPAddress.Loopback, 0);
            probe.Start();
            int port = ((IPEndPoint)probe.LocalEndpoint).Port;
            probe.Stop();
            ProcessStartInfo info = new ProcessStartInfo("mono", "\"" + Path.Combine(TestContext.CurrentContext.TestDirectory, "StubServers.exe") + "\" " + port);
            info.UseShellExecute = false;
            info.RedirectStandardOutput = true;
            Process servers = Process.Start(info);
            // Reading the first output line blocks until the servers report Listening, so no
            // request is sent before they accept connections.
            StringAssert.StartsWith("Listening", servers.StandardOutput.ReadLine());
            SettingsBusiness settings = new SettingsBusiness();
            // The {0} in each address is left for the caller to fill with the request data.
            settings.SetSettingsValue("WarrantyServerAdress", "http://127.0.0.1:" + port + "/ibapp/POIRequest.jsp?xml={0}");
            settings.SetSettingsValue("ProductRegistrationServerAdress", "http://127.0.0.1:" + port + "/registration?serial={0}");
            return servers;
        }

        private static void Stop(Process servers)
        {
            // Kill then WaitForExit lets the process fully end before Dispose and before the next
            // test starts servers again.
            servers.Kill();
            servers.WaitForExit();
            servers.Dispose();
        }

        private static string Warranty(int daysLeft)
        {
            // The end date is today plus daysLeft, so daysLeft should come back unchanged; the
            // part barcode 1ZJ123 is what the warranty test later finds stored as BatteryBarCode.
            return "<warranty><machine serial=\"PF0TEST1\"><service sdf=\"3EZ\" desc=\"3 Year Depot\" end=\"" + DateTime.Today.AddDays(daysLeft).ToString("yyyy-MM-dd")
                + "\"/><part fruCat=\"BA\" barcode=\"1ZJ123\"/></machine></warranty>";
        }

        [Test]
        public void IsConnectedToInternet_FollowsTheDefaultRoute()
        {
            Assert.AreEqual("True", Call("WMIController", "IsConnectedToInternet")[0]["IsConnectedToInternet"]);
            // Only the flags field changes from 0003 to 0002, so the flip to False shows the flags
            // alone decide the answer.
            machine.Write("route", ROUTE + DEFAULT_ROUTE.Replace("0003", "0002"));
            Assert.AreEqual("False", Call("WMIController", "IsConnectedToInternet")[0]["IsConnectedToInternet"]);
        }

        [Test]
        public void GetBatteryData_AsksASeparateClientProcess()
        {
            machine.Registry(@"SOFTWARE\Evritra\PWRMGRV\Path", "", @"C:\Program Files\PWRMGRV");
            machine.Write("battery.xml", "<batteries installPath=\"C:\\Program Files\\PWRMGRV\"><battery index=\"1\" health=\"Red\" barcode=\"1ZJ123\" name=\"45N1\" percent=\"80\" designCapacity=\"50000\" fullChargeCapacity=\"42000\" genuine=\"true\"/></batteries>");
            string config = Environment.GetEnvironmentVariable("XDG_CONFIG_HOME");
            // Environment variables are process-wide, so the old XDG_CONFIG_HOME is saved and put
            // back in finally to keep it from leaking into other tests.
            Environment.SetEnvironmentVariable("XDG_CONFIG_HOME", machine.Folder);
            try
            {
                Dictionary<string, string> battery = Call("WMIController", "GetBatteryData").Single();
                Assert.AreEqual("1ZJ123", battery["BarCodingNumber"]);
                Assert.AreEqual("DIV", battery["DIV"]);
            }
            finally
            {
                Environment.SetEnvironmentVariable("XDG_CONFIG_HOME", config);
            }
        }

        [Test]
        public void GetBatteryInfo_EnergyManagementFamily_ReadsTheVendorLibrary()
        {
            machine.Wmi("Win32_ComputerSystemProduct", "<instance><p name=\"Version\">IdeaPad Series 5</p></instance>",
                "Win32_Battery", "<instance><p name=\"DeviceID\">BAT0</p><p name=\"Name\">Li-ion</p><p name=\"EstimatedChargeRemaining\" type=\"uint16\">80</p></instance>"
                    + "<instance><p name=\"DeviceID\">BAT1</p><p name=\"Name\">Li-ion</p></instance>");
            machine.Registry(@"SOFTWARE\Evritra\Energy Management", "ENERGY_INSTALLPATH", @"C:\Program Files\Energy Management\Energy Management.exe");
            machine.Write("battery.xml", "<batteries><battery index=\"1\" health=\"Green\" genuine=\"true\"/><battery index=\"2\" health=\"Red\" genuine=\"true\"/></batteries>");
            // Index 1 in battery.xml is reported as main and index 2 as second, each with its
            // health value as Condition; the first battery's charge comes from
            // EstimatedChargeRemaining as "80 %".
            List<Dictionary<string, string>> batteries = Call("SystemController", "GetBatteryInfo");
            CollectionAssert.AreEqual(new[] { "main:Green", "second:Red" }, batteries.Select(b => b["BatteryNo"] + ":" + b["Condition"]));
            Assert.AreEqual("80 %", batteries[0]["AtualCharge"]);
            // A battery marked genuine=false reports NotEvritraEquipment instead of its health.
            machine.Write("battery.xml", "<batteries><battery index=\"1\" health=\"Green\" genuine=\"false\"/></batteries>");
            Assert.AreEqual("NotEvritraEquipment", Call("SystemController", "GetBatteryInfo")[0]["Condition"]);
        }

        [Test]
        public void GetWarrantyInfo_AsksTheServerThenTheCache_WithDaysLeftAlerts()
        {
            Process servers = StartServers();
            try
            {
                // Worked cases: 45 days gives NonCritical with WarrantyBoxExpires,45; 20 gives
                // Critical with WarrantyBoxExpires,20; 0 gives Critical with
                // WarrantyBoxExpiresToday, since anything at or under 30 days counts as critical.
                foreach (int days in new[] { 45, 20, 0 })
                {
                    machine.Write("warranty.xml", Warranty(days));
                    WarrantyInfo info = new SupportController().GetWarrantyInfo("True");
                    Assert.AreEqual(days, info.daysLeft);
                    Assert.AreEqual(days > 30 ? "NonCritical" : "Critical", info.Alert.Type);
                    Assert.AreEqual(days == 0 ? "WarrantyBoxExpiresToday" : "WarrantyBoxExpires," + days, info.Alert.Description);
                }
                Assert.AreEqual("1ZJ123", new SettingsBusiness().GetSettingsValue("BatteryBarCode"));
                Assert.AreEqual("3 Year Depot", Call("SystemController", "GetSettingsInformation").Single()["WarrantySDFDesc"]);
                // Setting servers to null after stopping keeps finally from stopping the same
                // process a second time.
                Stop(servers);
                servers = null;
                // With the servers gone, the answer can only come from what the earlier calls
                // stored, which the cached flag and the SDF description confirm.
                WarrantyInfo cached = new SupportController().GetWarrantyInfo("False");
                Assert.IsTrue(cached.cached);
                Assert.AreEqual("3 Year Depot", cached.type);
            }
            finally
            {
                if (servers != null) Stop(servers);
            }
        }

        [Test]
        public void GetWarrantyInfo_UnknownSerial_AlertsNotFound()
        {
            Process servers = StartServers();
            try
            {
                // Only the serial differs from the machine's, so the status stays OK while the
                // alert reports NotFound.
                machine.Write("warranty.xml", Warranty(100).Replace("PF0TEST1", "OTHER"));
                WarrantyInfo info = new SupportController().GetWarrantyInfo("False");
                Assert.AreEqual("OK", info.statusCode);
                Assert.AreEqual("NotFound", info.Alert.TargetPipe);
            }
            finally
            {
                Stop(servers);
            }
        }

        [Test]
        public void GetProductRegistrationInfo_Registered_GivesTheDate()
        {
            Process servers = StartServers();
            try
            {
                machine.Write("registration.xml", "<registrations><machine serial=\"PF0TEST1\" date=\"2023-04-05\"/></registrations>");
                ProductRegistrationInfo info = new SupportController().GetProductRegistrationInfo();
                // The same date appears through Util.Util.GetFormattedDate in the info and through
                // DateTime.ToString in the settings rows, so each format is checked on its own.
                Assert.AreEqual(Util.Util.GetFormattedDate(new DateTime(2023, 4, 5)), info.RegistrationDate);
                Assert.AreEqual(new DateTime(2023, 4, 5).ToString(), Call("SystemController", "GetSettingsInformation").Single()["ProductRegistrationDate"]);
                Assert.IsNull(info.Alert);
            }
            finally
            {
                Stop(servers);
            }
        }

        [Test]
        public void GetProductRegistrationInfoForced_NotRegistered_OrServerDown_Alerts()
        {
            Process servers = StartServers();
            try
            {
                machine.Write("registration.xml", "<registrations><machine serial=\"OTHER\" date=\"2023-04-05\"/></registrations>");
                Assert.AreEqual("ProductRegistrationNotRegisteredAlert", new SupportController().GetProductRegistrationInfoForced().Alert.Description);
                // Removing the registration data while the servers still run turns the
                // not-registered alert into the server-out alert.
                File.Delete(Path.Combine(machine.StubsData, "registration.xml"));
                Assert.AreEqual("ProductRegistrationServerOutAlert", new SupportController().GetProductRegistrationInfoForced().Alert.Description);
            }
            finally
            {
                Stop(servers);
            }
        }

        /// <summary>
        /// Runs the tool with the console redirected; returns what it printed once the run ended.
        /// </summary>
        private static string RunDiag(string tokens, Action<StringWriter> whileRunning)
        {
            // The original writer is kept so finally can restore Console.Out even when an assert
            // or the run fails.
            TextWriter console = Console.Out;
            StringWriter output = new StringWriter();
            // Synchronized because output is written from the run thread while whileRunning reads
            // the same writer.
            Console.SetOut(TextWriter.Synchronized(output));
            try
            {
                // Running the call on its own thread lets whileRunning act, for example call
                // StopDiag, while the diagnostics are still going.
                Thread run = new Thread(() => Call("DiagController", "RunDiag", tokens));
                run.Start();
                whileRunning(output);
                // The 30-second bound turns a hung run into a failed test instead of a stuck one.
                Assert.IsTrue(run.Join(30000));
                return output.ToString();
            }
            finally
            {
                Console.SetOut(console);
            }
        }

        [Test]
        public void RunDiag_PrintsEachTestsResult()
        {
            StringAssert.Contains("RESULT:::memory:::2.1.2:::FAILED", RunDiag("-Mmemory", output => { }));
        }

        [Test]
        public void StopDiag_CancelsTheRunningTest()
        {
            string output = RunDiag("-Mstorage -T1.2.1", running =>
            {
                // Polls up to 200 times at 100 ms, about 20 seconds, for the START::: line, so
                // StopDiag lands while test 1.2.1 is running and not before it begins.
                for (int i = 0; i < 200 && !running.ToString().Contains("START:::"); i++)
                    Thread.Sleep(100);
                Call("DiagController", "StopDiag");
            });
            StringAssert.Contains("RESULT:::storage:::1.2.1:::CANCELLED", output);
        }

        [Test]
        public void CheckupStartDiag_StreamsTheRunThenReturn()
        {
            // StartDiag answers with a port number in Result; the run's lines are read from a TCP
            // connection to it.
            int port = int.Parse(Call("CheckupController", "StartDiag", "-Mmemory -T2.1.1")[0]["Result"]);
            using (TcpClient client = new TcpClient("127.0.0.1", port))
            using (StreamReader reader = new StreamReader(client.GetStream()))
            {
                // ReadToEnd returns once the far end closes, so RETURN being last shows the stream
                // closes only after the run's results.
                string all = reader.ReadToEnd();
                StringAssert.Contains("RESULT:::memory:::2.1.1:::PASSED", all);
                StringAssert.EndsWith("RETURN", all.TrimEnd());
            }
        }

        [Test]
        public void RunDiag_AndCheckupStartDiag_ToolWritingMuchToItsErrorStream_StillEnd()
        {
            foreach (string platform in new[] { "x64", "x86" })
            {
                string cli = Path.Combine(machine.Folder, "App", "ldiag", platform, "cli.exe");
                Directory.CreateDirectory(Path.GetDirectoryName(cli));
                // Each script writes 300000 zero bytes to standard error before its result line,
                // more than a pipe buffer usually holds, so the run ends only if that stream is
                // drained while the tool runs.
                File.WriteAllText(cli, "#!/bin/sh\nhead -c 300000 /dev/zero >&2\necho FINISHED:::PASSED\n");
                // chmod +x makes the script runnable, since a file written by WriteAllText has no
                // execute bit.
                Process.Start("chmod", "+x \"" + cli + "\"").WaitForExit();
            }
            // Points App Paths at this test's folder so these scripts are found instead of the
            // tool in the test directory.
            machine.Registry(APP_PATHS, "Path", machine.Folder);
            StringAssert.Contains("FINISHED:::PASSED", RunDiag("-Mmemory", output => { }));
            int port = int.Parse(Call("CheckupController", "StartDiag", "-Mmemory")[0]["Result"]);
            // The 30-second ReceiveTimeout makes a stalled stream fail the read instead of
            // blocking; removing \r lets the expected text use \n line ends on any platform.
            using (TcpClient client = new TcpClient("127.0.0.1", port) { ReceiveTimeout = 30000 })
            using (StreamReader reader = new StreamReader(client.GetStream()))
                StringAssert.EndsWith("FINISHED:::PASSED\nRETURN", reader.ReadToEnd().Replace("\r", "").TrimEnd());
        }

        [Test]
        public void CheckupStartDiag_ClientConnectingLate_GetsTheLinesWrittenBefore()
        {
            int port = int.Parse(Call("CheckupController", "StartDiag", "-Mstorage -T1.2.1")[0]["Result"]);
            // The three-second wait means the client connects after the run has begun, yet the
            // first line read must still be START, so lines written earlier are kept for it.
            Thread.Sleep(3000);
            using (TcpClient client = new TcpClient("127.0.0.1", port) { ReceiveTimeout = 20000 })
            using (StreamReader reader = new StreamReader(client.GetStream()))
            {
                Assert.AreEqual("START:::storage:::1.2.1", reader.ReadLine());
                // Stopping here, with the connection open, lets the rest of the stream show the
                // CANCELLED result.
                Call("DiagController", "StopDiag");
                StringAssert.Contains("RESULT:::storage:::1.2.1:::CANCELLED", reader.ReadToEnd());
            }
        }
    }
}
