using System;
using System.IO;
using System.Management;
using Business;
using Entity;
using NUnit.Framework;
using PerformanceMonitor;

namespace BusinessTests
{
    /// <summary>
    /// The start-up chores, memory alert, status file, share jobs and Windows-tool actions.
    /// </summary>
    [TestFixture]
    public class ActionsTests
    {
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
                File.Delete(Path.Combine(machine.LocalStore, "alerts.xml"));
                new StatusBusiness(true).SetStatusValue(new StatusInfo { Id = "warrantyScreen", Status = AlertType.CRITICAL });
                Actions actions = new Actions();

                actions.checkIfAppDataFilesExist();
                actions.checkIfFirstTime();
                actions.UpdateStatus();

                FileAssert.Exists(Path.Combine(machine.LocalStore, "alerts.xml"));
                Assert.AreEqual("plaRunning", new Alerts().RunAlert("LORRILIA Memory")[0]["Current Status"]);
                Assert.AreEqual(AlertType.CRITICAL, new StatusBusiness().GetStatusValue("warrantyScreen").Status);
            }
        }

        [Test]
        public void CreateAlertMemory_CommitsAndStartsTheMemorySet()
        {
            using (new Machine())
            {
                var created = Actions.CreateAlertMemory()[0];

                Assert.AreEqual("true", created["Create"]);
                Assert.AreEqual("plaRunning", new Alerts().RunAlert("LORRILIA Memory")[0]["Current Status"]);
            }
        }

        [Test]
        public void CreateSimpleTapXML_SetsEveryScreenToNone()
        {
            using (new Machine())
            {
                new StatusBusiness().SetStatusValue(new StatusInfo { Id = "warrantyScreen", Status = AlertType.CRITICAL });

                SimpleTapBusiness.CreateSimpleTapXML();

                Assert.IsTrue(new StatusBusiness().GetInformation().TrueForAll(s => s.Status == AlertType.NONE));
            }
        }

        [Test]
        public void Shares_FoldersWithoutPrintDollarThenPrinters()
        {
            using (new Machine().Wmi("Win32_Share", Shares))
            {
                var folders = PrinterFolderSharedBusiness.GetFoldersShared();
                var printers = PrinterFolderSharedBusiness.GetPrintersShared();

                Assert.AreEqual(1, folders.Count);
                Assert.AreEqual("C:\\Docs", folders[0]["Path"]);
                Assert.AreEqual("SharedPrinter", printers[0]["Type"]);
                Assert.AreEqual(new[] { "Docs", "HP" }, new FileAndPrintersBusiness().GetInformation().ConvertAll(s => s.Name));
            }
        }

        [Test]
        public void RemoveShare_DeletesTheShareAndRejectsAnUnknownOne()
        {
            using (new Machine().Wmi("Win32_Share", Shares))
            {
                Assert.AreEqual("0", PrinterFolderSharedBusiness.RemoveShare("Docs")[0]["ReturnValue"]);

                Assert.IsEmpty(PrinterFolderSharedBusiness.GetFoldersShared());
                Assert.Throws<ManagementException>(() => PrinterFolderSharedBusiness.RemoveShare("Docs"));
            }
        }

        [Test]
        public void WindowsTools_ThrowWhenTheToolIsAbsent()
        {
            Assert.Catch(() => Actions.ShowTM());
            Assert.Catch(() => Actions.RunDeviceManeger());
            Assert.Catch(() => Actions.RunDiag("HWScan"));
            Assert.Catch(() => Actions.ShowProperties("/tmp"));
            Assert.Catch(() => PrinterFolderSharedBusiness.PropertiesPrint("\\\\PC\\HP"));
        }
    }
}
