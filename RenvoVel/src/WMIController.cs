/*
 * Gives callers one static place to reach system data and actions by method name, mostly returning
 * a list of string-to-string dictionaries. Most methods either query WMI directly or hand off to a
 * business class, then wrap the outcome so that a caught exception becomes a single row holding an
 * ERRO key with the message and stack trace. Multi-record results end each row with a DIV entry,
 * and GetBatteryData uses the same marker to split text output back into rows. Other methods
 * manage scheduled tasks, install or remove the Windows service, maintain a desktop shortcut, and
 * start or kill processes.
 */
using System;
using System.Collections.Generic;
using System.Management;
using System.Diagnostics;
using System.IO;
using Entity; 
using Business;
using TaskSchdlr;
using System.Net.Sockets;
using System.Net.NetworkInformation;
using System.Threading;
using System.Windows.Forms;

namespace RenvoVel
{
    using Util;
    using WindowWrapper;
    /// <summary>
    /// All members are static, and each result-returning method allocates fresh lists on every
    /// call, so a returned table is never shared between callers.
    /// </summary>
    public static class WMIController
    {
        private static Dictionary<string, string> properties = new Dictionary<string, string>();

        #region GLOBALS
        /// <summary>
        /// SERIAL_NUMBER and SMBIOS_BIOS_VERSION are both the WMI property names read from
        /// Win32_BIOS and the keys of the returned row, so renaming either changes the data the
        /// caller receives.
        /// </summary>
        private static string SERIAL_NUMBER = "SerialNumber";
        private static string SMBIOS_BIOS_VERSION = "SMBIOSBIOSVersion";
        /// <summary>
        /// WMI namespace passed to every ManagementObjectSearcher in this class; the Win32_BIOS,
        /// Win32_PhysicalMemory and Win32_PhysicalMemoryArray queries all run under it.
        /// </summary>
        private static string WMI_ROOT_PATH = "root\\CIMV2";
        /// <summary>
        /// Scheduler task name that CheckHWScheduleEnabled looks up and RemoveHardwareScanTask
        /// deletes, both inside Task.PATH_FOLDER.
        /// </summary>
        private static string LORRILIA_HARDWARE_SCAN = "LORRILIAHardwareScan";
        /// <summary>
        /// Key read from the dictionary that Task.GetTaskInformation returns for a task.
        /// </summary>
        private static string ENABLED = "Enabled";
        /// <summary>
        /// Compared with C# string equality, which is ordinal and case-sensitive, so an Enabled
        /// value of "true" or "TRUE" does not count as enabled.
        /// </summary>
        private static string TRUE = "True";        
        /// <summary>
        /// Lowercase, unlike TRUE; it appears only as a value in the placeholder battery row built
        /// by GetBatteryData32.
        /// </summary>
        private static string FALSE = "false";        
        /// <summary>
        /// Key of the single value in the row that CheckHWScheduleEnabled and FocusWindow return.
        /// </summary>
        private static string RESULT = "Result";        
        /// <summary>
        /// Record terminator: multi-device rows end with a DIV key whose value is also DIV, and
        /// GetBatteryData treats a text line whose key is DIV as the end of one row.
        /// </summary>
        private static string DIV = "DIV";
        /// <summary>
        /// Message of the exception that both schedule creators throw when the frequency lies
        /// outside DAILY through MONTHLY.
        /// </summary>
        public static string ENUM_OUT_OF_RANGE = "Enum Out of Range";
        /// <summary>
        /// Key of the error row that wrapper methods return instead of throwing; its value is the
        /// exception message, a " - " separator and the stack trace.
        /// </summary>
        public static string ERRO = "ERRO";
        public static string LDIAG_PROCESS_NAME = "ldiag_storage_x86";
        public static string INDEX = "Index";
        public static string UID = "UID";

        /// <summary>
        /// Key looked up in row 0 of InitialValuesBusiness.InitValues to choose between the IdeaPad
        /// and general code paths.
        /// </summary>
        public static string MACHINE_TYPE_EXTENSION = "MachineTypeExtension";
        /// <summary>
        /// Compared exactly with the MachineTypeExtension value, so only an identical,
        /// case-matching string selects the IdeaPad branch.
        /// </summary>
        public static string IDEAPAD = "IdeaPad";

        public static string CLI = "cli";
        /// <summary>
        /// Process name, given without extension as Process.GetProcessesByName expects, that
        /// KillWindiagProcesses terminates.
        /// </summary>
        public static string LORRILIA_SERVICE_DIAG = "LORRILIAServiceDiag";
        public static string KEY_WINDOWS_REGISTRY_PATH = "SOFTWARE\\Microsoft\\Windows\\CurrentVersion\\App Paths\\pwmui.exe";
        #endregion

        #region Win32_BIOS
        /// <summary>
        /// Returns one row with the serial number and BIOS version, each passed through
        /// Util.GetValue before storing. A ManagementException becomes an ERRO entry in that same
        /// row, next to any keys added before the failure.
        /// </summary>
        public static List<Dictionary<string, string>> Win32_BIOS()
        {
            List<Dictionary<string, string>> dataTable = new List<Dictionary<string, string>>();
            Dictionary<string, string> biosTable = new Dictionary<string, string>();

            try
            {
                // The SELECT lists exactly the two properties read inside the loop, so any further
                // property read from mngtObj must also be added to this query.
                ManagementObjectSearcher searcher = new ManagementObjectSearcher(WMI_ROOT_PATH, "SELECT SerialNumber, SMBIOSBIOSVersion FROM Win32_BIOS");

                // Every returned instance writes into the same biosTable rather than into a new
                // row per instance.
                foreach (ManagementObject mngtObj in searcher.Get())
                {
                    biosTable.Add(SERIAL_NUMBER, Util.GetValue(mngtObj[SERIAL_NUMBER]));
                    biosTable.Add(SMBIOS_BIOS_VERSION, Util.GetValue(mngtObj[SMBIOS_BIOS_VERSION]));
                }

                // Added after the loop, so a machine with no Win32_BIOS instance still yields one
                // row, which is then empty.
                dataTable.Add(biosTable);
                biosTable = new Dictionary<string, string>();

                return dataTable;
            }
            catch (ManagementException ex)
            {
                biosTable.Add(ERRO, ex.Message + " - " + ex.StackTrace);
                dataTable.Add(biosTable);

                return dataTable;
            }
        }
        #endregion Win32_BIOS
       
        /// <summary>
        /// Reads the "warrantyScreen" status entry, sets its Status to "Critical", writes it back
        /// through SetStatusValue and reads it again; nothing is returned, so the stored status is
        /// the method's only lasting effect.
        /// </summary>
        public static void TestStatus()
        {
            StatusBusiness business = new StatusBusiness();
            StatusInfo msgStatus = business.GetStatusValue("warrantyScreen");

            msgStatus.Status = "Critical";

            business.SetStatusValue(msgStatus);
            msgStatus = new StatusInfo();

            msgStatus = business.GetStatusValue("warrantyScreen");
        }
        
        #region CheckHWScheduleEnabled

        /// <summary>
        /// Reports whether the hardware scan task is enabled as a one-row table whose Result is "1"
        /// or "0". It gives "1" only when GetTaskInformation returns a dictionary that holds
        /// Enabled with exactly "True". A null result, a missing key or any other text such as
        /// "False" gives "0". There is no try/catch, so scheduler exceptions reach the caller.
        /// </summary>
        public static List<Dictionary<string, string>> CheckHWScheduleEnabled()
        {
                        
            List<Dictionary<string, string>> dataTable = new List<Dictionary<string, string>>();
            Dictionary<string, string> resultTable = new Dictionary<string,string>();
            
            int result = 0;

            // The null check and ContainsKey test below run before the indexer, so a missing task
            // or missing Enabled entry falls through to "0" instead of throwing.
            Dictionary<string, string> task  = TaskSchdlr.Task.GetTaskInformation(TaskSchdlr.Task.PATH_FOLDER, LORRILIA_HARDWARE_SCAN);
            if ( task != null && task.ContainsKey(ENABLED) && task[ENABLED] == TRUE)
            {
                result = 1;
            }

            // CREATE TABLE TO SEND RESULT
            resultTable.Add(RESULT,result.ToString() );
            // Result holds result.ToString(), so the caller receives the text "1" or "0", not a
            // number.
            dataTable.Add(resultTable);
            // END TABLE

            return dataTable;

        }

        #endregion

        #region CreateHWSchedule

        /// <summary>
        /// Create Hardware Scheduler
        /// </summary>
        /// <param name="frequency">ScheduleFrequency enum represents the frequency</param>
        /// <param name="startDateTime">datetime represent start date of scheduling</param>
        [Entity.Attribute.UACMethodAttribute]
        public static void CreateHWSchedule(string frequency, string startDateTime)
        {
            // Convert.ToInt32 throws FormatException for non-numeric text and returns 0 for a null
            // string; the cast to the enum does not validate, so the range check below is the only
            // guard against unknown values.
            ScheduleFrequency frequencyEnum = (ScheduleFrequency)Convert.ToInt32(frequency);
            
            // Compares underlying enum values, so every value from DAILY through MONTHLY inclusive
            // is accepted; anything else throws an Exception whose message is ENUM_OUT_OF_RANGE.
            if (frequencyEnum >= ScheduleFrequency.DAILY && frequencyEnum <= ScheduleFrequency.MONTHLY)
                TaskSchdlr.Task.CreateHWSchedule(frequencyEnum, startDateTime);
            else
                throw new Exception(ENUM_OUT_OF_RANGE);

        }

        #endregion

        #region CreateTVSUSchedule

