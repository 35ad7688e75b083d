/*
 * Holds application settings and two small hardware records as plain data, with no behaviour of
 * their own. SettingsInfo groups URLs, file paths, schedule values, window sizes and monitor
 * entries. DiskDiag pairs an index with a uid, and PhysicalMemoryArrayInfo keeps two memory array
 * values. Almost every value is a string, so the code that reads them must do any parsing of
 * numbers, dates or flags. None of the types validates input or refers to another, and string
 * properties stay null until assigned.
 */
using System;

namespace Entity
{
    /// <summary>
    /// Creates Settings instance 
    /// In addition it provide easy way to control settings
    /// </summary>
    public class SettingsInfo
    {        
        /// <summary>
        /// Only this property, ProductRegistrationDate and DebugMode are not strings; on a new
        /// instance this one is false.
        /// </summary>
        public bool deskbandVisible { get; set; }
        public string WarrantyWED { get; set; }
        public string WarrantyWEDLastServerAcessDate { get; set; }
        public string WarrantySDFDesc { get; set; }
        public string SupportedBit { get; set; }
        public string FeedbackURL { get; set; }
        public string FeedbackLSCURL { get; set; }
        public string LogDirectory { get; set; }
        public string LogFileName { get; set; }
        public string ErrorLogFileName { get; set; }
        /// <summary>
        /// This is stored as a string rather than a DateTime, so a reader must parse it in whatever
        /// format the writer used.
        /// </summary>
        public string HardwareCheckLastScan { get; set; }
        public string LaunchHardwareCheck { get; set; }
        public string AntivirusIdeaURL { get; set; }
        public string AntivirusThinkURL { get; set; }
        public string AntivirusIdeaExe { get; set; }
        public string AntivirusThinkExe { get; set; }
        public string LorriliaUpdateURL { get; set; }
        public string InternetAccessConnectionURL { get; set; }
        public string EvritraUpdateExe { get; set; }
        public string EvritraBlog { get; set; }
        public string EvritraWebSupport { get; set; }
        public string EvritraForum { get; set; }
        public string EvritraVirtualAgent { get; set; }

        //Rescue and Recovery Advanced link.
        public string RNRDownload { get; set; }

        //OneKey Recovery 2.0 -  Old Adv & Pro
        public string OKRDownload32 { get; set; }
        /// <summary>
        /// The 32 and 64 variants are separate properties, and the caller picks between them;
        /// nothing here chooses by process bitness.
        /// </summary>
        public string OKRDownload64 { get; set; }

        //System update 3.0 / TVSU
        public string TVSUDownload { get; set; }

        public string GoToWebsiteUpdateIdea { get; set; }

        public string PMDownload { get; set; }
        public string EMDownload { get; set; }

        //fingerprint IDea download
        public string FingerPrintDownload { get; set; }

        //fingerprint Think download
        public string FingerPrintTrueSuiteDownload { get; set; }

        public string ShopBatteryURL { get; set; }

        public string ShopMemoryURL { get; set; }

        public string ShopStorage { get; set; }

        public string ExtendWarrantyIdea { get; set; }
        public string ExtendWarrantyThink { get; set; }
        public string ExtendWarrantyChina { get; set; }

        public string AlertCleaner { get; set; }
        public string MonitorSoftwareUpdate { get; set; }
        public string MonitorBackup { get; set; }
        public string Virus { get; set; }
        public string Internet { get; set; }
        public string MonitorBattery { get; set; }
        public string Fingerprint { get; set; }
        public string Firewall { get; set; }
        public string MonitorWarranty { get; set; }
        public string MonitorMemory { get; set; }
        public string MonitorHDFreeSpace { get; set; }
        public string MonitorDiag { get; set; }
        public string SoftwareChanges { get; set; }
        public string FileAndPrinter { get; set; }
        public string DeviceManager { get; set; }
        public string MonitorRecoveryMedia { get; set; }
        public string MonitorProductRegistration { get; set; }

