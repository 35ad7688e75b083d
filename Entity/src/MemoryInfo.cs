using System.Collections.Generic;

namespace Entity
{
    /// <summary>
    /// Installed and maximum memory in bytes, with the memory modules.
    /// </summary>
    public class MemoryInfo
    {
        public long maxMemory { get; set; }
        public long maxSlotMemory { get; set; }
        public long totalMachineMemory { get; set; }
        public int numberOfSlots { get; set; }
        public List<PhysicalMemoryInfo> lstPhysicalMemories { get; set; }
        public Alert Alert { get; set; }
    }
}
