using Business;
using Entity;
using NUnit.Framework;

namespace BusinessTests
{
    /// <summary>
    /// The jobs no first-commit test covers: settings and the initial values, on a notebook
    /// described by WMI.
    /// </summary>
    [TestFixture]
    public class BusinessJobsTests
    {
        Machine machine;

        [SetUp]
        public void Setup()
        {
            machine = new Machine().Wmi(
                "Win32_BIOS", "<instance><p name=\"SerialNumber\"> PF0TEST1 </p><p name=\"SMBIOSBIOSVersion\">N1ET50W</p></instance>",
                "Win32_OperatingSystem", "<instance><p name=\"Caption\">Windows 10 Pro</p><p name=\"SystemDirectory\">C:\\Windows\\system32</p></instance>",
                "Win32_ComputerSystemProduct", "<instance><p name=\"Name\">20XW</p><p name=\"Version\">Series 5 Pro</p></instance>",
                "Win32_SystemEnclosure", "<instance><p name=\"ChassisTypes\" type=\"uint16[]\">10</p></instance>");
        }

        [TearDown]
        public void TearDown() { machine.Dispose(); }

        [Test]
        public void Settings_ValueSet_IsReadBackWithTheOthers()
        {
            new SettingsBusiness().SetSettingsValue("MonitorBackup", "0");
            SettingsInfo info = new SettingsBusiness().GetInformation();
            Assert.AreEqual("0", info.MonitorBackup);
            Assert.AreEqual("1", info.MonitorMemory);
        }

        [Test]
        public void InitialValues_ReadFromBiosOsProductAndSettings()
        {
            InitialValuesInfo info = new InitialValuesBusiness().GetInformation();
            Assert.AreEqual("PF0TEST1", info.SerialNumber);
            Assert.AreEqual("N1ET50W", info.SMBIOSBIOSVersion);
            Assert.AreEqual("Windows 10 Pro", info.OS);
            Assert.AreEqual("20XW", info.Product);
            Assert.AreEqual("Series", info.MachineType);
            Assert.AreEqual(ChassisTypeEnum.NOTEBOOK, info.ChassisTypes);
            Assert.IsNull(info.ERRO);
        }
    }
}