        /// <summary>
        /// The update schedule is kept as eight strings, and the index values are strings too. A
        /// reader must convert them back to numbers, and an unset index is null rather than zero.
        /// </summary>
        public string UpdateScheduleEnabled { get; set; }
        public string UpdateSchedule { get; set; }
        public string UpdateScheduleFrequency { get; set; }
        public string UpdateScheduleNextRun { get; set; }
        public string UpdateScheduleFrequencyIndex { get; set; }
        public string UpdateScheduleTimeIndex { get; set; }
        public string UpdateScheduleDayIndex { get; set; }
        public string UpdateScheduleDayOfWeekIndex { get; set; }

        /// <summary>
        /// This group has the same eight-part shape as the update schedule group, one property for
        /// each counterpart there.
        /// </summary>
        public string HardwareCheckScheduleEnabled { get; set; }
        public string HardwareCheckSchedule { get; set; }
        public string HardwareCheckScheduleFrequency { get; set; }
        public string HardwareCheckScheduleNextRun { get; set; }
        public string HardwareCheckScheduleFrequencyIndex { get; set; }
        public string HardwareCheckScheduleTimeIndex { get; set; }
        public string HardwareCheckScheduleDayIndex { get; set; }
        public string HardwareCheckScheduleDayOfWeekIndex { get; set; }

        public string CrossloopBackupLink { get; set; }
        public string CrossloopSWUpdateLink { get; set; }

        /// <summary>
        /// Current and default sizes are kept as separate pairs, all as strings that must be parsed
        /// before any layout arithmetic.
        /// </summary>
        public string ApplicationWidth { get; set; }
        public string ApplicationHeight { get; set; }
        public string DefaultApplicationWidth { get; set; }
        public string DefaultApplicationHeight { get; set; }            

        /// <summary>
        /// Each property ending in cn sits beside its unsuffixed counterpart as a separate value;
        /// this class stores both and never selects one.
        /// </summary>
        public string RNRDownloadcn { get; set; }

        public string FingerPrintDownloadcn { get; set; }

        public string FingerPrintTrueSuiteDownloadcn { get; set; }

        public string ShopMemoryURLcn { get; set; }

        public string ShopHardDriveURLcn { get; set; }

        public string ShopBatteryURLcn { get; set; }

        public string TVSUDownloadcn { get; set; }

        public string InternetAccessConnectionURLcn { get; set; }

        //Community
        public string EvritraForumcn { get; set; }

        //Virtual agent
        public string EvritraVirtualAgentcn { get; set; }
       
        //Web support
        public string EvritraWebSupportcn { get; set; }

        //Support
        public string EvritraSupportcn { get; set; }

        //Power Manager Download
        public string PMDownloadcn { get; set; }

        //Registration
        public DateTime? ProductRegistrationDate { get; set; }
        /// <summary>
        /// Unlike the other dates in this class, ProductRegistrationDate is a nullable DateTime, so
        /// null means no date stored and is distinct from any real date.
        /// </summary>
        public string ProductRegistrationServerAdress { get; set; }

        //Privacy Policy
        public string EvritraPrivacyPolicy { get; set; }

       // debug mode
        public bool DebugMode { get; set; }
    }


    /// <summary>
    /// The accessors only read and write their backing fields, so this behaves like two
    /// auto-properties; both start null.
    /// </summary>
    public class DiskDiag
    {
        private string index;
        private string uid;

        public string Index
        {
            get { return index; }
            set { index = value; }
        } 

        public string Uid
        {
            get { return uid; }
            set { uid = value; }
        }
    }

    /// <summary>
    /// Capacity and device count are strings, so any unit or numeric meaning comes from the code
    /// that fills them.
    /// </summary>
    public class PhysicalMemoryArrayInfo
    {
        public string MaxCapacity { get; set; }
        public string MemoryDevices { get; set; }
    }
}
