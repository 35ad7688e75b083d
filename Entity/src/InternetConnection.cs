namespace Entity
{
    public class InternetConnection
    {
        private string _DeviceName;

        public string DeviceName
        {
            get { return _DeviceName; }
            set { _DeviceName = value; }
        }

        private string _AdapterType;

        public string AdapterType
        {
            get { return _AdapterType; }
            set { _AdapterType = value; }
        }

        private string _MacAddress;

        public string MacAddress
        {
            get { return _MacAddress; }
            set { _MacAddress = value; }
        }

        private string _ConnectionID;

        public string ConnectionID
        {
            get { return _ConnectionID; }
            set { _ConnectionID = value; }
        }

        private string _Status;

        public string Status
        {
            get { return _Status; }
            set { _Status = value; }
        }

        /// <summary>
        /// This is a string rather than a bool. String == is ordinal and case-sensitive, so a check
        /// against "True" would not match "true".
        /// </summary>
        private string _IsConnectedToInternet;

        public string IsConnectedToInternet
        {
            get { return _IsConnectedToInternet; }
            set { _IsConnectedToInternet = value; }
        }

        private string _TypeAccess;

        public string TypeAccess
        {
            get { return _TypeAccess; }
            set { _TypeAccess = value; }
        }

        /// <summary>
        /// This holds one string that nothing here splits or checks, so any text, in any address
        /// format, is stored as given.
        /// </summary>
        private string _IP;

        public string IP
        {
            get { return _IP; }
            set { _IP = value; }
        }

        private string _Mask;

        public string Mask
        {
            get { return _Mask; }
            set { _Mask = value; }
        }

        private string _DefaultGateway;

        public string DefaultGateway
        {
            get { return _DefaultGateway; }
            set { _DefaultGateway = value; }
        }

        private string _DNSDomain;

        public string DNSDomain
        {
            get { return _DNSDomain; }
            set { _DNSDomain = value; }
        }

        private string _NetworkType;

        public string NetworkType
        {
            get { return _NetworkType; }
            set { _NetworkType = value; }
        }

        private string _WirelessSecurity;

        public string WirelessSecurity
        {
            get { return _WirelessSecurity; }
            set { _WirelessSecurity = value; }
        }

        /// <summary>
        /// Nothing here clears the wireless fields when NetworkType or AdapterType changes, so they
        /// can remain set after the object is given a wired value.
        /// </summary>
        private string _WirelessName;

        public string WirelessName
        {
            get { return _WirelessName; }
            set { _WirelessName = value; }
        }

        private string _AccessConnectionPath;

        public string AccessConnectionPath
        {
            get { return _AccessConnectionPath; }
            set { _AccessConnectionPath = value; }
        }

        /// <summary>
        /// Speed is text, so sorting adapters by it compares characters. Under ordinal comparison,
        /// "100" orders before "20".
        /// </summary>
        private string _Speed;

        public string Speed
        {
            get { return _Speed; }
            set { _Speed = value; }
        }

        private string _DHCPServer;

        public string DHCPServer
        {
            get { return _DHCPServer; }
            set { _DHCPServer = value; }
        }

        /// <summary>
        /// Like IsConnectedToInternet, this is a textual flag. DHCPServer has no tie to it, so a
        /// server value may be set while this flag reads false.
        /// </summary>
        private string _DHCPEnabled;

        public string DHCPEnabled
        {
            get { return _DHCPEnabled; }
            set { _DHCPEnabled = value; }
        }

        private string _DriverProvider;

        public string DriverProvider
        {
            get { return _DriverProvider; }
            set { _DriverProvider = value; }
        }

        private string _DriverVersion;

        public string DriverVersion
        {
            get { return _DriverVersion; }
            set { _DriverVersion = value; }
        }
    }
}
