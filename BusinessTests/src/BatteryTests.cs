/*
 * Tests for BatteryBusiness.GetInformation that replace its IBatteryData source with a Moq mock,
 * so each case decides exactly which battery records or EM9 status bits the business layer
 * receives. Each test builds either a BatteryInfo list or a long status word, wires it to the
 * mock's getters, constructs BatteryBusiness over the mock object, calls GetInformation once and
 * asserts on the returned list's size and on each entry's Condition and Alert. The first group
 * feeds ready-made records through GetThinkBatteryInfo and GetIdeaBatteryInfo. The EM9 groups make
 * GetIdeaBatteryInfo return null and encode battery state as the bit flags in the constants block
 * instead, with DUAL_BATTERY_SUPPORT marking the two-battery cases that read entry 1. Alerts are
 * checked by their Type string, "Critical" or "NonCritical", and in some cases by their
 * Description.
 */
using System.Collections.Generic;
using NUnit.Framework;
using Business;
using Entity;
using Business.DataAccess.Interfaces;
using Moq;
namespace BusinessTests
{
    /// <summary>
    /// NUnit creates this fixture and runs Setup before every test, so the shared field starts
    /// fresh each time; most cases build their own BatteryBusiness in a local variable instead.
    /// </summary>
    [TestFixture]
    public class BatteryTests
    {

        #region Constants

        /// <summary>
        /// Single-bit flags for the long status word returned by GetIdeaEM9BatteryStatus. Each
        /// value is a distinct power of two (8 is bit 3 and 16384 is bit 14), so XOR-ing any set of
        /// them onto zero turns on exactly those bits and no two flags collide.
        /// </summary>
        private const long PRIMARY_BATTERY_DAMAGED = 8L;
        private const long PRIMARY_BATTERY_UNAUTHORIZED = 128L;
        private const long PRIMARY_BATTERY_WEAK = 256L;
        /// <summary>
        /// The secondary-battery flags appear in these tests only together with
        /// DUAL_BATTERY_SUPPORT, while the primary flags are always used alone.
        /// </summary>
        private const long SECONDARY_BATTERY_DAMAGED = 16L;
        private const long SECONDARY_BATTERY_UNAUTHORIZED = 1024L;
        private const long SECONDARY_BATTERY_WEAK = 8192L;
        /// <summary>
        /// Every two-battery case sets this bit and then reads entry 1 of the result, so those
        /// tests expect it to make GetInformation produce a second entry.
        /// </summary>
        private const long DUAL_BATTERY_SUPPORT = 16384L;

        #endregion Constants

        /// <summary>
        /// Replaced in Setup before each test; the EM9 tests then overwrite it with an instance
        /// built over their mock, and the other tests leave it unused.
        /// </summary>
        private BatteryBusiness business;

        /// <summary>
        /// Runs before every test, so an instance assigned by one EM9 case never leaks into the
        /// next.
        /// </summary>
        [SetUp]
        public void Setup() {
            // The parameterless constructor takes no mock, so this default instance serves only as
            // a placeholder until a test replaces it.
            business = new BatteryBusiness();
        }

        /// <summary>
        /// Lets one case run as a plain program, outside the NUnit runner. Setup is not called on
        /// this path, which is harmless here because the chosen test builds its own BatteryBusiness
        /// from a mock and never reads the field.
        /// </summary>
        public static void Main(string[] args)
        {
            var test = new BatteryTests();
            test.GetInformation_BatteryNotDetermined_ReturnsYellowAlert();
        }

