/*
 * Checks how BackupBusiness.GetInformation turns backup data into a BackupInfo holding dates, a
 * file-history flag and an optional alert. Setup runs before every test. It prepares a Machine
 * with task entries, writes a Windows Backup status value under the local-machine registry and
 * builds a business with no arguments. TearDown removes both afterwards. Of all the tests, only
 * GetInformation_ReturnsConsistentData calls that business; the others build one over a Moq mock
 * of IBackupData, so each input is fixed. Those tests vary the last-backup age (5, 32, 35 or 61
 * days), other-tool use, file history and which source has data, then assert the alert's Category,
 * Type and Description.
 */
using Entity;
using Business;
using Entity.Enums;
using NUnit.Framework;
using Moq;
using System;
using Business.DataAccess.Interfaces;
using System.Globalization;

namespace BusinessTests
{
    using Util;

    /// <summary>
    /// Each test gets a fresh business and Machine from Setup, and the registry key is recreated,
    /// so no state carries over between tests.
    /// </summary>
    [TestFixture()]
    public class BackupTests
    {
        /// <summary>
        /// Mock tests either overwrite this field or declare a local of the same name that hides
        /// it. In both cases the instance built in Setup is not used there.
        /// </summary>
        private BackupBusiness business;
        /// <summary>
        /// Disposed in TearDown after every test.
        /// </summary>
        private Machine machine;
        /// <summary>
        /// Subkey of HKEY_LOCAL_MACHINE. Setup creates it and TearDown deletes it, and writing
        /// under that hive needs administrator rights on the test host.
        /// </summary>
        private const string WinBackupStatus = @"SOFTWARE\Microsoft\Windows\CurrentVersion\WindowsBackup\Status";

        /// <summary>
        /// The real business on a machine whose Windows backup last ran two days ago and runs again
        /// in 2099; the mock tests replace it with their own.
        /// </summary>
        [SetUp]
        protected void Setup()
        {
            // The task XML carries one time trigger whose start lies far in the future. The
            // last-run entry is three days before now, written with the sortable "s" pattern in
            // local time and with no zone offset.
            machine = new Machine()
                .Write(@"tasks/Microsoft/Windows/WindowsBackup/AutomaticBackup.xml", "<Task><Triggers><TimeTrigger>" +
                    "<StartBoundary>2099-01-01T10:00:00</StartBoundary></TimeTrigger></Triggers></Task>")
                .Write(@"tasks/Microsoft/Windows/WindowsBackup/AutomaticBackup.lastrun", DateTime.Now.AddDays(-3).ToString("s"));
            // ToFileTimeUtc yields a long, so RegistryKey.SetValue stores LastSuccess as a QWORD.
            // The value is the count of 100-nanosecond ticks, two days before the current UTC
            // time.
            Microsoft.Win32.Registry.LocalMachine.CreateSubKey(WinBackupStatus).SetValue("LastSuccess", DateTime.UtcNow.AddDays(-2).ToFileTimeUtc());
            // Built after the registry value exists, so anything the constructor reads already
            // sees it.
            business = new BackupBusiness();
        }

        [TearDown]
        protected void TearDown()
        {
            // DeleteSubKeyTree throws when the key is missing, so this relies on Setup having
            // reached the CreateSubKey call.
            Microsoft.Win32.Registry.LocalMachine.DeleteSubKeyTree(WinBackupStatus);
            machine.Dispose();
        }

        [Test()]
        public void GetInformation_ReturnsNotNullInfo()
        {
        }

