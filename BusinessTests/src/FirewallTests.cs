/*
 * Tests FirewallBusiness.GetInformation against firewall state written into the registry before
 * each test. Setup sets EnableFirewall in the standard and public profiles, choosing off or on
 * from the running test's name, then builds the business object; TearDown deletes the policy key
 * tree and disposes the Machine. Three tests look for one returned entry whose string flags and
 * Alert match the expected state. The last test writes a Security Center description that makes
 * the query fail, and expects a single entry that carries the error text.
 */
using System.Collections.Generic;
using Business;
using Entity;
using Microsoft.Win32;
using NUnit.Framework;

namespace BusinessTests {
    [TestFixture]
    class FirewallTests {
        private FirewallBusiness business;
        private Machine machine;
        /// <summary>
        /// Parent key of the per-profile firewall settings under HKEY_LOCAL_MACHINE; TearDown
        /// deletes this key with all its subkeys.
        /// </summary>
        private const string Policy = @"SYSTEM\CurrentControlSet\services\SharedAccess\Parameters\FirewallPolicy";

        /// <summary>
        /// Only the Windows Firewall, with no other product; GetInformation reports one firewall,
        /// so the machine has it switched off for the NotEnabled test and on for the others.
        /// </summary>
        [SetUp]
        protected void Setup() {
            machine = new Machine();
            // Chosen by the test's name, so for FirewallNotEnabled_ReturnsAlert the value is 0 and
            // for every other test in this fixture it is 1.
            int on = TestContext.CurrentContext.Test.Name.Contains("NotEnabled") ? 0 : 1;
            foreach (string profile in new[] { "StandardProfile", "PublicProfile" })
                Registry.LocalMachine.CreateSubKey(Policy + "\\" + profile).SetValue("EnableFirewall", on);
            business = new FirewallBusiness();
        }

        [TearDown]
        protected void TearDown() {
            // Removes both profile subkeys that Setup created, so the next test's Setup starts
            // from an absent key.
            Registry.LocalMachine.DeleteSubKeyTree(Policy);
            machine.Dispose();
        }

        [Test]
        public void FirewallEnabled_ReturnsNoAlert() {
            List<FirewallInfo> result = business.GetInformation();
            Assert.IsNotNull(result);
            Assert.IsTrue(result.Count > 0);

            bool found = false;
            foreach (FirewallInfo firewallInfo in result) {
                // Enabled is compared as the lowercase text "true", not a bool, so "True" would
                // not match.
                if (firewallInfo.Enabled == "true" && firewallInfo.Alert == null) {
                    found = true;
                }
            }
            Assert.IsTrue(found);
        }

        [Test]
        public void FirewallNotEnabled_ReturnsAlert() {
            List<FirewallInfo> result = business.GetInformation();
            Assert.IsNotNull(result);
            Assert.IsTrue(result.Count > 0);

            // Setup switches the firewall off for this test only, as one machine reports one
            // firewall.
            bool found = false;
            foreach (FirewallInfo firewallInfo in result) {
                if (firewallInfo.Enabled == "false" && firewallInfo.Alert != null) {
                    found = true;
                }
            }
            Assert.IsTrue(found);
        }

        [Test]
        public void WindowsFirewallInstalled() {
            List<FirewallInfo> result = business.GetInformation();
            Assert.IsNotNull(result);
            Assert.IsTrue(result.Count > 0);

            bool found = false;
            foreach (FirewallInfo firewallInfo in result) {
                // All three conditions must hold on the same entry, and the flags again compare as
                // lowercase strings.
                if (firewallInfo.ProductName == "Windows Firewall" && firewallInfo.FireWallInstalled == "true" && firewallInfo.Native == "true") {
                    found = true;
                }
            }
            Assert.IsTrue(found);
        }

        [Test]
        public void SecurityCenterQueryFails_ReportsTheError() {
            // A product whose state has a type WMI does not know makes the query fail.
            machine.Write("wmi.xml", "<wmi><namespace name=\"root\\SecurityCenter2\"><class name=\"FirewallProduct\"><instance>" +
                "<p name=\"displayName\">Norton</p><p name=\"productState\" type=\"int\">266256</p></instance></class></namespace></wmi>");
            List<FirewallInfo> result = business.GetInformation();
            // A failed query still yields one entry rather than an empty list or an exception.
            Assert.AreEqual(1, result.Count);
            // The error text is expected in ERRO and to name the property that caused the failure.
            StringAssert.Contains("productState", result[0].ERRO);
            Assert.IsNull(result[0].Alert);
        }
    }
}
