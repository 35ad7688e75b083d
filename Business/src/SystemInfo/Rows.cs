namespace Business.SystemInfo
{
    using System;
    using System.Collections.Generic;
    using System.Linq;
    using Microsoft.Win32;
    using Util;

    /// <summary>
    /// The rows of the system information sections: one dictionary per item holding the named
    /// fields as strings (an absent value reads ""), closed by the DIV entry.
    /// </summary>
    internal static class Rows
    {
        public static List<Dictionary<string, string>> Of<T>(IEnumerable<T> items, Func<T, string, object> read, params string[] fields)
        {
            return items.Select(item =>
            {
                Dictionary<string, string> row = fields.ToDictionary(field => field, field => Util.GetValue(read(item, field)));
                row["DIV"] = "DIV";
                return row;
            }).ToList();
        }

        /// <summary>
        /// Every instance of a root\CIMV2 class, each field under its WMI property name.
        /// </summary>
        public static List<Dictionary<string, string>> Wmi(string wmiClass, params string[] fields)
        {
            return Of(ConfHistory.Wmi(@"root\CIMV2", "SELECT " + string.Join(", ", fields) + " FROM " + wmiClass), (mo, field) => mo[field], fields);
        }

        /// <summary>
        /// Every member of each item, as Util.ConvertToListDictionary gives them, closed by DIV.
        /// </summary>
        public static List<Dictionary<string, string>> Table<T>(IEnumerable<T> items)
        {
            List<Dictionary<string, string>> table = Util.ConvertToListDictionary(items);
            table.ForEach(row => row["DIV"] = "DIV");
            return table;
        }

        /// <summary>
        /// The entities a Business class computed, each field under its property name.
        /// </summary>
        public static List<Dictionary<string, string>> Entities<T>(IEnumerable<T> items, params string[] fields)
        {
            return Of(items, (item, field) => typeof(T).GetProperty(field).GetValue(item, null), fields);
        }

        /// <summary>
        /// The subkeys of a key under HKEY_LOCAL_MACHINE; none when the key is absent.
        /// </summary>
        public static IEnumerable<RegistryKey> SubKeys(string path)
        {
            RegistryKey key = Registry.LocalMachine.OpenSubKey(path);
            return key == null ? Enumerable.Empty<RegistryKey>() : key.GetSubKeyNames().Select(key.OpenSubKey);
        }
    }
}
