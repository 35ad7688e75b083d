/*
 * Tests the antivirus business against a stubbed WMI store written through Machine and against
 * mocked antivirus data. Setup writes a single SecurityCenter2 product before each test and
 * TearDown disposes the machine, so a stub rewritten inside one test does not carry over to the
 * next. The second test checks that when two products are reported, the first one, enabled but
 * outdated, is the one returned at index 0.
 */
using Business;
using Business.DataAccess.Interfaces;
using Entity;
using Moq;
using NUnit.Framework;
using System.Collections.Generic;
using System.Management;

namespace BusinessTests
{
    /// <summary>
    /// Reads the antivirus status of the machine, here one product reported by SecurityCenter2.
    /// </summary>
    public class AntivirusTests
    {
        AntiVirusBusiness business;
        Machine machine;

        [SetUp]
        public void Setup()
        {
            // Write returns the machine itself, so one statement writes the stub and keeps the
            // instance for TearDown.
            machine = new Machine().Write("wmi.xml", "<wmi><namespace name=\"root\\SecurityCenter2\"><class name=\"AntivirusProduct\"><instance>" +
                "<p name=\"displayName\">Antivirus</p><p name=\"productState\" type=\"uint32\">397312</p></instance></class></namespace></wmi>");
            business = new AntiVirusBusiness();
        }

        [TearDown]
        public void TearDown() { machine.Dispose(); }
        
        [Test]
        public void GetInformation_ReturnNotNullNotEmptyInfo()
        {
            List<AntiVirus> list = business.GetInformation();

            Assert.NotNull(list);
            CollectionAssert.IsNotEmpty(list);
        }

        /// <summary>
        /// An enabled but outdated product is kept over a later one that is disabled or not installed.
        /// </summary>
        [Test]
        public void GetInformation_EnabledOutdatedFirst_KeptOverALaterWorseProduct()
        {
            // Replaces the setup stub with two instances, and their order matters: the product
            // expected to win is listed first.
            machine.Write("wmi.xml", "<wmi><namespace name=\"root\\SecurityCenter2\"><class name=\"AntivirusProduct\">" +
                "<instance><p name=\"displayName\">First</p><p name=\"productState\" type=\"uint32\">266256</p></instance>" +
                "<instance><p name=\"displayName\">Second</p><p name=\"productState\" type=\"uint32\">262144</p></instance></class></namespace></wmi>");
            var mock = new Mock<IAntivirusData>();
            mock.Setup(d => d.GetAntivirusData()).Returns(new List<AntiVirus> {
                new AntiVirus { ProductName = "First", AntivirusInstalled = "true", ScanningStatusEnabled = "true", UpToDateStatus = "false" },
                new AntiVirus { ProductName = "Second", AntivirusInstalled = "false", ScanningStatusEnabled = "false", UpToDateStatus = "false" } });

            // The same expectation must hold for a default-constructed business, run while the
            // stub above is in place, and for one built on the mock.
            foreach (AntiVirusBusiness source in new[] { new AntiVirusBusiness(), new AntiVirusBusiness(mock.Object) })
            {
                AntiVirus chosen = source.GetInformation()[0];
                // One joined string checks the name, alert type and alert description together, so
                // a difference in any of them fails.
                Assert.AreEqual("First NonCritical VirusAlertOutOfDate", chosen.ProductName + " " + chosen.Alert.Type + " " + chosen.Alert.Description);
            }
        }
    }
}
