namespace Business.SystemInfo {
    using System;
    using System.Collections.Generic;
    using System.Linq;
    using System.Management;
    using Business;
    using TaskScheduler;
    using Util;
    using WindowsRegistry;
    using System.Runtime.CompilerServices;
    using System.Runtime.InteropServices;
    using System.Net.NetworkInformation;
    using System.IO;
    using System.Security.Principal;
    using System.Xml.Serialization;
    using System.Diagnostics.Eventing.Reader;
    using Microsoft.Win32;
    using EventViewer;


    /// <summary>
    /// EAssessmentState members follow the WMI assessment state numbers 0 to 4, so reordering them
    /// changes every mapped state.
    /// </summary>
    public class OperatingSystem {

        //Atributos
        enum EAssessmentState {
            //STATE_UNKNOWN - 0 - Unknown value
            State_Unknown,

            //VALID - 1 - The assessment is valid.
            Valid,

            //INCOHERENT_WITH_HARDWARE - 2 - The assessment has result that is incoherent with the hardware configuration. Hardware or software changes have occurred since the assessment. In some cases, changes to performance may occur, however the base score for the assessment will not change. The user should run Windows System Assessment Tool (WinSAT) to rerun the assessment. For example: Computer has boot acceleration on so the Boot Performance of 6 is computed for a device that will never retrieve that value.
            Incoherent_With_Hardware,

            //NO_ASSESSMENT_AVAILABLE - 3 - No assessment is available.
            No_Assessment_Available,

            //INVALID - 4 - The assessment is invalid. Something happened out of the ordinary, forcing the assessment to be unable to finish successfully. User should run WinSAT to rerun the assessment. For example: Machine was turned off during the assessment.
            Invalid
        }



        //Métodos

        //-***************************************************************
        /// <summary>
        /// Obtém a informação do sistema operacional através da WMI.
        /// </summary>
        /// <returns></returns>
        public static List<Dictionary<string, string>> GetOperatingSystem() {
            // Returns one dictionary per Win32_OperatingSystem instance. Keys whose lookup failed
            // are absent rather than empty.
            List<Dictionary<string, string>> osList = new List<Dictionary<string, string>>();

            //Query for the operating system.
            string strQuery = "SELECT * FROM Win32_OperatingSystem";

            ManagementObjectSearcher searcher;

            searcher = new ManagementObjectSearcher("root\\CIMV2", strQuery);

            ManagementObjectCollection results = searcher.Get();

            //Foreach object in the operating system, add necessary information to the os collection.
            foreach (ManagementObject mbo in results) {
                Dictionary<string, string> os = new Dictionary<string, string>();

                //Get OS object's properties and start filling in the dictionary.
                os["Name"] = Util.GetValue(mbo["Caption"]);
                // The service pack comes from Environment for the running process, not from the
                // WMI object.
                os["ServicePack"] = Environment.OSVersion.ServicePack;
                os["BuildNumber"] = Util.GetValue(mbo["BuildNumber"]);
                os["DirectXVersion"] = OperatingSystem.GetDirectXVersion();
                os["WindowsDirectory"] = Util.GetValue(mbo["WindowsDirectory"]);
                os["SystemDirectory"] = Util.GetValue(mbo["SystemDirectory"]);
                os["SystemName"] = Util.GetValue(mbo["CSName"]);
                // This is the identity of the process running this code, which may differ from the
                // logged-on user.
                os["UserName"] = WindowsIdentity.GetCurrent().Name;

                GetInformationWindowsExperienceIndex(os);


                // A failure here skips only the remaining keys. AutomaticUpdates is already set if
                // GetLastCheckUpdate throws, and SystemRestoreEnabled is then absent.
                try {
                    //Get Microsoft Update
                    os["AutomaticUpdates"] = GetAutomaticUpdate();
                    os["Lastchecked"] = GetLastCheckUpdate();
                    List<RestorePointLOG> lrpLOG = ConfHistoryRestorePointBusiness.GetListStartLastLOG();
                    os["SystemRestoreEnabled"] = lrpLOG.Count() > 0 ? "True" : "False";
                }
                catch {
                }

                os["DIV"] = "DIV";

                osList.Add(os);
            }

            return osList;
        }


        /// <summary>
        /// Obtém a versão do Direct X no sistema operativo Windows
        /// </summary>
        /// <returns></returns>
        private static string GetDirectXVersion() {
            System.OperatingSystem osInfo = Environment.OSVersion;
            string lResult = System.String.Empty;

            try {
                // Worked values: 6.0 gives 10, 6.1 or any major above 6 gives 11, and below 6
                // stays empty.
                if (osInfo.Version.Major >= 6) {
                    if (osInfo.Version.Major > 6 || osInfo.Version.Minor >= 1) {
                        lResult = "11";
                    }
                    else {
                        lResult = "10";
                    }
                }
            }
            catch { ; }
            return lResult;
        }

