using System.Collections.Generic;
using NUnit.Framework;
using Business;
using Entity;

namespace BusinessTests
{
    [TestFixture]
    internal class StatusTests
    {
        #region Constructor

        StatusBusiness business;
        Machine machine;

        /// <summary>
        /// NUnit builds one fixture instance and reuses it, so this single StatusBusiness is shared
        /// by every test below, on one machine with the shipped status file.
        /// </summary>
        public StatusTests()
        {
            machine = new Machine();
            business = new StatusBusiness();
        }

        [OneTimeTearDown]
        public void TearDown() { machine.Dispose(); }

        #endregion

        #region Public Methods

        /// <summary>
        /// A test for GetInformationMethod
        /// </summary>
        [Test]
        public void GetInformation_ReturnsIsNotNullOrEmpty()
        {
            List<StatusInfo> result = business.GetInformation();

            Assert.IsNotNull(result);
            CollectionAssert.IsNotEmpty(result);

        }

        /// <summary>
        /// A test for GetStatusValue
        /// </summary>
        [Test]
        public void GetStatusValue_ReturnsNotNull()
        {
            StatusInfo Status = business.GetStatusValue("firewallScreen");
            Assert.IsNotNull(Status);
        }

        /// <summary>
        /// A test for SetStatusValue
        /// </summary>
        [Test]
        public void SetStatusValue_ReturnsInformationModified()
        {
            // This writes "Critical" to the stored warranty status and leaves it there. Later
            // tests that read statuses see the changed value.
            StatusInfo Status = business.GetStatusValue("warrantyScreen");
            Status.Status = "Critical";
            business.SetStatusValue(Status);
            Status = new StatusInfo();
            // Reading again through the business layer checks the stored value, not the local
            // object that was just edited.
            Status = business.GetStatusValue("warrantyScreen");
            Assert.IsTrue(Status.Status == "Critical");
        }

        /// <summary>
        /// A test for SaveStatusInfo
        /// </summary>
        [Test]
        public void SaveStatusInfo_ReturnsInformationsModified()
        {
            List<StatusInfo> information = business.GetInformation();
            foreach (StatusInfo Status in information)
            {
                Status.Status = "None";
            }
            // Every status is saved as "None". The reload below checks that the whole list was
            // persisted, not just one entry.
            business.SaveStatusInfo(information);
            information = new List<StatusInfo>();
            information = business.GetInformation();
            foreach (StatusInfo Status in information)
            {
                Assert.IsTrue(Status.Status == "None");
            }
        }

        #endregion
    }
}
