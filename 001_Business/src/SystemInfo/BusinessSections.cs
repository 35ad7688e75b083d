namespace Business.SystemInfo
{
    using System.Collections.Generic;
    using System.Linq;
    using Entity;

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
    /// The firewall FirewallBusiness reports; its WMI failure comes back as the ERRO row.
    /// </summary>
    public static class Firewall
    {
        public static List<Dictionary<string, string>> GetFirewall()
        {
            List<FirewallInfo> firewalls = new FirewallBusiness().GetInformation();
            FirewallInfo failure = firewalls.FirstOrDefault(f => f.ERRO != null);
            return failure != null ? new List<Dictionary<string, string>> { new Dictionary<string, string> { { "ERRO", failure.ERRO } } }
                : Rows.Entities(firewalls, "ProductName", "Enabled", "Native");
        }
    }

    /// <summary>
    /// The batteries BatteryBusiness reads.
    /// </summary>
    public static class Battery
    {
        public static List<Dictionary<string, string>> GetBattery() =>
            Rows.Entities(new BatteryBusiness().GetInformation(), "BatteryNo", "DeviceName", "Condition", "AtualCharge", "DesignCapacity", "FullChargeCapacity");
    }
}
