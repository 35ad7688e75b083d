/*
 * Collects backup status for display from Windows Backup, the RnR recovery software and Windows
 * File History, and reads a profile flag that marks use of another backup tool. The class declares
 * no fields. Each public method reads its own sources: the registry, scheduled tasks, a log file,
 * INI and XML files, and the output of a helper executable. Results are text rather than typed
 * values: booleans are written as lower-case "true" or "false", and missing data is an empty
 * string. GetRnRInformation drives most of the private helpers. It fills one info object step by
 * step and can return early, and each helper only overwrites fields on the object it is handed.
 */
using Business.DataAccess.Interfaces;
using Entity;
using Microsoft.Win32;
using System;
using System.Collections.Generic;
using System.Diagnostics;
using System.Globalization;
using System.IO;
using System.Linq;
using System.Reflection;
using System.Xml;
using TaskSchdlr;
using WindowsRegistry;

namespace Business.DataAccess
{
    using Util;

    ///<summary>
    ///Manage Backup Data
    ///</summary>
    public class BackupData : Data, IBackupData
    {
        /// <summary>
        /// Gets the backup information from Windows.
        /// </summary>
        /// <returns>Return WindowsBackupInfo with Windows backup information.</returns>
        public WindowsBackupInfo GetWindowsBackupInfo()
        {
            //Windows backup
            WindowsBackupInfo windowsInfo = new WindowsBackupInfo();
            // These defaults are what the caller gets whenever a later check does not apply: empty
            // dates and a status of "false".
            windowsInfo.winLastBackup = string.Empty;
            windowsInfo.winNextBackup = string.Empty;
            windowsInfo.winStatus = false.ToString().ToLower();


            // The en-US culture makes parsing of the task's last-run text month-first on every
            // machine, whatever the local culture is.
            var newCultureInfo = new CultureInfo("en-US") ;
            // The task details are read by position. The first entry is compared with "true" as
            // the enabled state, the second is parsed as the last run time, and the third is shown
            // as the next run time. At least three entries are required.
            var taskInformation = Task.GetTaskInformation(@"\Microsoft\Windows\WindowsBackup", "AutomaticBackup");
            var taskStateanbled = taskInformation.ElementAt(0).Value;
            string lastSuccess = GetLastSuccessfulWindowsBackup();

            // The comparison ignores case, so "True" or "TRUE" sets winStatus to "true". Any other
            // text leaves it at "false".
            if (taskStateanbled.ToLower() == true.ToString().ToLower()) windowsInfo.winStatus = true.ToString().ToLower();

            // The last backup is reported only when the registry holds a last-success time. With
            // no registry value the field stays empty, even if the task has run.
            if (!string.IsNullOrEmpty(lastSuccess))
            {
                // Both values must match MM/dd/yyyy HH:mm:ss exactly. ParseExact throws on any
                // other shape, and this method does not catch it.
                DateTime taskLastBackup = DateTime.ParseExact(taskInformation.ElementAt(1).Value, "MM/dd/yyyy HH:mm:ss", newCultureInfo.DateTimeFormat);
                // The registry value comes back already formatted by Util.GetFormattedDate in local
                // time, as the task time is.
                DateTime registryLastBackup = DateTime.ParseExact(lastSuccess, "MM/dd/yyyy HH:mm:ss", CultureInfo.InvariantCulture, DateTimeStyles.AssumeLocal);

                // The later of the two times wins. If the task ran after the registry's recorded
                // success, the task time is shown. When the two times are equal, the registry
                // value is used.
                if (taskLastBackup > registryLastBackup)
                {
                    windowsInfo.winLastBackup = Util.GetFormattedDate(taskLastBackup);
                }
                else
                {
                    windowsInfo.winLastBackup = Util.GetFormattedDate(registryLastBackup);
                }
            }


            // The task is queried a second time before its third entry is read as the next run
            // time.
            taskInformation = Task.GetTaskInformation(@"\Microsoft\Windows\WindowsBackup", "AutomaticBackup");
            // The next backup is filled only when the task was found enabled above; a disabled
            // task leaves it empty. Dashes in the task's date text become slashes.
            if (windowsInfo.winStatus == true.ToString().ToLower())
                windowsInfo.winNextBackup = taskInformation.ElementAt(2).Value.Replace("-", "/");

            return windowsInfo;
        }

