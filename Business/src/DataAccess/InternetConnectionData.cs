/*
 * Builds one record per active network adapter by combining data from several WMI classes, the
 * WinINet connection check, a wireless client lookup and the registry. Adapters come from
 * QueryNetworkAdapters; for each one, GetInternetConnections matches the IP configuration by MAC
 * address, tells wireless from wired by comparing the adapter GUID with the wireless interfaces,
 * and reads the first signed driver found by PnP device ID. Lookups that fail inside the
 * per-adapter loop are swallowed, so a bad adapter leaves fields unset or empty rather than
 * aborting the list.
 */
using Entity;
using System;
using System.Collections.Generic;
using System.Linq;
using WindowsRegistry;
using System.Management;
using System.IO;
using System.Net;
using Business.DataAccess.Interfaces;
using Microsoft.Win32;
using System.Runtime.InteropServices;  
namespace Business.DataAccess
{
    using Util;

    class InternetConnectionData : Data ,IInternetConnectionData
    {
        /// <summary>
        /// Registry subkey under App Paths, handed to RegistryClass.GetRegistry to find the install
        /// folder of the executable named at the end.
        /// </summary>
        static string KeyWindowsRegistry = @"SOFTWARE\Microsoft\Windows\CurrentVersion\App Paths\Access Connections.exe";
        /// <summary>
        /// Numeric codes of the WMI Win32_NetworkAdapter NetConnectionStatus property, used only to
        /// turn the raw number into a readable name.
        /// </summary>
        enum NetConnectionStatus
        {
            Disconnected = 0,
            Connecting = 1,
            Connected = 2,
            Disconnecting = 3,
            HardwareNotPresent = 4,
            HardwareDisabled = 5,
            HardwareMalfunction = 6,
            MediaDisconnected = 7,
            Authenticating = 8,
            AuthenticationSucceeded = 9,
            AuthenticationFailed = 10,
            InvalidAddress = 11,
            CredentialsRequired = 12,
        }
        /// <summary>
        /// Gets the enabled network adapters with their connection details
        /// </summary>
        /// <returns></returns>
        public List<InternetConnection> GetInternetConnections()
        {
            List<InternetConnection> lstInternetConnection = new List<InternetConnection>();
            ManagementObjectCollection adapters = QueryNetworkAdapters();
            ManagementObjectCollection networkAdapterConfigurations = null;
            ManagementObjectCollection signedDrivers = null;
            bool isConnectedToInternet = false;
            InternetConnection objInternetConnection;
            ManagementObject mo;
            bool ipEnabled ;
            string mAddress;
            string[] lstIP, lstSubnet, lstGateway;
            string guidDevice, pnpDevice;

            foreach (ManagementObject queryObj in adapters)
            {
                objInternetConnection = new InternetConnection();
                objInternetConnection.DeviceName = Util.GetValue(queryObj["Description"]);
                objInternetConnection.AdapterType = Util.GetValue(queryObj["AdapterType"]);
                objInternetConnection.MacAddress = Util.GetValue(queryObj["MACAddress"]);
                objInternetConnection.ConnectionID = Util.GetValue(queryObj["NetConnectionID"]);
                // Convert.ToInt32 turns a missing value into 0, so it reads "Disconnected"; a code
                // of 2 gives "Connected", and a code outside the enum prints as its digits, such
                // as "13".
                objInternetConnection.Status = ((NetConnectionStatus)(Convert.ToInt32(queryObj["NetConnectionStatus"]))).ToString();
                objInternetConnection.Speed = Util.GetValue(queryObj["Speed"]);
                // The WinINet call takes no adapter, so every adapter in the list gets the same
                // machine-wide answer.
                isConnectedToInternet = IsConnectedToInternet();
                objInternetConnection.IsConnectedToInternet = isConnectedToInternet.ToString();

                if (isConnectedToInternet)
                    objInternetConnection.TypeAccess = "Internet";
                else
                    objInternetConnection.TypeAccess = "Local";

                // All configurations are fetched again for each adapter and paired with it only by
                // MAC address, because this query is not filtered.
                networkAdapterConfigurations = QueryNetworkAdapterConfiguration();
                foreach(var configuration in networkAdapterConfigurations){
                     mo = (ManagementObject)configuration;
                    try
                    {
                        ipEnabled = (bool)mo["ipEnabled"];

                        mAddress = mo["MACAddress"].ToString();
                        if (ipEnabled && mAddress.Equals(objInternetConnection.MacAddress))
                        {
                            // Each array's first entry is taken, and a missing gateway is left empty;
                            // any other failure here, including a null IP array or a missing
                            // ipEnabled value, is swallowed by the catch below and this
                            // configuration is skipped.
                            lstIP = ((string[])mo["IPAddress"]);
                            lstSubnet = ((string[])mo["IPSubnet"]);
                            lstGateway = ((string[])mo["DefaultIPGateway"]);

                            objInternetConnection.IP = lstIP[0];
                            objInternetConnection.Mask = lstSubnet[0];
                            objInternetConnection.DefaultGateway = lstGateway == null ? string.Empty : lstGateway[0];
                            objInternetConnection.DNSDomain = Util.GetValue(mo["DNSDomain"]);
                            objInternetConnection.DHCPServer = Util.GetValue(mo["DHCPServer"]);
                            objInternetConnection.DHCPEnabled = Util.GetValue(mo["DHCPEnabled"]);
                            // Stop at the first IP-enabled configuration with a matching MAC, so
                            // later matches never overwrite it.
                            break;
                        }
                    }
                    catch (Exception) { }
                }
                //Detect Wireless
                guidDevice = Util.GetValue(queryObj["GUID"]).Replace("{", "").Replace("}", "");
                pnpDevice = Util.GetValue(queryObj["PNPDeviceID"]);
                // Defaults apply when no wireless interface matches or the wireless lookup throws.
                objInternetConnection.NetworkType = "WIRED";
                objInternetConnection.WirelessSecurity = string.Empty;
                objInternetConnection.WirelessName = string.Empty;
                try
                {
                    var client = new WlanClient();

                    if (client.Interfaces.Length > 0)
                    {
                        var deviceWireless = client.Interfaces.FirstOrDefault(i => i.InterfaceGuid.ToString().ToUpper() == guidDevice.ToUpper());
                        if (deviceWireless != null)
                        {
                            // Set before the connection is read, so if reading CurrentConnection
                            // throws, the adapter stays WIRELESS with empty security and name.
                            objInternetConnection.NetworkType = "WIRELESS";
                            if (deviceWireless.CurrentConnection.wlanSecurityAttributes.securityEnabled)
                                objInternetConnection.WirelessSecurity = "True";
                            else
                                objInternetConnection.WirelessSecurity = "False";
                            objInternetConnection.WirelessName = deviceWireless.CurrentConnection.profileName;
                        }
                    }
                }
                catch { }
                // The collection is enumerated inside the try, so errors raised while walking it
                // clear both driver fields.
                signedDrivers = QuerySignedDrivers(pnpDevice);
                try
                {
                    foreach (ManagementObject driver in signedDrivers)
                    {
                        mo = driver;
                        objInternetConnection.DriverProvider = Util.GetValue(mo["DriverProviderName"]);
                        objInternetConnection.DriverVersion = Util.GetValue(mo["DriverVersion"]);
                        // Only the first driver returned for the device ID is used.
                        break;
                    }
                }
                catch { 
                    objInternetConnection.DriverProvider = string.Empty;
                    objInternetConnection.DriverVersion = string.Empty;
                }
                //Location Access Connection
                objInternetConnection.AccessConnectionPath = GetAccessConnectionPath();


                lstInternetConnection.Add(objInternetConnection);
            }

            return lstInternetConnection;
        }
        public string GetAccessConnectionPath()
        {

            // Returns an empty string when the key is absent, so callers get "" rather than null.
            RegistryKey regLenovoAccessConnection = RegistryClass.GetRegistry(KeyWindowsRegistry);

            var pathLenovoAccessConnection = string.Empty;
            if (regLenovoAccessConnection != null)
            {
                string fullpath = regLenovoAccessConnection.GetValue("Path").ToString();
                // Path.Combine appends the executable name, e.g. "C:\Tools" becomes "C:\Tools\"
                // followed by that file name.
                pathLenovoAccessConnection = Path.Combine(fullpath, "Access Connections.exe");
            }
            return pathLenovoAccessConnection;
        }
        [DllImport("wininet.dll")]
        private extern static bool InternetGetConnectedState(out int Description, int ReservedValue);
        public bool IsConnectedToInternet()
        {
            int connDesc;
            // The connection description flags are read but discarded; only the true or false
            // result is returned.
            return InternetGetConnectedState(out connDesc, 0);
        }