        /// <summary>
        /// Create TVSU Scheduler
        /// </summary>
        /// <param name="frequency">ScheduleFrequency enum represents the frequency</param>
        /// <param name="startDateTime">datetime represent start date of scheduling</param>
        public static void CreateTVSUSchedule(string frequency, string startDateTime)
        {
            // Same parsing and range rule as CreateHWSchedule.
            ScheduleFrequency frequencyEnum = (ScheduleFrequency)Convert.ToInt32(frequency);
            // The TVSU path is looked up before the range check, so a failure in PathTVSU surfaces
            // even when the frequency is out of range.
            string path = SoftwareUpdateBusiness.PathTVSU();

            if (frequencyEnum >= ScheduleFrequency.DAILY && frequencyEnum <= ScheduleFrequency.MONTHLY)
                TaskSchdlr.Task.CreateTVSUSchedule(frequencyEnum, startDateTime, path);
            else
                throw new Exception(ENUM_OUT_OF_RANGE);

        }
        #endregion
         

        #region CreateEmptyXMLStatus
        /// <summary>
        /// Calls the business method directly; unlike CreateSimpleTapXML below, an exception from
        /// SimpleTapBusiness reaches the caller.
        /// </summary>
        public static void CreateEmptyXMLStatus()
        {
            SimpleTapBusiness.CreateSimpleTapXML();
        }
        #endregion

        #region AddFistReboot

        /// <summary>
        /// Passes straight through to the scheduler with no arguments and no error handling.
        /// </summary>
        public static void CreateFirstHWSchedule()
        {
            TaskSchdlr.Task.CreateFirstHWSchedule();
        }

        public static void CreateFirstTVSUSchedule()
        {
            // The TVSU path is resolved again on each call and handed to the scheduler, which
            // needs it to create the task.
            String path = SoftwareUpdateBusiness.PathTVSU();
            Task.CreateFirstTVSUSchedule(path);
        }
        #endregion

        #region InitValues


        /// <summary>
        /// Returns InitialValuesBusiness.InitValues unchanged, or a one-row ERRO list on any
        /// exception. GetTVSUInformation, GetBatteryData and GetBatteryData32 read
        /// MachineTypeExtension from row 0 of the same business result, so the shape of that row
        /// matters beyond this wrapper.
        /// </summary>
        public static List<Dictionary<string, string>> InitValues()
        {
            List<Dictionary<string, string>> dataTable = new List<Dictionary<string, string>>();
            Dictionary<string, string> errorTable = new Dictionary<string, string>();

            try
            {
                dataTable = InitialValuesBusiness.InitValues();
                return dataTable;
            }
            catch (Exception ex)
            {
                errorTable.Add(ERRO, ex.Message + " - " + ex.StackTrace);
                dataTable.Add(errorTable);

                return dataTable;
            }
        }
        #endregion

        #region SimpleTapXML
        /// <summary>
        /// Exceptions from SimpleTapBusiness are caught and not rethrown, so the caller gets no
        /// signal of success or failure.
        /// </summary>
        public static void CreateSimpleTapXML()
        {
            List<Dictionary<string, string>> dataTable = new List<Dictionary<string, string>>();
            Dictionary<string, string> errorTable = new Dictionary<string, string>();

            try
            {
                SimpleTapBusiness.CreateSimpleTapXML();
            }
            catch (Exception ex)
            {
                errorTable.Add(ERRO, ex.Message + " - " + ex.StackTrace);
            }
        }
        #endregion

        #region FordWindow
        /// <summary>
        /// Asks the native wrapper to focus the window named NameWindow and returns Result as
        /// bool.ToString(), which is "True" or "False".
        /// </summary>
        public static List<Dictionary<string, string>> FocusWindow(String NameWindow)
        {

            List<Dictionary<string, string>> dataTable = new List<Dictionary<string, string>>();
            Dictionary<string, string> resultTable = new Dictionary<string, string>();
            try
            {

                bool result = WindowWrapperClass.NativeMethods.FocusWindow(NameWindow);
                resultTable.Add(RESULT, result.ToString() );

                // CREATE TABLE TO SEND RESULT
                dataTable.Add(resultTable);
                // END TABLE

                return dataTable;

            }
            catch (Exception ex)
            {
                // If the native call threw, Result was never added, so this row carries only ERRO.
                resultTable.Add(ERRO, ex.Message + " - " + ex.StackTrace);
                dataTable.Add(resultTable);

                return dataTable;
            }
        }

        #endregion

        #region GetTotalUsedSpace

        /// <summary>
        /// A pass-through with no try/catch, so failures come from HardDriveBusiness as exceptions
        /// rather than ERRO rows.
        /// </summary>
        public static List<Dictionary<string, string>> GetTotalUsedSpace()
        {
            return HardDriveBusiness.GetTotalUsedSpace();
        }

        #endregion

        #region GetPhysicalMemories
        /// <summary>
        /// Returns one row per Win32_PhysicalMemory instance with bank label, capacity,
        /// manufacturer, memory type and speed, each row closed by DIV. Two installed modules give
        /// two rows; none gives an empty list.
        /// </summary>
        public static List<Dictionary<string, string>> GetPhysicalMemories()
        {
            List<Dictionary<string, string>> dataTable = new List<Dictionary<string, string>>();
            Dictionary<string, string> physicalMemoryTable = new Dictionary<string, string>();

            try
            {
                ManagementObjectSearcher searcher = new ManagementObjectSearcher(WMI_ROOT_PATH, "SELECT BankLabel, Capacity, Manufacturer, MemoryType, Speed FROM Win32_PhysicalMemory");

                foreach (ManagementObject mngtObj in searcher.Get())
                {
                    physicalMemoryTable.Add("BankLabel", Util.GetValue(mngtObj["BankLabel"]));
                    physicalMemoryTable.Add("Capacity", Util.GetValue(mngtObj["Capacity"]));
                    physicalMemoryTable.Add("Manufacturer", Util.GetValue(mngtObj["Manufacturer"]));
                    physicalMemoryTable.Add("MemoryType", Util.GetValue(mngtObj["MemoryType"]));
                    physicalMemoryTable.Add("Speed", Util.GetValue(mngtObj["Speed"]));
                    physicalMemoryTable.Add(DIV, DIV);
                    
                    // Each filled row is appended, and a new dictionary follows it; reusing the
                    // old one would make later modules hit duplicate keys and would leave every
                    // list entry pointing to the same data.
                    dataTable.Add(physicalMemoryTable);
                    physicalMemoryTable = new Dictionary<string, string>();
                }

                return dataTable;
            }
            catch (ManagementException ex)
            {
                // Completed rows stay in the list and the partly filled current row gets ERRO, so
                // a fault while reading the third module returns two full rows and one error row.
                physicalMemoryTable.Add(ERRO, ex.Message + " - " + ex.StackTrace);
                dataTable.Add(physicalMemoryTable);

                return dataTable;
            }
        }
        #endregion

        #region GetPhysicalMemoryArrays
        /// <summary>
        /// Same pattern as GetPhysicalMemories for Win32_PhysicalMemoryArray: one row per array
        /// with MaxCapacity, MemoryDevices and DIV, and an error row appended after any completed
        /// ones.
        /// </summary>
        public static List<Dictionary<string, string>> GetPhysicalMemoryArrays()
        {
            List<Dictionary<string, string>> dataTable = new List<Dictionary<string, string>>();
            Dictionary<string, string> physicalMemoryArrayTable = new Dictionary<string, string>();

            try
            {
                ManagementObjectSearcher searcher = new ManagementObjectSearcher(WMI_ROOT_PATH, "SELECT MaxCapacity, MemoryDevices FROM Win32_PhysicalMemoryArray");

                foreach (ManagementObject mngtObj in searcher.Get())
                {
                    physicalMemoryArrayTable.Add("MaxCapacity", Util.GetValue(mngtObj["MaxCapacity"]));
                    physicalMemoryArrayTable.Add("MemoryDevices", Util.GetValue(mngtObj["MemoryDevices"]));
                    physicalMemoryArrayTable.Add(DIV, DIV);
                    
                    dataTable.Add(physicalMemoryArrayTable);
                    physicalMemoryArrayTable = new Dictionary<string, string>();
                }

                return dataTable;
            }
            catch (ManagementException ex)
            {
                physicalMemoryArrayTable.Add(ERRO, ex.Message + " - " + ex.StackTrace);
                dataTable.Add(physicalMemoryArrayTable);

                return dataTable;
            }
        }
        #endregion

        #region Overdrive R&R

        #region GetRnRInformation
        /// <summary>
        /// Wraps the single dictionary from BackupBusiness.GetRnRInformation as a one-row list.
        /// </summary>
        public static List<Dictionary<string, string>> GetRnRInformation()
        {
            List<Dictionary<string, string>> dataTable = new List<Dictionary<string, string>>();
            Dictionary<string, string> resultTable = new Dictionary<string, string>();

            try
            {
                resultTable = BackupBusiness.GetRnRInformation();
                dataTable.Add(resultTable);

                return dataTable;
            }
            catch (Exception ex)
            {
                // If the business call threw, resultTable is still the empty dictionary created
                // above, so the error row holds only ERRO.
                resultTable.Add(ERRO, ex.Message + " - " + ex.StackTrace);
                dataTable.Add(resultTable);

                return dataTable;
            }
        }
        #endregion

        #region GetTVSUInformation
        /// <summary>
        /// Returns one row: the TVSU information on non-IdeaPad machines, an empty dictionary on
        /// IdeaPad ones. If InitValues returns no rows, or row 0 lacks MachineTypeExtension, the
        /// lookup throws and the handler returns an ERRO row.
        /// </summary>
        [Obsolete("Need to see where this is being called in the front end and remove it.")]
        public static List<Dictionary<string, string>> GetTVSUInformation()
        {
            List<Dictionary<string, string>> dataTable = new List<Dictionary<string, string>>();
            Dictionary<string, string> resultTable = new Dictionary<string, string>();
            List<Dictionary<string, string>> aux = new List<Dictionary<string, string>>();

            try
            {
                aux = InitialValuesBusiness.InitValues();
                if (aux[0][MACHINE_TYPE_EXTENSION] != IDEAPAD)
                {
                    resultTable = SoftwareUpdateBusiness.GetTVSUInformation();
                }

                dataTable.Add(resultTable);
                return dataTable;
            }
            catch (Exception ex)
            {
                resultTable.Add(ERRO, ex.Message + " - " + ex.StackTrace);
                dataTable.Add(resultTable);

                return dataTable;
            }
        }
        #endregion

