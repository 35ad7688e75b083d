using NUnit.Framework;
using System.Diagnostics;
using System.IO;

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
            ProcessStartInfo info = new ProcessStartInfo("mono", "\"" + Path.Combine(TestContext.CurrentContext.TestDirectory, "LORRILIAServiceDiag.exe") + "\"");
            info.UseShellExecute = false;
            info.RedirectStandardInput = true;
            info.RedirectStandardOutput = true;
            info.EnvironmentVariables["MONO_IOMAP"] = "all";
            return Process.Start(info);
        }

        public static string ReadUntil(Process server, string prefix)
        {
            string line;
            while ((line = server.StandardOutput.ReadLine()) != null)
                if (line.StartsWith(prefix))
                    return line;
            return null;
        }

        [Test, Timeout(60000)]
        public void UnknownClass_PrintsError_AndExitEndsBothProcesses()
        {
            using (Process server = StartServer())
            {
                server.StandardInput.WriteLine("WMI NoSuchController Run");
                StringAssert.Contains("NoSuchController", ReadUntil(server, "ERRO:::"));

                server.StandardInput.WriteLine("EXIT");
                Assert.IsTrue(server.WaitForExit(20000));
                Assert.IsEmpty(Process.GetProcessesByName("LORRILIAServiceDiag"));
            }
        }
    }
}
