/*
 * Collects backup state and turns it into at most one backup alert. GetInformation asks the
 * data-access object bk for File History, Windows backup and RnR data and copies it into a
 * BackupInfo. Unless another backup tool is in use, it then lets GetAlert grade the age of the
 * newest backup. GetMainAlert passes that alert on unless the caller already lists it with
 * RemindMeType above -1. The static members read the registry, an rr.log file and a scheduled task
 * directly and return string dictionaries; they report exceptions under an ERRO key instead of
 * throwing.
 */
using System;
using System.Collections.Generic;
using System.Diagnostics;
using System.Diagnostics.Contracts;
using System.Globalization;
using System.IO;
using System.Linq;
using Microsoft.Win32;
using WindowsRegistry;
using Business.DataAccess;
using Business.DataAccess.Interfaces;
using Entity;
using Util;

namespace Business
{
    public class BackupBusiness : Business<BackupInfo, IBackupData>
    {
        public BackupBusiness()
            : base()
        {
            // The default constructor wires the concrete data-access object into bk, which
            // GetInformation queries; the other constructor passes a supplied IBackupData to the
            // base instead.
            this.bk = new BackupData();
        }
        public BackupBusiness(IBackupData data) : base(data) {}

        public override CustomFlagsEnum GetFlag()
        {
            return CustomFlagsEnum.System_ShowBackupAlert_SA;
        }

        /// <summary>
        /// Calls GetInformation on every call, so each call queries bk afresh; backupInfo.Alert is
        /// null when File History is on, another tool is in use or the backup is recent.
        /// </summary>
        public override Entity.Alert GetMainAlert(List<Entity.Alert> alerts)
        {
            BackupInfo backupInfo = GetInformation();
            Entity.Alert alertToAdd = null;
            if (backupInfo != null && backupInfo.Alert != null && alerts.Any(a => a.RemindMeType > -1 && a.Id == backupInfo.Alert.Id) == false)
            {
                alertToAdd = backupInfo.Alert;
            }
            return alertToAdd;
        }

        /// <summary>
        /// Grades backup age into a NonCritical or Critical alert. It returns null when the info is
        /// missing, when File History is on, or when the newest backup is under 31 days old,
        /// because Type then stays unset.
        /// </summary>
        Entity.Alert GetAlert(BackupInfo backupInfo, bool isWindows8)
        {
            Entity.Alert alert = null;
            CultureInfo culture = new CultureInfo("en-US");

            if (backupInfo != null && !backupInfo.isFileHistory)
            {
                alert = new Entity.Alert
                {
                    Id = "BackupPerformance",
                    Title = "BackupAlertBackupTitle",
                    Category = "BackupPerformance",
                    Module = "backupScreen",
                    Menu = "system",
                    Img = null,
                    ImgToken = "backupAlert",
                    TargetPipe = null,
                    Ignored = false,
                    Visible = true,
                };

                // No-tools case: the system is not Windows 8, the RnR tool is reported as not
                // installed or off (both compared to "false"), and neither tool has a last-backup
                // date.
                if (!isWindows8 && 
                    (backupInfo.rnrInstaled == false.ToString().ToLower() ||
                    backupInfo.rnrStatus == false.ToString().ToLower()) &&
                    (backupInfo.rnrLastBackup == string.Empty && backupInfo.winLastBackup == string.Empty))
                {
                    alert.Type = "NonCritical";
                    alert.Description = "BackupNoCriticalNoTools";
                }
                else
                {
                    // Both dates are empty but a tool is present: on Windows 8 this means File
                    // History is off, and on other systems a first backup is still due.
                    if (backupInfo.rnrLastBackup == string.Empty &&
                        backupInfo.winLastBackup == string.Empty)
                    {
                        if (isWindows8)
                        {
                            alert.Type = "NonCritical";
                            alert.Description = "FHDisabled";
                        }
                        else
                        {
                            alert.Type = "NonCritical";
                            alert.Description = "FirstBackup";
                        }
                    }
                    else
                    {

                        // The RnR date counts as MinValue when it is empty, or on Windows 8
                        // machines where IsThinkPad() holds, so only the Windows date matters
                        // there. Both strings are parsed as en-US dates, month before day.
                        DateTime lstRnRbkDt = backupInfo.rnrLastBackup == string.Empty || (isWindows8 && IsThinkPad()) ? DateTime.MinValue : Convert.ToDateTime(backupInfo.rnrLastBackup, culture);
                        DateTime lstWinBkDate = backupInfo.winLastBackup == string.Empty ? Convert.ToDateTime(DateTime.MinValue.ToString("MM/dd/yyyy HH:mm:ss", culture)) : Convert.ToDateTime(backupInfo.winLastBackup, culture);

                        // The newer of the two dates decides. Example: an RnR backup 40 days ago
                        // and a Windows backup 70 days ago give 40 days, which falls in 31 to 61
                        // and yields BackupNoCritical30; 61 days or more gives Critical.
                        DateTime lastBackupDate = lstRnRbkDt > lstWinBkDate ? lstRnRbkDt : lstWinBkDate;
                        TimeSpan backupDiff = DateTime.Now - lastBackupDate;

                        if (backupDiff.TotalDays >= 31 && backupDiff.TotalDays < 61)
                        {
                            alert.Type = "NonCritical";
                            alert.Description = "BackupNoCritical30";
                        }
                        else if (backupDiff.TotalDays >= 61)
                        {
                            alert.Type = "Critical";
                            alert.Description = "BackupCritical60";
                        }
                    }
                }
            }

            return alert == null || alert.Type == null ? null : alert;
        }

