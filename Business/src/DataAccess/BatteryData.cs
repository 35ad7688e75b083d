/*
 * Collects battery details from two kinds of power-management software and returns them as
 * BatteryInfo lists. In one path, SmartBattery reads batteries 1 and 2, and each health string
 * becomes a BatteryStatusEnum. In the other path, the energy software is found through the
 * registry, a native library's GetBatteryMode export fills the BatteryInfomation flag struct, and
 * those flags are joined with the Win32_Battery rows from WMI. Both paths finish each battery with
 * PopulateBatteryWarrantyFromCache, which reads cached warranty settings. Both then replace the
 * condition with the foreign-equipment status when the brand check fails. FixPath is shared by
 * both paths to restore a drive colon that is missing from registry paths.
 */
namespace Business.DataAccess
{
    #region References

    using global::Entity;
    using global::Util;
    using Microsoft.Win32;
    using PowerManagerInterface;
    using System;
    using System.Collections.Generic;
    using System.Diagnostics;
    using System.IO;
    using System.Management;
    using System.Reflection;
    using System.Runtime.InteropServices;
    using Business.DataAccess.Interfaces;

    #endregion

    /// <summary>
    /// Has no fields of its own, so every method works only on its arguments, the registry, WMI,
    /// settings and the native libraries it loads.
    /// </summary>
    public class BatteryData : Data, IBatteryData
    {
        #region Dll Imports
        /// <summary>
        /// LoadLibrary, GetProcAddress and FreeLibrary are used together by
        /// LoadBatteryFromSoftwareDLL: it loads a library by path, finds an export by name, and
        /// releases the handle after one call.
        /// </summary>
        [DllImport("kernel32.dll")]
        public static extern IntPtr LoadLibrary(String dllToLoad);

        [DllImport("kernel32.dll")]
        public static extern IntPtr GetProcAddress(IntPtr hModule, String procedureName);

        [DllImport("kernel32.dll")]
        public static extern bool FreeLibrary(IntPtr hModule);

        #endregion
        #region Structures

        /// <summary>
        /// Filled in place by the native GetBatteryMode call through a ref parameter, so the
        /// number, order and type of these fields must match the native layout. Each bool marshals
        /// by default as a 4-byte Win32 BOOL. A default instance has every flag false.
        /// </summary>
        private struct BatteryInfomation
        {
            public bool FCC_RUNNING;			// FCC 模式
            public bool MAIN_BAT_BAD;			// 主電池已損壞(需換新)之狀態
            public bool SECOND_BAT_BAD;		// 第二顆電池已損壞(需換新)之狀態
            public bool STORAGE_MODE;			// 主電池於運出模式
            public bool ILLEGAL_BAT;			// 非聯想電池
            public bool BAT_FAILURE;			// Battery Failure State
            public bool BAT_72HRs;				// Battery 放電時間72小時
            public bool FAST_CHARGE;			// X-Series fast charge mode
            public bool RESERVED_GET_MODE;	// 保留使用
        }

        #endregion
        #region Delegates

        /// <summary>
        /// Cdecl signature of the native export: it takes a pointer to the struct and returns an
        /// int, which LoadBatteryFromSoftwareDLL discards.
        /// </summary>
        [UnmanagedFunctionPointerAttribute(CallingConvention.Cdecl)]
        private delegate int GetBatteryMode(ref BatteryInfomation BInformation);

        #endregion
        /// <summary>
        /// Returns the executable's full name only when that file exists; otherwise it returns
        /// null, including when the key is absent.
        /// </summary>
        public string GetEM9Path(string path)
        {
            string fileName = null;

            RegistryKey rk = Registry.LocalMachine.OpenSubKey(path);
            if (rk != null)
            {
                // INSTALLPATH is joined by plain concatenation, so it must end in a backslash. A
                // missing value gives null plus the name, which is just the bare file name, tested
                // against the current directory.
                string installPath = (rk.GetValue("INSTALLPATH") as string) + "Open Energy Manager.exe";
                if (File.Exists(installPath)) fileName = installPath;
            }

            return fileName;
        }

