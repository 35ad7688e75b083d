/*
 * Lists the machine's processors from WMI's Win32_Processor class, reading each instance's
 * DeviceID and NumberOfLogicalProcessors through Util.GetValue into one CPUInfo.
 */
using System.Collections.Generic;
using System.Management;
using Entity;
using Business.DataAccess.Interfaces;

namespace Business.DataAccess
{
    using Util;

    public class ProcessorData : Data, IProcessorData
    {
        /// <summary>
        /// One entry per Win32_Processor instance.
        /// </summary>
        public List<CPUInfo> GetCPU()
        {
            // When WMI returns no processor, this list comes back empty, never null.
            List<CPUInfo> cpus = new List<CPUInfo>();
            foreach (ManagementObject mo in new ManagementObjectSearcher(@"root\CIMV2", "SELECT DeviceID, NumberOfLogicalProcessors FROM Win32_Processor").Get())
                cpus.Add(new CPUInfo { DeviceID = Util.GetValue(mo["DeviceID"]), NumberOfLogicalProcessors = Util.GetValue(mo["NumberOfLogicalProcessors"]) });
            return cpus;
        }
    }
}