        [Test()]
        public void GetInformation_ReturnsConsistentData()
        {
            // Runs the business against the real machine state prepared in Setup, not against a
            // mock.
            BackupInfo backupInfo = business.GetInformation();
            Assert.NotNull(backupInfo);
            // An empty or null date skips its check, so a source with no backup still passes. Each
            // of the four blocks below follows this same pattern.
            if(!String.IsNullOrEmpty(backupInfo.rnrLastBackup))
            {
                // ParseExact throws FormatException on any other layout, so the test also pins the
                // string format. For example, "03/05/2020 14:07:09" parses, while "3/5/2020 2:07
                // PM" fails.
                DateTime rnrLastBackup = DateTime.ParseExact(backupInfo.rnrLastBackup, "MM/dd/yyyy HH:mm:ss", CultureInfo.InvariantCulture);
                // DateTime.CompareTo returns 1 when this date is later than the fixed reference
                // date, so the Equals(1) check passes only for dates after it.
                int rnrLastBackupComparison = rnrLastBackup.CompareTo(new DateTime(1969, 01, 01));
                Assert.IsTrue(rnrLastBackupComparison.Equals(1));
            }
            if (!String.IsNullOrEmpty(backupInfo.rnrNextBackup))
            {
                DateTime rnrNextBackup = DateTime.ParseExact(backupInfo.rnrNextBackup, "MM/dd/yyyy HH:mm:ss", CultureInfo.InvariantCulture);
                int rnrNextBackupComparison = rnrNextBackup.CompareTo(new DateTime(1969, 01, 01));
                Assert.IsTrue(rnrNextBackupComparison.Equals(1));
            }
            if (!String.IsNullOrEmpty(backupInfo.winLastBackup))
            {
                DateTime winLastBackup = DateTime.ParseExact(backupInfo.winLastBackup, "MM/dd/yyyy HH:mm:ss", CultureInfo.InvariantCulture);
                int winLastBackupComparison = winLastBackup.CompareTo(new DateTime(1969, 01, 01));
                Assert.IsTrue(winLastBackupComparison.Equals(1));
            }
            if(!String.IsNullOrEmpty(backupInfo.winNextBackup))
            {
                DateTime winNextBackup = DateTime.ParseExact(backupInfo.winNextBackup, "MM/dd/yyyy HH:mm:ss", CultureInfo.InvariantCulture);
                int winNextBackurComparison = winNextBackup.CompareTo(new DateTime(1969, 01, 01));
                Assert.IsTrue(winNextBackurComparison.Equals(1));
            }
        }

        [Test()]
        public void GetInformation_FileHistoryEnabled_ReturnsEmptyInfoAndFlagActivated()
        {
            var backupDataMock = new Mock<IBackupData>();
            // Moq's default loose mock returns false for any call that was not set up. All four
            // flag combinations are covered so the business sees true whatever arguments it
            // passes.
            backupDataMock.Setup(d => d.FileHistoryEnabled(false, false)).Returns(true);
            backupDataMock.Setup(d => d.FileHistoryEnabled(true, true)).Returns(true);
            backupDataMock.Setup(d => d.FileHistoryEnabled(false, true)).Returns(true);
            backupDataMock.Setup(d => d.FileHistoryEnabled(true, false)).Returns(true);
            // Both sources return objects left at their defaults, so the only signal the business
            // gets is the file-history flag.
            backupDataMock.Setup(d => d.GetWindowsBackupInfo()).Returns(new WindowsBackupInfo());
            backupDataMock.Setup(d => d.GetRnRInformation()).Returns(new EvritraBackupInfo());

            business = new BackupBusiness(backupDataMock.Object);
            BackupInfo info = business.GetInformation();
            Assert.IsNotNull(info);

            // With file history on, the Windows dates are expected to stay empty.
            Assert.IsNullOrEmpty(info.winLastBackup);
            Assert.IsNullOrEmpty(info.winNextBackup);
            Assert.IsTrue(info.isFileHistory);
        }

        [Test()]
        public void GetInformation_FileHistoryDisabled_ReturnsInfoAndFlagDeactivated()
        {
            var backupDataMock = new Mock<IBackupData>();
            // The same four combinations as above, this time all returning false, so file history
            // reads as off whatever the arguments.
            backupDataMock.Setup(d => d.FileHistoryEnabled(false, false)).Returns(false);
            backupDataMock.Setup(d => d.FileHistoryEnabled(true, true)).Returns(false);
            backupDataMock.Setup(d => d.FileHistoryEnabled(false, true)).Returns(false);
            backupDataMock.Setup(d => d.FileHistoryEnabled(true, false)).Returns(false);
            // The status is the lowercase string "true", not a bool, and the last backup is 32
            // days before now. Both should pass straight through to the result.
            backupDataMock.Setup(d => d.GetWindowsBackupInfo()).Returns(new WindowsBackupInfo() {
                winStatus = "true",
                winLastBackup = Util.GetFormattedDate(DateTime.Now.AddDays(-32))
            });
            backupDataMock.Setup(d => d.GetRnRInformation()).Returns(new EvritraBackupInfo());

            business = new BackupBusiness(backupDataMock.Object);
            BackupInfo info = business.GetInformation();
            Assert.IsNotNull(info);

            // Checks that the Windows status from the mock reaches the BackupInfo when file
            // history is off.
            Assert.IsNotNullOrEmpty(info.winStatus);
            Assert.IsNotNullOrEmpty(info.winLastBackup);
            Assert.IsFalse(info.isFileHistory);
        }

