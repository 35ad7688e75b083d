using System.Collections.Generic;
using Entity;
using Business.DataAccess;
using Business.DataAccess.Interfaces;

namespace Business
{
    using Util;

    /// <summary>
    /// The machine's shared folders and printers (Win32_Share through FileAndPrinterData).
    /// </summary>
    public class FileAndPrintersBusiness : Business<List<SharedObjectInfo>, IFileAndPrinterData>
    {
        public FileAndPrintersBusiness() { bk = new FileAndPrinterData(); }

        /// <summary>
        /// The shared folders, then the shared printers.
        /// </summary>
        public override List<SharedObjectInfo> GetInformation()
        {
            List<SharedObjectInfo> shares = bk.GetSharedFolders();
            shares.AddRange(bk.GetSharedPrinters());
            return shares;
        }

        /// <summary>
        /// Opens the folder in Windows Explorer; throws when explorer.exe cannot be started.
        /// </summary>
        public void ExploreSharedFolder(string path)
        {
            Util.RunApplication("explorer.exe", "\"" + path + "\"", false);
        }

        /// <summary>
        /// Stops sharing; ReturnValue holds Win32_Share.Delete's result code.
        /// </summary>
        public SharedObjectInfo RemoveShare(string sharedObjectName)
        {
            return bk.RemoveShare(sharedObjectName);
        }
    }
}
