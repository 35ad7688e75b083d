/*
 * A logic-free record of the user's preference flags; because every flag is a string, callers
 * compare the text themselves, and a flag never assigned is null rather than either value.
 */
namespace Entity
{
    /// <summary>
    /// User preferences; each property is the profile.xml element of the same name, "1" or "0".
    /// </summary>
    public class ProfileInfo
    {
        public string UpdatePreferences { get; set; }
        public string BackupOther { get; set; }
        public string AlertHDFreeSpace { get; set; }
        public string AlertMemoryPerformance { get; set; }
        public string AlertBackupPerformance { get; set; }
        public string AlertRecoveryMediaPerformance { get; set; }
        /// <summary>
        /// AlertSoftwareUpdatePerformance_WU and _TVSU are two independent flags, so each must be
        /// read and written on its own.
        /// </summary>
        public string AlertSoftwareUpdatePerformance_WU { get; set; }
        public string AlertSoftwareUpdatePerformance_TVSU { get; set; }
        public string AlertBatteryPerformance { get; set; }
        public string AlertVirusProtectionPerformance { get; set; }
        public string AlertFirewallPerformance { get; set; }
        public string AlertDiagnosticPerformance { get; set; }
        public string AlertDeviceManager { get; set; }
        public string AlertWarrantyPerformance { get; set; }
        public string AlertProductRegistrationPerformance { get; set; }
        public string AlertStatisticsEvritra { get; set; }
        public string ShowWelcome { get; set; }
    }
}
