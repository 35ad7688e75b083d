/*
 * Checks that FingerPrintBusiness.GetInformation takes its FingerprintInfo from the right data
 * source for each pairing of machine model and fingerprint sensor. Most tests build a Moq mock of
 * IFingerPrintData. They set the IsThinkPad and IsEdge flags and the GetSensor value, make one
 * model-and-sensor getter return a filled info, and inject the mock through the constructor before
 * calling GetInformation. Members left unset on these loose mocks return defaults, false or null,
 * so a test passes only when the business code reads the getter the test prepared. The last test
 * builds the business without a mock and feeds it WMI and registry entries through a Machine
 * instance instead.
 */
using Business;
using Entity;
using Business.DataAccess.Interfaces;
using Moq;
using NUnit.Framework;

namespace BusinessTests
{
    [TestFixture]
    public class FingerprintTests
    {
        /// <summary>
        /// Every test but the last replaces this with an instance built over a mock; the last test
        /// creates its own instances and leaves this one unused.
        /// </summary>
        private FingerPrintBusiness business;

        /// <summary>
        /// NUnit runs this before each test, so every test starts from a fresh parameterless
        /// instance even if an earlier test replaced the field.
        /// </summary>
        [SetUp]
        public void Setup()
        {
            business = new FingerPrintBusiness();
        }

        #region ValidityThink

        [Test]
        public void GetInformation_ValidityThink_ValidInformation()
        {
            //arrange
            var dataMoq = new Mock<IFingerPrintData>();
            // IsThinkPad true and IsEdge false select the ThinkPad side of the model check. With
            // Validity as the sensor, the only getter set up is
            // GetFingerPrintSoftwarePathForThinkValidity.
            dataMoq.Setup(d => d.IsThinkPad()).Returns(true);
            dataMoq.Setup(d => d.IsEdge()).Returns(false);
            dataMoq.Setup(d => d.GetSensor()).Returns(FingerPrintSensorEnum.Validity);
            // Any non-empty path will do, since the assertions below only check that PathSoftware
            // is not null or empty.
            var fingerprintInfo = new FingerprintInfo { HasFingerprint = true, PathSoftware = "executable" };
            dataMoq.Setup(d => d.GetFingerPrintSoftwarePathForThinkValidity()).Returns(fingerprintInfo);
            // Injecting the mock overwrites the instance made in Setup, so GetInformation reads
            // only the stubbed values.
            this.business = new FingerPrintBusiness(dataMoq.Object);

            //act
            var result = this.business.GetInformation();

            //assert
            Assert.NotNull(result);
            Assert.IsTrue(result.HasFingerprint);
            // These pass only if the result carries the stubbed values; any other getter would
            // have returned null from the loose mock.
            Assert.IsNotNullOrEmpty(result.PathSoftware);
        }

        #endregion

        #region AuthentecEdge

        [Test]
        public void GetInformation_AuthentecEdge_ValidInformation()
        {
            //arrange
            var dataMoq = new Mock<IFingerPrintData>();
            // The flags are the reverse of the Validity test above: IsEdge is true and IsThinkPad
            // false, with Authentec as the sensor, so only
            // GetFingerPrintSoftwarePathForEdgeAuthentec is stubbed.
            dataMoq.Setup(d => d.IsThinkPad()).Returns(false);
            dataMoq.Setup(d => d.IsEdge()).Returns(true);
            dataMoq.Setup(d => d.GetSensor()).Returns(FingerPrintSensorEnum.Authentec);
            var fingerprintInfo = new FingerprintInfo { HasFingerprint = true, PathSoftware = "executable" };
            dataMoq.Setup(d => d.GetFingerPrintSoftwarePathForEdgeAuthentec()).Returns(fingerprintInfo);
            this.business = new FingerPrintBusiness(dataMoq.Object);

            //act
            var result = this.business.GetInformation();

            //assert
            Assert.NotNull(result);
            Assert.IsTrue(result.HasFingerprint);
            Assert.IsNotNullOrEmpty(result.PathSoftware);
        }

        #endregion

        #region NoSensor

        /// <summary>
        /// Neither model check is set up, so both default to false. No_Sensor must give an empty
        /// result rather than null, with no path or link.
        /// </summary>
        [Test]
        public void GetInformation_NoSensor_HasFingerprintFalse()
        {
            //arrange
            var dataMoq = new Mock<IFingerPrintData>();
            dataMoq.Setup(d => d.GetSensor()).Returns(FingerPrintSensorEnum.No_Sensor);
            this.business = new FingerPrintBusiness(dataMoq.Object);

            //act
            var result = this.business.GetInformation();

            //assert
            Assert.NotNull(result);
            Assert.IsFalse(result.HasFingerprint);
            Assert.IsNullOrEmpty(result.PathSoftware);
            // DownloadUrl is checked as well, so No_Sensor must not offer a download either.
            Assert.IsNullOrEmpty(result.DownloadUrl);
        }

        #endregion

        #region SoftwareNotInstalled