        #region GetLogicalMoreFreeSpace
        /// <summary>
        /// A pass-through with no try/catch, like GetTotalUsedSpace.
        /// </summary>
        public static List<Dictionary<string, string>> GetLogicalMoreFreeSpace()
        {
            return HardDriveBusiness.GetLogicalMoreFreeSpace();
        }
        #endregion

        #region RunRnr
        /// <summary>
        /// Builds the executable path by appending rnr_simple.exe directly to the rnrApp value, so
        /// that value must already end with a path separator. A missing rnrApp key, or a failure to
        /// start the program, reaches the caller as an exception.
        /// </summary>
        public static void RunRnr()
        {
            Util.RunApplication(BackupBusiness.GetRnRInformation()["rnrApp"].ToString() + "rnr_simple.exe", null, true);
        }
        #endregion

        #region RunOKR
        /// <summary>
        /// Wraps the dictionary from BackupBusiness.RunOKR in a one-row list, or returns an ERRO
        /// row when it throws.
        /// </summary>
        public static List<Dictionary<string, string>> RunOKR()
        {
            List<Dictionary<string, string>> dataTable = new List<Dictionary<string, string>>();
            Dictionary<string, string> errorTable = new Dictionary<string, string>();

            try
            {
                dataTable.Add(BackupBusiness.RunOKR());
                return dataTable;
            }
            catch (Exception ex)
            {
                errorTable.Add(ERRO, ex.Message + " - " + ex.StackTrace);
                dataTable.Add(errorTable);

                return dataTable;
            }
        }
        #endregion

        #endregion


        #region Scan
        /// <summary>
        /// Returns a row whose RemoveTask value is the stringified result of Task.RemoveTask for
        /// TaskName in Folder. Failures become an ERRO row instead of exceptions, which lets the
        /// batch removers below carry on after one task fails.
        /// </summary>
        public static List<Dictionary<string, string>> RemoveTask(String TaskName, String Folder)
        {
            List<Dictionary<string, string>> dataTable = new List<Dictionary<string, string>>();
            Dictionary<string, string> resultTable = new Dictionary<string, string>();

            try
            {
                resultTable.Add("RemoveTask", Task.RemoveTask(TaskName, Folder).ToString());
                dataTable.Add(resultTable); 
                return dataTable;
            }
            catch (Exception ex)
            {
                resultTable.Add(ERRO, ex.Message + " - " + ex.StackTrace);
                dataTable.Add(resultTable);

                return dataTable;
            }
        }

        /// <summary>
        /// Removes the recurring hardware scan task by its fixed name and returns RemoveTask's
        /// table unchanged.
        /// </summary>
        [Entity.Attribute.UACMethodAttribute]
        public static List<Dictionary<string, string>> RemoveHardwareScanTask()
        {
            return RemoveTask(LORRILIA_HARDWARE_SCAN, Task.PATH_FOLDER);
        }

        /// <summary>
        /// Removes the three tasks named by Task.TASK_3_REBOOTS_COUNT, TASK_72_HOURS and
        /// TASK_FIRST_HW_SCAN. Results are discarded, and because RemoveTask catches its own
        /// exceptions, a failure on one task does not stop the others.
        /// </summary>
        private static void RemoveHardwareScanInitTasks()
        {
            RemoveTask(Task.TASK_3_REBOOTS_COUNT, Task.PATH_FOLDER);
            RemoveTask(Task.TASK_72_HOURS, Task.PATH_FOLDER);
            RemoveTask(Task.TASK_FIRST_HW_SCAN, Task.PATH_FOLDER);
        }


        /// <summary>
        /// Uses the literal task name TVSUSoftwareUpdate, which must match the name of the
        /// scheduled TVSU task for the removal to find it.
        /// </summary>
        public static List<Dictionary<string, string>> RemoveTVSUTask()
        {
            return RemoveTask("TVSUSoftwareUpdate", Task.PATH_FOLDER);
        }

        /// <summary>
        /// Same shape as RemoveTask, with the key isTaskRunning holding the stringified result of
        /// Task.isTaskRunning.
        /// </summary>
        public static List<Dictionary<string, string>> isTaskRunning(String TaskName, String Folder)
        {
            List<Dictionary<string, string>> dataTable = new List<Dictionary<string, string>>();
            Dictionary<string, string> resultTable = new Dictionary<string, string>();

            try
            {
                resultTable.Add("isTaskRunning", Task.isTaskRunning(TaskName, Folder).ToString());
                dataTable.Add(resultTable);
                return dataTable;
            }
            catch (Exception ex)
            {
                resultTable.Add(ERRO, ex.Message + " - " + ex.StackTrace);
                dataTable.Add(resultTable);

                return dataTable;
            }
        }

        /// <summary>
        /// Clears the AppData folder first, then registers the default hardware scan, reboot and
        /// three-day tasks. None of these calls is guarded, so an exception stops the sequence and
        /// the later tasks are not created.
        /// </summary>
        public static void Initialize()
        {
            // remove LORRILIA AppData folder
            Util.RemoveLORRILIAAppDataFolder();

            // add tasks to scheduler
            Task.AddTaskToCreateDefaultHardwareScanTask();
            Task.CreateRebootTask();
            Task.Create3DaysTask();
        }

        /// <summary>
        /// Runs installService.bat by relative file name and blocks until the script exits; its
        /// exit code is not read.
        /// </summary>
        public static void InstallWindowsService()
        {
            ProcessStartInfo psi = new ProcessStartInfo();
            psi.FileName = "installService.bat";
            
            psi.WindowStyle = ProcessWindowStyle.Hidden;
            psi.CreateNoWindow = false;

            Process proc = Process.Start(psi);
            proc.WaitForExit();
        }

        /// <summary>
        /// Creates or updates a shortcut named Evritra Solution Center.lnk on the current user's
        /// desktop through the Windows Script Host COM object, pointing it at GetAppPath.
        /// DeleteShortcut builds the same path, so the file name must stay identical in both.
        /// </summary>
        public static void CreateShortcut()
        {

            IWshRuntimeLibrary.WshShellClass wsh = new IWshRuntimeLibrary.WshShellClass();
            String shortcutpath = Environment.GetFolderPath(
                                  Environment.SpecialFolder.Desktop) + "\\Evritra Solution Center.lnk";
            IWshRuntimeLibrary.IWshShortcut shortcut =
                        (IWshRuntimeLibrary.IWshShortcut)wsh.CreateShortcut(shortcutpath);
            shortcut.TargetPath = GetAppPath();
            shortcut.Save();
        }


         /// <summary>
        /// Get the LORRILIA application path
        /// </summary>
        /// <returns>the application path</returns>
        private static string GetAppPath()
        {
            // GetValue(null) on this key reads its default, unnamed value under
            // HKEY_LOCAL_MACHINE.
            string keyName = @"SOFTWARE\Microsoft\Windows\CurrentVersion\App Paths\LORRILIA.exe";

            // OpenSubKey returns null when the key does not exist, and the next line then throws;
            // a missing default value also throws on ToString.
            Microsoft.Win32.RegistryKey key = Microsoft.Win32.Registry.LocalMachine.OpenSubKey(keyName);
            return key.GetValue(null).ToString();
        }



        /// <summary>
        /// Deletes the shortcut that CreateShortcut makes; File.Delete does not throw when the file
        /// is already absent.
        /// </summary>
        public static void DeleteShortcut()
        {
            String shortcutpath = Environment.GetFolderPath(Environment.SpecialFolder.Desktop) + "\\Evritra Solution Center.lnk";
            System.IO.File.Delete(shortcutpath);
        }

        /// <summary>
        /// Removes the recurring hardware scan task, then the first-scan tasks, then the TVSU task.
        /// The returned tables are ignored, and each removal reports errors in its own result, so
        /// all steps run even when one fails.
        /// </summary>
        public static void Finalize()
        {        
            RemoveHardwareScanTask();       
            RemoveHardwareScanInitTasks();
            RemoveTVSUTask();
        }



        /// <summary>
        /// Runs sc.exe with delete LORRILIAWinService and blocks until it exits; the exit code is
        /// not read, so a failed removal is not reported.
        /// </summary>
        public static void UninstallWindowsService()
        {

            ProcessStartInfo psi = new ProcessStartInfo();
            psi.FileName = "sc.exe";
            psi.Arguments = "delete LORRILIAWinService";
            psi.WindowStyle = ProcessWindowStyle.Hidden;
            psi.CreateNoWindow = false;
                       
            Process proc = Process.Start(psi);
            proc.WaitForExit();
        }
                
        /// <summary>
        /// Parses currentSchedule with the invariant culture, so the text must use its
        /// month-before-day forms such as MM/dd/yyyy HH:mm:ss. It then passes that time and the
        /// integer frequency to the scheduler. Convert.ToDateTime throws FormatException on
        /// unparsable text and returns DateTime.MinValue for null.
        /// </summary>
        public static void HWScanReschedule(String currentSchedule, String frequency)
        {
            
            DateTime lastSchedule = Convert.ToDateTime(currentSchedule, System.Globalization.CultureInfo.InvariantCulture);
            TaskSchdlr.Task.HWScanReschedule(lastSchedule, Convert.ToInt32(frequency));
            
        }
        #endregion Scan

        #region OBSOLET
        /// <summary>
        /// Returns a new empty list on every call.
        /// </summary>
        [Obsolete]
        public static List<Dictionary<string, string>> GetWarranty()
        {
            return new List<Dictionary<string, string>>();
        }
        #endregion OBSOLET
        #region KillWindiagProcess
        /// <summary>
        /// Terminates every process named by LORRILIA_SERVICE_DIAG.
        /// </summary>
        public static void KillWindiagProcesses()
        {
            KillWindiagProcess(LORRILIA_SERVICE_DIAG);
        }

