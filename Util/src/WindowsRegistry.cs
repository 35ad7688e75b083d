using System;
using Microsoft.Win32;

namespace WindowsRegistry
{
    /// <summary>
    /// Opens keys under HKEY_LOCAL_MACHINE; null when the key is absent.
    /// </summary>
    public static class RegistryClass
    {
        public static RegistryKey GetRegistry(string subKey)
        {
            return Registry.LocalMachine.OpenSubKey(subKey);
        }
    }

    /// <summary>
    /// Reads values through the 64-bit or the 32-bit registry view; "" when the value is absent.
    /// </summary>
    public static class RegistryClass64
    {
        public static UIntPtr HKEY_LOCAL_MACHINE = new UIntPtr(0x80000002u);

        public static string GetRegKey64(UIntPtr hive, string subKey, string valueName)
        {
            return GetRegKey(hive, RegistryView.Registry64, subKey, valueName);
        }

        public static string GetRegKey32(UIntPtr hive, string subKey, string valueName)
        {
            return GetRegKey(hive, RegistryView.Registry32, subKey, valueName);
        }

        private static string GetRegKey(UIntPtr hive, RegistryView view, string subKey, string valueName)
        {
            RegistryHive registryHive = hive == HKEY_LOCAL_MACHINE ? RegistryHive.LocalMachine : RegistryHive.CurrentUser;
            using (RegistryKey baseKey = RegistryKey.OpenBaseKey(registryHive, view))
            using (RegistryKey key = baseKey.OpenSubKey(subKey))
            {
                object value = key == null ? null : key.GetValue(valueName);
                return value == null ? "" : value.ToString();
            }
        }
    }
}
