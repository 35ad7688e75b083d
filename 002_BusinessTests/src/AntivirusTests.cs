using Business;
using Entity;
using NUnit.Framework;
using System.Collections.Generic;
using System.Management;

namespace BusinessTests
{
    /// <summary>
    /// Reads the antivirus status of the machine, here one product reported by SecurityCenter2.
    /// </summary>
    public class AntivirusTests
    {
        AntiVirusBusiness business;
        Machine machine;

        [SetUp]
        public void Setup()
        {
            machine = new Machine().Write("wmi.xml", "<wmi><namespace name=\"root\\SecurityCenter2\"><class name=\"AntivirusProduct\"><instance>" +
                "<p name=\"displayName\">Antivirus</p><p name=\"productState\" type=\"uint32\">397312</p></instance></class></namespace></wmi>");
            business = new AntiVirusBusiness();
        }

        [TearDown]
        public void TearDown() { machine.Dispose(); }
        
        [Test]
        public void GetInformation_ReturnNotNullNotEmptyInfo()
        {
            List<AntiVirus> list = business.GetInformation();

            Assert.NotNull(list);
            CollectionAssert.IsNotEmpty(list);
        }
    }
}