        /// <summary>
        /// Runs the program at path to completion and reads its whole standard output as one
        /// number.
        /// </summary>
        public long GetIdeaEM9BatteryStatus(string path)
        {
            string output = string.Empty;
           
           
            {
                ProcessStartInfo info = new ProcessStartInfo();
                // Path.Combine resolves a relative path against this assembly's folder and returns
                // path unchanged when it is rooted.
                info.FileName = Path.Combine(new FileInfo(Assembly.GetExecutingAssembly().Location).DirectoryName, path);
                info.CreateNoWindow = false;
                info.WindowStyle = ProcessWindowStyle.Hidden;
                info.UseShellExecute = false;
                info.RedirectStandardOutput = true;

                using (Process process = Process.Start(info))
                {
                    process.WaitForExit();
                    output = process.StandardOutput.ReadToEnd();
                }
            }

            // Convert.ToInt64 accepts surrounding whitespace, so output "42\r\n" gives 42. Empty
            // or non-numeric output throws FormatException to the caller.
            return Convert.ToInt64(output);
        }

        /// <summary>
        /// Without the power manager the list holds one default BatteryInfo. With it installed, the
        /// list holds battery 1 and possibly battery 2.
        /// </summary>
        public List<BatteryInfo> GetThinkBatteryInfo(bool isInstalledPM)
        {
            List<BatteryInfo> lstBatteries = new List<BatteryInfo>();

            if (!isInstalledPM)
            {
                lstBatteries.Add(new BatteryInfo()); //sem pm
            }
            else
            {
                // Battery 1 is added whatever its condition, so the list is never empty.
                BatteryInfo battery = LoadFromSmartBattery(true);
                lstBatteries.Add(battery);

                if (!battery.Condition.Equals(BatteryStatusEnum.Unknown) &&
                    !battery.Condition.Equals(BatteryStatusEnum.NotInstalledOrUnRecognized))
                {
                    // There is another battery only if the first one is not in
                    // Unknown and Not Installed or UnRecognized  state
                    battery = LoadFromSmartBattery(false);
                    // Battery 2 is kept only when it too reads as known and installed, so the
                    // result has at most two entries.
                    if (!battery.Condition.Equals(BatteryStatusEnum.Unknown) &&
                        !battery.Condition.Equals(BatteryStatusEnum.NotInstalledOrUnRecognized))
                        lstBatteries.Add(battery);
                }
            }

            return lstBatteries;
        }

        /// <summary>
        /// Fills the warranty fields of battery from two cached settings, and may overwrite the
        /// message and flags that the caller set beforehand.
        /// </summary>
        public void PopulateBatteryWarrantyFromCache(BatteryInfo battery)
        {
            SettingsBusiness settingsBusiness = new SettingsBusiness();

            string WarrantyDate = settingsBusiness.GetSettingsValue("BatteryWarrantyDate");
            string BatteryBarCode = settingsBusiness.GetSettingsValue("BatteryBarCode");

            // A cached barcode sets ValidWarranty to "true" even when the battery's own barcode
            // does not match it.
            if (!string.IsNullOrEmpty(BatteryBarCode))
            {
                battery.ValidWarranty = "true";
                if (string.IsNullOrEmpty(battery.BarCodingNumber))
                    battery.BatteryWarrantyMessage = "BatteryWarrantyNotFoundBattery";
                else if (BatteryBarCode.EndsWith(battery.BarCodingNumber, StringComparison.InvariantCultureIgnoreCase))
                    battery.OriginalBattery = "true";
                else
                    battery.BatteryWarrantyMessage = "BatteryWarrantyNotFoundBarcode";
            }
            else
                battery.BatteryWarrantyMessage = "BatteryWarrantyNotFoundBattery";

            // Warranty is left untouched when no date is cached.
            if (!string.IsNullOrEmpty(WarrantyDate))
                battery.Warranty = Util.GetFormattedDate(WarrantyDate);
        }