        [Test()]
        public void GetInformation_IsUsingAnotherTool_AlertSituation_ReturnsNoAlert()
        {
            var backupDataMock = new Mock<IBackupData>();
            // IsUsingAnotherTool is the only variable here. The next test uses the same 32-day
            // dates with false and expects an alert, so together the two show that another tool
            // suppresses the alert.
            backupDataMock.Setup(d => d.IsUsingAnotherTool()).Returns(true);

            // Both sources are 32 days old, which is old enough to raise an alert when no other
            // tool is in use.
            WindowsBackupInfo windowsInfo = new WindowsBackupInfo()
            {
                winLastBackup = Util.GetFormattedDate(DateTime.Now.AddDays(-32))
            };

            EvritraBackupInfo evritraInfo = new EvritraBackupInfo()
            {
                rnrLastBackup = Util.GetFormattedDate(DateTime.Now.AddDays(-32))
            };

            backupDataMock.Setup(d => d.GetWindowsBackupInfo()).Returns(windowsInfo);
            backupDataMock.Setup(d => d.GetRnRInformation()).Returns(evritraInfo);

            // This local hides the field, so the business built in Setup stays untouched.
            BackupBusiness business = new BackupBusiness(backupDataMock.Object);
            BackupInfo info = business.GetInformation();

            // No alert object is produced at all, rather than an empty one.
            Assert.Null(info.Alert);
        }

        [Test()]
        public void GetInformation_IsNotUsingAnotherTool_AlertSituation_ReturnsAlert()
        {
            var backupDataMock = new Mock<IBackupData>();
            // FileHistoryEnabled is not set up, so the loose mock returns false for any arguments.
            backupDataMock.Setup(d => d.IsUsingAnotherTool()).Returns(false);

            WindowsBackupInfo windowsInfo = new WindowsBackupInfo()
            {
                winLastBackup = Util.GetFormattedDate(DateTime.Now.AddDays(-32))
            };

            EvritraBackupInfo evritraInfo = new EvritraBackupInfo()
            {
                rnrLastBackup = Util.GetFormattedDate(DateTime.Now.AddDays(-32))
            };

            backupDataMock.Setup(d => d.GetWindowsBackupInfo()).Returns(windowsInfo);
            backupDataMock.Setup(d => d.GetRnRInformation()).Returns(evritraInfo);

            BackupBusiness business = new BackupBusiness(backupDataMock.Object);
            BackupInfo info = business.GetInformation();

            Assert.NotNull(info.Alert);
            // Only the category is checked, not the Type or Description, for this 32-day case.
            Assert.AreEqual(info.Alert.Category, "BackupPerformance");
        }

        [Test()]
        public void GetInformation_NeverPerformedBackup_ReturnsYellowAlert()
        {
            // Every Evritra string is set empty explicitly instead of being left at its default.
            EvritraBackupInfo evritraInfo = new EvritraBackupInfo();
            evritraInfo.rnrLastBackup = String.Empty;
            evritraInfo.rnrNextBackup = String.Empty;
            evritraInfo.oneKeyPath = String.Empty;
            evritraInfo.rnrApp = String.Empty;
            evritraInfo.rnrBackupLocation = String.Empty;
            // true.ToString() gives "True", and ToLower turns it into "true", the same form the
            // other tests use. The Windows tool is therefore marked active but has no dates.
            WindowsBackupInfo winInfo = new WindowsBackupInfo {
                winLastBackup = String.Empty,
                winNextBackup = String.Empty,
                winStatus = true.ToString().ToLower()
            };

            var backupDataMock = new Mock<IBackupData>();
            backupDataMock.Setup(d => d.GetRnRInformation()).Returns(evritraInfo);
            backupDataMock.Setup(d => d.GetWindowsBackupInfo()).Returns(winInfo);
            backupDataMock.Setup(d => d.IsUsingAnotherTool()).Returns(false);
            // Only two of the four flag combinations are set up, but the loose mock already
            // returns false for the other two.
            backupDataMock.Setup(d => d.FileHistoryEnabled(true, false)).Returns(false);
            backupDataMock.Setup(d => d.FileHistoryEnabled(false, false)).Returns(false);

            business = new BackupBusiness(backupDataMock.Object);

            BackupInfo info = business.GetInformation();
            Assert.IsNotNull(info);
            Assert.IsNotNull(info.Alert);
            Assert.AreEqual(info.Alert.Category, "BackupPerformance");
            Assert.AreEqual(info.Alert.Type, "NonCritical");
            // No backup date on either side with an active Windows status maps to the FirstBackup
            // description in the NonCritical band.
            Assert.AreEqual(info.Alert.Description, "FirstBackup");
        }