        /// <summary>
        /// Should return 1 battery, query for it, verify the fields are not null, and return it this way... 
        /// </summary>
        [Test]
        public void GetInformation_SystemHas1Battery_Returns1Battery()
        {
            // A Moq mock with default behaviour: any member without a Setup returns its type's
            // default value, so unconfigured bool checks such as IsIdea answer false.
            var dataMock = new Mock<IBatteryData>();
            // Baseline record used by most cases: software flag "false", a charging condition, "-"
            // for both capacities and RC "0". Later tests copy it and change one or two fields to
            // steer which alert, if any, is produced.
            var b = new BatteryInfo
            {
                BatterySoftwareInstaled = "false",
                ID = "",
                BatteryNo = "main",
                Condition = BatteryStatusEnum.BatteryCharging,
                DeviceName = "",
                DesignCapacity = "-",
                FullChargeCapacity = "-",
                IsEvritraBattery = "",
                Warranty = "",
                ValidWarranty = "false",
                OriginalBattery = "false",
                RC = "0"
            };
            var batteryList = new List<BatteryInfo>();
            batteryList.Add(b);

            // The same list is returned by the Idea getter and by the Think getter for both
            // argument values. The test therefore passes no matter which platform path or flag
            // GetInformation chooses.
            dataMock.Setup(d => d.GetIdeaBatteryInfo()).Returns(batteryList);
            dataMock.Setup(d => d.GetThinkBatteryInfo(false)).Returns(batteryList);
            dataMock.Setup(d => d.GetThinkBatteryInfo(true)).Returns(batteryList);
            
           
            // Injecting the mock object means GetInformation reads only the data configured above.
            var bb = new BatteryBusiness(dataMock.Object);

            var b_status = bb.GetInformation();
            // An exact count of 1 means GetInformation neither drops the record nor adds one of
            // its own.
            Assert.True(b_status.Count == 1);

            Assert.NotNull(b_status);

            foreach (var info in b_status)
            {
                Assert.NotNull(info);
                Assert.NotNull(info.Condition);
                // The record went in as BatteryCharging, so getting GetInformationTimeOut back
                // would mean the data read was treated as timed out instead of being used.
                Assert.AreNotEqual(info.Condition, BatteryStatusEnum.GetInformationTimeOut);
            }
        }


        [Test]
        public void GetInformation_SystemHas2Batteries_Returns2Batteries()
        {
            // Same arrangement as the one-battery case, except that the list holds two records
            // whose only difference is BatteryNo, "main" versus "second".
            var dataMock = new Mock<IBatteryData>();
            var b = new BatteryInfo
            {
                BatterySoftwareInstaled = "false",
                ID = "",
                BatteryNo = "main",
                Condition = BatteryStatusEnum.BatteryCharging,
                DeviceName = "",
                DesignCapacity = "-",
                FullChargeCapacity = "-",
                IsEvritraBattery = "",
                Warranty = "",
                ValidWarranty = "false",
                OriginalBattery = "false",
                RC = "0"
            };
            var bb = new BatteryInfo
            {
                BatterySoftwareInstaled = "false",
                ID = "",
                BatteryNo = "second",
                Condition = BatteryStatusEnum.BatteryCharging,
                DeviceName = "",
                DesignCapacity = "-",
                FullChargeCapacity = "-",
                IsEvritraBattery = "",
                Warranty = "",
                ValidWarranty = "false",
                OriginalBattery = "false",
                RC = "0"
            };
            var batteryList = new List<BatteryInfo>();
            batteryList.Add(b);
            batteryList.Add(bb);

            dataMock.Setup(d => d.GetIdeaBatteryInfo()).Returns(batteryList);
            dataMock.Setup(d => d.GetThinkBatteryInfo(false)).Returns(batteryList);
            // Both records come back from every getter together, so the expected count of 2 holds
            // whichever getter is used.
            dataMock.Setup(d => d.GetThinkBatteryInfo(true)).Returns(batteryList);
           
            var batteryBusiness = new BatteryBusiness(dataMock.Object);

            var b_status = batteryBusiness.GetInformation();
            Assert.NotNull(b_status);
            // Exactly two entries shows that records differing only in BatteryNo are kept separate
            // and not merged.
            Assert.True(b_status.Count == 2);

            foreach (var info in b_status)
            {
                Assert.NotNull(info);
                Assert.NotNull(info.Condition);
                Assert.AreNotEqual(info.Condition, BatteryStatusEnum.GetInformationTimeOut);
            }
        }