        /// <summary>
        /// Builds the BackupInfo that GetAlert and GetMainAlert read. The Windows backup fields
        /// come from bk only when File History is off; when it is on, the dates are empty strings
        /// and winStatus is left unset.
        /// </summary>
        public override BackupInfo GetInformation()
        {
            bool isWin8 = InitialValuesBusiness.IsWin8();
            bool is64bit = InitialValuesBusiness.Is64BitOperatingSystem;
            
            bool isFHEnabled = bk.FileHistoryEnabled(isWin8, is64bit);
            
            BackupInfo backupInfo = new BackupInfo();
            backupInfo.isFileHistory = isFHEnabled;

            if (!isFHEnabled)
            {
                WindowsBackupInfo win = bk.GetWindowsBackupInfo();
                backupInfo.winStatus = win.winStatus;
                backupInfo.winNextBackup = win.winNextBackup;
                backupInfo.winLastBackup = win.winLastBackup;
            }
            else
            {
                backupInfo.winNextBackup = string.Empty;
                backupInfo.winLastBackup = string.Empty;
            }

            EvritraBackupInfo rnr = bk.GetRnRInformation();
            backupInfo.oneKeyPath = rnr.oneKeyPath;
            backupInfo.rnrApp = rnr.rnrApp;
            backupInfo.rnrBackupLocation = rnr.rnrBackupLocation;
            backupInfo.rnrCanceled = rnr.rnrCanceled;
            backupInfo.rnrInstaled = rnr.rnrInstaled;
            backupInfo.rnrLastBackup = rnr.rnrLastBackup;
            backupInfo.rnrNextBackup = rnr.rnrNextBackup;
            backupInfo.rnrStatus = rnr.rnrStatus;

            // When another backup tool is in use, no alert is graded and Alert stays as the new
            // BackupInfo had it.
            if (!bk.IsUsingAnotherTool())
            {
                backupInfo.Alert = GetAlert(backupInfo, isWin8);
            }

            return backupInfo;
        }