        /// <summary>
        /// Finds the energy software's install path in the registry and, when it is found, returns
        /// one BatteryInfo per WMI battery enriched with the native flags. When it is not found,
        /// the result is a single default BatteryInfo.
        /// </summary>
        public List<BatteryInfo> GetIdeaBatteryInfo()
        {
            List<BatteryInfo> batteries = new List<BatteryInfo>();
            BatteryInfo battery = new BatteryInfo();

            string path = "";

            // The 64-bit or 32-bit registry view is chosen by OS bitness. The native key is read
            // before the Wow6432Node key.
            if (InitialValuesData.Is64BitOperatingSystem)
            {
                path = WindowsRegistry.RegistryClass64.GetRegKey64(WindowsRegistry.RegistryClass64.HKEY_LOCAL_MACHINE, "SOFTWARE\\Evritra\\Energy Management", "ENERGY_INSTALLPATH");
                // The Wow6432Node fallback runs only when the first read returns an empty string.
                // A null result skips the fallback and then falls into the default-battery case
                // below.
                if (path == "")
                    path = WindowsRegistry.RegistryClass64.GetRegKey64(WindowsRegistry.RegistryClass64.HKEY_LOCAL_MACHINE, "SOFTWARE\\Wow6432Node\\Evritra\\Energy Management", "ENERGY_INSTALLPATH");
            }
            else
            {
                path = WindowsRegistry.RegistryClass64.GetRegKey32(WindowsRegistry.RegistryClass64.HKEY_LOCAL_MACHINE, "SOFTWARE\\Evritra\\Energy Management", "ENERGY_INSTALLPATH");
                if (path == "")
                    path = WindowsRegistry.RegistryClass64.GetRegKey32(WindowsRegistry.RegistryClass64.HKEY_LOCAL_MACHINE, "SOFTWARE\\Wow6432Node\\Evritra\\Energy Management", "ENERGY_INSTALLPATH");
            }

            if (string.IsNullOrEmpty(path))
            {
                batteries.Add(new BatteryInfo());
            }
            else
            {
                // The executable name is swapped first, then FixPath restores a missing colon, so
                // "C\Apps\X.exe" becomes "C:\Apps\X.exe".
                path = GetBatterySoftwarePath(path);
                path = FixPath(path);

                // This object only carries the software fields that LoadBatteryFromWMI copies onto
                // each battery it builds. It is not itself returned.
                battery.BatterySoftwareInstaled = "true";
                battery.SoftwarePath = path;

                string regDllPath = GetBaterrySoftwareDLLPath();

                BatteryInfomation BInformation = LoadBatteryFromSoftwareDLL(regDllPath);

                // The list from LoadBatteryFromWMI replaces the empty one created above.
                batteries = LoadBatteryFromWMI(BInformation, battery);
            }

            return batteries;
        }

        /// <summary>
        /// Builds one BatteryInfo per Win32_Battery row. Every battery shares the single
        /// BInformation flag set, and only the bad-battery flag differs by position.
        /// </summary>
        private List<BatteryInfo> LoadBatteryFromWMI(BatteryInfomation BInformation, BatteryInfo battery)
        {
            List<BatteryInfo> batteries = new List<BatteryInfo>();
            BatteryInfo batteryInfo;

            ManagementObjectSearcher battery_base = new ManagementObjectSearcher(@"root\CIMV2", "SELECT DeviceID, Name, EstimatedChargeRemaining FROM Win32_Battery");

            int index = 0;

            foreach (ManagementObject bat in battery_base.Get())
            {
                batteryInfo = new BatteryInfo();
                // index is 1-based, so the first WMI row becomes the main battery.
                index++;
                batteryInfo.ID = Util.GetValue(bat["DeviceID"]);

                batteryInfo.BarCodingNumber = "";
                // The main battery is judged from MAIN_BAT_BAD, the second from SECOND_BAT_BAD.
                if (index == 1)
                {
                    // BAT_FAILURE takes precedence over MAIN_BAT_BAD. With both set, the condition
                    // is RecommendedToReplace, not Red.
                    if (BInformation.BAT_FAILURE)
                    {
                        batteryInfo.Condition = global::Entity.BatteryStatusEnum.RecommendedToReplace;
                    }
                    else if (BInformation.MAIN_BAT_BAD)
                    {
                        batteryInfo.Condition = global::Entity.BatteryStatusEnum.Red;
                    }
                    else
                    {
                        batteryInfo.Condition = global::Entity.BatteryStatusEnum.Green;
                    }

                    batteryInfo.BatteryNo = "main";
                }
                else
                {
                    // Every battery after the first is labelled "second" and judged by
                    // SECOND_BAT_BAD, so a third WMI row is treated the same way.
                    if (BInformation.BAT_FAILURE)
                    {
                        batteryInfo.Condition = global::Entity.BatteryStatusEnum.RecommendedToReplace;
                    }
                    else if (BInformation.SECOND_BAT_BAD)
                    {
                        batteryInfo.Condition = global::Entity.BatteryStatusEnum.Red;
                    }
                    else
                    {
                        batteryInfo.Condition = global::Entity.BatteryStatusEnum.Green;
                    }

                    batteryInfo.BatteryNo = "second";
                }

                batteryInfo.DeviceName = Util.GetValue(bat["Name"]);
                batteryInfo.AtualCharge = Util.GetValue(bat["EstimatedChargeRemaining"]) + " %";
                batteryInfo.Capacity = "";

                batteryInfo.SoftwarePath = battery.SoftwarePath;
                batteryInfo.BatterySoftwareInstaled = battery.BatterySoftwareInstaled;
                // These defaults come before the cache lookup. With an empty BarCodingNumber,
                // OriginalBattery stays "false", and a cached barcode only changes ValidWarranty
                // and the message.
                batteryInfo.ValidWarranty = "false";
                batteryInfo.OriginalBattery = "false";
                // Gives the lowercase strings "true" or "false", which the equality test below
                // relies on.
                batteryInfo.IsEvritraBattery = (!BInformation.ILLEGAL_BAT).ToString().ToLower();
                PopulateBatteryWarrantyFromCache(batteryInfo);

                // Runs after the warranty fill, so the foreign-equipment status replaces whatever
                // condition the flags produced.
                if (batteryInfo.IsEvritraBattery.Equals("false") &&
                    batteryInfo.BatterySoftwareInstaled.ToLower().Equals("true"))
                    batteryInfo.Condition = BatteryStatusEnum.NotEvritraEquipment;

                batteryInfo.RC = "0";
                batteries.Add(batteryInfo);
            }

            // If None Battery installed add a battery with this Status (ConnectedACAdapterEnum.None)
            if (battery_base.Get().Count == 0) //sem bateria (non existent battery information)
            {
                // check if BInfo registers belongs to any Battery Information
                if (IsEmptyBatteryInformation(BInformation))
                {
                    // Reached only when WMI reports no battery and all eight checked flags are
                    // clear. Any set flag leaves the list empty.
                    batteryInfo = new BatteryInfo();
                    batteryInfo.Condition = BatteryStatusEnum.ConnectedACAdapter;

                    batteryInfo.SoftwarePath = battery.SoftwarePath;
                    batteryInfo.BatterySoftwareInstaled = battery.BatterySoftwareInstaled;

                    batteries.Add(batteryInfo);
                }
            }

            return batteries;
        }