        /// <summary>
        /// Apart from the baseline, only OriginalBattery changes, to "true". This leaves the
        /// missing-software flag as the one reason for an alert, and that alert is expected to be
        /// NonCritical.
        /// </summary>
        [Test]
        public void GetInformation_NoSoftwareInstalled_ReturnsYellowAlert()
        {
            var dataMock = new Mock<IBatteryData>();
            var b = new BatteryInfo
            {
                BatterySoftwareInstaled = "false",
                ID = "",
                BatteryNo = "main",
                Condition = BatteryStatusEnum.BatteryCharging,
                DeviceName = "",
                DesignCapacity = "-",
                FullChargeCapacity = "-",
                IsEvritraBattery = "",
                Warranty = "",
                ValidWarranty = "false",
                OriginalBattery = "true",
                RC = "0"
            };
            var batteryList = new List<BatteryInfo>();
            batteryList.Add(b);

            // Registration order among the three Setups has no effect, because each one matches a
            // different call.
            dataMock.Setup(d => d.GetThinkBatteryInfo(false)).Returns(batteryList);
            dataMock.Setup(d => d.GetThinkBatteryInfo(true)).Returns(batteryList);
            dataMock.Setup(d => d.GetIdeaBatteryInfo()).Returns(batteryList);
          
            var bb = new BatteryBusiness(dataMock.Object);

            var b_status = bb.GetInformation();
            Assert.NotNull(b_status);
            Assert.True(b_status.Count>0);
            foreach (var info in b_status)
            {
                Assert.NotNull(info);
                Assert.NotNull(info.Condition);
                Assert.AreNotEqual(info.Condition, BatteryStatusEnum.GetInformationTimeOut);
                // The string flag must pass through unchanged, which ties the NonCritical alert to
                // the value "false".
                Assert.AreEqual(info.BatterySoftwareInstaled, "false");
                Assert.NotNull(info.Alert);
                Assert.AreEqual(info.Alert.Type, "NonCritical");
                }
        }

        /// <summary>
        /// The software flag is "true" here, so the missing-software alert cannot fire. Both
        /// IsEvritraBattery and OriginalBattery are "false", and the expected alert is Critical.
        /// </summary>
        [Test]
        public void GetInformation_NotEvritraBattery_ReturnsRedAlert()
        {
            var dataMock = new Mock<IBatteryData>();
            var b = new BatteryInfo
            {
                BatterySoftwareInstaled = "true",
                ID = "",
                BatteryNo = "main",
                Condition = BatteryStatusEnum.BatteryCharging,
                DeviceName = "",
                DesignCapacity = "-",
                FullChargeCapacity = "-",
                IsEvritraBattery = "false",
                Warranty = "",
                ValidWarranty = "false",
                OriginalBattery = "false",
                RC = "0"
            };
            var batteryList = new List<BatteryInfo>();
            batteryList.Add(b);

            dataMock.Setup(d => d.GetThinkBatteryInfo(false)).Returns(batteryList);
            dataMock.Setup(d => d.GetThinkBatteryInfo(true)).Returns(batteryList);
            dataMock.Setup(d => d.GetIdeaBatteryInfo()).Returns(batteryList);
            
            var bb = new BatteryBusiness(dataMock.Object);

            var b_status = bb.GetInformation();
            Assert.NotNull(b_status);
            Assert.True(b_status.Count > 0);

            foreach (var info in b_status)
            {
                Assert.NotNull(info);
                Assert.NotNull(info.Condition);
                Assert.AreNotEqual(info.Condition, BatteryStatusEnum.GetInformationTimeOut);
                // OriginalBattery must come back as the "false" it went in with, which confirms
                // that the Critical alert belongs to a record still marked as not original.
                Assert.AreEqual(info.OriginalBattery, "false");
                Assert.NotNull(info.Alert);
                Assert.AreEqual(info.Alert.Type, "Critical");
            }
        }

