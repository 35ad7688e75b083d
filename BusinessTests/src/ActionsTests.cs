/*
 * Drives the Actions start-up chores and several WMIController and SystemController jobs on a
 * Machine created for each test and disposed by its using block. Controller jobs are reached
 * through Lib.InvokeMethod by controller and method name, and their effects are checked through
 * the status store, the memory set's alert query and the returned rows. The share tests feed one
 * fixed set of four Win32_Share instances and check how folders and printers are split.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using Business;
using Entity;
using NUnit.Framework;
using PerformanceMonitor;
using RenvoVel;

namespace BusinessTests
{
    /// <summary>
    /// The start-up chores, memory alert, status file, share jobs and Windows-tool actions.
    /// </summary>
    [TestFixture]
    public class ActionsTests
    {
        /// <summary>
        /// Four shares: a plain folder, Print$, C$ with its own Type value, and a printer of Type
        /// 1. The tests expect Docs alone as a shared folder and Docs plus HP from
        /// GetFileAndPrinterInfo, so Print$ and C$ are left out of both.
        /// </summary>
        private const string Shares =
            "<instance><p name=\"Name\">Docs</p><p name=\"Path\">C:\\Docs</p><p name=\"Description\">team</p><p name=\"Type\" type=\"uint32\">0</p></instance>" +
            "<instance><p name=\"Name\">Print$</p><p name=\"Path\">C:\\drivers</p><p name=\"Type\" type=\"uint32\">0</p></instance>" +
            "<instance><p name=\"Name\">C$</p><p name=\"Path\">C:\\</p><p name=\"Type\" type=\"uint32\">2147483648</p></instance>" +
            "<instance><p name=\"Name\">HP</p><p name=\"Path\">HP LaserJet,LocalsplOnly</p><p name=\"Type\" type=\"uint32\">1</p></instance>";

        [Test]
        public void InitialData_RestoresFilesCreatesMemorySetAndSavesNewStatuses()
        {
            using (Machine machine = new Machine())
            {
                // Deleting alerts.xml first lets the test show that checkIfAppDataFilesExist
                // brings it back.
                File.Delete(Path.Combine(machine.LocalStore, "alerts.xml"));
                // Saved before Actions runs, so UpdateStatus must keep an existing CRITICAL status
                // and only add the statuses that are new.
                new StatusBusiness(true).SetStatusValue(new StatusInfo { Id = "warrantyScreen", Status = AlertType.CRITICAL });
                Actions actions = new Actions();

                actions.checkIfAppDataFilesExist();
                actions.checkIfFirstTime();
                actions.UpdateStatus();

                FileAssert.Exists(Path.Combine(machine.LocalStore, "alerts.xml"));
                // The memory set must be running after the first-run step, as the Current Status
                // column of its alert shows.
                Assert.AreEqual("plaRunning", new Alerts().RunAlert("LORRILIA Memory")[0]["Current Status"]);
                Assert.AreEqual(AlertType.CRITICAL, new StatusBusiness().GetStatusValue("warrantyScreen").Status);
            }
        }

        private static List<Dictionary<string, string>> Call(string controller, string method, params object[] args)
        {
            return Lib.InvokeMethod("RenvoVel", controller, method, args);
        }

        [Test]
        public void CreateAlertMemory_CommitsAndStartsTheMemorySet()
        {
            using (new Machine())
            {
                var created = Call("WMIController", "CreateAlertMemory")[0];

                Assert.AreEqual("true", created["Create"]);
                Assert.AreEqual("plaRunning", new Alerts().RunAlert("LORRILIA Memory")[0]["Current Status"]);
            }
        }

        [Test]
        public void TestStatusThenCreateSimpleTapXML_SetsWarrantyCriticalThenEveryScreenToNone()
        {
            // Both reset jobs are checked the same way: TestStatus first forces warrantyScreen to
            // CRITICAL, so the reset that follows has something to clear.
            using (new Machine())
                foreach (string create in new[] { "CreateEmptyXMLStatus", "CreateSimpleTapXML" })
                {
                    Call("WMIController", "TestStatus");
                    Assert.AreEqual(AlertType.CRITICAL, new StatusBusiness().GetStatusValue("warrantyScreen").Status);

                    Call("WMIController", create);

                    // TrueForAll is also true for an empty list, so this holds even when
                    // GetInformation returns no statuses.
                    Assert.IsTrue(new StatusBusiness().GetInformation().TrueForAll(s => s.Status == AlertType.NONE));
                }
        }

        [Test]
        public void Shares_FoldersWithoutPrintDollarThenPrinters()
        {
            using (new Machine().Wmi("Win32_Share", Shares))
            {
                var folders = Call("WMIController", "GetFoldersShared");
                var printers = Call("WMIController", "GetPrintersShared");

                Assert.AreEqual(1, folders.Count);
                Assert.AreEqual("C:\\Docs", folders[0]["Path"]);
                Assert.AreEqual("SharedPrinter", printers[0]["Type"]);
                // Print$ and C$ are missing from the combined list, and the folder comes before
                // the printer.
                Assert.AreEqual(new[] { "Docs", "HP" }, Call("SystemController", "GetFileAndPrinterInfo").Select(s => s["Name"]));
            }
        }

        [Test]
        public void RemoveShare_DeletesTheShareAndRejectsAnUnknownOne()
        {
            using (new Machine().Wmi("Win32_Share", Shares))
            {
                Assert.AreEqual("0", Call("WMIController", "RemoveShared", "Docs")[0]["ReturnValue"]);

                Assert.IsEmpty(Call("WMIController", "GetFoldersShared"));
                // A second removal of the same name finds nothing and reports it through an ERRO
                // field beginning with Not found.
                StringAssert.StartsWith("Not found", Call("WMIController", "RemoveShared", "Docs")[0]["ERRO"]);
            }
        }
    }
}