        [Test()]
        public void GetInformation_NoBackupTool_ReturnsYellowAlert()
        {
            var backupDataMock = new Mock<IBackupData>();
            // The Windows status and both dates are empty strings, so Windows Backup shows no
            // activity.
            backupDataMock.Setup(d => d.GetWindowsBackupInfo()).Returns(new WindowsBackupInfo
            {
                winStatus = String.Empty,
                winLastBackup = String.Empty,
                winNextBackup = String.Empty
            });
            // Both Evritra flags are lowercase "false", so the Evritra tool reads as neither
            // installed nor active.
            backupDataMock.Setup(d => d.GetRnRInformation()).Returns(new EvritraBackupInfo
            {
                rnrInstaled = false.ToString().ToLower(),
                rnrStatus = false.ToString().ToLower(),
                rnrLastBackup = String.Empty,
                rnrNextBackup = String.Empty
            });
            backupDataMock.Setup(d => d.IsUsingAnotherTool()).Returns(false);

            business = new BackupBusiness(backupDataMock.Object);

            BackupInfo info = business.GetInformation();
            Assert.NotNull(info);
            Assert.NotNull(info.Alert);
            // Only the Type is pinned here. The Description for the no-tool case is not asserted.
            Assert.AreEqual(info.Alert.Type, "NonCritical");
        }

        [Test()]
        public void GetInformation_FileHistoryDisabled_ReturnsYellowAlert()
        {

            var backupDataMock = new Mock<IBackupData>();
            // Only the last-backup dates are set, both empty. Every other field keeps its default,
            // and IsUsingAnotherTool falls back to false.
            backupDataMock.Setup(d => d.GetWindowsBackupInfo()).Returns(new WindowsBackupInfo
            {
                winLastBackup = String.Empty
            });
            backupDataMock.Setup(d => d.GetRnRInformation()).Returns(new EvritraBackupInfo
            {
                rnrLastBackup = String.Empty
            });

            // All four combinations return false, so file history reads as off for any argument
            // pair.
            backupDataMock.Setup(d => d.FileHistoryEnabled(false, false)).Returns(false);
            backupDataMock.Setup(d => d.FileHistoryEnabled(true, true)).Returns(false);
            backupDataMock.Setup(d => d.FileHistoryEnabled(false, true)).Returns(false);
            backupDataMock.Setup(d => d.FileHistoryEnabled(true, false)).Returns(false);

            business = new BackupBusiness(backupDataMock.Object);

            BackupInfo info = business.GetInformation();
            Assert.NotNull(info);
            Assert.IsTrue(!info.isFileHistory);
            // info.Alert is dereferenced without a null check, so if no alert is raised the test
            // fails with a NullReferenceException rather than an assertion message.
            Assert.AreEqual("NonCritical", info.Alert.Type);
        }

