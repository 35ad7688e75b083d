/*
 * Works out whether the machine's product registration is known and, if it isn't, builds a
 * non-critical alert saying why. GetInformation reads a cached registration date from settings. It
 * asks the data layer for a fresh date only when the machine is online and either forced is set or
 * the cached text does not parse as a date, and it writes any non-empty result back to settings.
 * GetAlert then chooses the alert, and GetMainAlert drops it when the caller already has a
 * matching one. RunRegistrationTool opens a registration app, a local registration program or a
 * web page, trying them in that order.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Reflection;
using System.Management;
using System.Diagnostics;
using System.IO;
using System.Globalization;
using System.Net;
using WindowsRegistry;
using ManageItem = Lenovo.TVT.CustomerFeedback.Manager.ManageItem;
using Lenovo.TVT.CustomerFeedback.Manager;
using Entity;
using Business.DataAccess.Interfaces;
using Business.DataAccess;

namespace Business
{
    using Util;

    public class ProductRegistrationBusiness : Business<ProductRegistrationInfo, IProductRegistrationData>
    {
        /// <summary>
        /// When true, GetInformation queries the data layer even if a valid cached date exists;
        /// only the parameterless constructor sets it to false.
        /// </summary>
        public bool forced { get; set; }
        
        public ProductRegistrationBusiness() : base()
        {
            this.bk = new ProductRegistrationData();
            this.forced = false;
        }

        public ProductRegistrationBusiness(IProductRegistrationData data) : base(data)
        {
        }

        public override CustomFlagsEnum GetFlag()
        {
            return CustomFlagsEnum.Support_ShowProductRegistrationAlert_SA;
        }

        /// <summary>
        /// The culture test runs first, so base.IsValid is never evaluated for the zh-CN, zh-HK and
        /// zh-TW UI cultures.
        /// </summary>
        public override bool IsValid()
        {
            string cultureUI = System.Globalization.CultureInfo.CurrentUICulture.ToString();
            var isHiddenOnThisCulture = false;
            switch (cultureUI)
            {
                case "zh-CN":
                case "zh-HK":
                case "zh-TW":
                    isHiddenOnThisCulture = true;
                    break;
            }
            return !isHiddenOnThisCulture && base.IsValid();
        }

        /// <summary>
        /// Each call runs GetInformation, so it may go to the network and update the stored date.
        /// Returns null when there is no alert, or when alerts already holds one with the same Id
        /// and a RemindMeType above -1.
        /// </summary>
        public override Entity.Alert GetMainAlert(List<Entity.Alert> alerts)
        {
            Entity.Alert mainAlert;
            var productRegistrationInfo = this.GetInformation();
            mainAlert = null;
            //if alerts contains any registration alert... we don't need send this possible one
            if (productRegistrationInfo != null && productRegistrationInfo.Alert != null && !alerts.Any(a => a.RemindMeType > -1 && a.Id == productRegistrationInfo.Alert.Id))
            {
                mainAlert = productRegistrationInfo.Alert;
            }
            return mainAlert;
        }

        /// <summary>
        /// Example: offline with a parseable cached date, RegistrationDate is reformatted with
        /// ToShortDateString and Cached becomes true. Offline with unparseable text, the raw
        /// setting text is kept, and GetAlert treats any non-empty text as registered.
        /// </summary>
        public override ProductRegistrationInfo GetInformation()
        {
            InternetConnectionData connection = new InternetConnectionData();
            ProductRegistrationInfo information = new ProductRegistrationInfo();
            information.Cached = false;
            SettingsBusiness sb = new SettingsBusiness();
            information.RegistrationDate = sb.GetSettingsValue("ProductRegistrationDate");
            var cachedDate = Util.ConvertToDateDefaultCulture(information.RegistrationDate);
            if (connection.IsConnectedToInternet() && (forced ||
                                                        !cachedDate.HasValue))
            {
                information.RegistrationDate =
                    bk.GetMachineRegistrationDate(InitialValuesBusiness.GetSerialNumber());
                // An empty server result is not saved, so the earlier setting survives for the
                // next call.
                if (!String.IsNullOrEmpty(information.RegistrationDate))
                    sb.SetSettingsValue("ProductRegistrationDate", information.RegistrationDate);
            }
            else
            {
                // Reached when offline, or when online with a valid cache and forced not set.
                if (cachedDate.HasValue)
                {
                    information.RegistrationDate = cachedDate.Value.ToShortDateString();
                    information.Cached = true;
                }
            }

            information.Alert = GetAlert(information);
           
            return information;
        }
        
        /// <summary>
        /// Only an empty RegistrationDate yields an alert. A stored "1" for
        /// ProductRegistrationAlreadyRegistered suppresses it. Otherwise the description reports no
        /// connection, a ServiceUnavailable reply, or simply not registered, in that order of
        /// checks.
        /// </summary>
        protected Entity.Alert GetAlert(ProductRegistrationInfo info)
        {
            Entity.Alert alert = null;
            if (String.IsNullOrEmpty(info.RegistrationDate))
            {
                string imeiAlreadyRegServerStr = (new SettingsBusiness()).GetSettingsValue("ProductRegistrationAlreadyRegistered");
                bool imeiAlreadyRegServer = false;
                if (imeiAlreadyRegServerStr.Equals("1"))
                {
                    imeiAlreadyRegServer = true;
                }
                if (imeiAlreadyRegServer)
                {
                    alert = null;   //don't show the alert, register already in server, but not in device
                }
                else
                {
                    if (!bk.IsConnectedToInternet())
                    {
                        alert = CreateNonCritalAlert("ProductRegistrationNotConnectedAlert");
                    }
                    else
                    {
                        var status = bk.GetOnlineRegisterResponseStatus(InitialValuesBusiness.GetSerialNumber());
                        if (status == HttpStatusCode.ServiceUnavailable)
                            alert = CreateNonCritalAlert("ProductRegistrationServerOutAlert");
                        else
                            alert = CreateNonCritalAlert("ProductRegistrationNotRegisteredAlert");
                    }
                }
            }
            return alert;
        }


        /// <summary>
        /// Every variant shares one Id, so the duplicate check in GetMainAlert matches any of them;
        /// only Description differs between them.
        /// </summary>
        private Entity.Alert CreateNonCritalAlert(string  description)
        {
            return new Entity.Alert()
            {
                Id = "ProductRegistrationPerformance", 
                Title = "ProductRegistrationAlertTitle",
                Category = "ProductRegistrationPerformance", 
                Description = description, 
                Type = "NonCritical",
                Module = "productRegistrationScreen", 
                Menu = "support",
                ImgToken = "productRegistrationAlert", 
                Img = null, 
                Ignored = false,
                Visible = true
            };
        }

        /// <summary>
        /// With Windows 8 and the app installed, the app's protocol URI is opened and the method
        /// returns. Otherwise the executable path is built and the web page is the fallback when
        /// that file is missing.
        /// </summary>
        public void RunRegistrationTool()
        {
            string PATH = @"{0}\Vendor Registration\VendorReg.exe";
            string REGISTRATION_WEB_PAGE_URI = "http://www.registration.example/registration/index.html";
            if (IsWindows8())
            {
                if (this.bk.MetroAppInstaled())
                {
                    Process process = new Process
                    {
                        StartInfo = { FileName = "vendor-metro-support:PARAM?section=Sections.Registration" }
                    };
                    process.Start();
                    return;
                }
            }
            string PROGRAMFILES_KEY;
            // On a 64-bit OS the PROGRAMFILES(X86) variable gives the 32-bit program files folder,
            // where the path is looked up.
            if (GetCPUArchitecture() == CPUArchitectureEnum.OS_64_Bits)
                PROGRAMFILES_KEY = "PROGRAMFILES(X86)";
            else
                PROGRAMFILES_KEY = "PROGRAMFILES";
            PATH = string.Format(PATH, Environment.GetEnvironmentVariable(PROGRAMFILES_KEY));
            if (File.Exists(PATH))
            { 
                RunApplication(PATH); 
            }
            else
            {
                //Web page
                RunApplication(REGISTRATION_WEB_PAGE_URI); 
            }
        }

        private bool IsWindows8()
        {
            return InitialValuesBusiness.IsWin8();
        }

        /// <summary>
        /// Used for both an executable path and a URL. A Win32Exception from Process.Start is
        /// swallowed, so a failed launch gives no feedback to the caller.
        /// </summary>
        private void RunApplication(string fileName)
        { 
            ProcessStartInfo startInfo = new ProcessStartInfo();
            startInfo.FileName = fileName;
            try
            {
                Process.Start(startInfo);
            }
            catch (System.ComponentModel.Win32Exception)
            {
                return;
            }
        }
    }
}