        /// <summary>
        /// Gets the backup information from RnR.
        /// </summary>
        /// <returns>Return EvritraBackupInfo with RnR backup information.</returns>
        public EvritraBackupInfo GetRnRInformation()
        {
            var listTablesIni = new List<Dictionary<string, string>>();
            int i = 0;
            var newCultureInfo = new CultureInfo("en-US"); //Create a CultureInfo class for using correct date format
            EvritraBackupInfo backupInfo = new EvritraBackupInfo();
            Dictionary<string, string> TaskInformation;

            #region Get Rescue and Recovery Informations and put in a EvritraBackupInfo object

            //1 - Looking for Rescue and Recovery in Registry key
            string regKeyBackup = @"SOFTWARE\Wow6432Node\Evritra\Rescue and Recovery\";
            // Each registry lookup tries the WOW6432Node path first and then the native path. The
            // same pattern repeats below for the Usage, Backup and Backups keys.
            if (RegistryClass.GetRegistry(regKeyBackup) == null)
            {
                regKeyBackup = @"Software\Evritra\Rescue and Recovery\";
            }
            //2 - Check if there's anything with the registry key
            if (RegistryClass.GetRegistry(regKeyBackup) == null)
            {
                //Rescue and Recovery is not installed check the INI files configuration
                listTablesIni = InitialValuesBusiness.InitValues();
                string pathInstall = string.Empty;
                // The recovery tool's path is looked up only when the first INI table's
                // MachineTypeExtension is exactly this value. Any other machine keeps an empty
                // path.
                if (listTablesIni[0]["MachineTypeExtension"] == "IdeaPad")
                {
                    pathInstall = GetPathOneKey(@"SOFTWARE\Evritra\OneKey App\OneKey Recovery");
                }

                backupInfo.oneKeyPath = pathInstall;
                // An empty path blanks every RnR field. Otherwise the last backup time comes from
                // the tool's status INI file. Either way the method returns here without reading
                // the log or any task.
                if (backupInfo.oneKeyPath.Length == 0)
                {
                    this.SetEmptyLenovoBackupInfo(backupInfo);
                }
                else
                {
                    this.SetLenovoBackupInfoFromRegistry(newCultureInfo, backupInfo);
                }

                return backupInfo;
            }
            else
            {
                //If we get here it's because Rescue and Recovery is instaled
                backupInfo.rnrInstaled = true.ToString().ToLower();
            }

            //Save Onekey information
            backupInfo.oneKeyPath = GetPathOneKey(@"SOFTWARE\Evritra\OneKey App\OneKey Recovery");

            // Get some values from registry keys
            string instalPath = string.Empty;

            // InstallPath may be absent. Then instalPath stays empty, and the install-folder check
            // further down returns a blank result.
            if (RegistryClass.GetRegistry(regKeyBackup).GetValue("InstallPath") != null)
            {
                instalPath = RegistryClass.GetRegistry(regKeyBackup).GetValue("InstallPath").ToString();
            }

            regKeyBackup += @"Backups\Local\";
            //New registry for RnR PP
            regKeyBackup = @"SOFTWARE\Wow6432Node\Evritra\Rescue and Recovery\Settings\Usage\";
            if (RegistryClass.GetRegistry(regKeyBackup) == null)
            {
                regKeyBackup = @"Software\Evritra\Rescue and Recovery\Settings\Usage\";
            }

            if (RegistryClass.GetRegistry(regKeyBackup) == null)
            {
                //Registry Key regRegValues may not exist, because its not commonly created in the registry.
                backupInfo.rnrCanceled = string.Empty;
            }
            else
            {
                RegistryKey regRegValues = RegistryClass.GetRegistry(regKeyBackup);
                // A Usage key with no BackupsCanceled value gives "0". A missing Usage key gives
                // an empty string instead, which the log branch below replaces.
                backupInfo.rnrCanceled = regRegValues.GetValue("BackupsCanceled") == null ? "0" : regRegValues.GetValue("BackupsCanceled").ToString();
            }

            // Get backup location in Windows Registry and send what we find to the function SetRnRBackupLocation
            regKeyBackup = @"SOFTWARE\Wow6432Node\Evritra\Rescue and Recovery\Settings\Backup";
            if (RegistryClass.GetRegistry(regKeyBackup) == null)
            {
                regKeyBackup = @"Software\Evritra\Rescue and Recovery\Settings\Backup\";
            }
            // The location is resolved only when a Backup settings key exists, because
            // SetRnRBackupLocation opens that key without checking it.
            if (RegistryClass.GetRegistry(regKeyBackup) == null)
            {
                backupInfo.rnrBackupLocation = string.Empty;
            }
            else
            {
                this.SetRnRBackupLocation(backupInfo, regKeyBackup);
            }

            string lastRunning = "";
            string lastUpdate = "";
            string lastApp = "";
            string lastBackup = "";
            string oldLastBackup = "";
            string lastBackupLocation = "";
            string bkpCancelled = "";
            int strPosition = 0;

            //Verify the RnR instalation directory
            DirectoryInfo dirInfo = instalPath == string.Empty ? null : new DirectoryInfo(instalPath);
            // A missing InstallPath value, or a missing or unreadable install folder, resets every
            // field, including oneKeyPath, and returns at once.
            if (dirInfo == null || dirInfo.Exists == false)
            {
                backupInfo = new EvritraBackupInfo();
                this.SetEmptyLenovoBackupInfo(backupInfo);

                return backupInfo;
            }

            backupInfo.rnrApp = instalPath;
            // The log file drives the rest of the method. Without it, status, location and next
            // backup are blanked below and no last backup is looked up.
            if (File.Exists(@"C:\swshare\rr.log"))
            {
                // Each ref string starts empty and keeps that value when the log has no matching
                // line.
                ReadLogFileAndSetStrings(ref lastBackup, ref lastUpdate, ref lastRunning, ref lastApp, ref bkpCancelled, ref oldLastBackup, ref strPosition, ref lastBackupLocation);


                if (backupInfo.rnrCanceled == string.Empty)
                {
                    backupInfo.rnrCanceled = (i / 2).ToString();
                }

                if (instalPath == string.Empty)
                {
                    int pos = lastApp.IndexOf("RescueRecovery: Running:");
                    instalPath = lastApp.Substring(pos + 25, strPosition - (pos + 25));
                }
                // The status is "true" unless the last "Running" line mentions "disable". With no
                // such line, lastRunning is "", IndexOf returns -1, and the status is "true".
                backupInfo.rnrStatus = ((lastRunning.IndexOf("disable") < 0)).ToString().ToLower();

                int posTime = lastUpdate.IndexOf("time=");
                DateTime cmTime = DateTime.Now;
                if (posTime > 0)
                {
                    cmTime = Convert.ToDateTime(lastUpdate.Substring(posTime + 5, 19), newCultureInfo);
                }

                //Verifying if the RnR has daily, weekly or monthly backup scheduled
                DateTime nextRun = DateTime.Now;
                nextRun = nextRun.AddHours(cmTime.Hour - nextRun.Hour).AddMinutes(cmTime.Minute - nextRun.Minute).AddSeconds(cmTime.Second - nextRun.Second);
                if (lastUpdate.IndexOf("triggertype=daily") > 0)
                {
                    while (nextRun < DateTime.Now)
                    {
                        nextRun = nextRun.AddDays(1.0);
                    }
                }
                if (lastUpdate.IndexOf("triggertype=weekly") > 0)
                {
                    string dayWeek = lastUpdate.Substring(lastUpdate.IndexOf("day=") + 4, 1);
                    while (nextRun < DateTime.Now || (int)nextRun.DayOfWeek != Convert.ToInt16(dayWeek))
                    {
                        nextRun = nextRun.AddDays(1.0);
                    }
                }
                if (lastUpdate.IndexOf("triggertype=monthly") > 0)
                {
                    int posDay = lastUpdate.IndexOf("day=");
                    string monthDay = lastUpdate.Substring(posDay + 4, (lastUpdate.IndexOf(" ", posDay) < 0 ? lastUpdate.Length : lastUpdate.IndexOf(" ", posDay)) - (posDay + 4));

                    if (monthDay == "30" && DateTime.Now.Month == 2)
                    {
                        monthDay = ((28 + (DateTime.Now.Year % 4 == 0 ? 1 : 0))).ToString();
                    }

                    while (nextRun < DateTime.Now || nextRun.Day != Convert.ToInt16(monthDay))
                    {
                        nextRun = nextRun.AddDays(1.0);
                    }
                }

                //Getting next scheduled RnR run
                TaskInformation = TaskSchdlr.Task.GetTaskInformation(@"\TVT", "LaunchRnR");
                DateTime nfTime = Convert.ToDateTime(TaskInformation.ElementAt(2).Value, newCultureInfo);
                // The next backup text is reported only when the task's third entry parses to a
                // year after 1950. A year of 1950 or earlier gives an empty string.
                if (TaskInformation.ElementAt(2).Value != null && nfTime.Year > 1950)
                {
                    backupInfo.rnrNextBackup = TaskInformation.ElementAt(2).Value.Replace("-", "/");
                }
                else
                {
                    backupInfo.rnrNextBackup = string.Empty;
                }

                //Verifying last backup
                DateTime cmlastBckp = DateTime.MinValue;
                DateTime backupDate = DateTime.MinValue;

                // Get backups list in Windows Registry

                regKeyBackup = @"SOFTWARE\Wow6432Node\Evritra\Rescue and Recovery\Backups\";
                // This registry branch is the only place rnrLastBackup is set while the log
                // exists. A missing Backups key gives an empty last backup.
                if (RegistryClass.GetRegistry(regKeyBackup) == null)
                {
                    regKeyBackup = @"SOFTWARE\Evritra\Rescue and Recovery\Backups";
                }
                if (RegistryClass.GetRegistry(regKeyBackup) == null)
                {
                    backupInfo.rnrLastBackup = string.Empty;
                }
                else
                {
                    //RnR 3 and down have only Local. RnR 4 have also Optical, USB and Network
                    string[] strKeys = { @"\Local\", @"\Optical\", @"\USB\", @"\Network\" };
                    // Every location subkey is checked, and the latest DisplayDate across all of
                    // them is kept.
                    foreach (string str in strKeys)
                    {
                        //This registry key wont always exist. RnR create it only when needed.
                        if (RegistryClass.GetRegistry(regKeyBackup + str) != null)
                        {
                            if (RegistryClass.GetRegistry(regKeyBackup + str).SubKeyCount > 0)
                            {
                                // Backup subkeys are treated as numbered from 0, so the newest one
                                // is named SubKeyCount - 1. With 3 subkeys, the subkey "2" is
                                // opened.
                                RegistryKey regValues = RegistryClass.GetRegistry(regKeyBackup + str + (RegistryClass.GetRegistry(regKeyBackup + str).SubKeyCount - 1).ToString());
                                if (regValues != null)
                                {
                                    if (regValues.GetValue("DisplayDate") != null)
                                    {
                                        try
                                        {
                                            // The en-GB culture reads the day before the month. A
                                            // value that cannot be parsed becomes MinValue, so it
                                            // never beats a real date.
                                            backupDate = Convert.ToDateTime(regValues.GetValue("DisplayDate"), new CultureInfo("en-GB"));
                                        }
                                        catch
                                        {
                                            backupDate = DateTime.MinValue;
                                        }

                                        // cmlastBckp holds the latest date seen so far, and
                                        // backupDate is raised to it, so after the loop backupDate
                                        // is the maximum. If Local gives an earlier date and USB a
                                        // later one, the USB date is kept. A location with no
                                        // DisplayDate leaves both untouched.
                                        if (cmlastBckp > backupDate)
                                        {
                                            backupDate = cmlastBckp;
                                        }
                                        else
                                        {
                                            cmlastBckp = backupDate;
                                        }
                                    }
                                }
                            }
                        }
                    }


                    // A date 18250 or more days before today shows as empty. That includes
                    // MinValue, which is left when no location had a date or every parse failed.
                    if (backupDate <= DateTime.Today.AddDays(-18250))
                    {
                        backupInfo.rnrLastBackup = string.Empty;
                    }
                    else
                    {

                        // Dots in the formatted date are turned into slashes, so the output uses
                        // the same separator as the other dates here.
                        backupInfo.rnrLastBackup = Util.GetFormattedDate(backupDate).Replace(".", "/");
                    }
                }
            }
            else
            {
                // Without the log file, only these three fields are cleared. rnrLastBackup is not
                // assigned in this branch.
                backupInfo.rnrStatus = false.ToString().ToLower();
                backupInfo.rnrBackupLocation = string.Empty;
                backupInfo.rnrNextBackup = string.Empty;
            }


            return backupInfo;

            #endregion
        }

        /// <summary>
        /// Scans the whole RnR log once. For each kind of line the last match in the file wins,
        /// because every match overwrites the ref value.
        /// </summary>
        private static void ReadLogFileAndSetStrings(ref string lastBackup, ref string lastUpdate, ref string lastRunning, ref string lastApp,
            ref string bkpCancelled, ref string oldLastBackup, ref int positionStr, ref string lastBackupLocation)
        {
            string line;
            //Read the file and save the necessary information
            using (StreamReader file = new StreamReader(@"C:\swshare\rr.log"))
            {
                while ((line = file.ReadLine()) != null)
                {
                    // Lines of 65 characters or fewer are skipped entirely, even if they contain
                    // one of the markers.
                    if (line.Length > 65)
                    {
                        // The checks are independent of each other, so one line can fill several
                        // values.
                        if (line.IndexOf("RescueRecovery: update task=\"LaunchRnR\" trigger=RnRTrigger") >= 0)
                        {
                            //Task update
                            lastUpdate = line;
                        }

                        if (line.IndexOf("RescueRecovery: Running:") >= 0)
                        {
                            //RunningRnR
                            lastRunning = line;
                        }

                        if (line.IndexOf("rrstrigger.exe") >= 0)
                        {
                            //App location
                            lastApp = line;
                            // This is the position of the executable name within the app line,
                            // which the caller pairs with lastApp to cut out the text before it.
                            positionStr = line.IndexOf("rrstrigger.exe");
                        }

                        if (line.IndexOf("BackupThread Started") >= 0)
                        {
                            //RrstriggerBackups only
                            if (lastBackup.Length > 0) { oldLastBackup = lastBackup; }
                            // Before a new start line replaces lastBackup, the previous one is
                            // kept in oldLastBackup, so a later cancel can roll back to it.
                            lastBackup = line;
                        }

                        if (line.IndexOf("BACKUP location") >= 0 || line.IndexOf("backup local") >= 0)
                        {
                            //Backups Windows
                            lastBackupLocation = line;
                        }

                        if (line.IndexOf("Backup Canceled") >= 0)
                        {
                            // A cancel rolls lastBackup back to the start line before it, so a
                            // cancelled run is not reported as the last backup.
                            bkpCancelled = line;
                            lastBackup = oldLastBackup;
                        }
                    }
                }
            }
        }

        /// <summary>
        /// Set values from the OneKey Recovery status file for EvritraBackupInfo
        /// </summary>
        /// <param name="ci">CultureInfo used to read the date</param>
        /// <param name="backupInfo">Save data</param>
        private void SetLenovoBackupInfoFromRegistry(CultureInfo ci, EvritraBackupInfo backupInfo)
        {
            // A null object is left alone and nothing is thrown, which matches the empty-info
            // helper below.
            if (backupInfo != null)
            {
                backupInfo.rnrInstaled = false.ToString().ToLower();
                backupInfo.rnrApp = string.Empty;
                string c_time;

                // The last backup time comes from the V_time entry of this status INI file, not
                // from the registry. An empty entry leaves the date blank.
                IniFile config = new IniFile(@"C:\ProgramData\OneKey Recovery\SSStatus.ini");
                c_time = config.IniReadValue("System backup & recovery", "V_time");

                if (c_time != "")
                {
                    // The value is parsed with the caller's culture (en-US, month first, from
                    // GetRnRInformation) and then reformatted. Text that cannot be parsed throws.
                    DateTime d = Convert.ToDateTime(c_time, ci);
                    backupInfo.rnrLastBackup = Util.GetFormattedDate(d);
                }
                else
                {
                    backupInfo.rnrLastBackup = string.Empty;
                }

                // Every other RnR field is blanked. oneKeyPath is not touched, so the path the
                // caller stored survives.
                backupInfo.rnrCanceled = string.Empty;
                backupInfo.rnrStatus = string.Empty;
                backupInfo.rnrNextBackup = string.Empty;
                backupInfo.rnrBackupLocation = string.Empty;
            }
        }

        /// <summary>
        /// : Set empty values for EvritraBackupInfo
        /// </summary>
        /// <param name="backupInfo">object to be filled.</param>
        private void SetEmptyLenovoBackupInfo(EvritraBackupInfo backupInfo)
        {
            // Blanks every RnR field and sets rnrInstaled to "false". oneKeyPath is left as it is,
            // which is why the caller can store it before calling.
            if (backupInfo != null)
            {
                backupInfo.rnrInstaled = false.ToString().ToLower();
                backupInfo.rnrApp = string.Empty;
                backupInfo.rnrLastBackup = string.Empty;
                backupInfo.rnrCanceled = string.Empty;
                backupInfo.rnrStatus = string.Empty;
                backupInfo.rnrNextBackup = string.Empty;
                backupInfo.rnrBackupLocation = string.Empty;
            }
        }


        /// <summary>
        /// : Set path where backup is done using the key readed in Windows registry.
        /// </summary>
        /// <param name="backupInfo">Save data</param>
        /// <param name="keyWindowsRegistry">Key in Windows registry</param>
        private void SetRnRBackupLocation(EvritraBackupInfo backupInfo, string keyWindowsRegistry)
        {
            // The caller passes a key it has already found to exist, and the returned RegistryKey
            // is used here without a null check.
            if (keyWindowsRegistry != string.Empty && backupInfo != null)
            {
                RegistryKey regBackLoc = RegistryClass.GetRegistry(keyWindowsRegistry);
                // Flags are compared as the text "1". BackupLocal sets the primary drive first,
                // and then the Second, Network, USB chain can override it, with the first match
                // winning. With BackupLocal=1 and BackupNetwork=1 the result is "Network". If no
                // flag is set, the field keeps its earlier value.
                if (regBackLoc.GetValue("BackupLocal") != null && regBackLoc.GetValue("BackupLocal").ToString() == "1")
                {
                    backupInfo.rnrBackupLocation = "Primary Hard Drive";
                }
                if (regBackLoc.GetValue("BackupSecond") != null && regBackLoc.GetValue("BackupSecond").ToString() == "1")
                {
                    backupInfo.rnrBackupLocation = "Second Hard Drive";
                }
                else if (regBackLoc.GetValue("BackupNetwork") != null && regBackLoc.GetValue("BackupNetwork").ToString() == "1")
                {
                    backupInfo.rnrBackupLocation = "Network";
                }
                else if (regBackLoc.GetValue("BackupUSB") != null && regBackLoc.GetValue("BackupUSB").ToString() == "1")
                {
                    backupInfo.rnrBackupLocation = "USB Hard Drive";
                }
            }
        }
        #region Select Instalation path from PP Rescue and Recovery
        /// <summary>
        /// Gets the OneKey Recovery executable path
        /// </summary>
        /// <param name="KeyWindowsRegistryOneKey">Registry key holding the OneKey install path</param>
        public static string GetPathOneKey(string KeyWindowsRegistryOneKey)
        {
            // The given key is tried first and then a fixed WOW6432Node key. A found InstallPath
            // is joined with the executable file name; otherwise the result is empty.
            string installPath = string.Empty;

            //OneKey install path
            RegistryKey regInfo = RegistryClass.GetRegistry(KeyWindowsRegistryOneKey);
            if (regInfo != null && regInfo.GetValue("InstallPath") != null)
            {
                installPath =
                    Path.Combine(
                        RegistryClass.GetRegistry(KeyWindowsRegistryOneKey).GetValue("InstallPath").ToString(),
                        "OneKey Recovery.exe");
            }

            else
            {
                regInfo = RegistryClass.GetRegistry(@"SOFTWARE\Wow6432Node\Evritra\OneKey App\OneKey Recovery");
                if (regInfo != null && regInfo.GetValue("InstallPath") != null)
                {
                    installPath = Path.Combine(RegistryClass.GetRegistry(@"SOFTWARE\Wow6432Node\Evritra\OneKey App\OneKey Recovery").GetValue("InstallPath").ToString(), "OneKey Recovery.exe");
                }
                else
                {
                    installPath = string.Empty;
                }
            }
            return installPath;
        }

        #endregion
        /// <summary>
        /// Verify the File History for Windows 8 OS.
        /// </summary>
        /// <returns>True=> Enable, otherwise False</returns>
        public bool FileHistoryEnabled(bool isWin8, bool is64BitOS)
        {
            // Without the Windows 8 flag the method returns false and the helper tool is never
            // run.
            if (isWin8)
            {
                string returnValues = RunFH(is64BitOS);
                char[] lineSepartor = { '\n', '\r' };
                char[] colonSepartor = { ':' };
                // Any "Erro" text is moved to the start of its own line, so it becomes that line's
                // key when the line is split at the colon.
                returnValues = returnValues.Replace("Erro", "\nErro");
                // Splitting on both \n and \r leaves empty entries between CRLF pairs. The length
                // check below skips them.
                string[] arrayInfoFH = returnValues.Split(lineSepartor);

                for (int i = 0; i < arrayInfoFH.Length; i++)
                {
                    // Each line is split at the first colon only. "Status: 0x2" gives the key
                    // "Status" and the value " 0x2", which is trimmed to "0x2", so the method
                    // returns false.
                    string[] arrayLineInfoFH = arrayInfoFH[i].Split(colonSepartor, 2);
                    if (arrayLineInfoFH[0].Replace("\r", "").Length > 0)
                    {
                        //Trim the string before and after because some OS returns them different
                        string hexValue = arrayLineInfoFH[1].Replace("\r", "").Replace(":", "").Trim();
                        //if errorcode is 0x0, 0x1 or 0x2, the FH is disabled, otherwise enabled
                        if (hexValue.Length == 3)
                        {
                            // Only three-character values are compared, so a value such as "0x10"
                            // does not return false here.
                            if (hexValue.Substring(0, 3) == "0x0" || hexValue.Substring(0, 3) == "0x1" || hexValue.Substring(0, 3) == "0x2")
                            {
                                return false;
                            }
                        }
                        else if (arrayLineInfoFH[0].Trim() == "Erro")
                        {
                            // A line whose trimmed key is exactly "Erro" also counts as disabled.
                            // It is checked only when the value is not three characters long.
                            return false;
                        }
                    }
                }

                // No line matched a disabling code, so File History is reported as enabled.
                return true;
            }
            else return false;
        }

        public string GetOneKeyRecoveryPath(string onekeyRegistryKey)
        {
            // The native key is tried first and then the WOW6432Node key. The result is
            // InstallPath joined with the executable name, or empty when neither key has the
            // value.
            string onekeyPath = string.Empty;

            RegistryKey regInfo = RegistryClass.GetRegistry(@"SOFTWARE\Evritra\OneKey App\OneKey Recovery");
            if (regInfo != null && regInfo.GetValue("InstallPath") != null)
            {
                onekeyPath =
                    Path.Combine(
                        RegistryClass.GetRegistry(@"SOFTWARE\Evritra\OneKey App\OneKey Recovery").GetValue("InstallPath").ToString(),
                        "OneKey Recovery.exe");
            }
            else
            {
                regInfo = RegistryClass.GetRegistry(@"SOFTWARE\Wow6432Node\Evritra\OneKey App\OneKey Recovery");
                if (regInfo != null && regInfo.GetValue("InstallPath") != null)
                    onekeyPath = Path.Combine(RegistryClass.GetRegistry(@"SOFTWARE\Wow6432Node\Evritra\OneKey App\OneKey Recovery").GetValue("InstallPath").ToString(), "OneKey Recovery.exe");
            }
            return onekeyPath;
        }

        /// <summary>
        /// Check if the machines is trying to use another backup tool
        /// </summary>
        /// <returns>True if found another backup tool, otherwise False</returns>
        public bool IsUsingAnotherTool()
        {
            XmlDocument xml = new XmlDocument();
            // A null resolver stops the XML loader from fetching external resources referenced by
            // the file.
            xml.XmlResolver = null;
            xml.Load(Util.GetAppDataFolder() + @"\LORRILIA\Local Store\profile.xml");
            // Returns true only when the BackupOther element's inner text is exactly "1".
            if (xml["profile"]["BackupOther"].InnerText == "1") return true;
            else return false;
        }

        private string GetLastSuccessfulWindowsBackup()
        {
            try
            {
                // Returns "" when there is no key, no LastSuccess value, or reading it fails.
                if (RegistryClass.GetRegistry(@"SOFTWARE\Microsoft\Windows\CurrentVersion\WindowsBackup\Status") == null)
                {
                    return "";
                }
                if (RegistryClass.GetRegistry(@"SOFTWARE\Microsoft\Windows\CurrentVersion\WindowsBackup\Status").GetValue("LastSuccess") != null)
                {
                    // LastSuccess is read as a Windows file time in UTC and converted to local
                    // time before formatting. That matches the local task time it is compared
                    // against in GetWindowsBackupInfo.
                    long fileTime = Convert.ToInt64(RegistryClass.GetRegistry(@"SOFTWARE\Microsoft\Windows\CurrentVersion\WindowsBackup\Status").GetValue("LastSuccess").ToString());
                    DateTime dt = TimeZoneInfo.ConvertTime(DateTime.FromFileTimeUtc(fileTime), TimeZoneInfo.Local);
                    return Util.GetFormattedDate(dt);
                }
                else
                {
                    return "";
                }
            }
            catch (Exception e)
            {
                // Any failure, such as a LastSuccess value that is not numeric, gives "", the same
                // as a missing value.
                return "";
            }
        }

        private static string RunFH(bool is64BitOS)
        {
            string resultValue = string.Empty;
            //Load the FileHistory
            string currentFolder = Assembly.GetExecutingAssembly().Location;
            // Removing the assembly file name from its full path leaves its folder, ending in a
            // separator, which Path.Combine then joins.
            currentFolder = currentFolder.Replace("Business.dll", ""); //the tool is installed beside this assembly, then we can use this technique
            string pathFileHistory = @"FileHistory\fhsetup.exe";
            // On a 64-bit OS the 64-bit build of the tool is started instead.
            if (is64BitOS)
                pathFileHistory = @"FileHistory\fhsetup64.exe";

            pathFileHistory = Path.Combine(currentFolder, pathFileHistory);
            ProcessStartInfo startCommandInfo = new ProcessStartInfo(pathFileHistory);
            // Redirecting standard input and output requires UseShellExecute to be false.
            startCommandInfo.UseShellExecute = false;
            startCommandInfo.RedirectStandardInput = true;
            startCommandInfo.RedirectStandardOutput = true;
            startCommandInfo.CreateNoWindow = true;
            //The command runs and stores the result in a class
            using (Process commandProcess = Process.Start(startCommandInfo))
            {
                StreamWriter commandInput = commandProcess.StandardInput;
                StreamReader commandOutput = commandProcess.StandardOutput;
                // Closing stdin at once gives the tool end of input. All of its output is read
                // before the process object is disposed.
                commandInput.Close();
                resultValue = commandOutput.ReadToEnd();
            }
            return resultValue;
        }
    }
}
