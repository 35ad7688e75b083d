/*
 * Tests SoftwareUpdateBusiness in two ways. The first two tests use a business object built with
 * no arguments, after the per-test setup writes an update-history file onto a Machine and sets
 * AUOptions in the registry. The remaining tests inject a Moq ISoftwareUpdateData that returns a
 * hand-built SoftwareUpdatesInfo, then check which single alert GetInformation adds. SetUp and
 * TearDown run around every test and create and remove the same registry key, so each test starts
 * from the same state. Last-update dates are computed from DateTime.Now with a random offset, so
 * each lands inside a chosen age band.
 */
using System;
using System.Linq;
using NUnit.Framework;
using Moq;
using Business;
using Business.DataAccess.Interfaces;
using Entity;

namespace BusinessTests
{
    using Util;

    [TestFixture]
    public class SoftwareUpdateTests
    {
        /// <summary>
        /// Rebuilt by Setup before every test; the mocked tests ignore it and build their own
        /// instance around the mock.
        /// </summary>
        SoftwareUpdateBusiness business;
        /// <summary>
        /// Kept only so TearDown can dispose it; Write returns the Machine it was called on, which
        /// is what gets stored here.
        /// </summary>
        Machine machine;
        /// <summary>
        /// Subkey path under HKLM; Setup creates it and TearDown deletes it together with
        /// everything below it.
        /// </summary>
        const string AutoUpdate = @"Software\Microsoft\Windows\CurrentVersion\WindowsUpdate\Auto Update";

        /// <summary>
        /// Automatic updates on (AUOptions 4) and one update installed on 1 May 2024.
        /// </summary>
        [SetUp]
        public void Setup()
        {
            // Gives the no-argument business a history with a single entry whose date is an ISO
            // 8601 UTC timestamp.
            machine = new Machine().Write("windowsupdate.xml", "<windowsupdate><entry Date=\"2024-05-01T10:00:00Z\" Title=\"Update\" Operation=\"1\" ResultCode=\"2\"/></windowsupdate>");
            // CreateSubKey opens the key if it already exists, and SetValue with an int stores a
            // DWORD, so a leftover key from an aborted run is simply overwritten.
            Microsoft.Win32.Registry.LocalMachine.CreateSubKey(AutoUpdate).SetValue("AUOptions", 4);
            // Built without a data layer argument, in contrast to the mocked tests, which pass one
            // in.
            business = new SoftwareUpdateBusiness();
        }

        [TearDown]
        public void TearDown()
        {
            // The single-argument DeleteSubKeyTree throws when the key is missing, so this relies
            // on Setup having reached the CreateSubKey call.
            Microsoft.Win32.Registry.LocalMachine.DeleteSubKeyTree(AutoUpdate);
            machine.Dispose();
        }

        #region Regular Execution Tests

        [Test]
        public void GetInformation_ReturnsNotNullInformation()
        {
            // Unmocked, so the result depends on the state Setup prepared and on the default data
            // layer.
            SoftwareUpdatesInfo result = business.GetInformation();
            Assert.IsNotNull(result);
        }

