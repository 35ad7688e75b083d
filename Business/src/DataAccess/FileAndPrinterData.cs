/*
 * Lists the local machine's shared folders and printers through WMI Win32_Share queries, and
 * deletes a share by name. Both list methods query root\CIMV2, copy Name, Path and Description
 * from each result through Util.GetValue into a new SharedObjectInfo, and tag it with a fixed type
 * string. RemoveShare binds straight to one Win32_Share instance and hands back the Delete
 * method's return value.
 */
using Business.DataAccess.Interfaces;

namespace Business.DataAccess
{
    using System.Collections.Generic;
    using Util;
    using System.Management;
    using Entity;

    public class FileAndPrinterData : Data, IFileAndPrinterData
    {
        public List<SharedObjectInfo> GetSharedFolders()
        {
            List<SharedObjectInfo> result = new List<SharedObjectInfo>();

            // Type 0 selects disk shares; the Print$ share is excluded by name so it is not listed
            // as a folder.
            const string QueryPattern = "SELECT * FROM Win32_Share WHERE Type = 0 and Name <> 'Print$'";

            var fileWmiQuery = new ManagementObjectSearcher(@"root\CIMV2", QueryPattern);

            foreach (ManagementObject share in fileWmiQuery.Get())
            {
                SharedObjectInfo sharedObjectInfo = new SharedObjectInfo();
                sharedObjectInfo.Name = Util.GetValue(share["Name"]);
                sharedObjectInfo.Path = Util.GetValue(share["Path"]);
                sharedObjectInfo.Description = Util.GetValue(share["Description"]);
                sharedObjectInfo.Type = "SharedFolder";
                result.Add(sharedObjectInfo);
            }

            return result;
        }

        public List<SharedObjectInfo> GetSharedPrinters()
        {
            List<SharedObjectInfo> result = new List<SharedObjectInfo>();

            // Type 1 selects print-queue shares.
            const string QueryPattern = "SELECT * FROM Win32_Share WHERE Type = 1";

            var fileWmiQuery = new ManagementObjectSearcher(@"root\CIMV2", QueryPattern);

            foreach (ManagementObject share in fileWmiQuery.Get())
            {
                SharedObjectInfo sharedObjectInfo = new SharedObjectInfo();
                sharedObjectInfo.Name = Util.GetValue(share["Name"]);
                sharedObjectInfo.Path = Util.GetValue(share["Path"]);
                sharedObjectInfo.Description = Util.GetValue(share["Description"]);
                sharedObjectInfo.Type = "SharedPrinter";
                result.Add(sharedObjectInfo);
            }

            return result;
        }

        public SharedObjectInfo RemoveShare(string sharedObjectName)
        {
            // Backslashes are escaped before quotes, because the other order would double the
            // backslashes added for quotes. For example, a"b becomes a\"b. A null name becomes an
            // empty name.
            var escapedName = (sharedObjectName ?? string.Empty).Replace("\\", "\\\\").Replace("\"", "\\\"");
            var objectPath = "Win32_Share.Name=\"" + escapedName + "\"";
            ManagementObject shareObject = new ManagementObject(@"root\CIMV2", objectPath, null);
            // Delete takes no inputs, and its status comes back as ReturnValue rather than as an
            // exception.
            var outParams = shareObject.InvokeMethod("Delete", null, null);
            return new SharedObjectInfo() { ReturnValue = Util.GetValue(outParams["ReturnValue"]) };
        }
    }
}