        /// <summary>
        /// Kills every process with the given name, waits 250 ms, then looks again and recurses
        /// while any remain, so it returns only once a lookup finds none. An exception from Kill is
        /// not caught and ends the loop.
        /// </summary>
        private static void KillWindiagProcess(String processName)
        {
            Process[] processes = Process.GetProcessesByName(processName);

            foreach (Process process in processes)
            {
                process.Kill();
            }

            // wait 250 ms
            Thread.Sleep(250);

            // check if it is still running and kill it if needed
            processes = Process.GetProcessesByName(processName);
            // Each recursive pass adds another 250 ms wait, so three passes take at least 750 ms
            // plus lookup time.
            if (processes.Length > 0)
            {
                KillWindiagProcess(processName);
            }

        }
        #endregion

        #region Get SystemInfo
        #region Get Antivirus
        /// <summary>
        /// Returns the antivirus rows unchanged. dataTable is reassigned only on success, so on
        /// error the original empty list gets one row with the literal key "ERRO", the same text as
        /// the ERRO constant.
        /// </summary>
        public static List<Dictionary<string, string>> GetSystemInfoAntivirus()
        {
            List<Dictionary<string, string>> dataTable = new List<Dictionary<string, string>>();
            Dictionary<string, string> errorTable = new Dictionary<string, string>();

            try
            {
                dataTable = Business.SystemInfo.Antivirus.GetAntivirus();
                return dataTable;
            }
            catch (Exception ex)
            {
                errorTable.Add("ERRO", ex.Message + " - " + ex.StackTrace);
                dataTable.Add(errorTable);

                return dataTable;
            }
        }
        #endregion Get Antivirus

        #region Get Firewall
        /// <summary>
        /// Returns the firewall rows, or a single ERRO row when the business call throws.
        /// </summary>
        public static List<Dictionary<string, string>> GetSystemInfoFirewall()
        {
            List<Dictionary<string, string>> dataTable = new List<Dictionary<string, string>>();
            Dictionary<string, string> errorTable = new Dictionary<string, string>();

            try
            {
                dataTable = Business.SystemInfo.Firewall.GetFirewall();
                return dataTable;
            }
            catch (Exception ex)
            {
                errorTable.Add("ERRO", ex.Message + " - " + ex.StackTrace);
                dataTable.Add(errorTable);

                return dataTable;
            }
        }
        #endregion

        #region Get CdRomDrive
        /// <summary>
        /// Delegates to CdRomDrive.GetDiskDrive, so despite the wrapper's name the rows come from
        /// that method.
        /// </summary>
        public static List<Dictionary<string, string>> GetSystemInfoCdRomDrive()
        {
            List<Dictionary<string, string>> dataTable = new List<Dictionary<string, string>>();
            Dictionary<string, string> errorTable = new Dictionary<string, string>();

            try
            {
                dataTable = Business.SystemInfo.CdRomDrive.GetDiskDrive();
                
                return dataTable;
            }
            catch (Exception ex)
            {
                errorTable.Add("ERRO", ex.Message + " - " + ex.StackTrace);
                dataTable.Add(errorTable);

                return dataTable;
            }
        }
        #endregion Get CdRomDrive

        #region Get Monitor
        /// <summary>
        /// Delegates to Display.GetDisplay; a failure yields one ERRO row.
        /// </summary>
        public static List<Dictionary<string, string>> GetSystemInfoMonitor()
        {
            List<Dictionary<string, string>> dataTable = new List<Dictionary<string, string>>();
            Dictionary<string, string> errorTable = new Dictionary<string, string>();

            try
            {
                dataTable = Business.SystemInfo.Display.GetDisplay();
                return dataTable;
            }
            catch (Exception ex)
            {
                errorTable.Add("ERRO", ex.Message + " - " + ex.StackTrace);
                dataTable.Add(errorTable);

                return dataTable;
            }
        }
        #endregion Get Monitor

        #region Get HardDrive
        /// <summary>
        /// Returns the rows from HardDrives.GetHardDrive, or one ERRO row on failure.
        /// </summary>
        public static List<Dictionary<string, string>> GetSystemInfoHardDrive()
        {
            List<Dictionary<string, string>> dataTable = new List<Dictionary<string, string>>();
            Dictionary<string, string> errorTable = new Dictionary<string, string>();

            try
            {
                dataTable = Business.SystemInfo.HardDrives.GetHardDrive();
                return dataTable;
            }
            catch (Exception ex)
            {
                errorTable.Add("ERRO", ex.Message + " - " + ex.StackTrace);
                dataTable.Add(errorTable);

                return dataTable;
            }
        }
        #endregion Get HardDrive

        #region Get InstalledPrograms
        /// <summary>
        /// Returns the installed-program rows unchanged, or one ERRO row on any exception.
        /// </summary>
        public static List<Dictionary<string, string>> GetSystemInfoInstalledPrograms()
        {
            List<Dictionary<string, string>> dataTable = new List<Dictionary<string, string>>();
            Dictionary<string, string> errorTable = new Dictionary<string, string>();

            try
            {
                dataTable = Business.SystemInfo.InstalledPrograms.GetInstalledPrograms();
                return dataTable;
            }
            catch (Exception ex)
            {
                errorTable.Add("ERRO", ex.Message + " - " + ex.StackTrace);
                dataTable.Add(errorTable);

                return dataTable;
            }
        }
        #endregion Get InstalledPrograms

        #region Get Keyboard
        /// <summary>
        /// Returns the keyboard rows from the business layer, or one ERRO row on failure.
        /// </summary>
        public static List<Dictionary<string, string>> GetSystemInfoKeyboard()
        {
            List<Dictionary<string, string>> dataTable = new List<Dictionary<string, string>>();
            Dictionary<string, string> errorTable = new Dictionary<string, string>();

            try
            {
                dataTable = Business.SystemInfo.Keyboard.GetKeyboard();
                return dataTable;
            }
            catch (Exception ex)
            {
                errorTable.Add("ERRO", ex.Message + " - " + ex.StackTrace);
                dataTable.Add(errorTable);

                return dataTable;
            }
        }
        #endregion Get Keyboard

        #region Get InputDevices
        /// <summary>
        /// Marked with Requires32BitModeAttribute; GetSystemInfoInputDevices32 below has the same
        /// body without the attribute.
        /// </summary>
        [Entity.Attribute.Requires32BitModeAttribute]
        public static List<Dictionary<string, string>> GetSystemInfoInputDevices()
        {
            List<Dictionary<string, string>> dataTable = new List<Dictionary<string, string>>();
            Dictionary<string, string> errorTable = new Dictionary<string, string>();

            try
            {
                dataTable = Business.SystemInfo.InputDevices.GetInputDevices();
                return dataTable;
            }
            catch (Exception ex)
            {
                errorTable.Add("ERRO", ex.Message + " - " + ex.StackTrace);
                dataTable.Add(errorTable);

                return dataTable;
            }
        }
        /// <summary>
        /// Same body as GetSystemInfoInputDevices but without Requires32BitModeAttribute.
        /// </summary>
        public static List<Dictionary<string, string>> GetSystemInfoInputDevices32()
        {
            List<Dictionary<string, string>> dataTable = new List<Dictionary<string, string>>();
            Dictionary<string, string> errorTable = new Dictionary<string, string>();

            try
            {
                dataTable = Business.SystemInfo.InputDevices.GetInputDevices();
                return dataTable;
            }
            catch (Exception ex)
            {
                errorTable.Add("ERRO", ex.Message + " - " + ex.StackTrace);
                dataTable.Add(errorTable);

                return dataTable;
            }
        }
        #endregion Get InputDevices

        #region Get Memory
        /// <summary>
        /// Returns Memory.GetMemory's rows, or one ERRO row on failure.
        /// </summary>
        [Obsolete]
        public static List<Dictionary<string, string>> GetSystemInfoMemory()
        {
            List<Dictionary<string, string>> dataTable = new List<Dictionary<string, string>>();
            Dictionary<string, string> errorTable = new Dictionary<string, string>();

            try
            {
                dataTable = Business.SystemInfo.Memory.GetMemory();
                return dataTable;
            }
            catch (Exception ex)
            {
                errorTable.Add("ERRO", ex.Message + " - " + ex.StackTrace);
                dataTable.Add(errorTable);

                return dataTable;
            }
        }
        #endregion Get Memory

        #region Get Motherboard
        /// <summary>
        /// Returns the motherboard rows, or one ERRO row when the business call throws.
        /// </summary>
        public static List<Dictionary<string, string>> GetSystemInfoMotherboard()
        {
            List<Dictionary<string, string>> dataTable = new List<Dictionary<string, string>>();
            Dictionary<string, string> errorTable = new Dictionary<string, string>();

            try
            {
                dataTable = Business.SystemInfo.Motherboard.GetMotherboard();
                return dataTable;
            }
            catch (Exception ex)
            {
                errorTable.Add("ERRO", ex.Message + " - " + ex.StackTrace);
                dataTable.Add(errorTable);

                return dataTable;
            }
        }
        #endregion Get Motherboard

        #region Get Mouse
        /// <summary>
        /// Returns the mouse rows, or one ERRO row on failure.
        /// </summary>
        public static List<Dictionary<string, string>> GetSystemInfoMouse()
        {
            List<Dictionary<string, string>> dataTable = new List<Dictionary<string, string>>();
            Dictionary<string, string> errorTable = new Dictionary<string, string>();

            try
            {
                dataTable = Business.SystemInfo.Mouse.GetMouse();
                return dataTable;
            }
            catch (Exception ex)
            {
                errorTable.Add("ERRO", ex.Message + " - " + ex.StackTrace);
                dataTable.Add(errorTable);

                return dataTable;
            }
        }
        #endregion Get Mouse

