/*
 * Drives an external diagnostics command-line tool whose folder is read from the registry, by
 * running it with protocol-format arguments and parsing its ":::"-delimited text output into
 * modules, tests and devices. Diagnostics run in one of two ways: StartDiag launches the tool and
 * streams each output line to a socket proxy, while RunDiag blocks until the tool exits and
 * forwards lines to the hardware-scan endpoint. The running process and the proxy are static, so
 * every instance shares one run at a time; StopDiag acts on whichever process was started last.
 * RunHardwareScan separately launches the main application's hardware scan depending on which of
 * its processes are already running.
 */
using System;
using System.Collections.Generic;
using System.Diagnostics;
using System.IO;
using System.Linq;
using System.Net;
using System.Net.NetworkInformation;
using Business.DataAccess.Interfaces;
using Entity;
using Util;
using WindowsRegistry;

namespace Business
{
    public class DiagBusiness : Business<object, IData>
    {
        /// <summary>
        /// The process most recently launched by StartCliProcess or RunDiag; StopDiag writes its
        /// cancel command to this process's standard input.
        /// </summary>
        private static Process cliProcess;
        private static string PARAMETER_LORRILIA_PROTOCOL_FORMAT = "--LORRILIA";
        private static string PARAMETER_LIST_ALL_MODULES = "-A";
        private static string PARAMETER_LIST_ALL_TESTS = "-L";
        private static string PARAMETER_LIST_ALL_DEVICES = "-D";
        /// <summary>
        /// Written to the tool's standard input to cancel a run; the trailing newline submits it as
        /// one line.
        /// </summary>
        private static string PARAMETER_CANCEL_DIAG = "a \n";
        private static string TOKEN_DISPLAY_NAME = "DISPLAY_NAME";
        private static string LORRILIA_APPLICATION_ID = "LORRILIA.exe";
        private static string LORRILIA_HW_SCAN_ARGS = "-diag HWScan";
        private static string LORRILIA_UPDATE_STATUS_ARGS = "-updatestatus";
        private static string LORRILIA_REBOOT_COUNT_ARGS = "-rebootcount";
        private static string LORRILIA_CAN_UPDATE_ARGS = "-canupdate";
        private static string LORRILIA_DIAG_PREFIX = "-diag";
        private static string LORRILIA_CULTURE_PREFIX = "-l";
        private static string LORRILIA_REG_KEY_PATH = "SOFTWARE\\Microsoft\\Windows\\CurrentVersion\\App Paths\\LORRILIA.exe";

        /// <summary>
        /// This business supplies no information or alert, so callers of the base contract get null
        /// from both overrides.
        /// </summary>
        public override object GetInformation()
        {
            return null;
        }

        public override Entity.Alert GetMainAlert(List<Entity.Alert> alerts)
        {
            return null;
        }

        /// <summary>
        /// Each non-empty output line must contain ":::" with the module token as its second field,
        /// or indexing tokens[1] throws.
        /// </summary>
        public List<DiagnosticModule> GetModules()
        {

            List<DiagnosticModule> diagModules = new List<DiagnosticModule>();

            var output = Util.Util.RunApplicationAndGetOutput(GetCLIPath(), PARAMETER_LORRILIA_PROTOCOL_FORMAT + " " + PARAMETER_LIST_ALL_MODULES);
            string[] lines = output.Split(new string[] { "\r\n" }, StringSplitOptions.None);

            foreach (string line in lines)
            {
                if (!string.IsNullOrEmpty(line))
                {
                    string[] tokens = line.Split(new string[] { ":::" }, StringSplitOptions.None);

                    DiagnosticModule dm = new DiagnosticModule();
                    dm.Token = tokens[1];
                    diagModules.Add(dm);
                }
            }

            return diagModules;
        }