        [Test()]
        public void GetInformation_WindowsBackupLessThan31Days_ReturnsNoAlert()
        {
            var backupDataMock = new Mock<IBackupData>();
            // Both sources were backed up 5 days ago, well under the 31-day mark in the test name.
            backupDataMock.Setup(d => d.IsUsingAnotherTool()).Returns(false);

            WindowsBackupInfo windowsInfo = new WindowsBackupInfo()
            {
                winLastBackup = Util.GetFormattedDate(DateTime.Now.AddDays(-5))
            };

            EvritraBackupInfo evritraInfo = new EvritraBackupInfo()
            {
                rnrLastBackup = Util.GetFormattedDate(DateTime.Now.AddDays(-5))
            };


            backupDataMock.Setup(d => d.GetWindowsBackupInfo()).Returns(windowsInfo);
            backupDataMock.Setup(d => d.GetRnRInformation()).Returns(evritraInfo);

            BackupBusiness business = new BackupBusiness(backupDataMock.Object);
            BackupInfo info = business.GetInformation();

            // With no alert condition there is no alert object at all, as in the other-tool case.
            Assert.Null(info.Alert);
        }

        [Test()]
        public void GetInformation_EvritraBackupLessThan31Days_ReturnsNoAlert()
        {
            // The same inputs as the Windows case above: both sources are 5 days old and no other
            // tool is in use.
            var backupDataMock = new Mock<IBackupData>();
            backupDataMock.Setup(d => d.IsUsingAnotherTool()).Returns(false);

            WindowsBackupInfo windowsInfo = new WindowsBackupInfo()
            {
                winLastBackup = Util.GetFormattedDate(DateTime.Now.AddDays(-5))
            };

            EvritraBackupInfo evritraInfo = new EvritraBackupInfo()
            {
                rnrLastBackup = Util.GetFormattedDate(DateTime.Now.AddDays(-5))
            };


            backupDataMock.Setup(d => d.GetWindowsBackupInfo()).Returns(windowsInfo);
            backupDataMock.Setup(d => d.GetRnRInformation()).Returns(evritraInfo);

            BackupBusiness business = new BackupBusiness(backupDataMock.Object);
            BackupInfo info = business.GetInformation();

            Assert.Null(info.Alert);
        }

        [Test()]
        public void GetInformation_WindowsBackupBetween31And60Days_ReturnsYellowAlert()
        {
            // Only the Windows source has a date, 35 days back, which is between 30 and 60. The
            // Evritra side is empty but its status is "true".
            WindowsBackupInfo winInfo = new WindowsBackupInfo {
                winLastBackup = Util.GetFormattedDate(DateTime.Now.AddDays(-35)),
                winNextBackup = String.Empty
            };
            EvritraBackupInfo evritraInfo = new EvritraBackupInfo {
                rnrLastBackup = String.Empty,
                rnrNextBackup = String.Empty,
                rnrStatus = true.ToString().ToLower()
            };

            // Both sources end up showing that a tool is active, the Windows one through its date
            // and the Evritra one through its "true" status. This keeps the test out of the
            // no-tool path.
            var backupDataMock = new Mock<IBackupData>();
            backupDataMock.Setup(d => d.GetRnRInformation()).Returns(evritraInfo);
            backupDataMock.Setup(d => d.GetWindowsBackupInfo()).Returns(winInfo);
            backupDataMock.Setup(d => d.IsUsingAnotherTool()).Returns(false);
            backupDataMock.Setup(d => d.FileHistoryEnabled(true, false)).Returns(false);
            backupDataMock.Setup(d => d.FileHistoryEnabled(false, false)).Returns(false);

            business = new BackupBusiness(backupDataMock.Object);
            BackupInfo info = business.GetInformation();

            Assert.IsNotNull(info);
            Assert.IsNotNull(info.Alert);
            Assert.AreEqual(info.Alert.Category, "BackupPerformance");
            Assert.AreEqual(info.Alert.Type, "NonCritical");
            Assert.AreEqual(info.Alert.Description, "BackupNoCritical30");
        }