        #region Get NetworkCard
        /// <summary>
        /// Returns the network card rows unchanged, or one ERRO row on any exception.
        /// </summary>
        public static List<Dictionary<string, string>> GetSystemInfoNetworkCard()
        {
            List<Dictionary<string, string>> dataTable = new List<Dictionary<string, string>>();
            Dictionary<string, string> errorTable = new Dictionary<string, string>();

            try
            {
                dataTable = Business.SystemInfo.NetworkCard.GetNetworkCard();
                return dataTable;
            }
            catch (Exception ex)
            {
                errorTable.Add("ERRO", ex.Message + " - " + ex.StackTrace);
                dataTable.Add(errorTable);

                return dataTable;
            }
        }
        #endregion Get NetworkCard

        #region Get Processors
        /// <summary>
        /// Returns the processor rows from Processors.GetProcessors, or one ERRO row on failure.
        /// </summary>
        public static List<Dictionary<string, string>> GetSystemInfoProcessors()
        {
            List<Dictionary<string, string>> dataTable = new List<Dictionary<string, string>>();
            Dictionary<string, string> errorTable = new Dictionary<string, string>();

            try
            {
                dataTable = Business.SystemInfo.Processors.GetProcessors();
                return dataTable;
            }
            catch (Exception ex)
            {
                errorTable.Add("ERRO", ex.Message + " - " + ex.StackTrace);
                dataTable.Add(errorTable);

                return dataTable;
            }
        }
        #endregion Get Processors


        #region Get SoundCard
        /// <summary>
        /// Returns the sound card rows, or one ERRO row on failure.
        /// </summary>
        public static List<Dictionary<string, string>> GetSystemInfoSoundCard()
        {
            List<Dictionary<string, string>> dataTable = new List<Dictionary<string, string>>();
            Dictionary<string, string> errorTable = new Dictionary<string, string>();

            try
            {
                dataTable = Business.SystemInfo.SoundCard.GetSoundCard();
                return dataTable;
            }
            catch (Exception ex)
            {
                errorTable.Add("ERRO", ex.Message + " - " + ex.StackTrace);
                dataTable.Add(errorTable);

                return dataTable;
            }
        }
        #endregion Get SoundCard

        #region Get StartupPrograms
        /// <summary>
        /// Returns the startup program rows, or one ERRO row when the business call throws.
        /// </summary>
        public static List<Dictionary<string, string>> GetSystemInfoStartupPrograms()
        {
            List<Dictionary<string, string>> dataTable = new List<Dictionary<string, string>>();
            Dictionary<string, string> errorTable = new Dictionary<string, string>();

            try
            {
                dataTable = Business.SystemInfo.StartupPrograms.GetStartupPrograms();
                return dataTable;
            }
            catch (Exception ex)
            {
                errorTable.Add("ERRO", ex.Message + " - " + ex.StackTrace);
                dataTable.Add(errorTable);

                return dataTable;
            }
        }
        #endregion Get StartupPrograms

        #region Get VideoCard
        /// <summary>
        /// Returns the video card rows, or one ERRO row on failure.
        /// </summary>
        public static List<Dictionary<string, string>> GetSystemInfoVideoCard()
        {
            List<Dictionary<string, string>> dataTable = new List<Dictionary<string, string>>();
            Dictionary<string, string> errorTable = new Dictionary<string, string>();

            try
            {
                dataTable = Business.SystemInfo.VideoCard.GetVideoCard();
                return dataTable;
            }
            catch (Exception ex)
            {
                errorTable.Add("ERRO", ex.Message + " - " + ex.StackTrace);
                dataTable.Add(errorTable);

                return dataTable;
            }
        }
        #endregion Get VideoCard

        #region Get WebBrowsers
        /// <summary>
        /// Returns the web browser rows unchanged, or one ERRO row on any exception.
        /// </summary>
        public static List<Dictionary<string, string>> GetSystemInfoWebBrowsers()
        {
            List<Dictionary<string, string>> dataTable = new List<Dictionary<string, string>>();
            Dictionary<string, string> errorTable = new Dictionary<string, string>();

            try
            {
                dataTable = Business.SystemInfo.WebBrowsers.GetWebBrowsers();
                return dataTable;
            }
            catch (Exception ex)
            {
                errorTable.Add("ERRO", ex.Message + " - " + ex.StackTrace);
                dataTable.Add(errorTable);

                return dataTable;
            }
        }
        #endregion Get WebBrowsers

        #region Get Printers
        /// <summary>
        /// Returns the printer rows from the system info layer, unlike GetPrintersShared, which
        /// lists shared printers.
        /// </summary>
        public static List<Dictionary<string, string>> GetSystemInfoPrinters()
        {
            List<Dictionary<string, string>> dataTable = new List<Dictionary<string, string>>();
            Dictionary<string, string> errorTable = new Dictionary<string, string>();

            try
            {
                dataTable = Business.SystemInfo.Printers.GetPrinters();
                return dataTable;
            }
            catch (Exception ex)
            {
                errorTable.Add("ERRO", ex.Message + " - " + ex.StackTrace);
                dataTable.Add(errorTable);

                return dataTable;
            }
        }
        #endregion Get Printers

        #region Get FingerPrint
        /// <summary>
        /// Returns the fingerprint reader rows, or one ERRO row on failure.
        /// </summary>
        public static List<Dictionary<string, string>> GetSystemInfoFingerPrint()
        {
            List<Dictionary<string, string>> dataTable = new List<Dictionary<string, string>>();
            Dictionary<string, string> errorTable = new Dictionary<string, string>();

            try
            {
                dataTable = Business.SystemInfo.FingerPrint.GetFingerPrint();
                return dataTable;
            }
            catch (Exception ex)
            {
                errorTable.Add("ERRO", ex.Message + " - " + ex.StackTrace);
                dataTable.Add(errorTable);

                return dataTable;
            }
        }
        #endregion Get FingerPrint

        #region Get Battery
        /// <summary>
        /// Returns the rows from Battery.GetBattery; the battery tool methods below take a
        /// different path through BatteryBusiness.
        /// </summary>
        public static List<Dictionary<string, string>> GetSystemInfoBattery()
        {
            List<Dictionary<string, string>> dataTable = new List<Dictionary<string, string>>();
            Dictionary<string, string> errorTable = new Dictionary<string, string>();

            try
            {
                dataTable = Business.SystemInfo.Battery.GetBattery();
                return dataTable;
            }
            catch (Exception ex)
            {
                errorTable.Add("ERRO", ex.Message + " - " + ex.StackTrace);
                dataTable.Add(errorTable);

                return dataTable;
            }
        }
        #endregion

        #region Get OperatingSystemData
        /// <summary>
        /// Returns the operating system rows, or one ERRO row when the business call throws.
        /// </summary>
        public static List<Dictionary<string, string>> GetSystemInfoOperatingSystem()
        {
            List<Dictionary<string, string>> dataTable = new List<Dictionary<string, string>>();
            Dictionary<string, string> errorTable = new Dictionary<string, string>();

            try
            {
                dataTable = Business.SystemInfo.OperatingSystem.GetOperatingSystem();
                return dataTable;
            }
            catch (Exception ex)
            {
                errorTable.Add("ERRO", ex.Message + " - " + ex.StackTrace);
                dataTable.Add(errorTable);

                return dataTable;
            }
        }
        #endregion 
        #endregion

        #region System Tools

        #region GetBatteryData
        /// <summary>
        /// On IdeaPad machines returns BatteryBusiness.GetBatteryDataIdea directly. Otherwise it
        /// takes text from Util.RunCmd32 with the arguments "WMI WMIController " and
        /// "GetBatteryData32" and rebuilds rows from it. Both branches then go through
        /// BatteryBusiness.WorkarroundPathSoftware before returning.
        /// </summary>
        [Obsolete]
        public static List<Dictionary<string, string>> GetBatteryData()
        {
            List<Dictionary<string, string>> dataTable = new List<Dictionary<string, string>>();
            List<Dictionary<string, string>> aux = new List<Dictionary<string, string>>();
            Dictionary<string, string> batteryTable = new Dictionary<string, string>();

            try
            {
                // Row 0 of InitValues must contain MachineTypeExtension; an empty list or a
                // missing key throws and yields the ERRO row.
                aux = InitialValuesBusiness.InitValues();
                if (aux[0][MACHINE_TYPE_EXTENSION] == IDEAPAD)
                {
                    dataTable = BatteryBusiness.GetBatteryDataIdea();
                }
                else
                {
                    // The text is expected to hold key:value lines, with a DIV line closing each
                    // record.
                    String auxDataTable = Util.RunCmd32("WMI WMIController ", "GetBatteryData32");
                    // Splitting on CR and LF separately turns each CRLF into an extra empty entry;
                    // those have an empty key and are skipped by the length check below.
                    char[] spliter = { '\n', '\r' };
                    char[] spliter2 = { ':' };
                    string[] Valores = auxDataTable.Split(spliter);
                    Boolean iniciou = false;
                    iniciou = true;
                    for (int i = 0; i < Valores.Length; i++)
                    {
                        // Splits at the first colon only, so "Time:10:30" gives key "Time" and the
                        // value text "10:30" before colons are stripped.
                        string[] valor = Valores[i].Split(spliter2, 2);
                        // A DIV line closes the current row: the marker is added, the row is
                        // appended and a fresh dictionary starts. Text after the last DIV line
                        // never reaches the result.
                        if (valor[0] == DIV) {
                            batteryTable.Add(DIV, DIV);
                            dataTable.Add(batteryTable);
                            batteryTable = new Dictionary<string, string>();
                        }
                        else if (iniciou && valor[0].Replace("\r", "").Length > 0)
                        {
                            // A nonempty line must contain a colon, or valor[1] is out of range
                            // and the handler returns an ERRO row. Carriage returns and colons are
                            // removed from the value while leading spaces stay, so "Time: 10:30"
                            // stores " 1030". A repeated key within one row throws
                            // ArgumentException, which also ends in an ERRO row.
                            batteryTable.Add(valor[0], valor[1].Replace("\r", "").Replace(":", "") ?? "");
                        }

                        if (Valores[i].IndexOf("GetBatteryData32") >= 0)
                        {

                            iniciou = true;
                        }
                    }
                }

                // Applied to whichever list was built, including the IdeaPad one.
                BatteryBusiness.WorkarroundPathSoftware(dataTable);
                return dataTable;
            }
            catch (Exception ex)
            {
                // The error goes into the row being parsed, so keys already read for it stay
                // beside ERRO, after any rows completed before the failure.
                batteryTable.Add(ERRO, ex.Message + " - " + ex.StackTrace);
                dataTable.Add(batteryTable);

                return dataTable;
            }
        }

