/*
 * Checks alert categories through AlertController.GetAlert, reached by name through
 * Lib.InvokeMethod, each test on a new Machine that TearDown disposes, and the alert file round
 * trip through AlertFileWriter. The virus test seeds one AntivirusProduct instance and the
 * warranty test seeds the cached warranty settings, so each alert depends only on what the test
 * wrote.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using Microsoft.Win32;
using NUnit.Framework;
using Business;
using Business.Alert;
using RenvoVel;

namespace BusinessTests
{
    /// <summary>
    /// AlertController.GetAlert, called as the command relay calls it, on a machine made for each
    /// test.
    /// </summary>
    [TestFixture]
    public class AlertTests
    {
        private Machine machine;

        [SetUp]
        public void SetUp()
        {
            machine = new Machine();
        }

        [TearDown]
        public void TearDown()
        {
            machine.Dispose();
        }

        /// <summary>
        /// Fails the test unless the category yields exactly one alert, then returns that alert.
        /// </summary>
        private static Dictionary<string, string> GetOnlyAlert(string category)
        {
            List<Dictionary<string, string>> alerts = Lib.InvokeMethod("RenvoVel", "AlertController", "GetAlert", new object[] { category });
            Assert.AreEqual(1, alerts.Count);
            return alerts[0];
        }

        [Test]
        public void VirusProtection_ScanningDisabled_CriticalAlert()
        {
            // The antivirus comes from a hand-written wmi.xml with one AntivirusProduct instance
            // in root\SecurityCenter2; its productState is typed uint32.
            machine.Write("wmi.xml", "<wmi><namespace name=\"root\\SecurityCenter2\"><class name=\"AntivirusProduct\"><instance>"
                + "<p name=\"displayName\">Scanner</p><p name=\"productState\" type=\"uint32\">262144</p></instance></class></namespace></wmi>");

            Dictionary<string, string> alert = GetOnlyAlert("VirusProtectionPerformance");
            Assert.AreEqual("Critical", alert["Type"]);
            Assert.AreEqual("VirusAlertDisabled", alert["Description"]);
        }

        [Test]
        public void Warranty_CachedEndIn20Days_CriticalAlert()
        {
            SettingsBusiness settings = new SettingsBusiness();
            // An end date 20 days ahead with the last server access today, so the cached date is
            // used; the description carries the day count after a comma.
            settings.SetSettingsValue("WarrantyWED", Util.Util.GetFormattedDate(DateTime.Today.AddDays(20)));
            settings.SetSettingsValue("WarrantySDFDesc", "Base");
            settings.SetSettingsValue("WarrantyWEDLastServerAcessDate", Util.Util.GetFormattedDate(DateTime.Today));

            Dictionary<string, string> alert = GetOnlyAlert("WarrantyPerformance");
            Assert.AreEqual("Critical", alert["Type"]);
            Assert.AreEqual("WarrantyBoxExpires,20", alert["Description"]);
        }

        [Test]
        public void AlertFile_WrittenTwiceThenReadBack()
        {
            Entity.Alert alert = new Entity.Alert { Id = "MemoryPerfomance", Category = "MemoryPerformance", Title = "AlertMemoryTitle",
                Description = "AlertMemory5x", Type = "NonCritical", Module = "memoryScreen", Menu = "system", ImgToken = "memoryAlert", Visible = true, RemindMeType = -1 };
            // The first write includes a null entry and the second write replaces the file, so
            // exactly one alert must come back, or Single fails.
            AlertFileWriter.CreateAlertFile(new List<Entity.Alert> { alert, null });
            AlertFileWriter.CreateAlertFile(new List<Entity.Alert> { alert });

            Entity.Alert read = AlertFileWriter.GetAlertList().Single();
            // Ignored was never set and reads back False; every other field must survive the write
            // and the read unchanged.
            Assert.AreEqual("MemoryPerfomance MemoryPerformance AlertMemoryTitle AlertMemory5x NonCritical memoryScreen system memoryAlert False True -1",
                string.Join(" ", read.Id, read.Category, read.Title, read.Description, read.Type, read.Module, read.Menu, read.ImgToken, read.Ignored, read.Visible, read.RemindMeType));
            Assert.AreEqual("AlertMemory5x", AlertFileWriter.GetAlert("MemoryPerfomance").Description);
        }
    }
}