        /// <summary>
        /// Software installed and an original battery remove the other alert triggers, so the Poor
        /// condition alone has to produce the Critical alert checked below.
        /// </summary>
        [Test]
        public void GetInformation_BatteryPoor_ReturnsRedAlert()
        {
            var dataMock = new Mock<IBatteryData>();
            var b = new BatteryInfo
            {
                BatterySoftwareInstaled = "true",
                ID = "",
                BatteryNo = "main",
                Condition = BatteryStatusEnum.Poor,
                DeviceName = "",
                DesignCapacity = "-",
                FullChargeCapacity = "-",
                IsEvritraBattery = "",
                Warranty = "",
                ValidWarranty = "false",
                OriginalBattery = "true",
                RC = "0"
            };
            var batteryList = new List<BatteryInfo>();
            batteryList.Add(b);

            dataMock.Setup(d => d.GetThinkBatteryInfo(false)).Returns(batteryList);
            dataMock.Setup(d => d.GetThinkBatteryInfo(true)).Returns(batteryList);
            dataMock.Setup(d => d.GetIdeaBatteryInfo()).Returns(batteryList);
            
            var bb = new BatteryBusiness(dataMock.Object);

            var b_status = bb.GetInformation();
            Assert.NotNull(b_status);
            Assert.True(b_status.Count > 0);

            foreach (var info in b_status)
            {
                Assert.NotNull(info);
                Assert.NotNull(info.Condition);
                Assert.AreEqual(info.Condition, BatteryStatusEnum.Poor);//0
                Assert.NotNull(info.Alert);
                Assert.AreEqual(info.Alert.Type, "Critical");
                // Besides the Type, the Description must match exactly, which pins down which
                // message key the Poor condition uses.
                Assert.AreEqual(info.Alert.Description, "BatteryConditionValuePoor");
            }
        }

        /// <summary>
        /// Same isolation as the Poor case, with Condition set to Fair; the expected alert drops to
        /// NonCritical and carries its own Description.
        /// </summary>
        [Test]
        public void GetInformation_BatteryFair_ReturnsYellowAlert()
        {
            var dataMock = new Mock<IBatteryData>();
            var b = new BatteryInfo
            {
                BatterySoftwareInstaled = "true",
                ID = "",
                BatteryNo = "main",
                Condition = BatteryStatusEnum.Fair,
                DeviceName = "",
                DesignCapacity = "-",
                FullChargeCapacity = "-",
                IsEvritraBattery = "",
                Warranty = "",
                ValidWarranty = "false",
                OriginalBattery = "true",
                RC = "0"
            };
            var batteryList = new List<BatteryInfo>();
            batteryList.Add(b);
           
            dataMock.Setup(d => d.GetThinkBatteryInfo(false)).Returns(batteryList);
            dataMock.Setup(d => d.GetThinkBatteryInfo(true)).Returns(batteryList);
            dataMock.Setup(d => d.GetIdeaBatteryInfo()).Returns(batteryList);
         
            var bb = new BatteryBusiness(dataMock.Object);

            var b_status = bb.GetInformation();
            Assert.NotNull(b_status);
            Assert.True(b_status.Count > 0);

            foreach (var info in b_status)
            {
                Assert.NotNull(info);
                Assert.NotNull(info.Condition);
                Assert.AreEqual(info.Condition, BatteryStatusEnum.Fair);//1
                Assert.NotNull(info.Alert);
                Assert.AreEqual(info.Alert.Type, "NonCritical");
                // The Fair description key must differ from the Poor one, so the two conditions
                // can be told apart by Description as well as by Type.
                Assert.AreEqual(info.Alert.Description, "BatteryConditionValueFair");
            }
        }

        /// <summary>
        /// With a Good condition, software installed and an original battery, no alert is expected
        /// at all.
        /// </summary>
        [Test]
        public void GetInformation_BatteryGood_ReturnsNoAlert()
        {
            var dataMock = new Mock<IBatteryData>();
            var b = new BatteryInfo
            {
                BatterySoftwareInstaled = "true",
                ID = "",
                BatteryNo = "main",
                Condition = BatteryStatusEnum.Good,
                DeviceName = "",
                DesignCapacity = "-",
                FullChargeCapacity = "-",
                IsEvritraBattery = "",
                Warranty = "",
                ValidWarranty = "false",
                OriginalBattery = "true",
                RC = "0"
            };
            var batteryList = new List<BatteryInfo>();
            batteryList.Add(b);

            // Describes a ThinkPad notebook that is neither Idea nor Edge; without these Setups
            // every Is check would default to false.
            dataMock.Setup(d => d.IsIdea()).Returns(false);
            dataMock.Setup(d => d.IsNotebook()).Returns(true);
            dataMock.Setup(d => d.IsThinkPad()).Returns(true);
            dataMock.Setup(d => d.IsEdge()).Returns(false);

            dataMock.Setup(d => d.GetThinkBatteryInfo(false)).Returns(batteryList);
            dataMock.Setup(d => d.GetThinkBatteryInfo(false)).Returns(batteryList);
            dataMock.Setup(d => d.GetThinkBatteryInfo(true)).Returns(batteryList);
            // The Idea getter is still configured, so the test also holds if GetInformation reads
            // that source on this profile.
            dataMock.Setup(d => d.GetIdeaBatteryInfo()).Returns(batteryList);
            
            var bb = new BatteryBusiness(dataMock.Object);

            var b_status = bb.GetInformation();
            Assert.NotNull(b_status);
            Assert.True(b_status.Count > 0);

            foreach (var info in b_status)
            {
                Assert.NotNull(info);
                Assert.NotNull(info.Condition);
                Assert.AreEqual(info.Condition, BatteryStatusEnum.Good);//2
                // The Alert property must be null, not an alert object carrying an empty Type.
                Assert.Null(info.Alert);
            }
        }