        /// <summary>
        /// Starts cmd with redirected input and output and writes each command as its own line. It
        /// then closes input so cmd reaches end of input and exits. Closing first matters:
        /// ReadToEnd returns only when the output stream ends, which happens after cmd exits.
        /// </summary>
        private static string RunCmd(params string[] commands)
        {
            string result = string.Empty;
            ProcessStartInfo cmdStartInfo = new ProcessStartInfo("cmd");
            cmdStartInfo.UseShellExecute = false;
            cmdStartInfo.RedirectStandardInput = true;
            cmdStartInfo.RedirectStandardOutput = true;
            cmdStartInfo.CreateNoWindow = true;
            using (Process cmdWindow = Process.Start(cmdStartInfo))
            {
                StreamWriter sIn = cmdWindow.StandardInput;
                StreamReader sOut = cmdWindow.StandardOutput;

                foreach (string c in commands)
                {
                    sIn.WriteLine(c);
                }

                sIn.Close();
                result = sOut.ReadToEnd();
            }
            return result;
        }



        #endregion

        #region GetBatteryData
        /// <summary>
        /// Builds the battery rows that GetBatteryData's text parser expects. IdeaPad machines use
        /// GetBatteryDataIdea, machines without the PM software get one placeholder row, and the
        /// rest get BatteryBusiness.GetBatteryData.
        /// </summary>
        [Obsolete]
        public static List<Dictionary<string, string>> GetBatteryData32()
        {
            List<Dictionary<string, string>> dataTable = new List<Dictionary<string, string>>();
            Dictionary<string, string> batteryTable = new Dictionary<string, string>();
            List<Dictionary<string, string>> aux = new List<Dictionary<string, string>>();

            try
            {
                aux = InitialValuesBusiness.InitValues();
                if (aux[0][MACHINE_TYPE_EXTENSION] == IDEAPAD)
                {
                    dataTable = BatteryBusiness.GetBatteryDataIdea();
                }
                else
                {
                    // no pm validation installed
                    if (!BatteryBusiness.IsInstalledPM())
                    {
                        // Key spellings such as BatterySoftwareInstaled and AtualCharge are part
                        // of the output and must stay as written. The placeholder uses ID -1,
                        // empty strings for measured fields and lowercase "false" for the flags.
                        batteryTable.Add("BatterySoftwareInstaled", FALSE);
                        batteryTable.Add("ID", "-1");
                        batteryTable.Add("BarCodingNumber", String.Empty);
                        batteryTable.Add("BatteryNo", String.Empty);
                        batteryTable.Add("Condition", String.Empty);
                        batteryTable.Add("DesignCapacity", String.Empty);
                        batteryTable.Add("FullChargeCapacity", String.Empty);
                        batteryTable.Add("DeviceName", String.Empty);
                        batteryTable.Add("AtualCharge", String.Empty);
                        batteryTable.Add("Capacity", String.Empty);
                        batteryTable.Add("Warranty", String.Empty);
                        batteryTable.Add("ValidWarranty", FALSE);
                        batteryTable.Add("OriginalBattery", FALSE);
                        // Ending with DIV makes the placeholder one complete record when it is
                        // printed and parsed back as text.
                        batteryTable.Add(DIV, DIV);

                        // CREATE TABLE TO SEND RESULT
                        dataTable.Add(batteryTable);
                        // END TABLE
                    }
                    // pm validation installed
                    else
                    {
                        dataTable = BatteryBusiness.GetBatteryData();
                    }
                }
                return dataTable;
            }
            catch (Exception ex)
            {
                // If IsInstalledPM or a business call threw, batteryTable may already hold
                // placeholder keys, and ERRO is added beside them.
                batteryTable.Add(ERRO, ex.Message + " - " + ex.StackTrace);
                dataTable.Add(batteryTable);

                return dataTable;
            }
        }



        #endregion

        #region GetAntivirusesData
        /// <summary>
        /// Same business call as GetSystemInfoAntivirus; the two differ only in using the ERRO
        /// constant instead of the literal, which hold the same text.
        /// </summary>
        public static List<Dictionary<string, string>> GetAntivirusesData()
        {
            List<Dictionary<string, string>> dataTable = new List<Dictionary<string, string>>();
            Dictionary<string, string> errorTable = new Dictionary<string, string>();

            try
            {
                dataTable = Business.SystemInfo.Antivirus.GetAntivirus();
                return dataTable;
            }
            catch (Exception ex)
            {
                errorTable.Add(ERRO, ex.Message + " - " + ex.StackTrace);
                dataTable.Add(errorTable);

                return dataTable;
            }
        }

        #endregion

        #region CreateAlertMemory

        /// <summary>
        /// Returns whatever Actions.CreateAlertMemory produces, or one ERRO row when it throws.
        /// </summary>
        public static List<Dictionary<string, string>> CreateAlertMemory()
        {
            List<Dictionary<string, string>> dataTable = new List<Dictionary<string, string>>();
            Dictionary<string, string> errorTable = new Dictionary<string, string>();

            try
            {
                dataTable = Actions.CreateAlertMemory();
                return dataTable;
            }
            catch (Exception ex)
            {
                errorTable.Add(ERRO, ex.Message + " - " + ex.StackTrace);
                dataTable.Add(errorTable);

                return dataTable;
            }
        }
        #endregion
        #endregion

        #region FoldersAndPrinters
        #region GetPrintersShared
        /// <summary>
        /// Returns the shared printer list from PrinterFolderSharedBusiness, or one ERRO row on
        /// failure.
        /// </summary>
        public static List<Dictionary<string, string>> GetPrintersShared()
        {
            List<Dictionary<string, string>> dataTable = new List<Dictionary<string, string>>();
            Dictionary<string, string> errorTable = new Dictionary<string, string>();

            try
            {
                dataTable = PrinterFolderSharedBusiness.GetPrintersShared();
                return dataTable;
            }
            catch (Exception ex)
            {
                errorTable.Add(ERRO, ex.Message + " - " + ex.StackTrace);
                dataTable.Add(errorTable);

                return dataTable;
            }
        }
        #endregion

        #region GetFoldersShared
        /// <summary>
        /// Returns the shared folder list, or one ERRO row when the business call throws.
        /// </summary>
        public static List<Dictionary<string, string>> GetFoldersShared()
        {
            List<Dictionary<string, string>> dataTable = new List<Dictionary<string, string>>();
            Dictionary<string, string> errorTable = new Dictionary<string, string>();

            try
            {
                dataTable = PrinterFolderSharedBusiness.GetFoldersShared();
                return dataTable;
            }
            catch (Exception ex)
            {
                errorTable.Add(ERRO, ex.Message + " - " + ex.StackTrace);
                dataTable.Add(errorTable);

                return dataTable;
            }
        }
        #endregion

        #region RemoveShared
        /// <summary>
        /// Passes ShareName to RemoveShare unchanged and returns its rows, or one ERRO row on
        /// failure.
        /// </summary>
        public static List<Dictionary<string, string>> RemoveShared(String ShareName)
        {
            List<Dictionary<string, string>> dataTable = new List<Dictionary<string, string>>();
            Dictionary<string, string> errorTable = new Dictionary<string, string>();

            try
            {
                dataTable = PrinterFolderSharedBusiness.RemoveShare(ShareName);
                return dataTable;
            }
            catch (Exception ex)
            {
                errorTable.Add(ERRO, ex.Message + " - " + ex.StackTrace);
                dataTable.Add(errorTable);

                return dataTable;
            }
        }
        #endregion

        #region PropertiesPrint
        public static List<Dictionary<string, string>> PropertiesPrint(String ShareName)
        {
            List<Dictionary<string, string>> dataTable = new List<Dictionary<string, string>>();
            Dictionary<string, string> errorTable = new Dictionary<string, string>();

            try
            {

                // Builds a UNC path from the local machine name and the share name, so machine
                // PC01 and share Office give \\PC01\Office.
                dataTable = PrinterFolderSharedBusiness.PropertiesPrint(@"\\" + Environment.MachineName + "\\" + ShareName);
                return dataTable;
            }
            catch (Exception ex)
            {
                errorTable.Add(ERRO, ex.Message + " - " + ex.StackTrace);
                dataTable.Add(errorTable);

                return dataTable;
            }
        }
        #endregion
        #endregion

        #region Get DeviceManager
        /// <summary>
        /// Returns the rows from Actions.RunDeviceManeger, or one ERRO row when it throws.
        /// </summary>
        public static List<Dictionary<string, string>> RunDeviceManeger()
        {
            List<Dictionary<string, string>> dataTable = new List<Dictionary<string, string>>();
            Dictionary<string, string> errorTable = new Dictionary<string, string>();

            try
            {
                dataTable = Actions.RunDeviceManeger();
                return dataTable;
            }
            catch (Exception ex)
            {
                errorTable.Add(ERRO, ex.Message + " - " + ex.StackTrace);
                dataTable.Add(errorTable);

                return dataTable;
            }
        }

