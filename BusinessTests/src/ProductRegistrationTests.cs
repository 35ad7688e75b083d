/*
 * Tests how ProductRegistrationBusiness.GetInformation chooses a registration alert. The mocked
 * IProductRegistrationData answers for the serial from InitialValuesBusiness.GetSerialNumber. A
 * stored date gives no alert, and an empty date with no internet connection gives the
 * not-connected alert. With a connection, a 503 from the online register check gives the
 * server-out alert and a 404 gives the not-registered alert. Tests that touch the persisted
 * "ProductRegistrationDate" setting read it first and write it back through SettingsBusiness right
 * after GetInformation, before any assertion.
 */
using NUnit.Framework;
using Business;
using System.Net;
using Moq;
using Business.DataAccess.Interfaces;

namespace BusinessTests
{
    [TestFixture]
    public class ProductRegistrationTests
    {
        ProductRegistrationBusiness business;
        Machine machine;

        /// <summary>
        /// An online machine with a serial number and the shipped settings, whose registration
        /// server address is empty.
        /// </summary>
        [SetUp]
        public void Setup()
        {
            machine = new Machine().Write("route", "net0 00000000 0101A8C0 0003\n")
                .Wmi("Win32_BIOS", "<instance><p name=\"SerialNumber\">PF0TEST1</p></instance>");
            // Built without a data object, so the first two tests go through the default data path
            // rather than a mock.
            business = new ProductRegistrationBusiness();
        }

        [TearDown]
        public void TearDown() { machine.Dispose(); }

        [Test]
        public void GetInformation_ReturnsNotNullInformation()
        {
            var information = business.GetInformation();
            Assert.IsNotNull(information);
        }

        [Test]
        public void GetInformation_ReturnsConsistentData()
        {
            var information = business.GetInformation();
            Assert.IsNotNull(information);
            Assert.IsNotNull(information.RegistrationDate);
        }

        [Test]
        public void GetInformation_ProductRegistered_ReturnsNoAlert()
        {
            var settingsBusiness = new SettingsBusiness();
            var statusValue = settingsBusiness.GetSettingsValue("ProductRegistrationDate");

            var mock = new Mock<IProductRegistrationData>();
            // Moq matches the argument by value, so the date is returned only when GetInformation
            // asks with this same serial; any other argument gets null.
            mock.Setup(d => d.GetMachineRegistrationDate(InitialValuesBusiness.GetSerialNumber())).Returns("2012-02-16");


            var productStatus = new ProductRegistrationBusiness(mock.Object);
            var information = productStatus.GetInformation();
            // Restoring before the assertions keeps the setting intact even when an assertion
            // fails, since a failed assertion throws and ends the test. It puts back the value
            // read above, whatever GetInformation left there.
            settingsBusiness.SetSettingsValue("ProductRegistrationDate",statusValue);

           
            Assert.IsNotNull(information);
            Assert.IsNull(information.Alert);
        }

        [Test]
        public void GetInformation_ProductNotRegisteredNoInternetConnection_ReturnsNotConnectedYellowAlert()
        {
            var settingsBusiness = new SettingsBusiness();
            var statusValue = settingsBusiness.GetSettingsValue("ProductRegistrationDate");
            // Clearing the stored date starts the test from an unregistered state, so the outcome
            // rests on the mocked answers.
            settingsBusiness.SetSettingsValue("ProductRegistrationDate", "");

            var mock = new Mock<IProductRegistrationData>();
            mock.Setup(d => d.GetMachineRegistrationDate(InitialValuesBusiness.GetSerialNumber())).Returns("");
            // With no connection the business must stop at the not-connected alert and not report
            // a server or registration result.
            mock.Setup(d => d.IsConnectedToInternet()).Returns(false);

            var productStatus = new ProductRegistrationBusiness(mock.Object);
            var information = productStatus.GetInformation();
            settingsBusiness.SetSettingsValue("ProductRegistrationDate", statusValue);

            Assert.IsNotNull(information);
            Assert.IsNotNull(information.Alert);
            Assert.AreEqual("NonCritical",information.Alert.Type);
            Assert.AreEqual("ProductRegistrationNotConnectedAlert",information.Alert.Description);
        }

        [Test]
        public void GetInformation_ProductNotRegisteredServerUnavailable_ReturnsServerUnavailableYellowAlert()
        {
            var settingsBusiness = new SettingsBusiness();
            var statusValue = settingsBusiness.GetSettingsValue("ProductRegistrationDate");
            settingsBusiness.SetSettingsValue("ProductRegistrationDate", "");

            var mock = new Mock<IProductRegistrationData>();
            var serialNumber = InitialValuesBusiness.GetSerialNumber();
            mock.Setup(d => d.GetMachineRegistrationDate(serialNumber)).Returns("");
            mock.Setup(d => d.IsConnectedToInternet()).Returns(true);
            // ServiceUnavailable, HTTP 503, must map to the server-out alert rather than the
            // not-registered one.
            mock.Setup(d => d.GetOnlineRegisterResponseStatus(serialNumber)).Returns(HttpStatusCode.ServiceUnavailable);

            var productStatus = new ProductRegistrationBusiness(mock.Object);
            var information = productStatus.GetInformation();
            settingsBusiness.SetSettingsValue("ProductRegistrationDate", statusValue);


            Assert.IsNotNull(information);
            Assert.IsNotNull(information.Alert);
            Assert.AreEqual("NonCritical", information.Alert.Type);
            Assert.AreEqual("ProductRegistrationServerOutAlert", information.Alert.Description);
        }

        [Test]
        public void GetInformation_ProductNotRegistered_ReturnsNotRegisteredYellowAlert()
        {
            var settingsBusiness = new SettingsBusiness();
            var statusValue = settingsBusiness.GetSettingsValue("ProductRegistrationDate");
            settingsBusiness.SetSettingsValue("ProductRegistrationDate", "");

            var mock = new Mock<IProductRegistrationData>();
            var serialNumber = InitialValuesBusiness.GetSerialNumber();
            mock.Setup(d => d.GetMachineRegistrationDate(serialNumber)).Returns("");
            mock.Setup(d => d.IsConnectedToInternet()).Returns(true);
            // NotFound, HTTP 404, is the answer that marks the serial as not registered.
            mock.Setup(d => d.GetOnlineRegisterResponseStatus(serialNumber)).Returns(HttpStatusCode.NotFound);

            var productStatus = new ProductRegistrationBusiness(mock.Object);
            var information = productStatus.GetInformation();
            settingsBusiness.SetSettingsValue("ProductRegistrationDate", statusValue);


            Assert.IsNotNull(information);
            Assert.IsNotNull(information.Alert);
            Assert.AreEqual("NonCritical", information.Alert.Type);
            Assert.AreEqual("ProductRegistrationNotRegisteredAlert", information.Alert.Description);
        }

    }
}
