using System.Collections.Generic;
using Entity;
using Business.DataAccess;
using Business.DataAccess.Interfaces;

namespace Business
{
    public class ProcessorBusiness : Business<List<CPUInfo>, IProcessorData>
    {
        public ProcessorBusiness()
        {
            bk = new ProcessorData();
        }

        public override List<CPUInfo> GetInformation()
        {
            return bk.GetCPU();
        }

        /// <summary>
        /// One row per processor, each ending with DIV, which separates the rows in the command
        /// relay's output.
        /// </summary>
        public static List<Dictionary<string, string>> GetCPU()
        {
            return SystemInfo.Rows.Table(new ProcessorBusiness().GetInformation());
        }
    }
}