        /// <summary>
        /// This is the case Main runs directly; it uses the same ThinkPad profile as the Good case,
        /// with Condition set to Not_Determined.
        /// </summary>
        [Test]
        public void GetInformation_BatteryNotDetermined_ReturnsYellowAlert()
        {
            var dataMock = new Mock<IBatteryData>();
            var b = new BatteryInfo
            {
                BatterySoftwareInstaled = "true",
                ID = "",
                BatteryNo = "main",
                Condition = BatteryStatusEnum.Not_Determined,
                DeviceName = "",
                DesignCapacity = "-",
                FullChargeCapacity = "-",
                IsEvritraBattery = "",
                Warranty = "",
                ValidWarranty = "false",
                OriginalBattery = "true",
                RC = "0"
            };
            var batteryList = new List<BatteryInfo>();
            batteryList.Add(b);

            dataMock.Setup(d => d.GetThinkBatteryInfo(false)).Returns(batteryList);
            dataMock.Setup(d => d.GetThinkBatteryInfo(true)).Returns(batteryList);
            dataMock.Setup(d => d.GetIdeaBatteryInfo()).Returns(batteryList);
            dataMock.Setup(d => d.IsIdea()).Returns(false);
            dataMock.Setup(d => d.IsNotebook()).Returns(true);
            dataMock.Setup(d => d.IsThinkPad()).Returns(true);
            dataMock.Setup(d => d.IsEdge()).Returns(false);
            var bb = new BatteryBusiness(dataMock.Object);

            var b_status = bb.GetInformation();
            Assert.NotNull(b_status);
            Assert.True(b_status.Count > 0);

            foreach (var info in b_status)
            {
                Assert.NotNull(info);
                Assert.NotNull(info.Condition);
                // Not_Determined must come back unchanged and not be rewritten to some other
                // condition.
                Assert.AreEqual(info.Condition, BatteryStatusEnum.Not_Determined);//9
                Assert.NotNull(info.Alert);
                Assert.AreEqual(info.Alert.Type, "NonCritical");
                // An undetermined reading is expected to give a NonCritical alert with its own
                // Description key, not the Fair or Poor key.
                Assert.AreEqual(info.Alert.Description, "BatteryNotDetermined");
            }
        }

        #region EM9 check
        /* Important information
         * Check "Can't display EM9 information" manually to determine the correct status
         */

