/*
 * Works out where recovery media can be created from, based on the operating system and the
 * machine type. getRecoveryMediaPath tests the cases in a fixed order: Windows 8 first, then the
 * Think family through a scan of logical disks, then the Idea family through the oneKeyPath entry
 * of BackupBusiness.GetRnRInformation. RecoveryMediaAlertBusiness reads the resulting
 * "RecoveryPath" for both its alert and its tab check.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using Business;

namespace Business
{
    public static class RecoveryMediaBusiness
    {
        /// <summary>
        /// Getting machine type
        /// </summary>
        /// <returns></returns>
        public static string getMachineType()
        {
            // Reads MachineType from the first initial-values dictionary and upper-cases it, so
            // the comparisons below ignore case.
            return InitialValuesBusiness.InitValues()[0]["MachineType"].ToUpper();
        }

        /// <summary>
        /// We need to check if OS is Win8
        /// </summary>
        /// <returns></returns>
        private static bool IsWindows8()
        {
            return InitialValuesBusiness.IsWin8();
        }

        /// <summary>
        /// It is Idea type.
        /// </summary>
        /// <returns></returns>
        public static bool IsIdea()
        {
            var type = InitialValuesBusiness.InitValues()[0]["MachineType"].ToUpper();
            // This is the same test as the Idea branch of getRecoveryMediaPath, so both agree on
            // which machines count as Idea.
            return type == "LENOVOCONSUMER" || type == "IDEAPAD";
        }

        /// <summary>
        /// Function to validate recovery
        /// </summary>
        public static List<Dictionary<string, string>> getRecoveryMediaPath()
        {
            // Always returns one dictionary holding "RecoveryPath"; other machine types get "".
            List<Dictionary<string, string>> recoveryMediaList = new List<Dictionary<string, string>>();
            Dictionary<string, string> recoveryMedia = new Dictionary<string, string>();
            Dictionary<string, string> backupInfo = new Dictionary<string, string>();

            // Windows 8 is tested first, so on it every machine type gets the built-in
            // RecoveryDrive.exe regardless of family.
            if (IsWindows8()) //is win8
            {
                recoveryMedia.Add("RecoveryPath", "RecoveryDrive.exe");
                recoveryMedia.Add("DIV", "DIV");
                recoveryMediaList.Add(recoveryMedia);
                return recoveryMediaList;
            }
            else if (getMachineType() == "THINK" || getMachineType() == "THINKPAD")  //is thinkfamily
            {
                recoveryMedia.Add("RecoveryPath", getThinkFamilyRecovery());
                recoveryMedia.Add("DIV", "DIV");
                recoveryMediaList.Add(recoveryMedia);
                return recoveryMediaList;
            }
            else if (getMachineType() == "IDEAPAD" || getMachineType() == "LENOVOCONSUMER")    //is idea
            {
                // Uses oneKeyPath, which is empty when no install path is registered; the alert
                // code then raises its alert.
                backupInfo = BackupBusiness.GetRnRInformation();//is idea  
                recoveryMedia.Add("RecoveryPath", backupInfo["oneKeyPath"]);
                recoveryMedia.Add("DIV", "DIV");
                recoveryMediaList.Add(recoveryMedia);
                return recoveryMediaList;
            }
            else
            {
                backupInfo = BackupBusiness.GetRnRInformation();
                recoveryMedia.Add("RecoveryPath", "");
                recoveryMedia.Add("DIV", "DIV");
                recoveryMediaList.Add(recoveryMedia);
                return recoveryMediaList;
            }
        }

        /// <summary>
        ///Getting Recovery path from Think Family Machine.
        /// </summary>
        /// <returns></returns>
        public static string getThinkFamilyRecovery()
        {
            // "-" means no volume has the VolumeName tested for, "" means one does but the
            // executable is missing from its root, and otherwise the full executable path is
            // returned. If several volumes match, the last one decides.
            List<Dictionary<string, string>> logDisk = new List<Dictionary<string, string>>();
            logDisk = HardDriveBusiness.GetLogicalDisks();
            string path = "-";
            foreach (Dictionary<string, string> info in logDisk)
            {
                if (info["VolumeName"] == "Evritra_Recovery")
                {
                    path = "";
                    if (File.Exists(info["Caption"] + @"\LenovoQDrive.exe")) path = info["Caption"] + @"\LenovoQDrive.exe";
                }
            }
            return path;
        }
    }
}
