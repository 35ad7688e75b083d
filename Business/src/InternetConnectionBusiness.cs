/*
 * Supplies network-connection information through a data object held in bk, which the default
 * constructor sets to InternetConnectionData and the other constructor takes as an argument.
 * GetInformation returns the connections that object reports. When it reports none, the list holds
 * a single placeholder entry marked Disconnected that still carries the live internet check and
 * the access-connection path, so callers always get at least one element.
 */
using System.Collections.Generic;
using System.Management;
using Entity;
using Business.DataAccess;
using Business.DataAccess.Interfaces;
using Microsoft.Win32;

namespace Business {
    public class InternetConnectionBusiness : Business<List<Entity.InternetConnection>, IInternetConnectionData> {
        /// <summary>
        /// The verbatim literal keeps each backslash as written, giving a registry subkey path.
        /// </summary>
        public static string KeyWindowsRegistry = @"SOFTWARE\Microsoft\Windows\CurrentVersion\App Paths\Access Connections.exe";

        public InternetConnectionBusiness() : base() {
            this.bk = new InternetConnectionData();
        }

        /// <summary>
        /// Hands the given data object to the base constructor, so a different
        /// IInternetConnectionData can be supplied.
        /// </summary>
        public InternetConnectionBusiness(IInternetConnectionData data) : base(data) {

        }

        public override List<Entity.InternetConnection> GetInformation()
        {
            List<Entity.InternetConnection> retorno = bk.GetInternetConnections();
            // A null result is handled the same as an empty one.
            if (retorno == null)
                retorno = new List<InternetConnection>();

            if (retorno.Count == 0) 
            {
                InternetConnection information = new InternetConnection();
                information.DeviceName = string.Empty;
                information.AdapterType = string.Empty;
                information.MacAddress = string.Empty;
                information.ConnectionID = string.Empty;

                // Enum ToString gives the member name, so Status holds "Disconnected".
                information.Status = InternetConnectionBusiness.NetConnectionStatus.Disconnected.ToString();//Desconectado
                information.IsConnectedToInternet = bk.IsConnectedToInternet().ToString();
                information.TypeAccess = string.Empty;
                information.IP = string.Empty;
                information.Mask = string.Empty;
                information.DefaultGateway = string.Empty;
                information.DNSDomain = string.Empty;
                information.NetworkType = string.Empty;
                information.WirelessSecurity = string.Empty;
                information.WirelessName = string.Empty;
                information.AccessConnectionPath = bk.GetAccessConnectionPath();
                information.Speed = string.Empty;
                information.DHCPServer = string.Empty;
                information.DHCPEnabled = string.Empty;
                information.DriverProvider = string.Empty;
                information.DriverVersion = string.Empty;
                retorno.Add(information);
            }
            
            return retorno;
        }

        /// <summary>
        /// Checks If internet connectivity is available
        /// </summary>
        /// <returns>List with the connectivity state</returns>
        public List<Dictionary<string, string>> IsConnectedToInternet() {
            // Wraps the boolean as "True" or "False" in one dictionary followed by a closing "DIV"
            // entry, giving a one-element list.
            List<Dictionary<string, string>> results = new List<Dictionary<string, string>>();
            Dictionary<string, string> innerResult = new Dictionary<string, string>();
            bool isConnected = this.bk.IsConnectedToInternet();
            innerResult.Add("IsConnectedToInternet", isConnected.ToString());
            innerResult.Add("DIV", "DIV");
            results.Add(innerResult);
            return results;
        }

        /// <summary>
        /// Members are numbered 0 to 12 in declaration order, with Disconnected as 0.
        /// </summary>
        public enum NetConnectionStatus {
            Disconnected = 0,
            Connecting,
            Connected,
            Disconnecting,
            HardwareNotPresent,
            HardwareDisabled,
            HardwareMalfunction,
            MediaDisconnected,
            Authenticating,
            AuthenticationSucceeded,
            AuthenticationFailed,
            InvalidAddress,
            CredentialsRequired
        }
    }
}