        [Test]
        public void GetInformation_EM9Damage_ReturnsRedAlert()
        {
            //Creating mock response for the data wrapper. Difference is there is no data from conventional battery
            var dataMock = new Mock<IBatteryData>();
            // These four answers describe an Idea notebook that is neither a ThinkPad nor an Edge;
            // every EM9 test below uses this same profile.
            dataMock.Setup(d => d.IsIdea()).Returns(true);
            dataMock.Setup(d => d.IsNotebook()).Returns(true);
            dataMock.Setup(d => d.IsThinkPad()).Returns(false);
            dataMock.Setup(d => d.IsEdge()).Returns(false);
            // It.IsAny<string>() matches every argument, so whatever name GetInformation passes,
            // it gets the placeholder "Path". The status lookup below also matches any path, so
            // the string's actual value never matters.
            dataMock.Setup(d => d.GetEM9Path(It.IsAny<string>())).Returns("Path");

            // XOR onto zero turns on only the primary-damaged bit, so the status word is 8.
            long response = 0;
            response ^= PRIMARY_BATTERY_DAMAGED;

            // The cast is required because Moq's Returns has both a value overload and a delegate
            // overload, and a bare null would be ambiguous between them. Returning null means no
            // ordinary battery records exist, so any entry in the result has to come from the EM9
            // status.
            dataMock.Setup(d => d.GetIdeaBatteryInfo()).Returns((List<BatteryInfo>)null);
            // Every call to the status lookup returns the prepared word, whatever path it
            // receives.
            dataMock.Setup(d => d.GetIdeaEM9BatteryStatus(It.IsAny<string>())).Returns(response);

            //Start testing
            business = new BatteryBusiness(dataMock.Object);

            // Called on the shared field, which now holds the mock-backed instance instead of the
            // one Setup created.
            var baseInfoBattery = business.GetInformation();

            Assert.NotNull(baseInfoBattery);
            // IsNotEmpty proves only that at least one entry exists, which is all that reading
            // entry 0 needs.
            CollectionAssert.IsNotEmpty(baseInfoBattery);
            // Bit 3 alone must map the first battery to Damage, and the alert must be Critical.
            Assert.IsTrue(baseInfoBattery[0].Condition == BatteryStatusEnum.Damage);
            Assert.IsNotNull(baseInfoBattery[0].Alert);
            Assert.IsTrue(baseInfoBattery[0].Alert.Type.Equals("Critical"));
        }

        [Test]
        public void GetInformation_EM9Weak_ReturnsYellowAlert()
        {
            var dataMock = new Mock<IBatteryData>();
            dataMock.Setup(d => d.IsIdea()).Returns(true);
            dataMock.Setup(d => d.IsNotebook()).Returns(true);
            dataMock.Setup(d => d.IsThinkPad()).Returns(false);
            dataMock.Setup(d => d.IsEdge()).Returns(false);
            dataMock.Setup(d => d.GetEM9Path(It.IsAny<string>())).Returns("Path");

            long response = 0;
            // Only the primary-weak bit is on, so the status word is 256.
            response ^= PRIMARY_BATTERY_WEAK;

            dataMock.Setup(d => d.GetIdeaBatteryInfo()).Returns((List<BatteryInfo>)null);
            dataMock.Setup(d => d.GetIdeaEM9BatteryStatus(It.IsAny<string>())).Returns(response);

            // Overwrites the instance Setup created, so this case runs against the mock.
            business = new BatteryBusiness(dataMock.Object);

            var baseInfoBattery = business.GetInformation();

            Assert.NotNull(baseInfoBattery);
            CollectionAssert.IsNotEmpty(baseInfoBattery);
            // A weak primary battery is expected to map to Weak with a NonCritical alert, one
            // level below the damaged case.
            Assert.IsTrue(baseInfoBattery[0].Condition == BatteryStatusEnum.Weak);
            Assert.IsNotNull(baseInfoBattery[0].Alert);
            Assert.IsTrue(baseInfoBattery[0].Alert.Type.Equals("NonCritical"));
        }

        [Test]
        public void GetInformation_EM9Unauthorized_ReturnsRedAlert()
        {
            var dataMock = new Mock<IBatteryData>();
            dataMock.Setup(d => d.IsIdea()).Returns(true);
            dataMock.Setup(d => d.IsNotebook()).Returns(true);
            dataMock.Setup(d => d.IsThinkPad()).Returns(false);
            dataMock.Setup(d => d.IsEdge()).Returns(false);
            dataMock.Setup(d => d.GetEM9Path(It.IsAny<string>())).Returns("Path");

            long response = 0;
            // Only the primary-unauthorized bit is on, so the status word is 128.
            response ^= PRIMARY_BATTERY_UNAUTHORIZED;

            dataMock.Setup(d => d.GetIdeaBatteryInfo()).Returns((List<BatteryInfo>)null);
            dataMock.Setup(d => d.GetIdeaEM9BatteryStatus(It.IsAny<string>())).Returns(response);

            business = new BatteryBusiness(dataMock.Object);

            var baseInfoBattery = business.GetInformation();

            Assert.NotNull(baseInfoBattery);
            CollectionAssert.IsNotEmpty(baseInfoBattery);
            // Unauthorized maps to its own condition value and, like Damage, raises a Critical
            // alert.
            Assert.IsTrue(baseInfoBattery[0].Condition == BatteryStatusEnum.Unauthorized);
            Assert.IsNotNull(baseInfoBattery[0].Alert);
            Assert.IsTrue(baseInfoBattery[0].Alert.Type.Equals("Critical"));
        }

