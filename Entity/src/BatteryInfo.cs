/*
 * A plain property bag with no logic or checks: every value is stored exactly as assigned, so
 * parsing and comparing the strings is left to callers, and any property never set stays null.
 */
namespace Entity
{
    /// <summary>
    /// One battery; values are text as read, apart from Condition.
    /// </summary>
    public class BatteryInfo
    {
        public string ID { get; set; }
        public string BatteryNo { get; set; }
        public string DeviceName { get; set; }
        public string BarCodingNumber { get; set; }
        public string AtualCharge { get; set; }
        public string Capacity { get; set; }
        public string DesignCapacity { get; set; }
        public string FullChargeCapacity { get; set; }
        public string SoftwarePath { get; set; }
        public string BatterySoftwareInstaled { get; set; }
        public string ValidWarranty { get; set; }
        public string OriginalBattery { get; set; }
        public string Warranty { get; set; }
        public string BatteryWarrantyMessage { get; set; }
        public string IsEvritraBattery { get; set; }
        public string RC { get; set; }
        /// <summary>
        /// Condition holds BatteryStatusEnum's zero value until assigned, because an enum property
        /// starts at zero.
        /// </summary>
        public BatteryStatusEnum Condition { get; set; }
        public Alert Alert { get; set; }
    }
}
