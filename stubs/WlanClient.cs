// Stands in for the managed wlanapi.dll wrapper (WlanClient). Data in $STUBS_DATA (env STUBS_DATA, default <ApplicationData>/stubs)/wlan.xml: <wlan><interface guid="…" profileName="…" securityEnabled="true"/></wlan>; an interface without profileName is not connected; no file → no interfaces.
using System;
using System.ComponentModel;
using System.IO;
using System.Linq;
using System.Xml.Linq;

namespace Business.DataAccess
{
    public class WlanClient
    {
        public struct WlanSecurityAttributes
        {
            public bool securityEnabled;
        }

        public struct WlanConnectionAttributes
        {
            public string profileName;
            public WlanSecurityAttributes wlanSecurityAttributes;
        }

        public class WlanInterface
        {
            readonly XElement data;

            internal WlanInterface(XElement data) { this.data = data; }

            public Guid InterfaceGuid { get { return new Guid((string)data.Attribute("guid")); } }

            /// <summary>The connected network; like wlanapi, throws when the interface is not connected.</summary>
            public WlanConnectionAttributes CurrentConnection
            {
                get
                {
                    string profile = (string)data.Attribute("profileName");
                    if (profile == null)
                        throw new Win32Exception(5023); // ERROR_INVALID_STATE
                    var c = new WlanConnectionAttributes { profileName = profile };
                    c.wlanSecurityAttributes.securityEnabled =
                        string.Equals((string)data.Attribute("securityEnabled"), "true", StringComparison.OrdinalIgnoreCase);
                    return c;
                }
            }
        }

        public WlanInterface[] Interfaces
        {
            get
            {
                string file = StubsData.PathOf("wlan.xml");
                if (!File.Exists(file)) return new WlanInterface[0];
                return XDocument.Load(file).Root.Elements("interface").Select(e => new WlanInterface(e)).ToArray();
            }
        }
    }
}