        [Test]
        public void GetInformation_EM9Normal_NoAlert()
        {
            var dataMock = new Mock<IBatteryData>();
            dataMock.Setup(d => d.IsIdea()).Returns(true);
            dataMock.Setup(d => d.IsNotebook()).Returns(true);
            dataMock.Setup(d => d.IsThinkPad()).Returns(false);
            dataMock.Setup(d => d.IsEdge()).Returns(false);
            dataMock.Setup(d => d.GetEM9Path(It.IsAny<string>())).Returns("Path");

            // No bit is set, so the status word is 0 and the lookup reports neither damage,
            // weakness nor an unauthorized battery.
            long response = 0;

            dataMock.Setup(d => d.GetIdeaBatteryInfo()).Returns((List<BatteryInfo>)null);
            dataMock.Setup(d => d.GetIdeaEM9BatteryStatus(It.IsAny<string>())).Returns(response);

            business = new BatteryBusiness(dataMock.Object);

            var baseInfoBattery = business.GetInformation();

            Assert.NotNull(baseInfoBattery);
            CollectionAssert.IsNotEmpty(baseInfoBattery);
            // A zero word must still produce one entry, with a Normal condition and a null Alert.
            Assert.IsTrue(baseInfoBattery[0].Condition == BatteryStatusEnum.Normal);
            Assert.IsNull(baseInfoBattery[0].Alert);
        }

        #endregion EM9 check

        #region EM9 check 2 batteries
        /* Important information
         * Check "Can't display EM9 information" manually to determine the correct status
         */
        [Test]
        public void GetInformation_EM9NormalTwoBatteries_NoAlert()
        {
            var dataMock = new Mock<IBatteryData>();
            dataMock.Setup(d => d.IsIdea()).Returns(true);
            dataMock.Setup(d => d.IsNotebook()).Returns(true);
            dataMock.Setup(d => d.IsThinkPad()).Returns(false);
            dataMock.Setup(d => d.IsEdge()).Returns(false);
            dataMock.Setup(d => d.GetEM9Path(It.IsAny<string>())).Returns("Path");

            long response = 0;
            // Only the dual-support bit is on, giving 16384 with no fault flag for either battery.
            response ^= DUAL_BATTERY_SUPPORT;

            dataMock.Setup(d => d.GetIdeaBatteryInfo()).Returns((List<BatteryInfo>)null);
            dataMock.Setup(d => d.GetIdeaEM9BatteryStatus(It.IsAny<string>())).Returns(response);

            business = new BatteryBusiness(dataMock.Object);

            var baseInfoBattery = business.GetInformation();

            Assert.NotNull(baseInfoBattery);
            CollectionAssert.IsNotEmpty(baseInfoBattery);
            // Indexing entry 1 throws and fails the test if fewer than two entries come back, so
            // this line also checks that the second battery is present.
            Assert.IsTrue(baseInfoBattery[1].Condition == BatteryStatusEnum.Normal);
            Assert.IsNull(baseInfoBattery[1].Alert);
        }

        [Test]
        public void GetInformation_EM9Damage2ndBattery_ReturnsRedAlert()
        {
            //Creating mock response for the data wrapper. Difference is there is no data from conventional battery
            var dataMock = new Mock<IBatteryData>();
            dataMock.Setup(d => d.IsIdea()).Returns(true);
            dataMock.Setup(d => d.IsNotebook()).Returns(true);
            dataMock.Setup(d => d.IsThinkPad()).Returns(false);
            dataMock.Setup(d => d.IsEdge()).Returns(false);
            dataMock.Setup(d => d.GetEM9Path(It.IsAny<string>())).Returns("Path");

            long response = 0;
            // The dual-support and secondary-damaged bits combine to 16384 ^ 16 = 16400. The
            // primary-damaged bit, 8, stays off, so only the second battery carries a fault.
            response ^= DUAL_BATTERY_SUPPORT;
            response ^= SECONDARY_BATTERY_DAMAGED;


            dataMock.Setup(d => d.GetIdeaBatteryInfo()).Returns((List<BatteryInfo>)null);
            dataMock.Setup(d => d.GetIdeaEM9BatteryStatus(It.IsAny<string>())).Returns(response);

            //Start testing
            business = new BatteryBusiness(dataMock.Object);

            var baseInfoBattery = business.GetInformation();

            Assert.NotNull(baseInfoBattery);
            CollectionAssert.IsNotEmpty(baseInfoBattery);
            // The second battery is still reported with the Damage condition value, so
            // these tests pin down that one enum value is shared by both battery slots.
            Assert.IsTrue(baseInfoBattery[1].Condition == BatteryStatusEnum.Damage);
            // The alert must sit on entry 1, the battery that carries the fault.
            Assert.IsNotNull(baseInfoBattery[1].Alert);
            Assert.IsTrue(baseInfoBattery[1].Alert.Type.Equals("Critical"));
        }