        [Test]
        public void GetInformation_ReturnsConsistentData()
        {
            SoftwareUpdatesInfo result = business.GetInformation();

            // winIDStatus is a string code from "0" to "4". Only "4" is paired with automatic
            // download in the check below.
            var possibleIDStatusValues = new string[] { "0", "1", "2", "3", "4" };
            // Used for both auto-download and TVSU flags, after each value is lower-cased.
            var possibleBooleanValues = new string[] { "true", "false" };

            Assert.IsNotNull(result);

            Assert.IsTrue(possibleIDStatusValues.Contains(result.winIDStatus),
                "result.winIDStatus is not any of the values (\"0\", \"1\", \"2\", \"3\" or \"4\"). Value is: {0}", result.winIDStatus);

            // ToLower makes this membership check case-insensitive. The pairing check below
            // compares exactly to "true"/"false", so there the case does matter.
            Assert.IsTrue(possibleBooleanValues.Contains(result.winAutoDownloadUpdates.ToLower()),
                "result.winAutoDownloadUpdates is not any of the values (\"true\" or \"false\"). Value is: {0}", result.winAutoDownloadUpdates);

            // Rule: auto-download is "true" exactly when winIDStatus is "4", and "false" for any
            // other code.
            Assert.IsTrue(
                (result.winIDStatus == "4" && result.winAutoDownloadUpdates == "true") ||
                (result.winIDStatus != "4" && result.winAutoDownloadUpdates == "false"),
                "Inconsistence between winIDStatus and winAutoDownloadUpdates. winIDStatus = {0}, winAutoDownloadUpdates = {1}", result.winIDStatus, result.winAutoDownloadUpdates);

            // A null date would make the later TryParse check meaningless, so null is rejected
            // first.
            Assert.IsNotNull(result.winDtLastUpdate);
            DateTime date;
            // An empty string is accepted because it means "never updated" (see the NeverUpdated
            // test). Any other value must parse with DateTime.TryParse under the current culture.
            Assert.IsTrue(result.winDtLastUpdate == string.Empty || DateTime.TryParse(result.winDtLastUpdate, out date),
                "result.winDtLastUpdate is not a valid date. Value is: {0}", result.winDtLastUpdate);

            Assert.IsTrue(possibleBooleanValues.Contains(result.tvsuInstalled.ToLower()),
                "result.tvsuInstalled is not any of the values (\"true\" or \"false\"). Value is: {0}", result.tvsuInstalled);

            // Same rule as the Windows Update date: empty or parseable, never null.
            Assert.IsNotNull(result.tvsuDtLastUpdate);
            Assert.IsTrue(result.tvsuDtLastUpdate == string.Empty || DateTime.TryParse(result.tvsuDtLastUpdate, out date),
                "result.tvsuDtLastUpdate is not a valid date. Value is: {0}", result.tvsuDtLastUpdate);

            // tvsuApp only has to be non-null. An empty string is allowed, and the mocked tests
            // use one.
            Assert.IsNotNull(result.tvsuApp);
        }

        #endregion

        #region Alert-fired Tests

        #region No Alert

        [Test]
        public void GetInformation_WULessThan30DaysTVSULessThan30Days_ReturnsNoAlert()
        {
            // Random.Next(29) yields 0 to 28, so both last-update dates fall 0 to 28 days back;
            // for example 10 gives ten days ago, inside the under-30 band for each source.
            SoftwareUpdatesInfo InfoToReturn = new SoftwareUpdatesInfo()
            {
                winIDStatus = "4",
                winAutoDownloadUpdates = "true",
                winDtLastUpdate = Util.GetFormattedDate(DateTime.Now.AddDays((-new Random().Next(29)))),
                tvsuInstalled = "true",
                tvsuDtLastUpdate = Util.GetFormattedDate(DateTime.Now.AddDays((-new Random().Next(29)))),
                tvsuApp = ""
            };

            // The mock replaces the data layer, so this test depends only on the business rules
            // and not on the machine's real update state.
            var data = new Mock<ISoftwareUpdateData>();
            // The object returned here is the same instance the next setup expects as its
            // argument, so the TVSU stub only fires when the business passes the Windows Update
            // result on to GetTVSUInformation.
            data.Setup(d => d.GetWindowsUpdateInformation()).Returns(InfoToReturn);
            // Moq matches this setup only when GetTVSUInformation receives an argument equal to
            // InfoToReturn. For any other argument the loose mock returns null.
            data.Setup(d => d.GetTVSUInformation(InfoToReturn)).Returns(InfoToReturn);

            // The constructor overload that takes the data layer is what lets the mock stand in
            // for real system reads.
            SoftwareUpdateBusiness businessWithMoq = new SoftwareUpdateBusiness(data.Object);


            // One call drives both mocked data methods and the alert rules.
            SoftwareUpdatesInfo result = businessWithMoq.GetInformation();

            Assert.IsNotNull(result);
            // No alert condition produces a null Alerts list, not an empty one.
            Assert.IsNull(result.Alerts);
        }