        /// <summary>
        /// True when every flag except ILLEGAL_BAT is false. ILLEGAL_BAT does not take part.
        /// </summary>
        private bool IsEmptyBatteryInformation(BatteryInfomation Binformation)
        {
            return (!Binformation.BAT_72HRs &&
                !Binformation.BAT_FAILURE &&
                !Binformation.FAST_CHARGE &&
                !Binformation.FCC_RUNNING &&
                !Binformation.MAIN_BAT_BAD &&
                !Binformation.RESERVED_GET_MODE &&
                !Binformation.SECOND_BAT_BAD &&
                !Binformation.STORAGE_MODE);
        }

        /// <summary>
        /// Loads the library at PathDLL, calls its GetBatteryMode export once to fill a fresh
        /// struct, and frees the library before returning the struct by value.
        /// </summary>
        private BatteryInfomation LoadBatteryFromSoftwareDLL(string PathDLL)
        {
            BatteryInfomation BInformation = new BatteryInfomation();
            IntPtr pDLL = LoadLibrary(PathDLL);
            IntPtr pAddressOfFunctionToCall = GetProcAddress(pDLL, "GetBatteryMode");

            GetBatteryMode getBatteryModeFunctionPointerDelegate =
                    (GetBatteryMode)Marshal.GetDelegateForFunctionPointer(pAddressOfFunctionToCall, typeof(GetBatteryMode));

            // The native function writes the flags through the ref parameter. Its int result is
            // discarded.
            getBatteryModeFunctionPointerDelegate(ref BInformation);

            // Safe to free here because the struct has already been copied back into managed
            // memory and no delegate call is pending.
            FreeLibrary(pDLL);
            return BInformation;
        }

        /// <summary>
        /// Builds the native library path beside this assembly. For example, "C:\App\Business.dll"
        /// becomes "C:\App\Battery\64\...dll" on a 64-bit OS. Replace is case-sensitive, so a
        /// differently named assembly file leaves the path unchanged.
        /// </summary>
        private static string GetBaterrySoftwareDLLPath()
        {
            string regDllPath = Assembly.GetExecutingAssembly().Location;

            if (InitialValuesBusiness.Is64BitOperatingSystem)
            {
                regDllPath = regDllPath.Replace("Business.dll", @"Battery\64\EvritraEmExpandedAPI.dll");
            }
            else
            {
                regDllPath = regDllPath.Replace("Business.dll", @"Battery\32\EvritraEmExpandedAPI.dll");
            }
            return regDllPath;
        }