        /// <summary>
        /// Returns the device rows from ManagerDeviceBusiness, or one ERRO row on failure.
        /// </summary>
        public static List<Dictionary<string, string>> GetDeviceManager()
        {
            List<Dictionary<string, string>> dataTable = new List<Dictionary<string, string>>();
            Dictionary<string, string> errorTable = new Dictionary<string, string>();

            try
            {
                dataTable = ManagerDeviceBusiness.GetDeviceManager();
                return dataTable;
            }
            catch (Exception ex)
            {
                errorTable.Add(ERRO, ex.Message + " - " + ex.StackTrace);
                dataTable.Add(errorTable);

                return dataTable;
            }
        }
        #endregion

        #region Get HardwareStorageManager
        /// <summary>
        /// Passes PathShare to Actions.ShowProperties unchanged; exceptions become one ERRO row.
        /// </summary>
        public static List<Dictionary<string, string>> ShowProperties(String PathShare)
        {
            List<Dictionary<string, string>> dataTable = new List<Dictionary<string, string>>();
            Dictionary<string, string> errorTable = new Dictionary<string, string>();

            try
            {
                dataTable = Actions.ShowProperties(PathShare);
                return dataTable;
            }
            catch (Exception ex)
            {
                errorTable.Add(ERRO, ex.Message + " - " + ex.StackTrace);
                dataTable.Add(errorTable);

                return dataTable;
            }
        }
        #endregion

        #region Get TaskManager
        /// <summary>
        /// Returns the rows from Actions.ShowTM, or one ERRO row when it throws.
        /// </summary>
        public static List<Dictionary<string, string>> ShowTM()
        {
            List<Dictionary<string, string>> dataTable = new List<Dictionary<string, string>>();
            Dictionary<string, string> errorTable = new Dictionary<string, string>();

            try
            {
                dataTable = Actions.ShowTM();
                return dataTable;
            }
            catch (Exception ex)
            {
                errorTable.Add(ERRO, ex.Message + " - " + ex.StackTrace);
                dataTable.Add(errorTable);

                return dataTable;
            }
        }
        #endregion

        #region Get RunDiag
        /// <summary>
        /// Passes param to Actions.RunDiag unchanged; exceptions become one ERRO row.
        /// </summary>
        public static List<Dictionary<string, string>> RunDiag(String param)
        {
            List<Dictionary<string, string>> dataTable = new List<Dictionary<string, string>>();
            Dictionary<string, string> errorTable = new Dictionary<string, string>();

            try
            {
                dataTable = Actions.RunDiag(param);
                return dataTable;
            }
            catch (Exception ex)
            {
                errorTable.Add(ERRO, ex.Message + " - " + ex.StackTrace);
                dataTable.Add(errorTable);

                return dataTable;
            }
        }
        #endregion

        #region HistoryLogs
        #region GetConfHistoryData
        /// <summary>
        /// Mes and Ano are passed on as text without parsing here, so any format check happens in
        /// ConfHistoryBusiness.
        /// </summary>
        public static List<Dictionary<string, string>> GetConfHistoryData(String Mes, String Ano)
        {
            List<Dictionary<string, string>> dataTable = new List<Dictionary<string, string>>();
            Dictionary<string, string> errorTable = new Dictionary<string, string>();

            try
            {
                dataTable = ConfHistoryBusiness.GetConfHistoryData(Mes, Ano);
                return dataTable;
            }
            catch (Exception ex)
            {
                errorTable.Add(ERRO, ex.Message + " - " + ex.StackTrace);
                dataTable.Add(errorTable);

                return dataTable;
            }
        }
        #endregion

        #region GetConfHistoryForcedData
        /// <summary>
        /// Calls the business method without a try/catch and returns nothing, so errors reach the
        /// caller as exceptions.
        /// </summary>
        public static void GetConfHistoryForcedData()
        {
            ConfHistoryBusiness.GetConfHistoryForcedData();            
        }
        #endregion
        #region GetProgramHardwareChange
        /// <summary>
        /// Day, Mes and Ano go to the business layer unparsed; failures become one ERRO row.
        /// </summary>
        public static List<Dictionary<string, string>> GetProgramHardwareChangeDataByDay(string Day, String Mes, String Ano)
        {
            List<Dictionary<string, string>> dataTable = new List<Dictionary<string, string>>();
            Dictionary<string, string> errorTable = new Dictionary<string, string>();

            try
            {
                dataTable = ConfHistoryHardwareChangeBusiness.GetProgramHardwareChangeDataByDay(Day, Mes, Ano);
                return dataTable;
            }
            catch (Exception ex)
            {
                errorTable.Add(ERRO, ex.Message + " - " + ex.StackTrace);
                dataTable.Add(errorTable);

                return dataTable;
            }
        }

        #endregion

        #region ExecuteParametersByProcess
        /// <summary>
        /// Splits parameters on ":::" into a program name followed by arguments, quotes each
        /// argument and starts the program without a window.
        /// </summary>
        public static void ExecuteCMD(string parameters)
        {
            string[] filtro = { ":::" };
            // RemoveEmptyEntries drops empty pieces, so "a::::::b" yields only a and b. An empty
            // parameters string leaves no entries, and letras[0] then throws
            // IndexOutOfRangeException.
            string[] letras = parameters.Split(filtro, StringSplitOptions.RemoveEmptyEntries);

            // Each argument is quoted separately and joined with spaces, so "app.exe:::one
            // two:::x" gives program app.exe and the arguments "one two" "x".
            string arguments = letras.Length > 1 ? QuoteArgument(letras[1]) : string.Empty;

            for (int i = 2; i < letras.Length; i++ )
                arguments = arguments + " " + QuoteArgument(letras[i]);

            // With UseShellExecute false, letras[0] is started directly as an executable rather
            // than opened by file association; the method returns without waiting for the process.
            Process.Start(new ProcessStartInfo(letras[0], arguments) { UseShellExecute = false, RedirectStandardInput = false, RedirectStandardOutput = false, CreateNoWindow = true });

        }

        /// <summary>
        /// Wraps one argument in double quotes using the backslash rules of the Microsoft C runtime
        /// command-line parser, so the started program receives the original text as one argument.
        /// </summary>
        private static string QuoteArgument(string argument)
        {
            System.Text.StringBuilder sb = new System.Text.StringBuilder("\"");
            int backslashes = 0;
            foreach (char c in argument)
            {
                // Backslashes are only counted here, because how many to emit depends on whether a
                // quote follows them.
                if (c == '\\')
                {
                    backslashes++;
                    continue;
                }
                // Before a quote, each pending backslash is doubled and one more escapes the
                // quote, so a\"b becomes a\\\"b inside the quotes; before any other character,
                // backslashes are copied as counted.
                if (c == '"')
                    sb.Append('\\', backslashes * 2 + 1);
                else
                    sb.Append('\\', backslashes);
                backslashes = 0;
                sb.Append(c);
            }
            // Trailing backslashes are doubled because the closing quote follows them, so C:\dir\
            // becomes "C:\dir\\" and an empty argument becomes "".
            sb.Append('\\', backslashes * 2);
            sb.Append('"');
            return sb.ToString();
        }
        #endregion

        #region GetProgramHardwareChange
        /// <summary>
        /// Monthly counterpart of GetProgramHardwareChangeDataByDay; Mes and Ano are passed on
        /// unparsed.
        /// </summary>
        public static List<Dictionary<string, string>> GetProgramHardwareChangeDataByMonth(String Mes, String Ano)
        {
            List<Dictionary<string, string>> dataTable = new List<Dictionary<string, string>>();
            Dictionary<string, string> errorTable = new Dictionary<string, string>();

            try
            {
                dataTable = ConfHistoryHardwareChangeBusiness.GetProgramHardwareChangeDataByMonth(Mes, Ano);
                return dataTable;
            }
            catch (Exception ex)
            {
                errorTable.Add(ERRO, ex.Message + " - " + ex.StackTrace);
                dataTable.Add(errorTable);

                return dataTable;
            }
        }

        #endregion

        #region IsConnectedToInternet
        public static List<Dictionary<string, string>> IsConnectedToInternet()
        {
            List<Dictionary<string, string>> dataTable = new List<Dictionary<string, string>>();
            Dictionary<string, string> errorTable = new Dictionary<string, string>();
            // The business object is created outside the try, so an exception from its constructor
            // reaches the caller instead of becoming an ERRO row.
            InternetConnectionBusiness internetConnectionBusiness = new InternetConnectionBusiness();
            
            try
            {
                dataTable = internetConnectionBusiness.IsConnectedToInternet();
                return dataTable;
            }
            catch (Exception ex)
            {
                errorTable.Add(ERRO, ex.Message + " - " + ex.StackTrace);
                dataTable.Add(errorTable);

                return dataTable;
            }
        }
        #endregion
                
        #region GetProgramInitService
        /// <summary>
        /// Returns the service-start history for the given day, or one ERRO row on failure.
        /// </summary>
        public static List<Dictionary<string, string>> GetProgramInitServiceDataByDay(string day, String month, String year)
        {
            List<Dictionary<string, string>> dataTable = new List<Dictionary<string, string>>();
            Dictionary<string, string> errorTable = new Dictionary<string, string>();

            try
            {
                dataTable = ConfHistoryInitServiceBusiness.GetProgramInitServiceDataByDay(day, month, year);
                return dataTable;
            }
            catch (Exception ex)
            {
                errorTable.Add(ERRO, ex.Message + " - " + ex.StackTrace);
                dataTable.Add(errorTable);

                return dataTable;
            }
        }

        #endregion

        #region GetProgramInitService
        /// <summary>
        /// Monthly counterpart of GetProgramInitServiceDataByDay, with the same error row.
        /// </summary>
        public static List<Dictionary<string, string>> GetProgramInitServiceDataByMonth(String month, String year)
        {
            List<Dictionary<string, string>> dataTable = new List<Dictionary<string, string>>();
            Dictionary<string, string> errorTable = new Dictionary<string, string>();

            try
            {
                dataTable = ConfHistoryInitServiceBusiness.GetProgramInitServiceDataByMonth(month, year);
                return dataTable;
            }
            catch (Exception ex)
            {
                errorTable.Add(ERRO, ex.Message + " - " + ex.StackTrace);
                dataTable.Add(errorTable);

                return dataTable;
            }
        }

