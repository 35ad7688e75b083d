namespace Entity
{
    /// <summary>
    /// Specifies common Alert image constants.
    /// </summary>
    public static class AlertImage
    {
        /// <summary>
        /// The Alert image constant used for the hard drive alert.
        /// </summary>
        public const string HARD_DRIVE = "hardDriveAlert";
        /// <summary>
        /// The Alert image constant used for the memory alert.
        /// </summary>
        public const string MEMORY = "memoryAlert";
        /// <summary>
        /// The Alert image constant used for the backup alert.
        /// </summary>
        public const string BACKUP = "backupAlert";
        /// <summary>
        /// The Alert image constant used for the software updates alert.
        /// </summary>
        public const string SOFTWARE_UPDATE = "softwareUpdateAlert";
        /// <summary>
        /// The Alert image constant used for the battery alert.
        /// </summary>
        public const string BATTERY = "batteryAlert";
        /// <summary>
        /// The Alert image constant used for the virus protection alert.
        /// </summary>
        public const string VIRUS_PROTECTION = "virusProtectionAlert";
        /// <summary>
        /// The Alert image constant used for the warranty alert.
        /// </summary>
        public const string WARRANTY = "warrantyAlert";
        /// <summary>
        /// The Alert image constant used for the firewall alert.
        /// </summary>
        public const string FIREWALL = "firewallAlert";
        /// <summary>
        /// The Alert image constant used for the hardware scan alert.
        /// </summary>
        public const string HARDWARE_SCAN = "diagAlert";
        /// <summary>
        /// The Alert image constant used for the device manager alert.
        /// </summary>
        public const string DEVICE_MANAGER = "deviceManagerAlert";
        /// <summary>
        /// The Alert image constant used for the recovery media alert.
        /// </summary>
        public const string RECOVERY_MEDIA = "recoveryMediaAlert";
        /// <summary>
        /// The Alert image constant used for the product regitstration alert.
        /// </summary>
        public const string PRODUCT_REGISTRATION = "productRegistrationAlert";
    }
}
