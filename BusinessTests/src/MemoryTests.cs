/*
 * Tests MemoryBusiness.GetInformation for memory size data and for alerts built from memory
 * events. For each test, Setup builds a fresh Machine with a two-slot memory array, two modules
 * and an empty PLA operational event log, plus a MemoryBusiness with no injected data object;
 * TearDown disposes the Machine. The alert tests instead inject a mocked IMemoryData whose
 * GetEventAlertsMemory returns a list of timestamp strings. They then check the alert type and the
 * comma-separated description codes. The last test rewrites the event log after a pause and reads
 * the events three ways: through the business, its GetEventAlertsMemory, and the AlertController
 * invoked by name.
 */
using NUnit.Framework;
using Business;
using System.Collections.Generic;
using Business.DataAccess.Interfaces;
using System;
using Entity;
using Moq;
using System.Linq;
using System.Threading;
using Business.DataAccess;
using RenvoVel;

namespace BusinessTests
{
    [TestFixture]
    public class MemoryTests
    {
        MemoryBusiness business;
        Machine machine;

        /// <summary>
        /// Two 4 GiB modules filling an 8 GiB array of two slots, and no memory events.
        /// </summary>
        [SetUp]
        protected void Setup()
        {
            string module = "<instance><p name=\"Capacity\" type=\"uint64\">4294967296</p></instance>";
            // WMI gives MaxCapacity in kilobytes: 8388608 × 1024 = 8589934592 bytes, which is the
            // sum of the two 4294967296-byte modules, so the array is exactly full.
            machine = new Machine().Write("eventlog/Microsoft-Windows-Diagnosis-Pla%4Operational.xml", "<Events/>")
                .Wmi("Win32_PhysicalMemoryArray", "<instance><p name=\"MaxCapacity\" type=\"uint32\">8388608</p><p name=\"MemoryDevices\" type=\"uint16\">2</p></instance>",
                    "Win32_PhysicalMemory", module + module);
            business = new MemoryBusiness();
        }

        [TearDown]
        protected void TearDown() { machine.Dispose(); }

        [Test]
        public void GetInformation_ReturnsAtLeastOneSlot()
        {
            var result = business.GetInformation();
            Assert.IsNotNull(result);
            Assert.IsNotNull(result.lstPhysicalMemories);
            Assert.GreaterOrEqual(result.lstPhysicalMemories.Count, 1);
        }

        [Test]
        public void GetInformation_ReturnsConsistentData()
        {
            var result = business.GetInformation();
            Assert.IsNotNull(result);
            Assert.Greater(result.maxSlotMemory, 0);
            Assert.Greater(result.totalMachineMemory, 0);
            Assert.Greater(result.maxMemory, 0);
            // The machine total must be at least the largest size a slot allows, and both values
            // come from the same result.
            Assert.GreaterOrEqual(result.totalMachineMemory, result.maxSlotMemory);

            foreach (PhysicalMemoryInfo item in result.lstPhysicalMemories)
            {
                Assert.IsNotNull(item);
                Assert.Greater(item.Capacity, 0);
                Assert.GreaterOrEqual(result.maxMemory, item.Capacity);
            }
        }

        [Test]
        public void GetInformation_ReturnsNotNullInformation()
        {
            var result = business.GetInformation();
            Assert.IsNotNull(result);
        }

        [Test]
        public void GetInformation_NoEvents_ReturnsNoAlert()
        {
            // An empty event list must give no alert at all, not an alert with an empty
            // description.
            var data = new List<string>();
            var mock = new Mock<IMemoryData>();
            mock.Setup(d => d.GetEventAlertsMemory()).Returns(data);

            var business = new MemoryBusiness(mock.Object);
            var result = business.GetInformation();
            Assert.IsNotNull(result);
            Assert.IsNull(result.Alert);
        }

        [Test]
        public void GetInformation_FiveMemoryEventsLogged_ReturnsYellowAlertWithDescription()
        {
            // Five copies of one timestamp meet the count rule alone, so the description must be
            // exactly "AlertMemory5x", with no interval code.
            var currentValue = DateTime.Now.ToString();
            var data = new List<string>();
            data.Add(currentValue);
            data.Add(currentValue);
            data.Add(currentValue);
            data.Add(currentValue);
            data.Add(currentValue);

            var mock = new Mock<IMemoryData>();
            mock.Setup(d => d.GetEventAlertsMemory()).Returns(data);

            business = new MemoryBusiness(mock.Object);
            var result = business.GetInformation();
            Assert.IsNotNull(result);
            Assert.IsNotNull(result.Alert);
            Assert.AreEqual(result.Alert.Type, "NonCritical");
            Assert.IsNotNullOrEmpty(result.Alert.Description);
            Assert.AreEqual(result.Alert.Description, "AlertMemory5x");
        }

