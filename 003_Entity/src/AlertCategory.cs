namespace Entity
{
    /// <summary>
    /// Enum form of AlertCategoryType: each member's name is one of its values.
    /// </summary>
    public enum AlertCategory
    {
        HDFreeSpace,
        MemoryPerformance,
        BackupPerformance,
        SoftwareUpdatePerformance,
        BatteryPerformance,
        VirusProtectionPerformance,
        WarrantyPerformance,
        FirewallPerformance,
        DiagnosticPerformance,
        DeviceManager,
        RecoveryMediaPerformance,
        ProductRegistrationPerformance
    }
}
