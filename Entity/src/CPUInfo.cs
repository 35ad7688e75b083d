namespace Entity
{
    /// <summary>
    /// One processor, values as text.
    /// </summary>
    public class CPUInfo
    {
        public string DeviceID { get; set; }
        public string NumberOfLogicalProcessors { get; set; }
    }
}
