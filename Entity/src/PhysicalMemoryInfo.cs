namespace Entity
{
    /// <summary>
    /// One memory module; Capacity in bytes.
    /// </summary>
    public class PhysicalMemoryInfo
    {
        public string BankLabel { get; set; }
        public long Capacity { get; set; }
        public string Manufacturer { get; set; }
        public string MemoryType { get; set; }
        public string Speed { get; set; }
    }
}
