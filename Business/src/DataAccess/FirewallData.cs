/*
 * Reports whether the Windows Firewall is on by reading the EnableFirewall registry value of two
 * firewall-policy profiles.
 */
using System;
using NetFwTypeLib;
using Entity;
using Business.DataAccess.Interfaces;
using Microsoft.Win32;

namespace Business.DataAccess
{
    public class FirewallData : Data, IFirewallData
    {
        public bool FireWallEnabled()
        {
            // Both StandardProfile and PublicProfile must be "1" for the result to be true.
            bool standardProfile = GetRegistry(@"SYSTEM\CurrentControlSet\services\SharedAccess\Parameters\FirewallPolicy\StandardProfile", "EnableFirewall") == "1";
            bool publicProfile = GetRegistry(@"SYSTEM\CurrentControlSet\services\SharedAccess\Parameters\FirewallPolicy\PublicProfile", "EnableFirewall") == "1";
            return publicProfile && standardProfile;
        }

        /// <summary>
        /// Creates a COM object from the given CLSID; the as cast yields null when that object does
        /// not implement INetFwMgr.
        /// </summary>
        private INetFwMgr GetFirewallManager(string CLSID)
        {
            Type objectType = Type.GetTypeFromCLSID(new Guid(CLSID));
            return Activator.CreateInstance(objectType) as INetFwMgr;
        }

        private string GetRegistry(string path, string key)
        {
            RegistryKey ret = Registry.LocalMachine.OpenSubKey(path, false);
            // Opens the key read-only and compares the value as text, so a DWORD 1 becomes "1". A
            // missing key or value throws instead of returning a default.
            return ret.GetValue(key).ToString();
        }
    }
}
