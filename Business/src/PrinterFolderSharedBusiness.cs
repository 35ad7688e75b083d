using System.Collections.Generic;
using Entity;
using Business.DataAccess;

namespace Business
{
    /// <summary>
    /// Dictionary face of FileAndPrinterData for the controllers: one entry per share, keyed
    /// Name, Path, Description, Type and closed by DIV.
    /// </summary>
    public static class PrinterFolderSharedBusiness
    {
        private const string DIV = "DIV";

        public static List<Dictionary<string, string>> GetFoldersShared()
        {
            return ToDictionaries(new FileAndPrinterData().GetSharedFolders());
        }

        public static List<Dictionary<string, string>> GetPrintersShared()
        {
            return ToDictionaries(new FileAndPrinterData().GetSharedPrinters());
        }

        /// <summary>
        /// Stops sharing; {ReturnValue} is Win32_Share.Delete's code. An unknown share throws.
        /// </summary>
        public static List<Dictionary<string, string>> RemoveShare(string shareName)
        {
            SharedObjectInfo info = new FileAndPrinterData().RemoveShare(shareName);
            return new List<Dictionary<string, string>> { new Dictionary<string, string> { { "ReturnValue", info.ReturnValue } } };
        }

        /// <summary>
        /// Opens the printer's properties dialog (printui, e.g. "\\PC\HP"); throws when rundll32
        /// cannot be started.
        /// </summary>
        public static List<Dictionary<string, string>> PropertiesPrint(string printerPath)
        {
            return Actions.Start("rundll32.exe", "printui.dll,PrintUIEntry /p /n \"" + printerPath + "\"");
        }

        /// <summary>
        /// The four share fields the controllers answer with, each share closed by DIV.
        /// </summary>
        private static List<Dictionary<string, string>> ToDictionaries(List<SharedObjectInfo> shares)
        {
            return shares.ConvertAll(s => new Dictionary<string, string>
            {
                { "Name", s.Name }, { "Path", s.Path }, { "Description", s.Description }, { "Type", s.Type }, { DIV, DIV }
            });
        }
    }
}
