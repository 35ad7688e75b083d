/*
 * Gets the machine's warranty end dates and type, either from a cache in settings.xml or from a
 * warranty server. For the server, it sends the product and serial number as XML inside the URL
 * and parses the XML reply. GetWarrantyFromEvritraServer checks connectivity, calls DoRequest,
 * reads the reply as ISO-8859-1 and hands it to populateWarrantyProperties, which walks
 * serviceInfo, upmaList and partInfoList. HasCachedWarranty and CacheWarrantyData use the cache
 * directly through XmlDocument with en-US "MM/dd/yyyy HH:mm" text. GetWarrantyFromCache and
 * SaveOnSettings go through SettingsBusiness and the Util date helpers.
 */
using System;
using System.Linq;
using System.Text;
using System.Net;
using Entity;
using System.IO;
using System.Xml;
using System.Globalization;
using System.Net.Security;
using System.Security.Cryptography.X509Certificates;

namespace Business.DataAccess
{
    using Util;

    /// <summary>
    /// The warranty cache lives in settings.xml under the keys WarrantyWED, WarrantySDFDesc and
    /// WarrantyWEDLastServerAcessDate.
    /// </summary>
    public class WarrantyData : Data, Interfaces.IWarrantyData
    {
        private string settingsFilePath = Util.GetAppDataFolder() + @"\LORRILIA\Local Store\settings.xml";

        private static string DEFAULT_ENCODING = "ISO-8859-1";
        /// <summary>
        /// The {0} placeholder receives the request XML in DoRequest through String.Format. The
        /// HTTPS form is the default server that GetServerAdress returns.
        /// </summary>
        private static string IBASEQUERY = "warranty.example/ibapp/POIRequest.jsp?xml={0}";
        private static string WEB_SERVICE_HTTPS = "HTTPS://" + IBASEQUERY;
        private static string WEB_SERVICE_HTTP = "HTTP://" + IBASEQUERY;

        #region Implementation of IWarrantyData

        public bool HasCachedWarranty()
        {
            bool hasCachedWarranty = false;
            XmlDocument xmlDocument = new XmlDocument();
            xmlDocument.Load(settingsFilePath);

            string strWED = xmlDocument["config"]["WarrantyWED"].InnerText;
            string sdfDesc = xmlDocument["config"]["WarrantySDFDesc"].InnerText;
            try
            {
                DateTime objDate;
                // The cache counts only when WarrantyWED parses as an en-US date and
                // WarrantySDFDesc is not empty. WarrantyWEDLastServerAcessDate is not checked
                // here.
                if (!String.IsNullOrEmpty(strWED) &&
                    DateTime.TryParse(strWED,
                    new CultureInfo("en-US"),
                    DateTimeStyles.None, out objDate) &&
                    !String.IsNullOrEmpty(sdfDesc))
                {

                    hasCachedWarranty = true;
                 }
            }
            catch { }
            return hasCachedWarranty;
        }

        public WarrantyInfo GetWarrantyFromCache()
        {
            WarrantyInfo warrantyInfo = new WarrantyInfo();
            try
            {
                SettingsBusiness busySettings = new SettingsBusiness();
                string strWED = busySettings.GetSettingsValue("WarrantyWED");
                string strLastServerAcessDate = busySettings.GetSettingsValue("WarrantyWEDLastServerAcessDate");
                string sdfDesc = busySettings.GetSettingsValue("WarrantySDFDesc");

                // Both the end date and the last access date must be present. WarrantySDFDesc is
                // copied as is, even when empty.
                if (!String.IsNullOrEmpty(strWED) &&
                    !String.IsNullOrEmpty(strLastServerAcessDate))
                {
                    DateTime? objDate = Util.ConvertToDateDefaultCulture(strWED);
                    // When the date text does not convert, no field is set and hasValidInfo keeps
                    // the WarrantyInfo default.
                    if (objDate != null)
                    {
                        warrantyInfo.type = sdfDesc;
                        warrantyInfo.wed = Util.ConvertToDateDefaultCulture(strWED);
                        warrantyInfo.cached = true;
                        warrantyInfo.hasValidInfo = true;                        
                        warrantyInfo.lastCheck = Util.ConvertToDateDefaultCulture(strLastServerAcessDate);
                    }
                }
                else
                    warrantyInfo.hasValidInfo = false;
            }
            catch (Exception)
            {
                warrantyInfo.hasValidInfo = false;
            }
            return warrantyInfo;
        }

        public void CacheWarrantyData(WarrantyInfo warranty)
        {
            XmlDocument xmlDocument = new XmlDocument();
            xmlDocument.Load(settingsFilePath);           
			// Convert.ToDateTime takes the nullable wed as an object. The value is stored as en-US
			// "MM/dd/yyyy HH:mm", the form that HasCachedWarranty parses back.
			xmlDocument["config"]["WarrantyWED"].InnerText = Convert.ToDateTime(warranty.wed, new CultureInfo("en-US")).ToString("MM/dd/yyyy HH:mm", new CultureInfo("en-US"));
            xmlDocument["config"]["WarrantySDFDesc"].InnerText = warranty.type;
            // The last access time is the local time of this write, not a time taken from the
            // server reply.
            xmlDocument["config"]["WarrantyWEDLastServerAcessDate"].InnerText = DateTime.Now.ToString("MM/dd/yyyy HH:mm",new CultureInfo("en-US"));            
            xmlDocument.Save(settingsFilePath);
        }

