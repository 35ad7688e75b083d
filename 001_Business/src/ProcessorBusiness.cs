using System.Collections.Generic;
using Entity;
using Business.DataAccess;
using Business.DataAccess.Interfaces;

namespace Business
{
    using Util;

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
            List<Dictionary<string, string>> table = Util.ConvertToListDictionary(new ProcessorBusiness().GetInformation());
            table.ForEach(row => row["DIV"] = "DIV");
            return table;
        }
    }
}
