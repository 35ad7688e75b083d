namespace Entity
{
    /// <summary>
    /// One device with a problem, as listed by the device manager.
    /// </summary>
    public class DeviceManagerInfo
    {
        public string DeviceId { get; set; }
        public string Name { get; set; }
        public string Description { get; set; }
        public string Status { get; set; }
        public Alert Alert { get; set; }
    }
}