        private string GetBatterySoftwarePath(string strAPP)
        {
            // Swaps in the alternate executable name. DirectoryInfo only normalises the path,
            // resolving a relative one against the current directory.
            DirectoryInfo file = new DirectoryInfo(strAPP.Replace("Energy Management.exe", "Open EnergyManagement.exe"));

            // If the alternate file is missing, any alternate name in strAPP is changed back to
            // the original name. If the alternate file exists, its full path is returned.
            if (!File.Exists(file.FullName))
            {
                strAPP = strAPP.Replace("Open EnergyManagement.exe", "Energy Management.exe");
            }
            else
            {
                strAPP = file.FullName;
            }
            return strAPP;
        }

        /// <summary>
        /// Returns the power manager's install folder from the first of four registry keys holding
        /// a non-empty default value, or null.
        /// </summary>
        public string GetPMInstallPath()
        {
            string path = null;

            try
            {
                // A null value name reads the key's default value. Registry.GetValue returns null
                // for an absent key, which moves the search on to the next candidate. Any
                // exception ends the search with the value found so far.
                path = Registry.GetValue(@"HKEY_LOCAL_MACHINE\SOFTWARE\WoW6432Node\Evritra\PWRMGRV\Path", null, null) as string;
                if (string.IsNullOrEmpty(path)) path = Registry.GetValue(@"HKEY_LOCAL_MACHINE\SOFTWARE\Evritra\PWRMGRV\Path", null, null) as string;
                if (string.IsNullOrEmpty(path)) path = Registry.GetValue(@"HKEY_LOCAL_MACHINE\SOFTWARE\WoW6432Node\IBM\PWRMGR\Path", null, null) as string;
                if (string.IsNullOrEmpty(path)) path = Registry.GetValue(@"HKEY_LOCAL_MACHINE\SOFTWARE\IBM\PWRMGR\Path", null, null) as string;
            }
            catch { }

            return path;
        }

