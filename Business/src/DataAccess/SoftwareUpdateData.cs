/*
 * Reads Windows Update and TVSU status from the registry, a PowerShell COM query and the file
 * system, and stores it in a SoftwareUpdatesInfo as string flags and formatted dates.
 * GetWindowsUpdateInformation creates a new info object. GetTVSUInformation fills the TVSU fields
 * on an object passed in, such as one returned by GetWindowsUpdateInformation. Both depend on
 * helpers: GetWindowsLastUpdate supplies the update history date and PathTVSU supplies the install
 * folder. The TVSU lookups try the native registry path first and then the Wow6432Node view.
 */
using System;
using System.Collections.ObjectModel;
using System.IO;
using System.Management.Automation;
using Business.DataAccess.Interfaces;
using Business.Powershell;
using Entity;
using Microsoft.Win32;
using WindowsRegistry;
namespace Business.DataAccess
{
    using Util;

    public class SoftwareUpdateData : Data, ISoftwareUpdateData
    {
        public Entity.SoftwareUpdatesInfo GetWindowsUpdateInformation()
        {
            SoftwareUpdatesInfo softwareUpdatesInfo = new Entity.SoftwareUpdatesInfo();

            RegistryKey key = RegistryClass.GetRegistry(@"Software\Microsoft\Windows\CurrentVersion\WindowsUpdate\Auto Update\");
            // A missing key or missing AUOptions is reported as status "0" with auto-download off.
            if (key == null || (key.GetValue("AUOptions") == null))
            {
                softwareUpdatesInfo.winIDStatus = "0";
                softwareUpdatesInfo.winAutoDownloadUpdates = "false";
                // In this branch the date is formatted without ToLocalTime, and PreLoad is left
                // unset.
                softwareUpdatesInfo.winDtLastUpdate = Util.GetFormattedDate(GetWindowsLastUpdate());
            }
            else
            {
                // AUOptions is kept as its text form, so the switch below compares strings such as
                // "4".
                softwareUpdatesInfo.winIDStatus = key.GetValue("AUOptions").ToString();
                switch (softwareUpdatesInfo.winIDStatus)
                {
                    // AUOptions 4 is the automatic download-and-install setting; any other value
                    // counts as not automatic.
                    case "4":
                        softwareUpdatesInfo.winAutoDownloadUpdates = "true";
                        break;
                    default:
                        softwareUpdatesInfo.winAutoDownloadUpdates = "false";
                        break;
                }
                // PreLoad is only filled when the update policy key and AUOptions exist.
                softwareUpdatesInfo.PreLoad = GetPathPreloadTVSU();

                // The history date is read once and reused for both the empty check and the
                // formatting, so the PowerShell query runs only once here.
                DateTime dtLastCheck = GetWindowsLastUpdate();
                // An empty formatted date stands for "no date" (DateTime.MinValue from
                // GetWindowsLastUpdate), which is kept out of the ToLocalTime conversion.
                if (Util.GetFormattedDate(dtLastCheck) == "")
                    softwareUpdatesInfo.winDtLastUpdate = String.Empty;
                else
                    softwareUpdatesInfo.winDtLastUpdate = Util.GetFormattedDate(dtLastCheck.ToLocalTime());
            }
            return softwareUpdatesInfo;
        }

        /// <summary>
        /// Changes and returns the same instance it was given, so a null argument throws at the
        /// first assignment.
        /// </summary>
        public Entity.SoftwareUpdatesInfo GetTVSUInformation(Entity.SoftwareUpdatesInfo softwareUpdateInfo)
        {
            String tvsuApp = PathTVSU();
            string key = @"Software\\Lenovo\\System Update\\";
            RegistryKey k = RegistryClass.GetRegistry(key);
            if (k == null)
            {
                // Falls back to the 32-bit view on 64-bit Windows.
                key = @"SOFTWARE\\Wow6432Node\\Lenovo\\System Update";
                k = RegistryClass.GetRegistry(key);
            }
            // Both the App Paths entry and the product key must exist to count as installed.
            if (tvsuApp == "" || k == null)
            {
                softwareUpdateInfo.tvsuInstalled = "false";
                softwareUpdateInfo.tvsuDtLastUpdate = String.Empty;
                softwareUpdateInfo.tvsuApp = String.Empty;

            }
            else
            {
                softwareUpdateInfo.tvsuInstalled = "true";
                if (Util.GetValue(k.GetValue("LastCheckForUpdatesDateTime")) != "")
                {
                    // Convert.ToDateTime uses the current culture, so the stored string must be in
                    // that format or this throws.
                    DateTime t = Convert.ToDateTime(Util.GetValue(k.GetValue("LastCheckForUpdatesDateTime")));
                    // Unlike the Windows Update date, this value is formatted without converting
                    // to local time.
                    softwareUpdateInfo.tvsuDtLastUpdate = Util.GetFormattedDate(t);
                }
                else
                {
                    softwareUpdateInfo.tvsuDtLastUpdate = String.Empty;
                }
                // This is the folder read from the App Paths "Path" value, not the exe itself.
                softwareUpdateInfo.tvsuApp = tvsuApp;
            }
            return softwareUpdateInfo;
        }

        public DateTime GetWindowsLastUpdate()
        {
            DateTime lastUpdateDate = DateTime.MinValue;
            // Creates the Windows Update searcher COM object and asks QueryHistory for one entry
            // starting at index 0.
            string cmd = "$wu = new-object -com \"Microsoft.Update.Searcher\"\n" +
                         "$wu.QueryHistory(0,1)";
            PowershellScript p = new PowershellScript(cmd);
            Collection<PSObject> result = p.Run();

            foreach (PSObject item in result)
            {
                if (item != null && item.Properties != null)
                {
                    foreach (PSPropertyInfo property in item.Properties)
                    {
                        // The first DateTime-typed property of each item is taken as the date. The
                        // break only leaves the inner loop, so if several items come back, the
                        // last one wins.
                        if (property.Value is DateTime)
                        {
                            lastUpdateDate = (DateTime)property.Value;
                            break;
                        }
                    }
                }
            }
            // Stays DateTime.MinValue when the history is empty.
            return lastUpdateDate;
        }

        private string GetPathPreloadTVSU()
        {
                // The only test is whether this fixed folder exists. The result is the text "True"
                // or "False", capitalized, unlike the "true"/"false" flags elsewhere.
                if (Directory.Exists(@"C:\swtools\readyapps\tvsu\"))
                    return "True";
                else
                    return "False";
        }

        private string PathTVSU()
        {            
            string key = @"SOFTWARE\Microsoft\Windows\CurrentVersion\App Paths\tvsu.exe\";
            // Returns "" when neither registry view has the key, and GetTVSUInformation treats ""
            // as not installed.
            RegistryKey k = RegistryClass.GetRegistry(key);

            if (k == null)
            {
                key = @"SOFTWARE\Wow6432Node\Microsoft\Windows\CurrentVersion\App Paths\tvsu.exe\";
                k = RegistryClass.GetRegistry(key);
                if (k == null)
                {
                    return "";
                }
            }
            // Returns the App Paths "Path" value: the install folder, not the exe.
            return Util.GetValue(k.GetValue("Path"));
        }
    }
}