        /// <summary>
        /// Run OKR program and getting the result
        /// </summary>
        /// <returns></returns>
        public static Dictionary<string, string> RunOKR()
        {
            // Launches the recovery executable found by GetPathOneKey and reports only whether the
            // start call threw. "Result" is "true" or "false", and on failure the message and
            // stack trace go under "ERRO". An empty path makes Process.Start throw, so that case
            // reports "false".
            Dictionary<string, string> backupInfo = new Dictionary<string, string>();
            try
            {
                string pathOneKey = GetPathOneKey(@"SOFTWARE\Evritra\OneKey App\OneKey Recovery");
                // Process.Start can return null, so the handle is disposed only if one comes back;
                // disposing the handle does not stop the launched program.
                Process.Start(pathOneKey)?.Dispose();
                backupInfo.Add("Result", "true");
                return backupInfo;
            }
            catch (Exception ex)
            {
                backupInfo.Add("Result", "false");
                backupInfo.Add("ERRO", ex.Message + @" - " + ex.StackTrace);
                return backupInfo;
            }
        }

        /// <summary>
        /// Reads the RnR tool's state from the registry, the rr.log file and a scheduled task into
        /// a string dictionary, with keys such as rnrInstaled, oneKeyPath, rnrApp, rnrStatus,
        /// rnrNextBackup and rnrLastBackup. Any exception is caught and added under "ERRO", and the
        /// keys filled before it stay in place.
        /// </summary>
        [Obsolete("Is still being used in some Controller methods and Recovery media business. As soon as those are refactored, remove this.")]
        public static Dictionary<string, string> GetRnRInformation()
        {
            Dictionary<string, string> backupInfo = new Dictionary<string, string>();
            // Dates read from the log and from the task are parsed as en-US, month before day.
            CultureInfo culture = new CultureInfo("en-US");

            try
            {
                // Each registry lookup in this method tries the Wow6432Node path first and falls
                // back to the path without it.
                string regPath = @"SOFTWARE\Wow6432Node\Evritra\Rescue and Recovery\";
                if (RegistryClass.GetRegistry(regPath) == null)
                {
                    regPath = @"Software\Evritra\Rescue and Recovery\";
                }

                // Neither registry path exists, so the tool counts as not installed. Every key
                // gets an empty value except rnrInstaled ("false"), oneKeyPath, which only a
                // passing MachineTypeExtension test fills, and rnrLastBackup, taken from the
                // status file.
                if (RegistryClass.GetRegistry(regPath) == null)
                {
                    List<Dictionary<string, string>> initValues = InitialValuesBusiness.InitValues();
                    string oneKeyPath = string.Empty;
                    if (initValues[0]["MachineTypeExtension"] == "IdeaPad")
                    {
                        oneKeyPath = GetPathOneKey(@"SOFTWARE\Evritra\OneKey App\OneKey Recovery");
                    }

                    backupInfo.Add("oneKeyPath", oneKeyPath);
                    backupInfo.Add("rnrInstaled", "false");
                    backupInfo.Add("rnrApp", string.Empty);

                    // OneKey keeps the time of its last system backup in its status file
                    string lastOneKeyBackup = string.Empty;
                    if (oneKeyPath.Length > 0)
                    {
                        IniFile statusFile = new IniFile(@"C:\ProgramData\OneKey Recovery\SSStatus.ini");
                        lastOneKeyBackup = statusFile.IniReadValue("System backup & recovery", "V_time");
                    }

                    // An empty V_time, or no install path, leaves rnrLastBackup empty instead of
                    // attempting a date parse.
                    if (oneKeyPath.Length > 0 && lastOneKeyBackup != string.Empty)
                    {
                        backupInfo.Add("rnrLastBackup", Util.Util.GetFormattedDate(Convert.ToDateTime(lastOneKeyBackup, culture)));
                    }
                    else
                    {
                        backupInfo.Add("rnrLastBackup", string.Empty);
                    }

                    backupInfo.Add("rnrCanceled", string.Empty);
                    backupInfo.Add("rnrStatus", string.Empty);
                    backupInfo.Add("rnrNextBackup", string.Empty);
                    backupInfo.Add("rnrBackupLocation", string.Empty);
                    return backupInfo;
                }

                // From here on the tool counts as installed; current starts from the registered
                // InstallPath and may be filled from the log later.
                backupInfo.Add("rnrInstaled", "true");
                backupInfo.Add("oneKeyPath", GetPathOneKey(@"SOFTWARE\Evritra\OneKey App\OneKey Recovery"));

                string current = string.Empty;
                if (RegistryClass.GetRegistry(regPath).GetValue("InstallPath") != null)
                {
                    current = RegistryClass.GetRegistry(regPath).GetValue("InstallPath").ToString();
                }

                regPath = @"SOFTWARE\Wow6432Node\Evritra\Rescue and Recovery\Settings\Usage\";
                if (RegistryClass.GetRegistry(regPath) == null)
                {
                    regPath = @"Software\Evritra\Rescue and Recovery\Settings\Usage\";
                }

                RegistryKey usage = RegistryClass.GetRegistry(regPath);
                if (usage == null)
                {
                    backupInfo.Add("rnrCanceled", string.Empty);
                }
                else
                {
                    // A Usage key without BackupsCanceled reports "0". A missing Usage key leaves
                    // "", which becomes "0" only if the log file exists.
                    backupInfo.Add("rnrCanceled", usage.GetValue("BackupsCanceled") == null ? "0" : usage.GetValue("BackupsCanceled").ToString());
                }

                regPath = @"SOFTWARE\Wow6432Node\Evritra\Rescue and Recovery\Settings\Backup";
                if (RegistryClass.GetRegistry(regPath) == null)
                {
                    regPath = @"Software\Evritra\Rescue and Recovery\Settings\Backup\";
                }

                RegistryKey backup = RegistryClass.GetRegistry(regPath);
                if (backup == null)
                {
                    backupInfo["rnrBackupLocation"] = string.Empty;
                }
                else
                {
                    // The indexer is used so the value can be overwritten: Local is set first and
                    // is then replaced by Second, else Network, else USB, so Second ranks highest.
                    // Example: BackupLocal=1 and BackupUSB=1 give "USB Hard Drive".
                    if (backup.GetValue("BackupLocal") != null && backup.GetValue("BackupLocal").ToString() == "1")
                    {
                        backupInfo["rnrBackupLocation"] = "Primary Hard Drive";
                    }

                    if (backup.GetValue("BackupSecond") != null && backup.GetValue("BackupSecond").ToString() == "1")
                    {
                        backupInfo["rnrBackupLocation"] = "Second Hard Drive";
                    }
                    else if (backup.GetValue("BackupNetwork") != null && backup.GetValue("BackupNetwork").ToString() == "1")
                    {
                        backupInfo["rnrBackupLocation"] = "Network";
                    }
                    else if (backup.GetValue("BackupUSB") != null && backup.GetValue("BackupUSB").ToString() == "1")
                    {
                        backupInfo["rnrBackupLocation"] = "USB Hard Drive";
                    }
                }

                string logPath = @"C:\swshare\rr.log";
                if (File.Exists(logPath))
                {
                    // last backup-trigger line, holds the schedule arguments
                    string triggerLine = string.Empty;

                    // current engine running
                    string runningLine = string.Empty;

                    // line naming the trigger executable and where it starts
                    string rrsTriggerLine = string.Empty;
                    int rrsTriggerIndex = 0;

                    using (StreamReader RRFile = new StreamReader(logPath))
                    {
                        string RRLine;
                        while ((RRLine = RRFile.ReadLine()) != null)
                        {
                            // Only lines longer than 65 characters are inspected. For each marker,
                            // the matching line nearest the end of the file wins.
                            if (RRLine.Length > 65)
                            {
                                if (RRLine.IndexOf("RescueRecovery: update task=\"LaunchRnR\" trigger=RnRTrigger") >= 0)
                                    triggerLine = RRLine;

                                if (RRLine.IndexOf("RescueRecovery: Running:") >= 0)
                                    runningLine = RRLine;

                                if (RRLine.IndexOf("rrstrigger.exe") >= 0)
                                {
                                    rrsTriggerLine = RRLine;
                                    // rrsTriggerIndex marks where the executable name starts; it
                                    // is used below as the end of the install path.
                                    rrsTriggerIndex = RRLine.IndexOf("rrstrigger.exe");
                                }
                            }
                        }
                    }

                    if (backupInfo["rnrCanceled"] == string.Empty)
                    {
                        backupInfo["rnrCanceled"] = "0";
                    }

                    // Without a registered InstallPath, the path is cut from the rrstrigger line.
                    // It starts 25 characters past the start of the 24-character "RescueRecovery:
                    // Running:" marker, so one more character is skipped, and it ends where
                    // "rrstrigger.exe" begins. Example: the marker at 10 and the executable at 60
                    // give Substring(35, 25).
                    if (current == string.Empty)
                    {
                        int srtPos = rrsTriggerLine.IndexOf("RescueRecovery: Running:");
                        current = rrsTriggerLine.Substring(srtPos + 25, rrsTriggerIndex - (srtPos + 25));
                    }

                    DirectoryInfo diInstall = new DirectoryInfo(current);
                    // A missing install folder discards everything gathered so far and reports the
                    // tool as not installed, with every value empty, oneKeyPath included.
                    if (!diInstall.Exists)
                    {
                        backupInfo = new Dictionary<string, string>();

                        backupInfo.Add("rnrInstaled", "false");
                        backupInfo.Add("oneKeyPath", "");
                        backupInfo.Add("rnrApp", string.Empty);
                        backupInfo.Add("rnrLastBackup", string.Empty);
                        backupInfo.Add("rnrCanceled", string.Empty);
                        backupInfo.Add("rnrStatus", string.Empty);
                        backupInfo.Add("rnrNextBackup", string.Empty);
                        backupInfo.Add("rnrBackupLocation", string.Empty);

                        return backupInfo;
                    }
                    backupInfo.Add("rnrApp", current);

                    // bool.ToString gives "True" or "False"; when no Running line was found,
                    // IndexOf returns -1 and the status is "True".
                    backupInfo.Add("rnrStatus", (runningLine.IndexOf("disable") < 0).ToString());

                    // The 19 characters after "time=" are parsed as the trigger time; when "time="
                    // is not found past index 0, the current time is used.
                    int iDateIndex = triggerLine.IndexOf("time=");
                    DateTime backupTriggerDateTime = DateTime.Now;
                    if (iDateIndex > 0)
                    {
                        backupTriggerDateTime = Convert.ToDateTime(triggerLine.Substring(iDateIndex + 5, 19), culture);
                    }

                    // Moves the current moment to the trigger's hour, minute and second while
                    // keeping today's date. Example: now 14:30:10 and trigger 02:00:00 add -12 h,
                    // -30 min and -10 s, giving today at 02:00:00.
                    DateTime backupWillBeTriggeredDateTime = DateTime.Now;
                    backupWillBeTriggeredDateTime = backupWillBeTriggeredDateTime.AddHours(backupTriggerDateTime.Hour - backupWillBeTriggeredDateTime.Hour);
                    backupWillBeTriggeredDateTime = backupWillBeTriggeredDateTime.AddMinutes(backupTriggerDateTime.Minute - backupWillBeTriggeredDateTime.Minute);
                    backupWillBeTriggeredDateTime = backupWillBeTriggeredDateTime.AddSeconds(backupTriggerDateTime.Second - backupWillBeTriggeredDateTime.Second);
                    if (triggerLine.IndexOf("triggertype=daily") > 0)
                    {
                        // Daily: whole days are added until the moment is no longer in the past,
                        // so the example above becomes tomorrow at 02:00:00.
                        while (backupWillBeTriggeredDateTime < DateTime.Now)
                        {
                            backupWillBeTriggeredDateTime = backupWillBeTriggeredDateTime.AddDays(1);
                        }
                    }

                    if (triggerLine.IndexOf("triggertype=weekly") > 0)
                    {
                        // Weekly: the single digit after "day=" is matched against DayOfWeek,
                        // where 0 is Sunday. Days are added until the date is not in the past and
                        // the weekday matches.
                        string backupDay = triggerLine.Substring(triggerLine.IndexOf("day=") + 4, 1);
                        while (backupWillBeTriggeredDateTime < DateTime.Now || (int)backupWillBeTriggeredDateTime.DayOfWeek != Convert.ToInt16(backupDay))
                        {
                            backupWillBeTriggeredDateTime = backupWillBeTriggeredDateTime.AddDays(1);
                        }
                    }

                    if (triggerLine.IndexOf("triggertype=monthly") > 0)
                    {
                        int day = triggerLine.IndexOf("day=");
                        // Monthly: the day number runs from just after "day=" to the next space,
                        // or to the end of the line when there is no space.
                        string backupDay = triggerLine.Substring(day + 4, triggerLine.IndexOf(" ", day) < 0 ? triggerLine.Length - (day + 4) : triggerLine.IndexOf(" ", day) - (day + 4));
                        // Day 30 in February is replaced by 28, or by 29 when the year divides by
                        // 4.
                        if (backupDay == "30" && DateTime.Now.Month == 2)
                        {
                            backupDay = (28 + ((DateTime.Now.Year % 4 == 0 ? 1 : 0))).ToString();
                        }
                        while (backupWillBeTriggeredDateTime < DateTime.Now || backupWillBeTriggeredDateTime.Day != Convert.ToInt16(backupDay))
                        {
                            backupWillBeTriggeredDateTime = backupWillBeTriggeredDateTime.AddDays(1);
                        }
                    }

                    // next backup as planned by the scheduled task
                    Dictionary<string, string> scheduleInfo = TaskSchdlr.Task.GetTaskInformation(@"\TVT", @"LaunchRnR");
                    // The third entry returned for the LaunchRnR task in the \TVT folder is taken
                    // as its next run time. A null value converts to DateTime.MinValue, and any
                    // year not after 1950 is reported as no scheduled run.
                    string nextRun = scheduleInfo.ElementAt(2).Value;
                    DateTime nextRunTime = Convert.ToDateTime(nextRun, culture);
                    if (nextRun != null && nextRunTime.Year > 1950)
                    {
                        backupInfo.Add("rnrNextBackup", nextRun.Replace(@"-", @"/"));
                    }
                    else
                    {
                        backupInfo.Add("rnrNextBackup", string.Empty);
                    }

                    // lastBackupTime carries the newest date seen across the backup kinds, and
                    // last is made equal to it after each kind that has a DisplayDate.
                    DateTime lastBackupTime = DateTime.MinValue;
                    DateTime last = DateTime.MinValue;
                    string rrRegPath = @"SOFTWARE\Wow6432Node\Evritra\Rescue and Recovery\Backups\";
                    if (RegistryClass.GetRegistry(rrRegPath) == null)
                    {
                        rrRegPath = @"SOFTWARE\Evritra\Rescue and Recovery\Backups";
                    }

                    if (RegistryClass.GetRegistry(rrRegPath) == null)
                    {
                        backupInfo.Add("rnrLastBackup", string.Empty);
                    }
                    else
                    {
                        // The four kinds are checked in turn. A result 18250 days (about 50 years)
                        // or more in the past, including the MinValue left when no date is found,
                        // reports rnrLastBackup as empty.
                        string[] backupKinds = new string[] { @"\Local\", @"\Optical\", @"\USB\", @"\Network\" };
                        foreach (string kind in backupKinds)
                        {
                            if (RegistryClass.GetRegistry(rrRegPath + kind) != null)
                            {
                                if (RegistryClass.GetRegistry(rrRegPath + kind).SubKeyCount > 0)
                                {
                                    // Only the subkey named by SubKeyCount - 1 is read, for
                                    // example "2" when a kind has three subkeys. Its DisplayDate
                                    // is parsed as en-GB, day before month, and an unparsable
                                    // value counts as MinValue.
                                    RegistryKey subkeyLocal = RegistryClass.GetRegistry(rrRegPath + kind + (RegistryClass.GetRegistry(rrRegPath + kind).SubKeyCount - 1).ToString());
                                    if (subkeyLocal != null)
                                    {
                                        if (subkeyLocal.GetValue("DisplayDate") != null)
                                        {
                                            try
                                            {
                                                last = Convert.ToDateTime(subkeyLocal.GetValue("DisplayDate"), new CultureInfo("en-GB"));
                                            }
                                            catch
                                            {
                                                last = DateTime.MinValue;
                                            }

                                            if (lastBackupTime > last)
                                            {
                                                last = lastBackupTime;
                                            }
                                            else
                                            {
                                                lastBackupTime = last;
                                            }
                                        }
                                    }
                                }
                            }
                        }

                        //Detect if the date is below of the typical date than a backup is not available
                        if (last <= DateTime.Today.AddDays(-18250))
                            backupInfo.Add("rnrLastBackup", string.Empty);
                        else
                            backupInfo.Add("rnrLastBackup", Util.Util.GetFormattedDate(last).Replace(@".", @"/"));
                    }
                }
                else
                {
                    // No log file means the status is reported off with no next and no last backup.
                    backupInfo.Add("rnrApp", current);
                    // On this path rnrCanceled keeps whatever the registry gave, without the "0"
                    // substitution, and the status is a lowercase "false".
                    backupInfo.Add("rnrStatus", @"false");
                    backupInfo["rnrBackupLocation"] = string.Empty;
                    backupInfo.Add("rnrNextBackup", string.Empty);
                    backupInfo.Add("rnrLastBackup", string.Empty);
                }

                return backupInfo;
            }
            catch (Exception ex)
            {
                // The error is added to the partly filled dictionary, so callers may find only
                // some of the keys.
                backupInfo.Add(@"ERRO", ex.Message + @" - " + ex.StackTrace);
                return backupInfo;
            }
        }

        /// <summary>
        /// Providing the local path for the OneKey Recovery.exe execution
        /// </summary>
        [Obsolete("Is still being used by RunOKR (this class and Controller) and GetRnRInformation. As soon as those are removed, remove this.")]
        public static string GetPathOneKey(string KeyWindowsRegistryOneKey)
        {
            // Looks for InstallPath under the given key, then under the fixed Wow6432Node key, and
            // joins it with the executable name. When neither key has InstallPath, the result is
            // empty.
            if ((RegistryClass.GetRegistry(KeyWindowsRegistryOneKey) != null) && (RegistryClass.GetRegistry(KeyWindowsRegistryOneKey).GetValue(@"InstallPath") != null))
            {
                return Path.Combine(RegistryClass.GetRegistry(KeyWindowsRegistryOneKey).GetValue(@"InstallPath").ToString(), @"OneKey Recovery.exe");
            }
            else if ((RegistryClass.GetRegistry(@"SOFTWARE\Wow6432Node\Evritra\OneKey App\OneKey Recovery") != null) && (RegistryClass.GetRegistry(@"SOFTWARE\Wow6432Node\Evritra\OneKey App\OneKey Recovery").GetValue(@"InstallPath") != null))
            {
                return Path.Combine(RegistryClass.GetRegistry(@"SOFTWARE\Wow6432Node\Evritra\OneKey App\OneKey Recovery").GetValue(@"InstallPath").ToString(), @"OneKey Recovery.exe");
            }
            else
            {
                return string.Empty;
            }
        }
    }
}
