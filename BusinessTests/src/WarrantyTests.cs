using NUnit.Framework;

using Business;

namespace BusinessTests
{
    /// <summary>
    ///This is a test class for WarrantyTest and is intended
    ///to contain all WarrantyTest Unit Tests
    ///</summary>
    [TestFixture]
    public class WarrantyTests
    {
        private WarrantyBusiness business;

        /// <summary>
        /// A new WarrantyBusiness is built before every test, so no state carries over between
        /// tests in this fixture.
        /// </summary>
        [SetUp]
        protected void Setup()
        {
            business = new WarrantyBusiness();
        }

        [Test]
        public void GetWarrantyData_423663P_AsSerialAnd_L1C93XY_AsProduct_ReturnsWarrantyIsAvailable()
        {
        }
    }
}
