/*
 * Checks that the device manager business layer returns a non-empty list when WMI's
 * Win32_PnPEntity holds one device in error. Setup builds a new Machine and business object before
 * each test, and TearDown disposes that Machine afterwards.
 */
using NUnit.Framework;

using BusinessTests;
using Business;
using Business.DataAccess;
using Entity;

namespace BusinessTests
{
    [TestFixture]
    class DeviceManagerTest
    {
        DeviceManagerBusiness business;
        Machine machine;

        /// <summary>
        /// One device in error, as Device Manager shows it.
        /// </summary>
        [SetUp]
        public void Setup()
        {
            machine = new Machine().Wmi("Win32_PnPEntity", "<instance><p name=\"DeviceId\">PCI\\VEN_1</p><p name=\"Name\">Unknown device</p>" +
                "<p name=\"Description\">Unknown device</p><p name=\"Status\">Error</p></instance>");
            business = new DeviceManagerBusiness();
        }

        /// <summary>
        /// Pairs with Setup, so every test's Machine is disposed.
        /// </summary>
        [TearDown]
        public void TearDown() { machine.Dispose(); }

        [Test]
        public void GetInformation_ReturnNotNullNotEmptyInfo()
        {
            var list = business.GetInformation();
            Assert.NotNull(list);
            CollectionAssert.IsNotEmpty(list);
        }
    }
}