        /// <summary>
        /// IsEdge is not set up and defaults to false, so with IsThinkPad true this goes down the
        /// ThinkPad-Authentec path.
        /// </summary>
        [Test]
        public void GetInformation_SoftwareNotInstalled_StatusDisabled()
        {
            //arrange
            var dataMoq = new Mock<IFingerPrintData>();
            dataMoq.Setup(d => d.GetSensor()).Returns(FingerPrintSensorEnum.Authentec);
            dataMoq.Setup(d => d.IsThinkPad()).Returns(true);
            // An empty PathSoftware together with a DownloadUrl models a reader whose software is
            // absent. HasFingerprint stays true while the URL gives somewhere to fetch the
            // software.
            var fingerprintInfo = new FingerprintInfo { HasFingerprint = true, PathSoftware = "", DownloadUrl = "http://vendorsite.example/downloadFingerPrintSoftware" };
            dataMoq.Setup(d => d.GetFingerPrintForThinkAuthentec()).Returns(fingerprintInfo);
            this.business = new FingerPrintBusiness(dataMoq.Object);

            //act
            var result = this.business.GetInformation();

            //assert
            Assert.IsNotNull(result);
            Assert.IsTrue(result.HasFingerprint);
            Assert.IsNullOrEmpty(result.PathSoftware);
            // The empty path and the URL must come through as stubbed, so an empty path must not
            // turn HasFingerprint false.
            Assert.IsNotNullOrEmpty(result.DownloadUrl);
        }

        #endregion

        #region ValidityEdgeMultipleSensors

        /// <summary>
        /// The sensor is Validity and IsEdge is true, and IsThinkPad is left unset, so a loose
        /// Moq mock returns false for it. Only the edge-validity getter returns data, so the test
        /// passes only if the model line picks the getter.
        /// </summary>
        [Test]
        public void GetInformation_ValidityEdge_ValidInformation()
        {
            //arrange
            var valEdge = new Mock<IFingerPrintData>();
            FingerprintInfo thinkAuthentec = null;
            FingerprintInfo edgeAuthentec = null;
            FingerprintInfo thinkValidity = null;
            var edgeValidity = new FingerprintInfo();
            edgeValidity.HasFingerprint = true;
            edgeValidity.PathSoftware = "software";
            valEdge.Setup(m => m.IsEdge()).Returns(true);
            valEdge.Setup(m => m.GetSensor()).Returns(FingerPrintSensorEnum.Validity);
            // Returning null for the other three getters matches what the loose mock would give
            // anyway, and makes plain that reading a wrong getter leaves nothing that could pass
            // the assertions.
            valEdge.Setup(m => m.GetFingerPrintForThinkAuthentec()).Returns(thinkAuthentec);
            valEdge.Setup(m => m.GetFingerPrintSoftwarePathForEdgeAuthentec()).Returns(edgeAuthentec);
            valEdge.Setup(m => m.GetFingerPrintSoftwarePathForThinkValidity()).Returns(thinkValidity);
            valEdge.Setup(m => m.GetFingerPrintForEdgeValidity()).Returns(edgeValidity);
            this.business = new FingerPrintBusiness(valEdge.Object);

            //act
            var result = this.business.GetInformation();

            //assert
            Assert.NotNull(result);
            Assert.True(result.HasFingerprint);
            Assert.IsNotNullOrEmpty(result.PathSoftware);
        }

        #endregion

        #region AuthentecThink

        /// <summary>
        /// This mirrors the test above. The sensor value is Authentec, and IsThinkPad is
        /// true and IsEdge false, so only the ThinkPad-Authentec getter is expected to supply the
        /// result.
        /// </summary>
        [Test]
        public void GetInformation_AuthentecThink_ValidInformation()
        {
            //arrange
            var dataMoq = new Mock<IFingerPrintData>();
            FingerprintInfo thinkValidity = null;
            FingerprintInfo edgeValidity = null;
            FingerprintInfo edgeAuthentec = null;
            var thinkAuthentec = new FingerprintInfo();
            thinkAuthentec.HasFingerprint = true;
            thinkAuthentec.PathSoftware = "software";
            dataMoq.Setup(m => m.IsEdge()).Returns(false);
            dataMoq.Setup(m => m.IsThinkPad()).Returns(true);
            dataMoq.Setup(m => m.GetSensor()).Returns(FingerPrintSensorEnum.Authentec);
            // The ThinkPad-Authentec getter is GetFingerPrintForThinkAuthentec, not a SoftwarePath
            // getter like the Edge one; only it returns a filled info here.
            dataMoq.Setup(m => m.GetFingerPrintForThinkAuthentec()).Returns(thinkAuthentec);
            dataMoq.Setup(m => m.GetFingerPrintSoftwarePathForEdgeAuthentec()).Returns(edgeAuthentec);
            dataMoq.Setup(m => m.GetFingerPrintSoftwarePathForThinkValidity()).Returns(thinkValidity);
            dataMoq.Setup(m => m.GetFingerPrintForEdgeValidity()).Returns(edgeValidity);
            this.business = new FingerPrintBusiness(dataMoq.Object);

            //act
            var result = this.business.GetInformation();

            //assert
            Assert.NotNull(result);
            Assert.True(result.HasFingerprint);
            Assert.IsNotNullOrEmpty(result.PathSoftware);
        }

