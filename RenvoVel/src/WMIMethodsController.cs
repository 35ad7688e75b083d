/*
 * Runs Windows Management Instrumentation tasks on the local machine and reports the results as
 * lists of string dictionaries. When a ManagementException is caught, an "ERRO" key carries its
 * message and stack trace in place of a thrown exception. DefragAnalyzeVolumes enumerates
 * non-system volumes, asks DefragAnalyzer for each volume's defragmentation analysis, and keeps
 * only the volumes whose analysis is "False", stopping at the first analysis failure.
 * UserAccountPassword starts netplwiz.exe through ExecuteEXE, which creates the process via the
 * Win32_Process class.
 */
using System;
using System.Collections.Generic;
using System.Management;

namespace RenvoVel
{
    using Util;
    public static class WMIMethodsController
    {
        public static List<Dictionary<string, string>> DefragAnalyzeVolumes()
        {
            List<Dictionary<string, string>> lstVolumes = new List<Dictionary<string, string>>();
            // One dictionary is filled per volume and replaced after each pass; it is the
            // dictionary that receives "ERRO" if the listing fails partway.
            Dictionary<string, string> dicVolumes = new Dictionary<string, string>();
            try
            {
                ManagementObjectSearcher mngObjGetClass = new ManagementObjectSearcher("root\\CIMV2", "SELECT Caption,BootVolume,DeviceID,DriveType,FileSystem,FreeSpace,Capacity,Label,SystemVolume FROM Win32_Volume where SystemVolume='False'");
                foreach (ManagementObject mngObj in mngObjGetClass.Get())
                {
                    dicVolumes.Add("Caption", Util.GetValue(mngObj["Caption"]));
                    dicVolumes.Add("BootVolume", Util.GetValue(mngObj["BootVolume"]));
                    dicVolumes.Add("DeviceID", Util.GetValue(mngObj["DeviceID"]));
                    dicVolumes.Add("DriveType", Util.GetValue(mngObj["DriveType"]));
                    dicVolumes.Add("FileSystem", Util.GetValue(mngObj["FileSystem"]));
                    dicVolumes.Add("FreeSpace", Util.GetValue(mngObj["FreeSpace"]));
                    dicVolumes.Add("Capacity", Util.GetValue(mngObj["Capacity"]));
                    dicVolumes.Add("Label", Util.GetValue(mngObj["Label"]));
                    dicVolumes.Add("SystemVolume", Util.GetValue(mngObj["SystemVolume"]));
                    // "DIV" is added to every volume entry as a fixed marker after the WMI
                    // properties.
                    dicVolumes.Add("DIV", "DIV");

                    string DeviceID = Util.GetValue(mngObj["DeviceID"]);
                    // A volume whose DeviceID reads as empty is never analyzed and never added to
                    // the result.
                    if (DeviceID != string.Empty)
                    {
                        // Always has an entry at index 0; on WMI failure that entry holds only
                        // "ERRO", which ends the listing as any other WMI failure does.
                        Dictionary<string, string> analysis = DefragAnalyzer(DeviceID)[0];
                        string erro;
                        // Example: with three volumes where the second analysis fails, the result
                        // holds the first (if kept) and the second with its ERRO, and the third is
                        // never queried.
                        if (analysis.TryGetValue("ERRO", out erro))
                        {
                            dicVolumes.Add("ERRO", erro);
                            lstVolumes.Add(dicVolumes);
                            return lstVolumes;
                        }

                        // Only volumes whose analysis returns exactly "False" are kept; "True" or
                        // any other text drops the volume.
                        if (analysis["DefragRecommended"] == "False")
                        {
                            lstVolumes.Add(dicVolumes);
                        }
                    }

                    dicVolumes = new Dictionary<string, string>();
                }

                return lstVolumes;
            }
            catch (ManagementException err)
            {
                // Here dicVolumes holds whatever properties of the current volume were added
                // before the failure, or is empty if none were added yet.
                dicVolumes.Add("ERRO", err.Message + " - " + err.StackTrace);
                lstVolumes.Add(dicVolumes);
                return lstVolumes;
            }
        }