        public List<DiagnosticDevice> GetDevices(string moduleToken)
        {
            List<DiagnosticDevice> devices = new List<DiagnosticDevice>();
            var output = Util.Util.RunApplicationAndGetOutput(GetCLIPath(), PARAMETER_LORRILIA_PROTOCOL_FORMAT + " -M" + moduleToken + " " + PARAMETER_LIST_ALL_DEVICES);
            // Splitting on "ID:::" makes each chunk one device record: its first line is the
            // device id and a later line holds the display name.
            string[] lines = output.Split(new string[] { "ID" + ":::" }, StringSplitOptions.None);

            foreach (string line in lines)
            {
                if (!string.IsNullOrEmpty(line))
                {
                    DiagnosticDevice device = new DiagnosticDevice();
                    device.Token = moduleToken;
                    string[] tokens = line.Split(new string[] { "\r\n" }, StringSplitOptions.RemoveEmptyEntries);

                    if (tokens != null && tokens.Length > 0)
                    {
                        // For example, the chunk "A1\r\nDISPLAY_NAME:::Disk 0\r\n" gives Id "A1"
                        // and DisplayName "Disk 0"; a record without a display-name line leaves
                        // DisplayName unset.
                        device.Id = tokens[0];
                        foreach (string token in tokens)
                        {
                            if (token.ToUpper().Contains(TOKEN_DISPLAY_NAME))
                            {
                                device.DisplayName = token.Split(new string[] { ":::" }, StringSplitOptions.RemoveEmptyEntries)[1];
                                break;
                            }
                        }
                    }

                    devices.Add(device);
                }
            }

            return devices;
        }

        public List<DiagnosticTest> GetTests(string moduleToken)
        {
            List<DiagnosticTest> tests = new List<DiagnosticTest>();
            var output = Util.Util.RunApplicationAndGetOutput(GetCLIPath(), PARAMETER_LORRILIA_PROTOCOL_FORMAT + " -M" + moduleToken + " " + PARAMETER_LIST_ALL_TESTS);
            string[] lines = output.Split(new string[] { "\r\n" }, StringSplitOptions.None);
            // Only these test ids are kept for the storage module; tests of other modules are all
            // kept.
            string[] shortStorageTests = new string[] { "1.1.1", "1.1.2", "1.1.3", "1.1.4", "1.1.5", "1.1.6" };

            foreach (var line in lines)
            {
                if (!string.IsNullOrEmpty(line))
                {
                    var tokens = line.Split(new string[] { ":::" }, StringSplitOptions.None);
                    DiagnosticTest test = new DiagnosticTest();
                    test.Name = tokens[0];
                    test.Id = tokens[1];
                    test.Token = moduleToken;
                    // The comparison is case-sensitive, so a module token such as "Storage" skips
                    // the filter and keeps all its tests.
                    if (test.Token.Equals("storage"))
                    {
                        if (shortStorageTests.Contains(test.Id))
                        {
                            tests.Add(test);
                        }
                    }
                    else
                    {
                        tests.Add(test);
                    }
                }
            }

            return tests;
        }

        /// <summary>
        /// Runs the tool once to list modules and then once more per module, so the cost grows with
        /// the module count.
        /// </summary>
        public List<DiagnosticTest> GetAllTests()
        {
            var modules = GetModules();

            List<DiagnosticTest> tests = new List<DiagnosticTest>();

            foreach (var module in modules)
            {
                tests.AddRange(GetTests(module.Token));
            }

            return tests;
        }

        [Aspect.LogAspect]
        public List<DiagnosticDevice> GetAllDevices()
        {
            var modules = GetModules();
            List<DiagnosticDevice> devices = new List<DiagnosticDevice>();

            foreach (var module in modules)
            {
                // Only modules whose token sorts after "Memory", ignoring case, are queried:
                // "storage" is included, while "Battery" and "Memory" itself are not.
                if (string.Compare(module.Token, "Memory", true) > 0)
                {
                    devices.AddRange(GetDevices(module.Token));
                }
            }

            return devices;
        }

        /// <summary>
        /// The proxy is fetched before the tool starts so CLIOutputDataReceived can forward lines
        /// at once; the returned port is where a client connects to receive them.
        /// </summary>
        public int StartDiag(string parameters)
        {
            proxy = SocketProxy.getInstance();
            StartCliProcess(parameters);
            proxy.ServerConnected += new EventHandler(proxy_ServerConnected);
            proxy.ServerStart();
            
            return proxy.GetCurrentPort();
        }