        #endregion

        #region Red alerts

        #region WU alerts

        [Test]
        public void GetInformation_NeverUpdatedWU_ReturnsWUNeverUpdatedRedAlert()
        {
            // An empty winDtLastUpdate is the never-updated case, while tvsuDtLastUpdate is now,
            // so only the Windows Update rule can fire.
            SoftwareUpdatesInfo InfoToReturn = new SoftwareUpdatesInfo()
            {
                winIDStatus = "4",
                winAutoDownloadUpdates = "true",
                winDtLastUpdate = "",
                tvsuInstalled = "true",
                tvsuDtLastUpdate = Util.GetFormattedDate(DateTime.Now),
                tvsuApp = ""
            };

            var data = new Mock<ISoftwareUpdateData>();
            data.Setup(d => d.GetWindowsUpdateInformation()).Returns(InfoToReturn);
            data.Setup(d => d.GetTVSUInformation(InfoToReturn)).Returns(InfoToReturn);

            SoftwareUpdateBusiness businessWithMoq = new SoftwareUpdateBusiness(data.Object);


            SoftwareUpdatesInfo result = businessWithMoq.GetInformation();

            Assert.IsNotNull(result);
            Assert.IsNotNull(result.Alerts);
            Assert.IsNotEmpty(result.Alerts);
            // Requiring exactly one alert also proves that the fresh TVSU date and the enabled
            // auto-update added nothing.
            Assert.AreEqual(result.Alerts.Count, 1);
            Assert.IsNotNull(result.Alerts[0]);
            // Type carries the severity as a string: "Critical" for red alerts and "NonCritical"
            // for yellow ones.
            Assert.AreEqual("Critical", result.Alerts[0].Type);
            Assert.AreEqual("SoftwareUpdateNeverUpdate_WU", result.Alerts[0].Description);
        }

        [Test]
        public void GetInformation_WUUpdatedBetween30and60Days_ReturnsWU30DaysYellowAlert()
        {
            // The offset is -30 minus Next(30), which is 0 to 29, so the update lies 30 to 59 days
            // back; for example 12 gives 42 days, inside the 30-to-60 band.
            SoftwareUpdatesInfo InfoToReturn = new SoftwareUpdatesInfo()
            {
                winIDStatus = "4",
                winAutoDownloadUpdates = "true",
                winDtLastUpdate = Util.GetFormattedDate(DateTime.Now.AddDays((-30 - new Random().Next(30)))),
                tvsuInstalled = "true",
                tvsuDtLastUpdate = Util.GetFormattedDate(DateTime.Now),
                tvsuApp = ""
            };

            // The mock is wired exactly as in the other alert tests, so only the date differs
            // between them.
            var data = new Mock<ISoftwareUpdateData>();
            data.Setup(d => d.GetWindowsUpdateInformation()).Returns(InfoToReturn);
            data.Setup(d => d.GetTVSUInformation(InfoToReturn)).Returns(InfoToReturn);

            SoftwareUpdateBusiness businessWithMoq = new SoftwareUpdateBusiness(data.Object);


            SoftwareUpdatesInfo result = businessWithMoq.GetInformation();

            Assert.IsNotNull(result);
            Assert.IsNotNull(result.Alerts);
            Assert.IsNotEmpty(result.Alerts);
            Assert.AreEqual(result.Alerts.Count, 1);
            Assert.IsNotNull(result.Alerts[0]);
            Assert.AreEqual("NonCritical", result.Alerts[0].Type);
            // The 30-day band yields a NonCritical alert, unlike the Critical alerts for the
            // never-updated and over-60 cases.
            Assert.AreEqual("SoftwareUpdate30days_WU", result.Alerts[0].Description);
        }