        /// <summary>
        /// Reads one battery through SmartBattery: 1 for primary, 2 otherwise. The return code,
        /// software path and battery label are set on every outcome, and the details are set only
        /// on a successful, installed read.
        /// </summary>
        private BatteryInfo LoadFromSmartBattery(bool isPrimaryBattery)
        {
            BatteryInfo battery = new BatteryInfo();

            // Obj inicialization of SmartBattery Dll (PW interface)
            SmartBattery oSmartBattery = new SmartBattery();

            // Get path of dll instalator folder
            string pwr_soft_path = oSmartBattery.GetPwrMgrInstallPath();

            // Combine PWRMGRV path whit PWMUI.exe
            pwr_soft_path = Path.Combine(pwr_soft_path, "PWMUI.EXE");

            // The install path may lack a drive colon, so it is repaired the same way as the
            // registry paths.
            pwr_soft_path = FixPath(pwr_soft_path);

            uint batt_id = (uint)(isPrimaryBattery ? 1 : 2);
            int rc = oSmartBattery.LoadBatteryInfo(batt_id);
            // RC is kept as the decimal string of the raw return code for callers to inspect.
            battery.RC = rc.ToString();// check if return code is fine
            battery.BatterySoftwareInstaled = "true";
            battery.BatteryNo = isPrimaryBattery ? "main" : "second";
            battery.SoftwarePath = pwr_soft_path;

            if (rc == (int)BatteryReadReturnCodeEnum.POWER_MANAGER_FUNCTION_SUCCESSFUL)
            {
                string batteryHealth = oSmartBattery.GetHealth();

                // The health string is upper-cased before matching, so a missing battery in any
                // letter case skips the battery details.
                BatteryStatusEnum typeBatteryStatus = ConvertBatteryCondition(batteryHealth.ToUpper());
                battery.Condition = typeBatteryStatus;

                if (typeBatteryStatus != BatteryStatusEnum.NotInstalledOrUnRecognized)
                {
                    string barCode = oSmartBattery.GetBarCode();
                    string batteryName = oSmartBattery.GetName();
                    UInt32 batteryPercent = oSmartBattery.GetRemainingPercent();
                    UInt32 designCapacity = oSmartBattery.GetDesignCapacity();
                    UInt32 fullChargeCapacity = oSmartBattery.GetFullChargeCapacity();
                    DateTime dateOfManufacture = oSmartBattery.GetManufactureDate();
                    DateTime firstUsedDate = oSmartBattery.GetFirstUsedDate();
                    Boolean isEvritraBattery = oSmartBattery.IsEvritraBattery();

                    // Capacity is full charge as a percentage of design, computed in double. For
                    // example, 45000 over 50000 gives 90 and shows as "90". A design capacity of 0
                    // gives infinity, which is capped to 100.
                    double batteryCapacity = (double)fullChargeCapacity * 100 / designCapacity;

                    // Capped because the full-charge capacity can exceed the design capacity, as
                    // in 52000 over 50000, which gives 104 and becomes 100.
                    if (batteryCapacity > 100)
                        batteryCapacity = 100;

                    // The ID joins the barcode, the name and the battery number, so the same pack
                    // read as battery 1 and as battery 2 gets different IDs.
                    battery.ID = barCode + batteryName + batt_id;
                    battery.BatterySoftwareInstaled = "true";
                    battery.DeviceName = batteryName;
                    battery.BarCodingNumber = barCode;
                    battery.AtualCharge = batteryPercent + " %";
                    battery.Capacity = batteryCapacity.ToString("0");
                    battery.DesignCapacity = designCapacity.ToString();
                    battery.FullChargeCapacity = fullChargeCapacity.ToString();
                    battery.IsEvritraBattery = isEvritraBattery.ToString().ToLower();
                    PopulateBatteryWarrantyFromCache(battery);

                    // Set after the warranty fill, so the foreign-equipment status replaces the
                    // health-based condition.
                    if (!isEvritraBattery)
                        battery.Condition = BatteryStatusEnum.NotEvritraEquipment;
                }
            }
            else
            {
                // Only the invalid-battery-type code means absent or unrecognised. Every other
                // failure code gives Unknown, which also stops GetThinkBatteryInfo from querying
                // battery 2.
                if (rc == (int)BatteryReadReturnCodeEnum.POWER_MANAGER_INVALID_BATTERY_TYPE)
                {
                    battery.Condition = BatteryStatusEnum.NotInstalledOrUnRecognized;
                }
                else
                {
                    battery.Condition = BatteryStatusEnum.Unknown;
                }
            }

            return battery;
        }

        /// <summary>
        /// Exact, case-sensitive match on the upper-cased health string. YELLOW maps to
        /// RecommendedToReplace, two spellings map to not installed, and any other value, including
        /// null, gives Unknown.
        /// </summary>
        private BatteryStatusEnum ConvertBatteryCondition(string condition)
        {
            if (condition == "RED")
            {
                return BatteryStatusEnum.Red;
            }
            else if (condition == "YELLOW")
            {
                return BatteryStatusEnum.RecommendedToReplace;
            }
            else if (condition == "GREEN")
            {
                return BatteryStatusEnum.Green;
            }
            else if (condition == "NOTINSTALLED" || condition == "NOT INSTALLED")
            {
                return BatteryStatusEnum.NotInstalledOrUnRecognized;
            }
            else
                return BatteryStatusEnum.Unknown;
        }

        /// <summary>
        /// Inserts ":\" after the first path segment when the path has no colon anywhere. Paths
        /// that contain a colon are returned unchanged, and a null path throws.
        /// </summary>
        internal static string FixPath(string path)
        {
            // Fix to 64-bit machines (sometimes in the registry the path it 
            // missing the ':'
            if (path.IndexOf(':') == -1)
            {
                String[] pathParts = path.Split(new char[] { '\\' });
                string fixedPath = "";

                for (int i = 0; i < pathParts.Length; i++)
                {
                    // For example, "C\Program Files\X" splits into "C", "Program Files" and "X".
                    // After "C", the ":\" is appended, and the Combine calls produce "C:\Program
                    // Files\X". A one-segment path gets no colon.
                    if (i == 1 && !pathParts[1].Equals(":"))
                        fixedPath += @":\";

                    fixedPath = Path.Combine(fixedPath, pathParts[i]);
                }

                return fixedPath;
            }
            else
                return path;
        }
    }
}
