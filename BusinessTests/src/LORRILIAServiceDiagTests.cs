/*
 * Runs LORRILIAServiceDiag.exe under mono as a child process with redirected standard streams,
 * writes commands to its standard input and checks the lines it writes back. StartServer launches
 * the process, and ReadUntil skips output until a line with a given prefix. Each test starts its
 * own server, sends a WMI command, and then sends EXIT or kills the process in a finally block, so
 * no server outlives its test. Answers are tagged lines such as START:::, RESULT:::, FINISHED:::
 * and ERRO:::, and the answer to a command ends with a RETURN line.
 */
using NUnit.Framework;
using System;
using System.Collections.Generic;
using System.Diagnostics;
using System.IO;
using System.Text;
using System.Threading;

namespace BusinessTests
{
    /// <summary>
    /// Starts LORRILIAServiceDiag in server mode as the README does and types commands into it.
    /// </summary>
    [TestFixture]
    public class LORRILIAServiceDiagTests
    {
        public static Process StartServer()
        {
            // The executable path is quoted so that a test directory containing spaces still
            // reaches mono as one argument.
            ProcessStartInfo info = new ProcessStartInfo("mono", "\"" + Path.Combine(TestContext.CurrentContext.TestDirectory, "LORRILIAServiceDiag.exe") + "\"");
            // Redirecting the standard streams requires UseShellExecute to be false; with it true,
            // Process.Start refuses the redirection.
            info.UseShellExecute = false;
            info.RedirectStandardInput = true;
            info.RedirectStandardOutput = true;
            info.RedirectStandardError = true;
            // MONO_IOMAP=all asks Mono to map Windows-style paths (backslashes, letter case) onto
            // the file system.
            info.EnvironmentVariables["MONO_IOMAP"] = "all";
            return Process.Start(info);
        }

        /// <summary>
        /// Reads and discards lines until one starts with the prefix. It returns null if the stream
        /// ends first, and the callers' assertions then fail on that null.
        /// </summary>
        public static string ReadUntil(TextReader output, string prefix)
        {
            string line;
            while ((line = output.ReadLine()) != null)
                if (line.StartsWith(prefix))
                    return line;
            return null;
        }

        /// <summary>
        /// ReadLine blocks while the server is silent, so the 60-second timeout keeps a hung server
        /// from stalling the run.
        /// </summary>
        [Test, Timeout(60000)]
        public void UnknownClass_PrintsError_AndExitEndsBothProcesses()
        {
            using (Process server = StartServer())
            {
                server.StandardInput.WriteLine("WMI NoSuchController Run");
                // Here the error is read from standard error, where the line carries the class
                // name as plain text.
                StringAssert.Contains("NoSuchController", ReadUntil(server.StandardError, "ERRO:::"));

                server.StandardInput.WriteLine("EXIT");
                Assert.IsTrue(server.WaitForExit(20000));
                // After EXIT, no process named LORRILIAServiceDiag may remain, besides the server
                // itself having ended.
                Assert.IsEmpty(Process.GetProcessesByName("LORRILIAServiceDiag"));
            }
        }

        [Test, Timeout(60000)]
        public void RunDiag_EachLineOnceOnStandardOutput_ThenReturn()
        {
            // The diag.xml describes one memory module whose test 1.1.1 passes. The App Paths
            // value points LORRILIA.exe's install path at the test directory.
            using (Machine machine = new Machine().Write("diag.xml", "<diag><module name=\"Memory\" token=\"memory\"><test name=\"Quick\" id=\"1.1.1\" result=\"PASSED\"/></module></diag>")
                .Registry(@"SOFTWARE\Microsoft\Windows\CurrentVersion\App Paths\LORRILIA.exe", "Path", TestContext.CurrentContext.TestDirectory))
            using (Process server = StartServer())
            {
                // Both switches are quoted as one argument: -M names the module token and -T the
                // test id, matching "memory" and "1.1.1" in diag.xml.
                server.StandardInput.WriteLine("WMI DiagController RunDiag \"-Mmemory -T1.1.1\"");
                List<string> lines = new List<string>();
                string line;
                // Collection stops at RETURN, which ends the answer and is not kept, or at end of
                // stream.
                while ((line = server.StandardOutput.ReadLine()) != null && line != "RETURN")
                    lines.Add(line);

                // Each progress line must appear exactly once, and in this order.
                CollectionAssert.AreEqual(new[] { "START:::memory:::1.1.1", "RESULT:::memory:::1.1.1:::PASSED", "FINISHED:::PASSED" }, lines);
                server.StandardInput.WriteLine("EXIT");
                Assert.IsTrue(server.WaitForExit(20000));
            }
        }

        [Test, Timeout(60000)]
        public void FailedCommand_AnswersErrorThenReturn_AndEndOfInputRelaysNothingMore()
        {
            using (Process server = StartServer())
                try
                {
                    server.StandardInput.WriteLine("WMI NoSuchController Run");
                    // Closing standard input ends the command stream right after one command, so
                    // nothing else can prompt further output.
                    server.StandardInput.Close();
                    string error = server.StandardOutput.ReadLine();
                    StringAssert.StartsWith("ERRO:::", error);
                    // Substring(7) drops the seven characters of "ERRO:::". The rest of the line
                    // is Base64 of the UTF-8 message.
                    StringAssert.Contains("NoSuchController", Encoding.UTF8.GetString(Convert.FromBase64String(error.Substring(7))));
                    Assert.AreEqual("RETURN", server.StandardOutput.ReadLine());
                    // Wait returns false when no further line arrives within 3 seconds, meaning
                    // nothing more is relayed after RETURN.
                    Assert.IsFalse(server.StandardOutput.ReadLineAsync().Wait(3000));
                }
                finally
                {
                    server.Kill();
                }
        }

        // The battery job relays through a client program missing from the install folder: that
        // relay is closed before any client connected, and the client running the job answers on.
        [Test, Timeout(60000)]
        public void BatteryJobWithoutItsClientProgram_NextCommandIsAnswered()
        {
            using (Machine machine = new Machine().Wmi("Win32_ComputerSystemProduct", "<instance><p name=\"Version\">ThinkPad Series 5</p></instance>"))
            using (Process server = StartServer())
                try
                {
                    // The install path is set to the machine's own folder, which holds no client
                    // program, after the server has started.
                    machine.Registry(@"SOFTWARE\Microsoft\Windows\CurrentVersion\App Paths\LORRILIA.exe", "Path", machine.Folder);
                    server.StandardInput.WriteLine("WMI WMIController GetBatteryData");
                    StringAssert.StartsWith("ERRO:::", ReadUntil(server.StandardOutput, "ERRO:::"));
                    // A one-second pause after the failed battery job, before the next command is
                    // typed.
                    Thread.Sleep(1000);
                    server.StandardInput.WriteLine("WMI NoSuchController Run");
                    // The follow-up command still gets its own ERRO answer.
                    StringAssert.StartsWith("ERRO:::", ReadUntil(server.StandardOutput, "ERRO:::"));
                }
                finally
                {
                    server.Kill();
                }
        }
    }
}