        [Test]
        public void GetInformation_OneMemoryEventDuringALongTime_ReturnsYellowAlertWithDescription()
        {
            var data = new List<string>();
            var currentValue = DateTime.Now;
            // Twelve timestamps 15 seconds apart, from 15 to 180 seconds ahead of now, spread the
            // events over 165 seconds; the test only requires that the description contains the
            // interval code.
            for (int i = 1; i <= 12; i++)
                data.Add(currentValue.AddSeconds(15 * i).ToString());

            var mock = new Mock<IMemoryData>();
            mock.Setup(d => d.GetEventAlertsMemory()).Returns(data);

            var business = new MemoryBusiness(mock.Object);
            var result = business.GetInformation();
            Assert.IsNotNull(result);
            Assert.IsNotNull(result.Alert);
            Assert.AreEqual(result.Alert.Type, "NonCritical");
            Assert.IsNotNull(result.Alert.Description);
            Assert.IsNotEmpty(result.Alert.Description);
            Assert.True(result.Alert.Description.Contains("AlertMemoryInterval"), "Value: " + result.Alert.Description);
        }

        [Test]
        public void GetInformation_FiveMemoryEventsOneMemoryEventDuringALongTime_ReturnsYellowAlertWithDescription()
        {
            var currentValue = DateTime.Now;
            var firstList = new List<string>();
            var data = new List<string>();
            firstList.Add(currentValue.ToString());
            firstList.Add(currentValue.ToString());
            firstList.Add(currentValue.ToString());
            firstList.Add(currentValue.ToString());
            firstList.Add(currentValue.ToString());

            for (int i = 1; i <= 12; i++)
                data.Add(currentValue.AddSeconds(15 * i).ToString());

            var mock = new Mock<IMemoryData>();
            mock.Setup(d => d.GetEventAlertsMemory()).Returns(firstList);
            mock.Setup(d => d.GetEventAlertsMemory()).Returns(data);

            business = new MemoryBusiness(mock.Object);
            var result = business.GetInformation();
            Assert.IsNotNull(result);
            Assert.IsNotNull(result.Alert);
            Assert.AreEqual(result.Alert.Type, "NonCritical");
            Assert.IsNotNullOrEmpty(result.Alert.Description);
            // The expected description joins both codes with a comma, with the count code first.
            Assert.AreEqual(result.Alert.Description, "AlertMemory5x,AlertMemoryInterval");
        }

        /// <summary>
        /// Five memory events one second after yesterday's midnight are found by a query made two
        /// seconds after the window was first read, through each of the three readers.
        /// </summary>
        [Test]
        public void MemoryEvents_WindowFollowsTheClock()
        {
            // Reading the three static TimeFromYesterDay00h values before the sleep fixes whatever
            // they hold at first read; the assertion only needs their concatenation to be
            // non-empty.
            Assert.IsNotEmpty(MemoryData.TimeFromYesterDay00h + MemoryBusiness.TimeFromYesterDay00h + MemoryPerformanceBusiness.TimeFromYesterDay00h);
            Thread.Sleep(2000);
            // Builds one event in the Windows event schema from three parts: an event ID, a local
            // time converted to UTC and written in round-trip "o" form, and a data fragment.
            Func<int, DateTime, string, string> pla = (id, time, data) => "<Event xmlns='http://schemas.microsoft.com/win/2004/08/events/event'><System><Provider Name='PLA'/><EventID>" + id +
                "</EventID><TimeCreated SystemTime='" + time.ToUniversalTime().ToString("o") + "'/><Execution ProcessID='4242' ThreadID='7'/></System>" + data + "</Event>";
            string alert = pla(2031, DateTime.Today.AddDays(-1).AddSeconds(1), "<EventData><Data>\\Memory\\% Committed Bytes In Use</Data><Data>95</Data></EventData>");
            // The log holds a data collector set start event for "LORRILIA Memory" from two days
            // back, followed by five copies of the alert event.
            machine.Write("eventlog/Microsoft-Windows-Diagnosis-Pla%4Operational.xml", "<Events>" +
                pla(1003, DateTime.Today.AddDays(-2), "<UserData><DataCollectorSetStart><Name>LORRILIA Memory</Name></DataCollectorSetStart></UserData>") +
                string.Concat(Enumerable.Repeat(alert, 5)) + "</Events>");

            Assert.AreEqual("AlertMemory5x", business.GetInformation().Alert.Description);
            // Exactly five events come back, so only the alert events count and the start event is
            // left out.
            Assert.AreEqual(5, business.GetEventAlertsMemory().Count);
            // Single() requires the controller to return exactly one alert for
            // "MemoryPerformance", and its "Description" entry must carry the same code the
            // business reported.
            Assert.AreEqual("AlertMemory5x", Lib.InvokeMethod("RenvoVel", "AlertController", "GetAlert", new object[] { "MemoryPerformance" }).Single()["Description"]);
        }
    }
}
