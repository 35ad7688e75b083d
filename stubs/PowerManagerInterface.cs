// Stands in for the vendor's power-manager battery API (PowerManagerInterface). Data in $STUBS_DATA (env STUBS_DATA, default <ApplicationData>/stubs)/battery.xml: <batteries installPath="…"><battery index="1" health="Green" barcode="…" name="…" percent="80" designCapacity="50000" fullChargeCapacity="42000" manufactureDate="2020-01-31" firstUsedDate="2020-03-01" genuine="true"/></batteries>.
using System;
using System.Globalization;
using System.IO;
using System.Linq;
using System.Xml.Linq;

namespace PowerManagerInterface
{
    public enum BatteryReadReturnCodeEnum
    {
        POWER_MANAGER_FUNCTION_SUCCESSFUL = 0,
        POWER_MANAGER_INVALID_BATTERY_TYPE = 1
    }

    /// <summary>One battery slot: LoadBatteryInfo picks the slot (1 main, 2 second), the getters read it.</summary>
    public class SmartBattery
    {
        XElement battery;

        /// <summary>The power manager's install folder; empty when not given.</summary>
        public string GetPwrMgrInstallPath()
        {
            XElement root = Load();
            return root == null ? string.Empty : ((string)root.Attribute("installPath") ?? string.Empty);
        }

        /// <summary>Success when the data has a battery with this index, otherwise the invalid-battery code.</summary>
        public int LoadBatteryInfo(uint batteryId)
        {
            XElement root = Load();
            battery = root == null ? null : root.Elements("battery")
                .FirstOrDefault(b => (string)b.Attribute("index") == batteryId.ToString(CultureInfo.InvariantCulture));
            return (int)(battery == null ? BatteryReadReturnCodeEnum.POWER_MANAGER_INVALID_BATTERY_TYPE
                                         : BatteryReadReturnCodeEnum.POWER_MANAGER_FUNCTION_SUCCESSFUL);
        }

        public string GetHealth() { return Text("health"); }
        public string GetBarCode() { return Text("barcode"); }
        public string GetName() { return Text("name"); }
        public uint GetRemainingPercent() { return Number("percent"); }
        public uint GetDesignCapacity() { return Number("designCapacity"); }
        public uint GetFullChargeCapacity() { return Number("fullChargeCapacity"); }
        public DateTime GetManufactureDate() { return Date("manufactureDate"); }
        public DateTime GetFirstUsedDate() { return Date("firstUsedDate"); }
        public bool IsEvritraBattery() { return string.Equals(Text("genuine"), "true", StringComparison.OrdinalIgnoreCase); }

        string Text(string name)
        {
            XAttribute a = battery == null ? null : battery.Attribute(name);
            return a == null ? string.Empty : a.Value;
        }

        uint Number(string name)
        {
            uint n;
            return uint.TryParse(Text(name), NumberStyles.Integer, CultureInfo.InvariantCulture, out n) ? n : 0;
        }

        DateTime Date(string name)
        {
            DateTime d;
            return DateTime.TryParse(Text(name), CultureInfo.InvariantCulture, DateTimeStyles.None, out d) ? d : DateTime.MinValue;
        }

        static XElement Load()
        {
            string file = StubsData.PathOf("battery.xml");
            return File.Exists(file) ? XDocument.Load(file).Root : null;
        }
    }
}
