namespace Entity
{
    /// <summary>
    /// One antivirus product as reported by the security center; flags are text.
    /// </summary>
    public class AntiVirus
    {
        public string AntivirusInstalled { get; set; }
        public string ProductName { get; set; }
        public string ProductState { get; set; }
        public string PreLoaded { get; set; }
        public string ScanningStatusEnabled { get; set; }
        public string UpToDateStatus { get; set; }
        public Alert Alert { get; set; }
    }
}
