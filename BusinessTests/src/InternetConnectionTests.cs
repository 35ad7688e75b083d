/*
 * Checks InternetConnectionBusiness.GetInformation against the Machine data built in Setup and
 * against a mocked IInternetConnectionData. Each test gets a fresh Machine from Setup, which
 * TearDown disposes. Each test also builds its own business object: the parameterless constructor
 * for the live path, or one that takes the mock. The two mock tests pin the fallback rule: whether
 * the data layer returns an empty list or null, the result is a single entry with no IP, no MAC
 * address and a Disconnected status.
 */
using System;
using System.Collections.Generic;
using Business;
using NUnit.Framework;
using Moq;
using Business.DataAccess.Interfaces;
using Entity;

namespace BusinessTests
{
    [TestFixture]
    public class InternetConnectionTests
    {
        InternetConnectionBusiness business;
        Machine machine;

        /// <summary>
        /// One enabled wired adapter and a default route, so the machine is online.
        /// </summary>
        [SetUp]
        public void Setup()
        {
            machine = new Machine().Write("route", "net0 00000000 0101A8C0 0003\n").Wmi("Win32_NetworkAdapter", "<instance><p name=\"Description\">Ethernet</p>" +
                "<p name=\"NetConnectionID\">Ethernet</p><p name=\"NetEnabled\" type=\"boolean\">true</p><p name=\"NetConnectionStatus\" type=\"uint16\">2</p></instance>");
        }

        [TearDown]
        public void TearDown() { machine.Dispose(); }

        [Test]
        public void GetInternetConnections_ReturnsListWithValidData()
        {
            // No data object is passed here, so the list comes from the default data path rather
            // than a mock, and the test only requires that the list is not empty.
            business = new InternetConnectionBusiness();
            var result = business.GetInformation();
            Assert.IsNotNull(result);
            Assert.IsNotEmpty(result);
        }

        [Test]
        public void GetInternetConnections_WMIDoesNotReturnValues_ReturnsListWithOneEmptyInstance()
        {
            var emptyList = new List<InternetConnection>();
            var mock = new Mock<IInternetConnectionData>();
            mock.Setup(d => d.GetInternetConnections()).Returns(emptyList);

            business = new InternetConnectionBusiness(mock.Object);
            var result = business.GetInformation();
            Assert.IsNotNull(result);
            Assert.IsNotEmpty(result);
            Assert.True(result.Count == 1);
            Assert.IsNullOrEmpty(result[0].IP);
            Assert.IsNullOrEmpty(result[0].MacAddress);
            // Status is compared with the enum member's name, so the business stores the status as
            // that text, here "Disconnected".
            Assert.AreEqual(result[0].Status, InternetConnectionBusiness.NetConnectionStatus.Disconnected.ToString());
        }

        [Test]
        public void GetInternetConnections_WMIDoesReturnsNull_ReturnsListWithOneEmptyInstance()
        {
            // Null is held in a typed list variable so that Moq's Returns picks the value overload
            // instead of being ambiguous with the factory overload.
            List<InternetConnection> emptyList = null;
            var mock = new Mock<IInternetConnectionData>();
            mock.Setup(data => data.GetInternetConnections()).Returns(emptyList);

            business = new InternetConnectionBusiness(mock.Object);
            var result = business.GetInformation();
            Assert.IsNotNull(result);
            Assert.IsNotEmpty(result);
            Assert.True(result.Count == 1);
            Assert.IsNullOrEmpty(result[0].IP);
            Assert.IsNullOrEmpty(result[0].MacAddress);
            Assert.AreEqual(result[0].Status, InternetConnectionBusiness.NetConnectionStatus.Disconnected.ToString());
        }
    }
}