        [Test()]
        public void GetInformation_EvritraBackupBetween31And60Days_ReturnsYellowAlert()
        {
            // This is the reverse of the Windows case: only the Evritra source has a date, 35
            // days old, and both sides must map to the same NonCritical band.
            EvritraBackupInfo evritraInfo = new EvritraBackupInfo();
            // Set 35 days back, the same age the Windows test uses.
            evritraInfo.rnrLastBackup = Util.GetFormattedDate(DateTime.Now.AddDays(-35));
            evritraInfo.rnrNextBackup = String.Empty;
            evritraInfo.oneKeyPath = String.Empty;
            evritraInfo.rnrApp = String.Empty;
            evritraInfo.rnrBackupLocation = String.Empty;
            // The Windows status is "true" but both dates are empty, so only the Evritra date can
            // set the band.
            WindowsBackupInfo winInfo = new WindowsBackupInfo
            {
                winLastBackup = String.Empty,
                winNextBackup = String.Empty,
                winStatus = true.ToString().ToLower()
            };

            var backupDataMock = new Mock<IBackupData>();
            backupDataMock.Setup(d => d.GetRnRInformation()).Returns(evritraInfo);
            backupDataMock.Setup(d => d.GetWindowsBackupInfo()).Returns(winInfo);
            backupDataMock.Setup(d => d.IsUsingAnotherTool()).Returns(false);
            backupDataMock.Setup(d => d.FileHistoryEnabled(true, false)).Returns(false);
            backupDataMock.Setup(d => d.FileHistoryEnabled(false, false)).Returns(false);

            business = new BackupBusiness(backupDataMock.Object);
            BackupInfo info = business.GetInformation();

            Assert.IsNotNull(info);
            Assert.IsNotNull(info.Alert);
            Assert.AreEqual(info.Alert.Category, "BackupPerformance");
            Assert.AreEqual(info.Alert.Type, "NonCritical");
            Assert.AreEqual(info.Alert.Description, "BackupNoCritical30");
        }

        [Test()]
        public void GetInformation_WindowsBackupMoreThan60Days_ReturnsRedAlert()
        {
            // The Windows status is "true" and the last backup is 61 days old, one day past the
            // 60-day mark in the test name.
            WindowsBackupInfo windowsInfo = new WindowsBackupInfo
            {
                winStatus = true.ToString().ToLower(),
                winNextBackup = String.Empty,
                winLastBackup = Util.GetFormattedDate(DateTime.Now.AddDays(-61))
            };

            var backupDataMock = new Mock<IBackupData>();
            backupDataMock.Setup(d => d.IsUsingAnotherTool()).Returns(false);

            // The Evritra info is left entirely at defaults, so only the 61-day-old Windows date
            // can decide the alert.
            EvritraBackupInfo evritraInfo = new EvritraBackupInfo();
            backupDataMock.Setup(d => d.GetWindowsBackupInfo()).Returns(windowsInfo);
            backupDataMock.Setup(d => d.GetRnRInformation()).Returns(evritraInfo);

            // This local hides the field, just as in the other-tool tests.
            BackupBusiness business = new BackupBusiness(backupDataMock.Object);
            BackupInfo info = business.GetInformation();

            Assert.NotNull(info);
            Assert.NotNull(info.Alert);
            // Only the Type is checked here, while the Evritra test below also pins the Category
            // and Description.
            Assert.AreEqual(info.Alert.Type, "Critical");
        }

        [Test()]
        public void GetInformation_EvritraBackupMoreThan60Days_ReturnsRedAlert()
        {
            var backupDataMock = new Mock<IBackupData>();
            backupDataMock.Setup(d => d.IsUsingAnotherTool()).Returns(false);
            // Here only the Evritra date is set, 61 days old. The expected description is
            // BackupCritical60, which differs from the 30-day text.
            EvritraBackupInfo evritraInfo = new EvritraBackupInfo
            {
                rnrLastBackup = Util.GetFormattedDate(DateTime.Now.AddDays(-61))
            };

            backupDataMock.Setup(d => d.GetRnRInformation()).Returns(evritraInfo);
            // The Windows info is left entirely at its defaults, so nothing from that side can
            // lower the band.
            WindowsBackupInfo windowsInfo = new WindowsBackupInfo();
            backupDataMock.Setup(d => d.GetWindowsBackupInfo()).Returns(windowsInfo);

            BackupBusiness business = new BackupBusiness(backupDataMock.Object);
            BackupInfo info = business.GetInformation();

            // Reaching Critical from the Evritra date alone shows that either source can raise the
            // 60-day alert by itself.
            Assert.NotNull(info.Alert);
            Assert.AreEqual(info.Alert.Category, "BackupPerformance");
            Assert.AreEqual(info.Alert.Type, "Critical");
            Assert.AreEqual(info.Alert.Description, "BackupCritical60");
        }
    }
}
