using Business;
using Entity;
using NUnit.Framework;
using System.Collections.Generic;
using System.Management;

namespace BusinessTests
{
    /// <summary>
    /// Reads the real antivirus status of the machine, so it passes only where at least one
    /// antivirus product is reported.
    /// </summary>
    public class AntivirusTests
    {
        AntiVirusBusiness business;

        [SetUp]
        public void Setup()
        {
            business = new AntiVirusBusiness();
        }
        
        [Test]
        public void GetInformation_ReturnNotNullNotEmptyInfo()
        {
            List<AntiVirus> list = business.GetInformation();

            Assert.NotNull(list);
            CollectionAssert.IsNotEmpty(list);
        }
    }
}
