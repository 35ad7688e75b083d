/*
 * Collects machine identity, OS, culture, display and font settings, an error text, and lists of
 * Alert and CPUInfo objects in one object. Every property is expression-bodied and only passes its
 * value to or from a private field. A fresh instance holds null strings and lists, 0 for fontSize
 * and 0f for DPI.
 */
using System.Collections.Generic;

namespace Entity
{
    public class InitialValuesInfo
    {
        private string _SerialNumber;
        public string SerialNumber { get => _SerialNumber; set => _SerialNumber = value; }

        private string _SMBIOSBIOSVersion;
        public string SMBIOSBIOSVersion { get => _SMBIOSBIOSVersion; set => _SMBIOSBIOSVersion = value; }

        private string _ChassisTypes;
        public string ChassisTypes { get => _ChassisTypes; set => _ChassisTypes = value; }

        private string _MachineType;
        public string MachineType { get => _MachineType; set => _MachineType = value; }

        private string _MachineTypeExtension;
        public string MachineTypeExtension { get => _MachineTypeExtension; set => _MachineTypeExtension = value; }

        private string _Manufacturer;
        public string Manufacturer { get => _Manufacturer; set => _Manufacturer = value; }

        private string _Product;
        public string Product { get => _Product; set => _Product = value; }

        private string _OS;
        public string OS { get => _OS; set => _OS = value; }

        private string _SystemDirectory;
        public string SystemDirectory { get => _SystemDirectory; set => _SystemDirectory = value; }

        private string _InstalledUICulture;
        public string InstalledUICulture { get => _InstalledUICulture; set => _InstalledUICulture = value; }
        private string _CurrentUICulture;
        public string CurrentUICulture { get => _CurrentUICulture; set => _CurrentUICulture = value; }

        /// <summary>
        /// HighContrast and HaveFingerPrinter are stored as text rather than bool. Comparisons
        /// against them therefore depend on the exact spelling and casing the writer used.
        /// </summary>
        private string _HighContrast;
        public string HighContrast { get => _HighContrast; set => _HighContrast = value; }

        private string _HaveFingerPrinter;
        public string HaveFingerPrinter { get => _HaveFingerPrinter; set => _HaveFingerPrinter = value; }

        /// <summary>
        /// This defaults to 0.0, which a reader cannot tell apart from a stored zero.
        /// </summary>
        private double _fontSize;
        public double fontSize { get => _fontSize; set => _fontSize = value; }

        private string _fontFamily;
        public string fontFamily { get => _fontFamily; set => _fontFamily = value; }

        /// <summary>
        /// Nothing here sets this value, and the other properties stay usable whatever it holds.
        /// </summary>
        private string _ERRO;
        public string ERRO { get => _ERRO; set => _ERRO = value; }

        /// <summary>
        /// This is null until a list is assigned, so calling Add on a fresh instance throws
        /// NullReferenceException. The getter returns the stored list itself, so changes made
        /// through it show in this object.
        /// </summary>
        private List<Alert> _ListAlertsXML;
        public List<Alert> ListAlertsXML { get => _ListAlertsXML; set => _ListAlertsXML = value; }

        private List<CPUInfo> _LstCPUS;
        public List<CPUInfo> LstCPUS { get => _LstCPUS; set => _LstCPUS = value; }

        /// <summary>
        /// This defaults to 0f. Float division by it before it is set yields infinity or NaN rather
        /// than throwing.
        /// </summary>
        private float _DPI;
        public float DPI { get => _DPI; set => _DPI = value; }
    }
}
