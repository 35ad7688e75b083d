using System;
using System.Collections.Generic;
using Business;
using Entity;

namespace RenvoVel
{
    using Util;
    /// <summary>
    /// Each call makes its own DiagBusiness, so nothing is shared between calls at this layer.
    /// </summary>
    public class DiagController
    {
        /// <summary>
        /// Serialize the modules as a list
        /// </summary>
        /// <returns>List of dictionary filled with module information</returns>
        public static List<Dictionary<String, String>> GetModules()
        {
            DiagBusiness business = new DiagBusiness();
            // Each item becomes one string dictionary; an empty module list gives an empty result.
            return Util.ConvertToListDictionary(business.GetModules());
        }

        /// <summary>
        /// For the given module token, serialize devices as a list
        /// </summary>
        /// <returns>List of dictionary filled with device information</returns>
        public static List<Dictionary<String, String>> GetDevices(String module)
        {
            DiagBusiness business = new DiagBusiness();
            return Util.ConvertToListDictionary(business.GetDevices(module));

        }

        /// <summary>
        /// For the given module token, serialize tests as a list
        /// </summary>
        /// <returns>List of dictionary filled with test information</returns>
        public static List<Dictionary<String, String>> GetTests(String moduleToken)
        {
            DiagBusiness business = new DiagBusiness();
            return Util.ConvertToListDictionary(business.GetTests(moduleToken));
        }

        /// <summary>
        /// Serialize all the tests as a list
        /// </summary>
        /// <returns>List of dictionary filled with test information</returns>
        public static List<Dictionary<string, string>> GetAllTests()
        {
            DiagBusiness business = new DiagBusiness();
            return Util.ConvertToListDictionary(business.GetAllTests());
        }

        /// <summary>
        /// Serialize all the devices as a list
        /// </summary>
        /// <returns>List of dictionary filled with device information</returns>
        public static List<Dictionary<string, string>> GetAllDevices()
        {
            DiagBusiness business = new DiagBusiness();
            return Util.ConvertToListDictionary(business.GetAllDevices());
        }

        /// <summary>
        /// For all the modules, start diagnostic
        /// </summary>
        public static void RunDiag(String selectedModuleTokens)
        {
            DiagBusiness business = new DiagBusiness();
            business.RunDiag(selectedModuleTokens);
        }

        /// <summary>
        /// Stop the diagnostic execution
        /// </summary>
        public static void StopDiag()
        {
            DiagBusiness business = new DiagBusiness();
            business.StopDiag();
        }

        /// <summary>
        /// Same as StopDiag, but every exception, including one from the constructor, is swallowed,
        /// so callers get no sign of failure.
        /// </summary>
        public static void TryStopDiag()
        {
            try
            {
                DiagBusiness business = new DiagBusiness();
                business.StopDiag();
            }
            catch (Exception)
            {
            }
        }

        /// <summary>
        /// Runs HardwareScan and generates HardwareScan alert.
        /// </summary>
        public static void RunHardwareScan()
        {
            DiagBusiness business = new DiagBusiness();
            business.RunHardwareScan();
        }
    }
}
