using Entity;
using Business;

namespace Business
{
    using Util;

    /// <summary>
    /// Class with methods to access online resources
    /// </summary>
    public static class AccessOnlineBusiness
    {
        /// <summary>
        /// Get micfosoft fix it path
        /// </summary>
        /// <returns>Microsoft fix it path</returns>
        public static string GetMicrosoftFixIt()
        {
            return Util.GetLORRILIAPath() + MICROSOFT_FIX_IT_PATH;
        }

        #region Constants
        private static string MICROSOFT_FIX_IT_PATH = "\\Microsoft Fix it\\FixitPlus.exe";
        #endregion
    }
}
