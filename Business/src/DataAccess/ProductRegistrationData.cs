/*
 * Fetches a machine's registration date from an online server by serial number, and also checks
 * connectivity and whether a certain app package is installed. GetMachineRegistrationDate gets its
 * response through GetOnlineRegisterResponse, whose URL template comes from settings via
 * GetWebAdress, and it records the HTTP status in a field. GetOnlineRegisterResponseStatus returns
 * that recorded status, so it is meaningful only after a date lookup.
 */
using System;
using System.Diagnostics;
using System.IO;
using System.Net;
using System.Runtime.InteropServices;
using System.Text;
using Business.DataAccess.Interfaces;

namespace Business.DataAccess
{
    using Util;

    public class ProductRegistrationData : Data, IProductRegistrationData
    {
        [DllImport("wininet.dll")]
        private extern static bool InternetGetConnectedState(out int desc, int reserved);
        /// <summary>
        /// Written by each date lookup and read by GetOnlineRegisterResponseStatus; holds the
        /// default value until the first lookup.
        /// </summary>
        private HttpStatusCode statusCode;

        public string GetMachineRegistrationDate(string serialNumber)
        {
            string registrationDate = string.Empty;
            StreamReader streamReader = null;
            WebResponse onlineResponse = null;

            try
            {
                onlineResponse = GetOnlineRegisterResponse(serialNumber);
                statusCode = ((HttpWebResponse)onlineResponse).StatusCode;
                if (statusCode == HttpStatusCode.OK)
                {
                    System.IO.Stream dataStream = onlineResponse.GetResponseStream();
                    // The whole body is decoded as ISO-8859-1 and passed to Util.GetFormattedDate
                    // as one string.
                    streamReader = new StreamReader(onlineResponse.GetResponseStream(), Encoding.GetEncoding("ISO-8859-1"));
                    registrationDate = Util.GetFormattedDate(streamReader.ReadToEnd());
                }
                else
                {
                    registrationDate = string.Empty;
                }

            }
            catch (Exception e)
            {
                registrationDate = string.Empty;
                // Failures are classified by message text: "404" sets NotFound, and "503" or a
                // timeout message sets ServiceUnavailable. Any other exception leaves the earlier
                // status in place.
                if (e.Message.Contains("404")) statusCode = HttpStatusCode.NotFound;
                else if (e.Message.Contains("503") || (e.Message.Contains("The operation has timed out"))) statusCode = HttpStatusCode.ServiceUnavailable;
            }

            // Runs after both the success and failure paths, whenever a response was obtained.
            if (onlineResponse != null) onlineResponse.Close();

            return registrationDate;
        }

        private WebResponse GetOnlineRegisterResponse(string serialNumber)
        {
            string url = "";
            WebRequest request = null;

            url = GetWebAdress();
            // The setting is a format template, and the serial number fills its {0} placeholder.
            request = WebRequest.Create(string.Format(url, serialNumber));
            // The timeout is in milliseconds, so 30000 is 30 seconds.
            request.Timeout = 30000;

            return request.GetResponse();
        }

        /// <summary>
        /// Returns the status recorded by the latest GetMachineRegistrationDate call.
        /// </summary>
        public HttpStatusCode GetOnlineRegisterResponseStatus(string serialNumber)
        {
            return statusCode;
        }

        public bool IsConnectedToInternet()
        {
            int Desc;
            return InternetGetConnectedState(out Desc, 0);
        }

        public bool MetroAppInstaled()
        {
            bool ret = false;

            Process process = new Process();
            process.StartInfo.UseShellExecute = false;
            process.StartInfo.RedirectStandardOutput = true;
            process.StartInfo.FileName = "powershell";
            process.StartInfo.CreateNoWindow = true;
            // PowerShell prints the names of installed app packages that match the wildcard
            // pattern as plain text.
            process.StartInfo.Arguments = "get-appxpackage | where { $_.Name -like '*EvritraSupport*' } | select Name | out-string";
            process.Start();
            process.WaitForExit();
            string retVal = process.StandardOutput.ReadToEnd();
            // Returns true only when that text contains the package name.
            if (!string.IsNullOrEmpty(retVal) && retVal.Contains("EvritraSupport"))
            {
                ret = true;
            }
            return ret;
        }

        private string GetWebAdress()
        {
            try
            {
                SettingsData settings = new SettingsData();
                return settings.GetSettingsValue("ProductRegistrationServerAdress");
            }
            catch (Exception)
            {
                // Any failure while reading settings yields an empty address.
                return "";
            }
        }
    }
}
