using System.Collections.Generic;
using Business;
using Entity;
using NUnit.Framework;

namespace BusinessTests {
    [TestFixture]
    class FirewallTests {
        private FirewallBusiness business;

        [SetUp]
        protected void Setup() {
            business = new FirewallBusiness();
        }

        [Test]
        public void FirewallEnabled_ReturnsNoAlert() {
            List<FirewallInfo> result = business.GetInformation();
            Assert.IsNotNull(result);
            Assert.IsTrue(result.Count > 0);

            // The check passes if at least one entry matches, and other entries may be in any
            // state.
            bool found = false;
            foreach (FirewallInfo firewallInfo in result) {
                // Enabled is compared as the exact lowercase string "true", so values such as
                // "True" or "1" would not count.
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

            // This test and the one above each need a matching entry, so both pass only when the
            // machine reports at least one enabled and one disabled firewall.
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
                // All three conditions must hold on the same entry, and the product name must
                // match exactly, including case.
                if (firewallInfo.ProductName == "Windows Firewall" && firewallInfo.FireWallInstalled == "true" && firewallInfo.Native == "true") {
                    found = true;
                }
            }
            Assert.IsTrue(found);
        }
    }
}