        [Test]
        public void GetInformation_EM9Weak2ndBattery_ReturnsYellowAlert()
        {
            var dataMock = new Mock<IBatteryData>();
            dataMock.Setup(d => d.IsIdea()).Returns(true);
            dataMock.Setup(d => d.IsNotebook()).Returns(true);
            dataMock.Setup(d => d.IsThinkPad()).Returns(false);
            dataMock.Setup(d => d.IsEdge()).Returns(false);
            dataMock.Setup(d => d.GetEM9Path(It.IsAny<string>())).Returns("Path");

            long response = 0;
            response ^= DUAL_BATTERY_SUPPORT;
            // Dual support plus secondary-weak gives 16384 ^ 8192 = 24576.
            response ^= SECONDARY_BATTERY_WEAK;

            dataMock.Setup(d => d.GetIdeaBatteryInfo()).Returns((List<BatteryInfo>)null);
            dataMock.Setup(d => d.GetIdeaEM9BatteryStatus(It.IsAny<string>())).Returns(response);

            business = new BatteryBusiness(dataMock.Object);

            var baseInfoBattery = business.GetInformation();

            Assert.NotNull(baseInfoBattery);
            CollectionAssert.IsNotEmpty(baseInfoBattery);
            // A weak second battery maps to Weak with a NonCritical alert, the same as the
            // single-battery weak case.
            Assert.IsTrue(baseInfoBattery[1].Condition == BatteryStatusEnum.Weak);
            Assert.IsNotNull(baseInfoBattery[1].Alert);
            // The second battery's alert level matches the primary weak case, NonCritical.
            Assert.IsTrue(baseInfoBattery[1].Alert.Type.Equals("NonCritical"));
        }

        [Test]
        public void GetInformation_EM9Unauthorized2ndBattery_ReturnsRedAlert()
        {
            var dataMock = new Mock<IBatteryData>();
            dataMock.Setup(d => d.IsIdea()).Returns(true);
            dataMock.Setup(d => d.IsNotebook()).Returns(true);
            dataMock.Setup(d => d.IsThinkPad()).Returns(false);
            dataMock.Setup(d => d.IsEdge()).Returns(false);
            dataMock.Setup(d => d.GetEM9Path(It.IsAny<string>())).Returns("Path");

            long response = 0;
            response ^= DUAL_BATTERY_SUPPORT;
            // Dual support plus secondary-unauthorized gives 16384 ^ 1024 = 17408, with all
            // primary flags off.
            response ^= SECONDARY_BATTERY_UNAUTHORIZED;


            dataMock.Setup(d => d.GetIdeaBatteryInfo()).Returns((List<BatteryInfo>)null);
            dataMock.Setup(d => d.GetIdeaEM9BatteryStatus(It.IsAny<string>())).Returns(response);

            business = new BatteryBusiness(dataMock.Object);

            var baseInfoBattery = business.GetInformation();

            Assert.NotNull(baseInfoBattery);
            CollectionAssert.IsNotEmpty(baseInfoBattery);
            // The secondary-unauthorized bit must map entry 1 to Unauthorized with a Critical
            // alert, the same result the primary flag gives entry 0.
            Assert.IsTrue(baseInfoBattery[1].Condition == BatteryStatusEnum.Unauthorized);
            Assert.IsNotNull(baseInfoBattery[1].Alert);
            Assert.IsTrue(baseInfoBattery[1].Alert.Type.Equals("Critical"));
        }
        #endregion EM9 check 2 batteries
    }
}
