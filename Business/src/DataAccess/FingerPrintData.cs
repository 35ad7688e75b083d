using System;
using System.Linq;
using Microsoft.Win32;
using Entity;
using Business.DataAccess.Interfaces;
using System.IO;

namespace Business.DataAccess
{
    public class FingerPrintData : Data, IFingerPrintData
    {

        #region VALIDITY_SENSOR_PID_ARRAY
        public readonly string[] VALIDITY_SENSOR_PID_ARRAY = new string[]
        {
            "VID_138A&PID_0011",  //V901 Technology Inc.
            "VID_138A&PID_0015",  //V901 Technology Inc.
            "VID_138A&PID_0017",  //V901 Technology Inc.
        };
        #endregion
        #region VALIDITY_THINK_SENSOR_PID_ARRAY
        /// <summary>
        /// Subset of VALIDITY_SENSOR_PID_ARRAY, used for Think models.
        /// </summary>
        public static readonly string[] VALIDITY_THINK_SENSOR_PID_ARRAY = new string[]
        {
           "VID_138A&PID_0015",
            "VID_138A&PID_0017"
        };
        #endregion

        #region AUTHENTEC_SENSORS_PID_ARRAY
        private readonly string[] AUTHENTEC_SENSORS_PID_ARRAY = new string[]
        {
          "VID_0483&PID_2015", //AES2500, USB Fingerprint Sensor  
          "VID_147E&PID_3000", //AES2550  
          "VID_147E&PID_3001", //AES2550  
          "VID_147E&PID_2016", //AES2510, USB Fingerprint Sensor  
          "VID_147E&PID_1000", //AES1610, Integrated Fingerprint Sensor  
          "VID_147E&PID_1001", //AES1610, Integrated Fingerprint Sensor  
          "VID_147E&PID_1002", //AES1610, Integrated Fingerprint Sensor  
          "VID_147E&PID_5002", //AES3500, Integrated Fingerprint Sensor  
          "VID_0483&PID_2016", //AES3500, Integrated Fingerprint Sensor  
          "VID_147E&PID_2020", //AES2501, USB Fingerprint Sensor  
        };
        #endregion

        public string[] GetSubKeyNames()
        {
            // USB enumeration key names have the form VID_xxxx&PID_xxxx, matching the arrays
            // whatever their case, as registry names do; a name with an interface suffix will not match.
            RegistryKey rk = Registry.LocalMachine.OpenSubKey(@"SYSTEM\CurrentControlSet\Enum\USB");

            return rk.GetSubKeyNames();
        }

        public FingerPrintSensorEnum GetSensor()
        {
            FingerPrintSensorEnum type = FingerPrintSensorEnum.No_Sensor;
            string[] subKeyNames = this.GetSubKeyNames();
            // Validity is checked first, so Validity wins if both sensor kinds are present.
            if (VALIDITY_SENSOR_PID_ARRAY.Intersect(subKeyNames.ToList(), StringComparer.OrdinalIgnoreCase).Any())
            {
                type = FingerPrintSensorEnum.Validity;
            }
            else if (AUTHENTEC_SENSORS_PID_ARRAY.Intersect(subKeyNames.ToList(), StringComparer.OrdinalIgnoreCase).Any())
            {
                type = FingerPrintSensorEnum.Authentec;
            }
            return type;
        }

        public FingerprintInfo GetFingerPrintSoftwarePathForThinkValidity()
        {
            string path = null;
            RegistryKey rk = Registry.LocalMachine.OpenSubKey(@"SOFTWARE\Microsoft\Windows\CurrentVersion\App Paths\ctlcntrv.exe");
            // The unnamed (default) App Paths value holds the full exe path; a missing key throws.
            path = rk.GetValue("").ToString();
            return new FingerprintInfo { PathSoftware = path };
        }

        public FingerprintInfo GetFingerPrintForThinkAuthentec()
        {
            FingerprintInfo fp = new FingerprintInfo();
            RegistryKey rk = Registry.LocalMachine.OpenSubKey(@"SOFTWARE\Microsoft\Windows\CurrentVersion\App Paths\ctlcntrv.exe");
            fp.PathSoftware = rk.GetValue("").ToString();
            return fp;
        }

        public FingerprintInfo GetFingerPrintForEdgeValidity()
        {
            string path = null;
            // This upgrade-code key marks the installed product; only then is the WinBio FMA
            // command line read.
            RegistryKey rk = Registry.ClassesRoot.OpenSubKey(@"Installer\UpgradeCodes\FEDBEFFCA41EA5E449602A7CEF3FF9B2");
            if (rk != null)
            {
                RegistryKey rkWinBiomectric = Registry.LocalMachine.OpenSubKey(@"SOFTWARE\Microsoft\Windows\CurrentVersion\Control Panel\WinBio\FMA");
                path = rkWinBiomectric.GetValue("CommandLine").ToString();
            }

            return new FingerprintInfo { PathSoftware = path };
        }

        public FingerprintInfo GetFingerPrintSoftwarePathForEdgeAuthentec()
        {
            string path = null;
            string appname = null;
            RegistryKey rk = Registry.LocalMachine.OpenSubKey(@"SOFTWARE\Authentec\TrueSuite");
            appname = rk?.GetValue("Appname")?.ToString();
            path = rk?.GetValue("TBA_HOME")?.ToString();
            // Null when the key is missing or either value is missing or empty, so callers do not
            // receive a partial path.
            return new FingerprintInfo { PathSoftware = (String.IsNullOrEmpty(appname) || String.IsNullOrEmpty(path) ? null : Path.Combine(path, appname)) };
        }
    }
}