        #endregion

        #region PreconditionsIdeaPad

        /// <summary>
        /// Here the model flags are set explicitly as well as No_Sensor, so this case passes even
        /// if the sensor check comes after the model check.
        /// </summary>
        [Test]
        public void GetInformation_IdeaNoSensor_HasFingerprintFalse()
        {
            //arrange
            var dataMoq = new Mock<IFingerPrintData>();
            dataMoq.Setup(m => m.IsThinkPad()).Returns(false);
            dataMoq.Setup(m => m.IsEdge()).Returns(false);
            dataMoq.Setup(m => m.GetSensor()).Returns(FingerPrintSensorEnum.No_Sensor);
            this.business = new FingerPrintBusiness(dataMoq.Object);

            //act
            var result = this.business.GetInformation();

            //assert
            Assert.NotNull(result);
            Assert.IsFalse(result.HasFingerprint);
            Assert.IsNullOrEmpty(result.DownloadUrl);
            Assert.IsNullOrEmpty(result.PathSoftware);
        }

        /// <summary>
        /// With both model flags false, an Authentec sensor still yields no fingerprint, so the
        /// model check, not the sensor value, decides the result. No getter is set up, so any
        /// getter call returns null.
        /// </summary>
        [Test]
        public void GetInformation_IdeaAuthentec_HasFingerprintFalse()
        {
            //arrange
            var dataMoq = new Mock<IFingerPrintData>();
            dataMoq.Setup(m => m.IsThinkPad()).Returns(false);
            dataMoq.Setup(m => m.IsEdge()).Returns(false);
            dataMoq.Setup(m => m.GetSensor()).Returns(FingerPrintSensorEnum.Authentec);
            this.business = new FingerPrintBusiness(dataMoq.Object);

            //act
            var result = this.business.GetInformation();

            //assert
            Assert.NotNull(result);
            Assert.IsFalse(result.HasFingerprint);
            Assert.IsNullOrEmpty(result.DownloadUrl);
            Assert.IsNullOrEmpty(result.PathSoftware);
        }

        /// <summary>
        /// Same as the Authentec case but with a Validity sensor, so neither sensor type counts
        /// when IsThinkPad and IsEdge are both false.
        /// </summary>
        [Test]
        public void GetInformation_IdeaValidity_HasFingerprintFalse()
        {
            //arrange
            var dataMoq = new Mock<IFingerPrintData>();
            dataMoq.Setup(m => m.IsThinkPad()).Returns(false);
            dataMoq.Setup(m => m.IsEdge()).Returns(false);
            dataMoq.Setup(m => m.GetSensor()).Returns(FingerPrintSensorEnum.Validity);
            this.business = new FingerPrintBusiness(dataMoq.Object);

            //act
            var result = this.business.GetInformation();

            //assert
            Assert.NotNull(result);
            Assert.IsFalse(result.HasFingerprint);
            Assert.IsNullOrEmpty(result.DownloadUrl);
            Assert.IsNullOrEmpty(result.PathSoftware);
        }

        #endregion

        #region AuthentecEdgeSoftwarePath

        /// <summary>
        /// A ThinkPad Edge with an Authentec sensor, first without the TrueSuite key, then with the
        /// key but no TBA_HOME value: the reader is reported, with no software path.
        /// </summary>
        [Test]
        public void GetInformation_AuthentecEdgeWithoutTrueSuiteValues_NullPath()
        {
            // The using block disposes machine when the test ends. The business instances here are
            // built without a mock, so the test expects them to read the WMI and registry entries
            // set up through it.
            using (Machine machine = new Machine())
            {
                // With this Version value and the key under Enum\USB, the test expects
                // HasFingerprint to be true. This Registry call passes only a key path, with no
                // value name or data.
                machine.Wmi("Win32_ComputerSystemProduct", "<instance><p name=\"Version\">ThinkPad Edge E14</p></instance>")
                    .Registry(@"SYSTEM\CurrentControlSet\Enum\USB\VID_147E&PID_1000");
                FingerprintInfo result = new FingerPrintBusiness().GetInformation();
                Assert.IsTrue(result.HasFingerprint);
                // No TrueSuite key has been added yet, so there is no software path to report.
                Assert.IsNull(result.PathSoftware);

                // This adds the TrueSuite key with only an Appname value; with no TBA_HOME value
                // beside it, the path must still be null.
                machine.Registry(@"SOFTWARE\Authentec\TrueSuite", "Appname", "TrueSuite.exe");
                // A new FingerPrintBusiness is built after the registry change, so this check
                // covers the TrueSuite key being present.
                Assert.IsNull(new FingerPrintBusiness().GetInformation().PathSoftware);
            }
        }

        #endregion
    }
}
