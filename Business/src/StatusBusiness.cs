using System.Collections.Generic;
using Entity;
using System.Xml.Serialization;
using System.Xml.Schema;

using Business.Alert;
using Business.DataAccess.Interfaces;
using Business.DataAccess;

namespace Business
{
    /// <summary>
    /// Thin wrapper that forwards each call to the status data layer.
    /// </summary>
    public class StatusBusiness : Business<List<StatusInfo>, IStatusData>
    {
        public StatusBusiness()
            : base()
        {
            this.bk = new StatusData();
        }

        /// <summary>
        /// Passes the tempFile choice to the data layer, which decides which file the calls use.
        /// </summary>
        public StatusBusiness(bool tempFile)
            : base()
        {
            this.bk = new StatusData(tempFile);
        }

        public StatusBusiness(IStatusData data)
            : base(data)
        {

        }

        public override List<Entity.StatusInfo> GetInformation()
        {
            return this.bk.GetInformation();
        }

        /// <summary>
        /// Read the temp file and save it in the application file.
        /// </summary>
        public void CopyTempFile()
        {
            this.bk.CopyTempFile();
        }

        /// <summary>
        /// Get all the status changed
        /// </summary>
        /// <returns>status changed</returns>
        public List<Entity.StatusInfo> GetNewStatus()
        {
            return this.bk.NewStatusList();
        }

        /// <summary>
        /// Get the status of a property
        /// </summary>
        /// <param name="id">id of the property</param>
        /// <returns>Status value</returns>
        public StatusInfo GetStatusValue(string id)
        {
            return this.bk.GetStatusValue(id);
        }

        public void SetStatusValue(StatusInfo status)
        {
            this.bk.SetStatusValue(status);
        }

        /// <summary>
        /// Save the status of the properties that will be monitored
        /// </summary>
        /// <param name="listStatus">Status of the properties</param>
        public void SaveStatusInfo(List<StatusInfo> listStatus)
        {
            this.bk.SaveStatusInfo(listStatus);
        }

        /// <summary>
        /// Delete status file
        /// </summary>
        public void Delete()
        {
            this.bk.Delete();
        }

    }
}