        private void StartCliProcess(string parameters)
        {
            var cliPath = GetCLIPath();

            ProcessStartInfo startInfo = new ProcessStartInfo();
            startInfo.FileName = cliPath;
            startInfo.Arguments = PARAMETER_LORRILIA_PROTOCOL_FORMAT + " " + parameters;
            startInfo.Verb = "runas";

            cliProcess = new Process();
            cliProcess.StartInfo = startInfo;

            cliProcess.StartInfo.UseShellExecute = false;
            cliProcess.StartInfo.RedirectStandardOutput = true;
            cliProcess.StartInfo.RedirectStandardInput = true;
            cliProcess.StartInfo.RedirectStandardError = true;
            // Every output line is logged and relayed to the socket proxy while the tool runs.
            cliProcess.OutputDataReceived += new DataReceivedEventHandler(CLIOutputDataReceived);

            cliProcess.Start();
            
            // Output and errors are read asynchronously so neither redirected pipe can fill and
            // stall the tool.
            cliProcess.BeginOutputReadLine();
            cliProcess.BeginErrorReadLine();
        }

        /// <summary>
        /// Unsubscribing first makes this run once per start; the handler then blocks its thread
        /// until the tool exits, sends "RETURN" to mark the end of output and disposes the proxy.
        /// </summary>
        void proxy_ServerConnected(object sender, EventArgs e)
        {
            proxy.ServerConnected -= new EventHandler(proxy_ServerConnected);
            cliProcess.WaitForExit();
            proxy.WriteLine("RETURN");
            proxy.Dispose();
        }

        /// <summary>
        /// Unlike StartDiag, this blocks the caller until the tool exits and sends output to the
        /// hardware-scan endpoint instead of the shared proxy.
        /// </summary>
        public void RunDiag(string parameters)
        {
            var cliPath = GetCLIPath();
            // The tool's path names a file, so its Parent is the folder holding cli.exe, which
            // becomes the working directory.
            DirectoryInfo parentDir = new DirectoryInfo(cliPath);
            var workingDir = parentDir.Parent.FullName;

            ProcessStartInfo startInfo = new ProcessStartInfo();
            startInfo.FileName = cliPath;
            startInfo.Arguments = PARAMETER_LORRILIA_PROTOCOL_FORMAT + " " + parameters;
            startInfo.WorkingDirectory = workingDir;

            cliProcess = new Process();
            cliProcess.StartInfo = startInfo;

            cliProcess.StartInfo.UseShellExecute = false;
            cliProcess.StartInfo.RedirectStandardOutput = true;
            cliProcess.StartInfo.RedirectStandardInput = true;
            cliProcess.StartInfo.RedirectStandardError = true;
            cliProcess.OutputDataReceived += new DataReceivedEventHandler(cliProcess_OutputDataReceived);
            cliProcess.Start();
            cliProcess.BeginOutputReadLine();
            // The error stream is drained too, so a full pipe cannot stall the tool.
            cliProcess.BeginErrorReadLine();
            cliProcess.WaitForExit();
        }

        /// <summary>
        /// Shared lock that keeps the two output handlers from logging and writing lines at the
        /// same time.
        /// </summary>
        object blocked = new object();

        protected void CLIOutputDataReceived(object sender, DataReceivedEventArgs e)
        {
            lock (blocked)
            {
                Logger.getInstance().info(e.Data);

                // Empty lines and the null that ends the stream are logged but not sent to the
                // proxy.
                if (proxy != null && !string.IsNullOrEmpty(e.Data))
                {
                    proxy.WriteLine(e.Data);
                }
            }
        }

        protected void cliProcess_OutputDataReceived(object sender, DataReceivedEventArgs e)
        {
            lock (blocked)
            {
                Logger.getInstance().info(e.Data);
                // Lines are relayed only while a hardware-scan endpoint is set; otherwise they go
                // only to the log and the console.
                IPEndPoint endpoint = SocketProxy.CURRENT_HW_SCAN_ENDPOINT;
                if (endpoint != null)
                {
                    SocketProxy.getInstance(endpoint).WriteLine(e.Data);
                }
                Console.WriteLine(e.Data);
            }
        }