        #endregion

        #region GetProgramStartup
        /// <summary>
        /// Returns the startup-program history for the given day, or one ERRO row on failure.
        /// </summary>
        public static List<Dictionary<string, string>> GetProgramStartupDataByDay(string day, String month, String year)
        {
            List<Dictionary<string, string>> dataTable = new List<Dictionary<string, string>>();
            Dictionary<string, string> errorTable = new Dictionary<string, string>();

            try
            {
                dataTable = ConfHistoryStartupBusiness.GetProgramStartupDataByDay(day, month, year);
                return dataTable;
            }
            catch (Exception ex)
            {
                errorTable.Add(ERRO, ex.Message + " - " + ex.StackTrace);
                dataTable.Add(errorTable);

                return dataTable;
            }
        }

        #endregion

        #region GetProgramStartupByMonth
        /// <summary>
        /// Monthly counterpart of GetProgramStartupDataByDay, with the same error row.
        /// </summary>
        public static List<Dictionary<string, string>> GetProgramStartupDataByMonth(String month, String year)
        {
            List<Dictionary<string, string>> dataTable = new List<Dictionary<string, string>>();
            Dictionary<string, string> errorTable = new Dictionary<string, string>();

            try
            {
                dataTable = ConfHistoryStartupBusiness.GetProgramStartupDataByMonth(month, year);
                return dataTable;
            }
            catch (Exception ex)
            {
                errorTable.Add(ERRO, ex.Message + " - " + ex.StackTrace);
                dataTable.Add(errorTable);

                return dataTable;
            }
        }

        #endregion

        #region GetProgramSoftwareChange
        /// <summary>
        /// Takes no date filter; it returns all rows from GetProgramSoftwareChangeData.
        /// </summary>
        public static List<Dictionary<string, string>> GetSoftwareChangesData()
        {
            List<Dictionary<string, string>> dataTable = new List<Dictionary<string, string>>();
            Dictionary<string, string> errorTable = new Dictionary<string, string>();

            try
            {
                dataTable = ConfHistorySoftwareChangeBusiness.GetProgramSoftwareChangeData();
                return dataTable;
            }
            catch (Exception ex)
            {
                errorTable.Add(ERRO, ex.Message + " - " + ex.StackTrace);
                dataTable.Add(errorTable);

                return dataTable;
            }
        }

        #endregion

        #region GetProgramSoftwareChangeDataByDay
        /// <summary>
        /// Returns software changes for one day, with the three date parts passed as text.
        /// </summary>
        public static List<Dictionary<string, string>> GetProgramSoftwareChangeDataByDay(string day, String month, String year)
        {
            List<Dictionary<string, string>> dataTable = new List<Dictionary<string, string>>();
            Dictionary<string, string> errorTable = new Dictionary<string, string>();

            try
            {
                dataTable = ConfHistorySoftwareChangeBusiness.GetProgramSoftwareChangeDataByDay(day, month, year);
                return dataTable;
            }
            catch (Exception ex)
            {
                errorTable.Add(ERRO, ex.Message + " - " + ex.StackTrace);
                dataTable.Add(errorTable);

                return dataTable;
            }
        }

        #endregion

        #region GetProgramSoftwareChangeDataByMonth
        /// <summary>
        /// Monthly counterpart of GetProgramSoftwareChangeDataByDay.
        /// </summary>
        public static List<Dictionary<string, string>> GetProgramSoftwareChangeDataByMonth(String month, String year)
        {
            List<Dictionary<string, string>> dataTable = new List<Dictionary<string, string>>();
            Dictionary<string, string> errorTable = new Dictionary<string, string>();

            try
            {
                dataTable = ConfHistorySoftwareChangeBusiness.GetProgramSoftwareChangeDataByMonth(month, year);
                return dataTable;
            }
            catch (Exception ex)
            {
                errorTable.Add(ERRO, ex.Message + " - " + ex.StackTrace);
                dataTable.Add(errorTable);

                return dataTable;
            }
        }

        #endregion

        #region GetRestorePoint
        /// <summary>
        /// Returns restore points for one day, or one ERRO row on failure.
        /// </summary>
        public static List<Dictionary<string, string>> GetRestorePointDataByDay(string day, String month, String year)
        {
            List<Dictionary<string, string>> dataTable = new List<Dictionary<string, string>>();
            Dictionary<string, string> errorTable = new Dictionary<string, string>();
            
            try
            {
                dataTable = ConfHistoryRestorePointBusiness.GetRestorePointDataByDay(day, month, year);
                return dataTable;
            }
            catch (Exception ex)
            {
                errorTable.Add(ERRO, ex.Message + " - " + ex.StackTrace);
                dataTable.Add(errorTable);

                return dataTable;
            }
        }

        #endregion

        #region GetRestorePoint
        /// <summary>
        /// Monthly counterpart of GetRestorePointDataByDay.
        /// </summary>
        public static List<Dictionary<string, string>> GetRestorePointDataByMonth(String month, String year)
        {
            List<Dictionary<string, string>> dataTable = new List<Dictionary<string, string>>();
            Dictionary<string, string> errorTable = new Dictionary<string, string>();

            try
            {
                dataTable = ConfHistoryRestorePointBusiness.GetRestorePointDataByMonth(month, year);
                return dataTable;
            }
            catch (Exception ex)
            {
                errorTable.Add(ERRO, ex.Message + " - " + ex.StackTrace);
                dataTable.Add(errorTable);

                return dataTable;
            }
        }

        #endregion

        #region GetCriticalEventsDataByDay
        public static List<Dictionary<string, string>> GetCriticalEventsDataByDay(string day, String month, String year, String paging)
        {
            List<Dictionary<string, string>> dataTable = new List<Dictionary<string, string>>();
            Dictionary<string, string> errorTable = new Dictionary<string, string>();
            
            try
            {
                // paging is converted inside the try, so non-numeric text becomes an ERRO row,
                // while null converts to 0 and is passed on.
                dataTable = ConfHistoryCriticalEvents.GetCriticalEventsDataByDay(day, month, year, Convert.ToInt32(paging));
                return dataTable;
            }
            catch (Exception ex)
            {
                errorTable.Add(ERRO, ex.Message + " - " + ex.StackTrace);
                dataTable.Add(errorTable);

                return dataTable;
            }
        }

        #endregion

        #region GetCriticalEventsDataByMonth
        /// <summary>
        /// Monthly counterpart of GetCriticalEventsDataByDay, without the paging argument.
        /// </summary>
        public static List<Dictionary<string, string>> GetCriticalEventsDataByMonth(String month, String year)
        {
            List<Dictionary<string, string>> dataTable = new List<Dictionary<string, string>>();
            Dictionary<string, string> errorTable = new Dictionary<string, string>();

            try
            {
                dataTable = ConfHistoryCriticalEvents.GetCriticalEventsDataByMonth(month, year);
                return dataTable;
            }
            catch (Exception ex)
            {
                errorTable.Add(ERRO, ex.Message + " - " + ex.StackTrace);
                dataTable.Add(errorTable);

                return dataTable;
            }
        }

        #endregion
        #endregion

        #region GetCPUs
        /// <summary>
        /// A pass-through with no try/catch; ProcessorBusiness errors reach the caller as
        /// exceptions.
        /// </summary>
        public static List<Dictionary<string, string>> GetCPUs()
        {
            return ProcessorBusiness.GetCPU();
        }
        #endregion

        #region diag_Storage_Hardware_Logs
        public static List<Dictionary<string, string>> GetDiskDrives_Diag()
        {
            List<Dictionary<string, string>> dataTable = new List<Dictionary<string, string>>();
            Dictionary<string, string> errorTable = new Dictionary<string, string>();

            try
            {
                // The fixed switch string "-L -D" is handed to DiagDataBusiness, which runs the
                // diagnostic and turns its output into rows.
                dataTable = DiagDataBusiness.DiagData("-L -D");
                return dataTable;
            }
            catch (Exception ex)
            {
                errorTable.Add(ERRO, ex.Message + " - " + ex.StackTrace);
                dataTable.Add(errorTable);

                return dataTable;
            }
        }
        #endregion

        #region ClickDataLog
        /// <summary>
        /// Passes the three strings to ClickData.SaveClickData unchanged and returns its rows, or
        /// one ERRO row on failure.
        /// </summary>
        public static List<Dictionary<string, string>> SaveClickData(String strEvent, String eVar4, String eVar5)
        {
            List<Dictionary<string, string>> dataTable = new List<Dictionary<string, string>>();
            Dictionary<string, string> errorTable = new Dictionary<string, string>();

            try
            {
                dataTable = ClickData.SaveClickData(strEvent, eVar4, eVar5);
                return dataTable;
            }
            catch (Exception ex)
            {
                errorTable.Add(ERRO, ex.Message + " - " + ex.StackTrace);
                dataTable.Add(errorTable);

                return dataTable;
            }
        }
        #endregion

        #region GetRecoveryMediaPath
        /// <summary>
        /// Returns the rows from RecoveryMediaBusiness.getRecoveryMediaPath, or one ERRO row when
        /// it throws.
        /// </summary>
        public static List<Dictionary<string, string>> GetRecoveryMediaPath()
        {
            List<Dictionary<string, string>> dataTable = new List<Dictionary<string, string>>();
            Dictionary<string, string> errorTable = new Dictionary<string, string>();

            try
            {
                dataTable = RecoveryMediaBusiness.getRecoveryMediaPath();
                return dataTable;
            }
            catch (Exception ex)
            {
                errorTable.Add(ERRO, ex.Message + " - " + ex.StackTrace);
                dataTable.Add(errorTable);

                return dataTable;
            }
        }
        #endregion
    }
}