        /// <summary>
        /// Obtém informações acerca da experiência Windows.
        /// </summary>
        /// <param name="properties"></param>
        private static void GetInformationWindowsExperienceIndex(Dictionary<string, string> properties) {
            //WMI Query provided by Microsoft (http://msdn.microsoft.com/en-us/library/aa394737(v=VS.85).aspx)
            try {
                //Query for the operating system.
                string strQuery = "SELECT * FROM Win32_WinSAT";

                ManagementObjectSearcher searcher;

                searcher = new ManagementObjectSearcher("root\\CIMV2", strQuery);

                ManagementObjectCollection results = searcher.Get();

                //Foreach object in the operating system, add necessary information to the os collection.
                foreach (ManagementObject winSatObject in results) {
                    // Any exception leaves the keys not yet written unset. An undefined state
                    // number prints as the number itself, and underscores become spaces, e.g.
                    // Incoherent With Hardware.
                    properties["BaseScore"] = Util.GetValue(winSatObject["WinSPRLevel"]);

                    properties["ProcessorSubscore"] = Util.GetValue(winSatObject["CPUScore"]);
                    properties["MemoryRAMSubscore"] = Util.GetValue(winSatObject["MemoryScore"]);
                    properties["GraphicsAeroSubscore"] = Util.GetValue(winSatObject["GraphicsScore"]);
                    properties["GamingGraphicsSubscore"] = Util.GetValue(winSatObject["D3DScore"]);
                    properties["PrimaryDiskSubscore"] = Util.GetValue(winSatObject["DiskScore"]);

                    //1 - Valid - The assessment is valid.
                    //2 - Incoherent With Hardware - The assessment has result that is incoherent with the hardware configuration.Hardware or software changes have occurred since the assessment.In some cases, changes to performance may occur, however the base score for the assessment will not change.The user should run Windows System Assessment Tool(WinSAT) to rerun the assessment.For example: Computer has boot acceleration on so the Boot Performance of 6 is computed for a device that will never retrieve that value.
                    //3 - No Assessment Available - No assessment is available.
                    //4 - Invalid - The assessment is invalid.Something happened out of the ordinary, forcing the assessment to be unable to finish successfully.User should run WinSAT to rerun the assessment.For example: Machine was turned off during the assessment.
                    properties["AssessmentState"] = ((EAssessmentState)Util.GetValueInt(winSatObject["WinSATAssessmentState"])).ToString().Replace("_", " ");
                    // Taken from the last write time of the DataStore folder, not from WMI.
                    properties["AssessmentDate"] = GetAssessmentDate();
                }
            }
            catch {
            }
        }

        /// <summary>
        /// Obtém a data de atualização do ficheiro utilizado para guardar a informação da
        /// sub-pontuações no Win 7.
        /// </summary>
        /// <returns></returns>
        private static string GetAssessmentDate() {
            DirectoryInfo directoryInfo = new DirectoryInfo("C:\\Windows\\Performance\\WinSAT\\DataStore");
            // Fixed month/day/year 24-hour format with en-US, independent of the user's culture.
            return directoryInfo.LastWriteTime.ToString("MM/dd/yyyy HH:mm", new System.Globalization.CultureInfo("en-US"));
        }

        /// <summary>
        /// Obtém os parâmetros relativamente às opções da opção de atualização antiga do Windows XP.
        /// </summary>
        /// <returns></returns>
        private static string GetAutomaticUpdate() {
            string result = string.Empty;
            string keyPolicy = @"Software\Microsoft\Windows\CurrentVersion\WindowsUpdate\Auto Update\";

            RegistryKey auoptions = RegistryClass.GetRegistry(keyPolicy);
            // A missing key or value reports False.
            if (auoptions == null || auoptions.GetValue("AUOptions") == null) {
                return "False";
            }

            // 4 maps to True, 1 to 3 map to False, and any other value gives an empty string.
            string svalue = auoptions.GetValue("AUOptions").ToString();
            switch (svalue) {
                case "1":
                case "2":
                case "3":
                    result = "False";
                    break;
                case "4":
                    result = "True";
                    break;
                default:
                    break;
            };
            return result;
        }

        /// <summary>
        /// Obtém a informação da última atualização do antigo Windows Update no Windows XP.
        /// </summary>
        /// <returns></returns>
        private static string GetLastCheckUpdate() {
            // this filters criterias require that the system event viewer have an entry with EventID = 40 that means a success in the last update process
            string queryPath = "Microsoft-Windows-WindowsUpdateClient/Operational";
            // timediff(@SystemTime) >= 0 matches every past event, so only EventID 40 filters.
            string queryFilterString = string.Format("<QueryList>  <Query Id=\"0\" Path=\"{0}\">    <Select Path=\"{0}\">        *[System[         TimeCreated[timediff(@SystemTime) &gt;= 0] and EventID=40]]    </Select>  </Query></QueryList>", queryPath);
            EventLogReader eventViewer = EventQuery.getEvent(queryPath, queryFilterString);

            // The information returned, must be the record with the most recent TimeCreated, make all the object's lifecycle
            DateTime dt = DateTime.MinValue;

            // Reads every record and keeps the time of the last one read. With no events the
            // result is DateTime.MinValue in the same format. Converting through a string drops
            // fractions of a second.
            for (EventRecord eventInstance = eventViewer.ReadEvent(); eventInstance != null; eventInstance = eventViewer.ReadEvent()) {
                dt = Convert.ToDateTime(eventInstance.TimeCreated.ToString());
            }

            return dt.ToString("MM/dd/yyyy HH:mm:ss", new System.Globalization.CultureInfo("en-US"));
        }
    }
}