        public static List<Dictionary<string, string>> DefragAnalyzer(string VolumeId)
        {
            List<Dictionary<string, string>> lstAnalysis = new List<Dictionary<string, string>>();
            Dictionary<string, string> dicAnalysis = new Dictionary<string, string>();
            try
            {
                // Backslashes and single quotes are escaped for the quoted key in the WMI object
                // path, so C:\ becomes C:\\, and a null id becomes an empty key.
                string escapedVolumeId = (VolumeId ?? string.Empty).Replace("\\", "\\\\").Replace("'", "\\'");
                System.Management.ManagementObject mngObj = new System.Management.ManagementObject("root\\CIMV2", "Win32_Volume.DeviceID='" + escapedVolumeId + "'", null);
                System.Management.ManagementBaseObject OutParam = mngObj.InvokeMethod("DefragAnalysis", null, null);

                dicAnalysis.Add("DefragRecommended", Util.GetValue(OutParam["DefragRecommended"]));
                dicAnalysis.Add("ReturnValue", Util.GetValue(OutParam["ReturnValue"]));
                // On success the list holds one dictionary with DefragRecommended and ReturnValue,
                // which DefragAnalyzeVolumes reads at index 0.
                lstAnalysis.Add(dicAnalysis);
                dicAnalysis = new Dictionary<string, string>();
                return lstAnalysis;
            }
            catch (ManagementException err)
            {
                // On failure the single entry holds only ERRO, so callers must check for that key
                // before reading DefragRecommended.
                dicAnalysis.Add("ERRO", err.Message + " - " + err.StackTrace);
                lstAnalysis.Add(dicAnalysis);
                return lstAnalysis;
            }
        }

        public static List<Dictionary<string, string>> UserAccountPassword()
        {
            List<Dictionary<string, string>> lstAnalysis = new List<Dictionary<string, string>>();
            Dictionary<string, string> dicAnalysis = new Dictionary<string, string>();
            try
            {
                // The list from ExecuteEXE is returned as it is, including ExecuteEXE's own ERRO
                // entry on failure.
                lstAnalysis = ExecuteEXE("netplwiz.exe");
                return lstAnalysis;
            }
            catch (ManagementException err)
            {
                dicAnalysis.Add("ERRO", err.Message + " - " + err.StackTrace);
                lstAnalysis.Add(dicAnalysis);
                return lstAnalysis;
            }
        }

        private static List<Dictionary<string, string>> ExecuteEXE(string strEXE)
        {
            List<Dictionary<string, string>> lstAnalysis = new List<Dictionary<string, string>>();
            Dictionary<string, string> dicAnalysis = new Dictionary<string, string>();
            try
            {
                object[] theProcessToRun = { strEXE };
                System.Management.ConnectionOptions theConnection = new System.Management.ConnectionOptions();
                // Privileges are enabled on the connection to the local root\cimv2 namespace
                // before Win32_Process is bound.
                theConnection.EnablePrivileges = true;
                System.Management.ManagementScope theScope = new System.Management.ManagementScope(@"\\.\root\cimv2", theConnection);
                System.Management.ManagementClass theClass = new System.Management.ManagementClass(theScope, new System.Management.ManagementPath("Win32_Process"), new System.Management.ObjectGetOptions());
                // The executable name is the only argument passed to Create.
                theClass.InvokeMethod("Create", theProcessToRun);

                // "Run" is set to "true" once the Create call returns without a
                // ManagementException; the output of Create is not read.
                dicAnalysis.Add("Run", "true");
                lstAnalysis.Add(dicAnalysis);
                return lstAnalysis;
            }
            catch (ManagementException err)
            {
                dicAnalysis.Add("ERRO", err.Message + " - " + err.StackTrace);
                lstAnalysis.Add(dicAnalysis);
                return lstAnalysis;
            }
        }
    }
}
