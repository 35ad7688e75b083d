using System;
using System.Collections.Generic;
using Microsoft.Win32;
using NUnit.Framework;
using Business;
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

        private static Dictionary<string, string> GetOnlyAlert(string category)
        {
            List<Dictionary<string, string>> alerts = Lib.InvokeMethod("RenvoVel", "AlertController", "GetAlert", new object[] { category });
            Assert.AreEqual(1, alerts.Count);
            return alerts[0];
        }

        [Test]
        public void VirusProtection_ScanningDisabled_CriticalAlert()
        {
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
            settings.SetSettingsValue("WarrantyWED", Util.Util.GetFormattedDate(DateTime.Today.AddDays(20)));
            settings.SetSettingsValue("WarrantySDFDesc", "Base");
            settings.SetSettingsValue("WarrantyWEDLastServerAcessDate", Util.Util.GetFormattedDate(DateTime.Today));

            Dictionary<string, string> alert = GetOnlyAlert("WarrantyPerformance");
            Assert.AreEqual("Critical", alert["Type"]);
            Assert.AreEqual("WarrantyBoxExpires,20", alert["Description"]);
        }
    }
}