        /// <summary>
        /// The warranty server from settings.xml (WarrantyServerAdress, with {0} for the request XML);
        /// the HTTPS address above when the setting is empty or missing.
        /// </summary>
        private static string GetServerAdress()
        {
            string url = new SettingsBusiness().GetSettingsValue("WarrantyServerAdress");
            return String.IsNullOrEmpty(url) ? WEB_SERVICE_HTTPS : url;
        }

        private WebResponse DoRequest(string URL, string Parameter)
        {
            WebResponse objReturn = null;

            try
            {
                // The callback is set on ServicePointManager, so it applies to every later HTTPS
                // request in the process, not only to this one.
                ServicePointManager.ServerCertificateValidationCallback = new RemoteCertificateValidationCallback(AcceptAllCertifications);
                WebRequest objRequest = null;

                Logger.getInstance().info("Warranty URL request: " + URL);
                objRequest = WebRequest.Create(String.Format(URL, Parameter));
                // Timeout is in milliseconds, so 30000 waits up to 30 seconds for the response.
                objRequest.Timeout = 30000;
                objReturn = objRequest.GetResponse();
            }
            catch (WebException err)
            {
                ErrorHandler.getInstance().handle(err);
                // A timeout is rethrown so the caller can report RequestTimeout. Every other
                // WebException, including HTTP error statuses raised by GetResponse, is logged and
                // turned into a null response.
                if (err.Status == WebExceptionStatus.Timeout) throw err;
                return null;
            }

            return objReturn;
        }

        public bool AcceptAllCertifications(object sender, System.Security.Cryptography.X509Certificates.X509Certificate certification, System.Security.Cryptography.X509Certificates.X509Chain chain, System.Net.Security.SslPolicyErrors sslPolicyErrors)
        {
            // Returns true only when sslPolicyErrors is None, so a certificate with any chain,
            // name or availability error is rejected.
            return sslPolicyErrors == System.Net.Security.SslPolicyErrors.None;
        }


        public WarrantyInfo GetWarrantyFromEvritraServer()
        {
            InternetConnectionData InternetConnectionData = new InternetConnectionData();
            InitialValuesBusiness busyIni = new InitialValuesBusiness();
            InitialValuesInfo info = busyIni.GetInformation();

            string MTM = info.Product;
            string SN = info.SerialNumber;
            
            // The request XML carries MTM and SN from InitialValuesBusiness, and DoRequest places
            // it into the server address.
            string XMLIN = "<wiInputForm source='ibase'><id>SERVICE_USER_ID</id><pw>SERVICE_PASSWORD</pw><language>English</language><product>" + MTM + "</product><serial>" + SN + "</serial><machine/><parts/><service/><upma/><entitle/></wiInputForm>";

            HttpStatusCode objHTTPStatus = HttpStatusCode.NoContent;
            WebResponse objWebResponse = null;
            StreamReader objStreamReader = null;

            string XML = string.Empty;
            WarrantyInfo warranty = null;
            
            try
            {
                if (InternetConnectionData.IsConnectedToInternet())
                {
                    objWebResponse = DoRequest(GetServerAdress(), XMLIN);

                    // A null response means DoRequest caught a non-timeout WebException. In that
                    // case nothing is parsed below and the method returns null.
                    if (objWebResponse == null) objHTTPStatus = HttpStatusCode.BadGateway;
                    else objHTTPStatus = ((HttpWebResponse)objWebResponse).StatusCode;
                }
                else
                {
                    warranty = new WarrantyInfo();
                    warranty.statusCode = "NotConnected";
                    return warranty;
                }

            }
            catch (WebException err)
            {
                //só não pode retornar um erro
                ErrorHandler.getInstance().handle(err);
                warranty = new WarrantyInfo();
                // A timeout rethrown by DoRequest lands here and is reported as a RequestTimeout
                // status instead of an exception.
                warranty.statusCode = "RequestTimeout";
                return warranty;
            }

            if (objWebResponse != null)
            {
                objStreamReader = new StreamReader(objWebResponse.GetResponseStream(), Encoding.GetEncoding(DEFAULT_ENCODING));
                XML = objStreamReader.ReadToEnd();

                if (objStreamReader != null) objStreamReader.Close();
                if (objWebResponse != null) objWebResponse.Close();

                // A reply that is not well-formed XML makes LoadXml throw XmlException, and this
                // method does not catch it.
                warranty = populateWarrantyProperties(XML);
                if (warranty != null)
                {
                    // statusCode holds the HttpStatusCode name, for example "OK" for status 200.
                    warranty.statusCode = objHTTPStatus.ToString();
                }
            }
            return warranty;
        }