        /// <summary>
        /// Needs a process from an earlier StartDiag or RunDiag; with none started, nothing is
        /// sent.
        /// </summary>
        public void StopDiag()
        {
            if (cliProcess != null && cliProcess.StandardInput != null)
            {
                cliProcess.Exited += new System.EventHandler(cliProcess_Exited);
                cliProcess.StandardInput.Write(PARAMETER_CANCEL_DIAG);
            }
        }

        /// <summary>
        /// Sends the same "RETURN" end marker as proxy_ServerConnected, through a new OutputProxy.
        /// </summary>
        public void cliProcess_Exited(object sender, EventArgs e)
        {
            OutputProxy proxy = new OutputProxy();
            Logger.getInstance().warn("RETURN");
            proxy.WriteLine("RETURN");
        }

        /// <summary>
        /// Each entry is the command line of a running instance of the application; the checks run
        /// in order, so a running "-diag" instance ends the loop before any scan is launched.
        /// </summary>
        public void RunHardwareScan()
        {
            var procBusiness = new ProcessBusiness();

            List<string> processes = procBusiness.GetRunningProcessInformation(LORRILIA_APPLICATION_ID);

            foreach (var process in processes)
            {
                if (process.Contains(LORRILIA_DIAG_PREFIX))
                {
                    break;
                }
                else if (process.Contains(LORRILIA_CULTURE_PREFIX))
                {
                    Util.Util.RunApplication(Path.Combine(GetLORRILIAPath(), LORRILIA_APPLICATION_ID), LORRILIA_HW_SCAN_ARGS, false);
                }
                else if (process.Contains(LORRILIA_UPDATE_STATUS_ARGS) ||
                        process.Contains(LORRILIA_REBOOT_COUNT_ARGS) ||
                        process.Contains(LORRILIA_CAN_UPDATE_ARGS))
                {
                    Process[] proc = null;

                    // An update or reboot-count instance is running, so the scan waits for the
                    // first process with the application's name to exit before starting.
                    proc = Process.GetProcessesByName(Path.GetFileNameWithoutExtension(LORRILIA_APPLICATION_ID));

                    if (proc != null && proc.Length > 0)
                    {
                        proc[0].WaitForExit();
                    }
                    Util.Util.RunApplication(Path.Combine(GetLORRILIAPath(), LORRILIA_APPLICATION_ID), LORRILIA_HW_SCAN_ARGS, false);
                }
            }
        }

        /// <summary>
        /// For example, with the registry path "&lt;dir&gt;" on a 64-bit system the result is
        /// "&lt;dir&gt;\App\ldiag\x64\cli.exe".
        /// </summary>
        private string GetCLIPath()
        {
            string cliPath = string.Empty;
            bool is64Bit = InitialValuesBusiness.Is64BitOperatingSystem;

            cliPath = GetLORRILIAPath();
            cliPath = Path.Combine(cliPath, "App\\ldiag\\"
                       + (is64Bit ? "x64" : "x86") + "\\cli.exe");

            return cliPath;
        }

        /// <summary>
        /// The 64-bit registry view is read first and the 32-bit view only when that value is null
        /// or empty.
        /// </summary>
        private string GetLORRILIAPath()
        {
            string lorriliaPath = string.Empty;
            lorriliaPath = RegistryClass64.GetRegKey64(RegistryClass64.HKEY_LOCAL_MACHINE, LORRILIA_REG_KEY_PATH, "Path");
            if (lorriliaPath == "" || lorriliaPath == null)
            {
                lorriliaPath = RegistryClass64.GetRegKey32(RegistryClass64.HKEY_LOCAL_MACHINE, LORRILIA_REG_KEY_PATH, "Path");
            }
            return lorriliaPath;
        }

        private static string parameters = null;
        /// <summary>
        /// Static and shared by StartDiag, proxy_ServerConnected and CLIOutputDataReceived, so all
        /// instances forward to the same proxy.
        /// </summary>
        private static SocketProxy proxy = null;
    }
}
