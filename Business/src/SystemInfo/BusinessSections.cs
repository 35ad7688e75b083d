namespace Business.SystemInfo
{
    using System.Collections.Generic;

    // The sections a Business class already computes, with its plain fields.

    /// <summary>
    /// The antivirus AntiVirusBusiness reports (installed, enabled and up to date first).
    /// </summary>
    public static class Antivirus
    {
        public static List<Dictionary<string, string>> GetAntivirus() =>
            Rows.Entities(new AntiVirusBusiness().GetInformation(), "ProductName", "AntivirusInstalled", "ScanningStatusEnabled", "UpToDateStatus");
    }

    /// <summary>
    /// The firewall FirewallBusiness reports (an enabled one first).
    /// </summary>
    public static class Firewall
    {
        public static List<Dictionary<string, string>> GetFirewall() =>
            Rows.Entities(new FirewallBusiness().GetInformation(), "ProductName", "Enabled", "Native");
    }

    /// <summary>
    /// The batteries BatteryBusiness reads.
    /// </summary>
    public static class Battery
    {
        public static List<Dictionary<string, string>> GetBattery() =>
            Rows.Entities(new BatteryBusiness().GetInformation(), "BatteryNo", "DeviceName", "Condition", "AtualCharge", "DesignCapacity", "FullChargeCapacity");
    }

    /// <summary>
    /// The fingerprint reader FingerPrintBusiness finds (HasFingerprint False when there is none)
    /// and the path of its software.
    /// </summary>
    public static class FingerPrint
    {
        public static List<Dictionary<string, string>> GetFingerPrint() =>
            Rows.Entities(new[] { new FingerPrintBusiness().GetInformation() }, "HasFingerprint", "PathSoftware");
    }
}