        private WarrantyInfo populateWarrantyProperties(string response)
        {
            DateTime? laterDateFound = null;
            var bestDateFound = default(DateTime?);
            string mSdf = string.Empty;
            WarrantyInfo warranty = new WarrantyInfo();
            XmlDocument objXML = new XmlDocument();

            objXML.LoadXml(response);

            // Without wiOutputForm/warrantyInfo, the returned object has only lastCheck set.
            if (objXML["wiOutputForm"] != null && objXML["wiOutputForm"]["warrantyInfo"] != null)
            {
                bool isBattery = false;
                // serviceInfo may be missing. Its children are read in order: each "sdf" decides
                // whether the following "wed" is the battery date (its text contains "BAT") or the
                // machine date. A later wed of the same kind overwrites an earlier one.
                foreach (XmlNode node in (System.Collections.IEnumerable)objXML["wiOutputForm"]["warrantyInfo"]["serviceInfo"] ?? new XmlNode[0])
                {
                    if (node.Name == "sdf")
                    {
                        if (node.InnerText.Contains("BAT"))
                            isBattery = true;
                        else
                            isBattery = false;
                    }
                    else if (node.Name == "wed")
                    {
                        if (isBattery)
                            warranty.batteryWED = Util.ConvertToDateDefaultCulture(node.InnerText);
                        else
                            warranty.wed = Util.ConvertToDateDefaultCulture(node.InnerText);
                    }
                    else if (node.Name == "sdfDesc")
                        warranty.type = node.InnerText;
                }

                // The type is the description of the upma entry with a three-character mSDF whose
                // end date is kept below.
                if (objXML["wiOutputForm"]["warrantyInfo"]["upmaList"] != null)
                {

                    foreach (XmlNode node in objXML["wiOutputForm"]["warrantyInfo"]["upmaList"])
                    {
                        mSdf = node["mSDF"].InnerText;
                        if (mSdf != null && mSdf != "")
                        {
                            // A code of exactly three characters is treated as the machine
                            // warranty even if it contains BAT. Only codes of other lengths reach
                            // the battery branch.
                            if (mSdf.Length == 3)
                            {
                                laterDateFound = Util.ConvertToDateDefaultCulture(node["mEndDate"].InnerText);

                                // Keeps the latest end date and its type. Example: entries ending
                                // one, three and two years out leave the three-year date.
                                if (bestDateFound == null || ((laterDateFound != null) && laterDateFound.Value > bestDateFound.Value))
                                {
                                    bestDateFound = laterDateFound;
                                    warranty.type = node["mSDFDesc"].InnerText;
                                }
                            }
                            else if (mSdf.Contains("BAT"))
                            {
                                DateTime? batteryDateFound = Util.ConvertToDateDefaultCulture(node["mEndDate"].InnerText);
                                // Among battery entries the latest end date wins. It replaces a
                                // battery date taken from serviceInfo only when it is later.
                                if (warranty.batteryWED == null || (batteryDateFound != null && batteryDateFound.Value > warranty.batteryWED.Value))
                                    warranty.batteryWED = batteryDateFound;
                            }
                        }
                    }
                }

                // This fallback runs before bestDateFound is applied, so the battery date copies
                // the serviceInfo machine date, not the upma date.
                if (warranty.batteryWED == null && warranty.wed != null)
                    warranty.batteryWED = warranty.wed;

                if (bestDateFound != null)
                    warranty.wed = new DateTime?(bestDateFound.Value);


                //recuperando o barcode
                if (objXML["wiOutputForm"]["warrantyInfo"]["partInfoList"] != null)
                {
                    foreach (XmlNode node in objXML["wiOutputForm"]["warrantyInfo"]["partInfoList"])
                    {
                        // When several parts have category BA, the barcode of the last one is
                        // kept.
                        if (node["fruCat"].InnerText == "BA")
                        {
                            warranty.batteryBarCode = node["barcode"].InnerText;
                        }
                    }
                }

            }

            // Set on every parsed reply, including one without warranty data.
            warranty.lastCheck = new DateTime?(DateTime.Now);

            return warranty;
        }


        public void SaveOnSettings(WarrantyInfo warranty)
        {
            SettingsBusiness busy = new SettingsBusiness();

            busy.SetSettingsValue("BatteryBarCode", warranty.batteryBarCode);
            // Both batteryWED and wed must have values, since .Value throws
            // InvalidOperationException on a null date. Each key is written through its own
            // SetSettingsValue call.
            busy.SetSettingsValue("BatteryWarrantyDate", Util.GetFormattedDate(warranty.batteryWED.Value));
            busy.SetSettingsValue("WarrantyWED", Util.GetFormattedDate(warranty.wed.Value));
            busy.SetSettingsValue("WarrantyWEDLastServerAcessDate", Util.GetFormattedDate(DateTime.Now));
            busy.SetSettingsValue("WarrantySDFDesc", warranty.type);
        }

        #endregion
    }


}
