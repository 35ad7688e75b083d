/*
 * Checks ProcessorBusiness.GetInformation against a Machine that describes one processor; Setup
 * gives each test a fresh Machine and business, and TearDown disposes the Machine.
 */
using Business;
using Business.DataAccess;
using NUnit.Framework;
using Entity;

namespace BusinessTests
{
    /// <summary>
    /// Reads the processor data of the machine that the WMI stand-in describes.
    /// </summary>
    class ProcessorTests
    {
        private ProcessorBusiness business;
        private Machine machine;

        [SetUp]
        protected void Setup()
        { 
            // One Win32_Processor instance with DeviceID CPU0 and 8 logical processors, so the
            // list should hold at least this entry.
            machine = new Machine().Wmi("Win32_Processor", "<instance><p name=\"DeviceID\">CPU0</p><p name=\"NumberOfLogicalProcessors\" type=\"uint32\">8</p></instance>");
        	business = new ProcessorBusiness();
        }

        [TearDown]
        protected void TearDown()
        {
            machine.Dispose();
        }

        [Test]
        public void ReturnsAtLeastOneCPU()
        {
            var data = business.GetInformation();
            Assert.IsNotNull(data);
            Assert.IsTrue(data.Count > 0);
        }

        [Test]
        public void ReturnsConsistentInformation()
        {
            var data = business.GetInformation();
            
            Assert.IsNotNull(data);
            Assert.IsTrue(data.Count > 0);
            foreach (CPUInfo info in data)
                {
                    Assert.IsNotNullOrEmpty(info.DeviceID);
                    // The logical processor count is checked as a string, so CPUInfo holds it as
                    // text rather than as a number.
                    Assert.IsNotNullOrEmpty(info.NumberOfLogicalProcessors);
                }
        }
    }
}
