using Business;
using Business.DataAccess;
using NUnit.Framework;
using Entity;

namespace BusinessTests
{
    /// <summary>
    /// Reads the real processor data of the machine running the tests, so results depend on that
    /// hardware.
    /// </summary>
    class ProcessorTests
    {
        private ProcessorBusiness business;

        [SetUp]
        protected void Setup()
        { 
        	business = new ProcessorBusiness();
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
                    // Every returned CPU entry must carry both an identifier and a logical
                    // processor count, not only the first.
                    Assert.IsNotNullOrEmpty(info.DeviceID);
                    Assert.IsNotNullOrEmpty(info.NumberOfLogicalProcessors);
                }
        }
    }
}
