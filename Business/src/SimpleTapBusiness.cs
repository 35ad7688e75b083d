using System.Collections.Generic;
using Entity;

namespace Business
{
    /// <summary>
    /// The screen status file that the SimpleTap deskband shows (status.xml in Local Store).
    /// </summary>
    public static class SimpleTapBusiness
    {
        /// <summary>
        /// Sets every screen's status to "None"; a missing file is created that way.
        /// </summary>
        public static void CreateSimpleTapXML()
        {
            StatusBusiness business = new StatusBusiness();
            List<StatusInfo> statuses = business.GetInformation();
            statuses.ForEach(s => s.Status = AlertType.NONE);
            business.SaveStatusInfo(statuses);
        }
    }
}
