/*
 * Gathers information about the local machine by creating a fresh business object for each request
 * and returning what it reports, covering storage, memory, backup, shared files and printers,
 * battery, software updates, settings and large-enterprise data. GetInitialData is the heaviest
 * path: it first runs the application's setup steps, then merges initial values with processor,
 * display-scaling, font and alert data into one object. The battery methods carry an attribute
 * that names IsThink as its condition method.
 */
using Entity;
using Entity.Attribute;
using Entity.DataConstants.Resources;
using Entity.InformationChecker;
using System;
using System.Collections.Generic;
using System.Windows.Forms;
using Business;
using System.Threading;
using Business.Aspect;
using Business.DataAccess.Interfaces;
using Business.Alert;

namespace RenvoVel
{
    public class SystemController
    {
        [LogAspectAttribute]
        public SystemController()
        {
        }

        #region System Tools - Resource Monitor

        /// <summary>
        /// Return the Storage Device information of the current machine.
        /// </summary>
        [LogAspectAttribute]
        public List<StorageDeviceInfo> GetStorageDeviceInfo()
        {
            // Each call creates its own business object, so no state is kept between requests;
            // most methods below follow the same pattern.
            var sdBusiness = new StorageDeviceBusiness();
            return sdBusiness.GetInformation();
        }

        /// <summary>
        /// Return the Memory information of the current machine.
        /// </summary>
        [LogAspectAttribute]
        public MemoryInfo GetMemoryInfo()
        {
            var mBusiness = new MemoryBusiness();
            return mBusiness.GetInformation();
        }
        #endregion

        #region Local Computer - Backup

        /// <summary>
        /// Return the Backup information of the current machine.
        /// </summary>
        [LogAspectAttribute]
        public BackupInfo GetBackupInfo()
        {
            var bBusiness = new BackupBusiness();
            return bBusiness.GetInformation();
        }

        #endregion

        #region Local Computer - File and Printers

        /// <summary>
        /// Return the File and Printers information of the current machine.
        /// </summary>
        [LogAspectAttribute]
        public List<SharedObjectInfo> GetFileAndPrinterInfo()
        {
            var fAPBusiness = new FileAndPrintersBusiness();
            return fAPBusiness.GetInformation();
        }

        #endregion

        #region Local Computer - Battery Status

        /// <summary>
        /// Return the Battery Details information of the current machine.
        /// </summary>
        [LogAspectAttribute]
        [Requires32BitMode(ConditionalMethod = "IsThink")]
        public List<BatteryInfo> GetBatteryInfo()
        {
            var bBusiness = new BatteryBusiness();
            return bBusiness.GetInformation();
        }

        /// <summary>
        /// Runs the same query as GetBatteryInfo through a new BatteryBusiness, under the same
        /// attribute condition.
        /// </summary>
        [LogAspectAttribute]
        [Requires32BitMode(ConditionalMethod = "IsThink")]
        public List<BatteryInfo> UpdateBatteryInfo()
        {
            var bBusiness = new BatteryBusiness();
            return bBusiness.GetInformation();
        }

        /// <summary>
        /// The Requires32BitMode attributes above refer to this method by the string "IsThink", so
        /// renaming it means changing those strings too.
        /// </summary>
        [LogAspectAttribute]
        public bool IsThink()
        {
            var bBusiness = new BatteryBusiness();
            return bBusiness.IsThinkPad();
        }        
        #endregion

        #region Software Update Tool - Task

        /// <summary>
        /// Return the Software Update and Updates information of the current machine.
        /// </summary>
        [LogAspectAttribute]
        public SoftwareUpdatesInfo GetSoftwareUpdateInfo()
        {
            var suBusiness = new SoftwareUpdateBusiness();

            return suBusiness.GetInformation();
        }

        #endregion

        #region Initial values

        /// <summary>
        /// Return the Initial Values List To Cache.
        /// </summary>
        [LogAspectAttribute]
        public InitialValuesInfo GetInitialData()
        {
            // Setup runs before any values are gathered: first the file check, then the first-time
            // check, then the status update.
            Actions actions = new Actions();
            actions.checkIfAppDataFilesExist();

            Logger.getInstance().info("Check if first time");
            actions.checkIfFirstTime();           

            // A failure in UpdateStatus is logged with its stack trace and swallowed, so the
            // initial data is still returned.
            try
            {
                actions.UpdateStatus();
            }
            catch (Exception err)
            {
                Logger.getInstance().error(err.Message + "\n" + err.StackTrace);
            }

            var ivBusiness = new InitialValuesBusiness();
            var proccesBusiness = new ProcessorBusiness();
            InitialValuesInfo info = ivBusiness.GetInformation();
            // The processor list is filled in separately and overwrites whatever LstCPUS
            // InitialValuesBusiness set.
            info.LstCPUS = proccesBusiness.GetInformation();
            float dpi = GetDPIValue();
            // A DPI at or below zero is stored as 0; for example, 120 stays 120 and -1 becomes 0.
            info.DPI = dpi > 0 ? dpi : 0;
            // The system's UI font, in points; each read of MessageBoxFont builds a new font.
            using (System.Drawing.Font font = System.Drawing.SystemFonts.MessageBoxFont)
            {
                info.fontSize = font.Size;
                info.fontFamily = font.Name;
            }

            //Alert list
            info.ListAlertsXML = AlertFileWriter.GetAlertList();

            // The alert XML is read from AlertFileWriter on every call and is not cached here.
            return info;
        }

        [LogAspectAttribute]
        public float GetDPIValue()
        {
            // A throwaway Control supplies a Graphics object only so the screen DPI can be read;
            // both are disposed when the block ends.
            using (Control c = new Control())
            using (System.Drawing.Graphics g = c.CreateGraphics())
            {
                float dpiX = g.DpiX;
                float dpiY = g.DpiY;

                // The larger axis wins: DpiX 96 and DpiY 120 returns 120.
                return dpiX > dpiY ? dpiX : dpiY;
            }
        }

        [LogAspectAttribute]
        public LargeEnterpriseInfo GetLargeEnterpriseData()
        {            
            var lEBusiness = new LargeEnterpriseBusiness();
            LargeEnterpriseInfo largeEnterpriseInfo = lEBusiness.GetInformation();

            // A null result skips both the file check and the disabled-alert update, and null is
            // returned to the caller.
            if (largeEnterpriseInfo != null)
            {
                new Actions().checkIfAppDataFilesExist();
                lEBusiness.UpdateDisabledAlerts(largeEnterpriseInfo);
            }

            return largeEnterpriseInfo;
        }

        [LogAspectAttribute]
        public SettingsInfo GetSettingsInformation()
        {
            var sBusiness = new SettingsBusiness();
            return sBusiness.GetInformation();
        }

        #endregion
    }
}