        [Test]
        public void GetInformation_WUUpdatedMoreThan60Days_ReturnsWU60DaysRedAlert()
        {
            // The offset is -61 minus Next(500), so the update lies 61 to 560 days back; even the
            // smallest value, 61, stays past the 60-day limit.
            SoftwareUpdatesInfo InfoToReturn = new SoftwareUpdatesInfo()
            {
                winIDStatus = "4",
                winAutoDownloadUpdates = "true",
                winDtLastUpdate = Util.GetFormattedDate(DateTime.Now.AddDays((-61 - new Random().Next(500)))),
                tvsuInstalled = "true",
                tvsuDtLastUpdate = Util.GetFormattedDate(DateTime.Now),
                tvsuApp = ""
            };

            var data = new Mock<ISoftwareUpdateData>();
            data.Setup(d => d.GetWindowsUpdateInformation()).Returns(InfoToReturn);
            data.Setup(d => d.GetTVSUInformation(InfoToReturn)).Returns(InfoToReturn);

            SoftwareUpdateBusiness businessWithMoq = new SoftwareUpdateBusiness(data.Object);


            SoftwareUpdatesInfo result = businessWithMoq.GetInformation();

            Assert.IsNotNull(result);
            Assert.IsNotNull(result.Alerts);
            Assert.IsNotEmpty(result.Alerts);
            Assert.AreEqual(result.Alerts.Count, 1);
            Assert.IsNotNull(result.Alerts[0]);
            Assert.AreEqual("Critical", result.Alerts[0].Type);
            // The description names the 60-day rule, not the 30-day one, so the bands do not
            // overlap at these ages.
            Assert.AreEqual("SoftwareUpdate60days_WU", result.Alerts[0].Description);
        }
        #endregion

        #endregion

        #region Yellow Alerts

        #region WU alerts

        [Test]
        public void GetInformation_WUDisabledWUUpdatedLessThan30Days_ReturnsWUDisabledYellowAlert()
        {
            // winIDStatus "0" with auto-download "false" obeys the pairing rule checked in
            // ReturnsConsistentData, so only the disabled setting differs from the no-alert case.
            SoftwareUpdatesInfo InfoToReturn = new SoftwareUpdatesInfo()
            {
                winIDStatus = "0",
                winAutoDownloadUpdates = "false",
                winDtLastUpdate = Util.GetFormattedDate(DateTime.Now.AddDays((-new Random().Next(29)))),
                tvsuInstalled = "true",
                tvsuDtLastUpdate = Util.GetFormattedDate(DateTime.Now),
                tvsuApp = ""
            };

            // Same stubbing as the other tests, so the alert comes from the disabled status alone.
            var data = new Mock<ISoftwareUpdateData>();
            data.Setup(d => d.GetWindowsUpdateInformation()).Returns(InfoToReturn);
            data.Setup(d => d.GetTVSUInformation(InfoToReturn)).Returns(InfoToReturn);

            SoftwareUpdateBusiness businessWithMoq = new SoftwareUpdateBusiness(data.Object);


            SoftwareUpdatesInfo result = businessWithMoq.GetInformation();

            Assert.IsNotNull(result);
            Assert.IsNotNull(result.Alerts);
            Assert.IsNotEmpty(result.Alerts);
            Assert.AreEqual(result.Alerts.Count, 1);
            // A null entry would make the Type and Description checks throw instead of failing
            // with a message.
            Assert.IsNotNull(result.Alerts[0]);
            Assert.AreEqual("NonCritical", result.Alerts[0].Type);
            // Exactly one alert is expected: being disabled does not add a date-based alert when
            // the last update is under 30 days old.
            Assert.AreEqual("SoftwareUpdateNoAutomaticUpdate", result.Alerts[0].Description);
        }
        #endregion

        #endregion

        #endregion
    }
}
