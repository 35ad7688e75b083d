namespace Entity
{
    /// <summary>
    /// Specifies common Alert category constants.
    /// </summary>
    public static class AlertCategoryType
    {
        /// <summary>
        /// The Alert category constant used for the hard drive alert item.
        /// </summary>
        public const string HARD_DRIVE = "HDFreeSpace";
        /// <summary>
        /// The Alert category constant used for the memory alert item.
        /// </summary>
        public const string MEMORY = "MemoryPerformance";
        /// <summary>
        /// The Alert category constant used for the backup alert item.
        /// </summary>
        public const string BACKUP = "BackupPerformance";
        /// <summary>
        /// The Alert category constant used for the software update alert item.
        /// </summary>
        public const string SOFTWARE_UPDATE = "SoftwareUpdatePerformance";
        /// <summary>
        /// The Alert category constant used for the battery alert item.
        /// </summary>
        public const string BATTERY = "BatteryPerformance";
        /// <summary>
        /// The Alert category constant used for the virus protection alert.
        /// </summary>
        public const string VIRUS_PROTECTION = "VirusProtectionPerformance";
        /// <summary>
        /// The Alert category constant used for the warranty alert.
        /// </summary>
        public const string WARRANTY = "WarrantyPerformance";
        /// <summary>
        /// The Alert category constant used for the firewall alert.
        /// </summary>
        public const string FIREWALL = "FirewallPerformance";
        /// <summary>
        /// The Alert category constant used for the hardware scan alert.
        /// </summary>
        public const string HARDWARE_SCAN = "DiagnosticPerformance";
        /// <summary>
        /// The Alert category constant used for the device manager alert.
        /// </summary>
        public const string DEVICE_MANAGER = "DeviceManager";
        /// <summary>
        /// The Alert category constant used for the recovery media alert.
        /// </summary>
        public const string RECOVERY_MEDIA = "RecoveryMediaPerformance";
        /// <summary>
        /// The Alert category constant used for the product registration alert.
        /// </summary>
        public const string PRODUCT_REGISTRATION = "ProductRegistrationPerformance";
    }
}
