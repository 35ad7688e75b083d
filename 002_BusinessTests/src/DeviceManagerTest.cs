using NUnit.Framework;

using BusinessTests;
using Business;
using Business.DataAccess;
using Entity;

namespace BusinessTests
{
    [TestFixture]
    class DeviceManagerTest
    {
        /// <summary>
        /// Never assigned, so the test depends on Setup creating it.
        /// </summary>
        DeviceManagerBusiness business;

        [SetUp]
        public void Setup()
        { }

        [Test]
        public void GetInformation_ReturnNotNullNotEmptyInfo()
        {
            var list = business.GetInformation();
            Assert.NotNull(list);
            CollectionAssert.IsNotEmpty(list);
        }
    }
}