        public ManagementObjectCollection QueryNetworkAdapters()
        {
            // Keeps adapters that have a connection name and are enabled, and drops any whose
            // description contains "VPN".
            ManagementObjectSearcher query = new ManagementObjectSearcher("SELECT * FROM Win32_NetworkAdapter WHERE NetConnectionID IS NOT NULL AND NetEnabled = True AND NOT Description LIKE '%VPN%'"); ;//then you can query the WMI for all network interfaces
            return query.Get();
        }
        public ManagementObjectCollection QueryNetworkAdapterConfiguration() {
            // Returns every configuration instance with no filter; callers must pick the one they
            // need.
            ManagementClass objMC = new ManagementClass("Win32_NetworkAdapterConfiguration");
            return objMC.GetInstances();
          }
        public ManagementObjectCollection QuerySignedDrivers(string deviceId)
        {
            //Winmgmts   root\\cimv2
            string queryString = @"SELECT * FROM Win32_PnPSignedDriver WHERE DeviceId = '" + deviceId.Replace("\\", "\\\\").Replace("'", "\\'") + "'";
            // The query targets the root\CIMV2 namespace, where Win32_PnPSignedDriver lives.
            var query = new ManagementObjectSearcher(@"root\CIMV2",queryString);
            return query.Get();


        }

    }
}
