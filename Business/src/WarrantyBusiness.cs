/*
 * Produces warranty information and a matching alert from a data object in bk, either fresh from
 * the server or from a saved cache. GetInformation(bool) chooses the source, and GetFromServer and
 * GetFromCache mark the result valid when it has a wed value. GetAlert then derives an alert from
 * daysLeft or statusCode, and results that are valid and came from the server are saved through
 * SaveOnSettings. GetMainAlert uses the non-refresh path and offers the warranty alert unless the
 * given list already holds one with its Id and a RemindMeType above -1.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using Entity;
using Business.DataAccess;
using Business.Alert;
using Business.DataAccess.Interfaces;
using Business.Helpers;
using System.Xml.XPath;

namespace Business
{
    /// <summary>
    /// Class that manages the information of type <see cref="Entity.WarrantyInfo"/>
    /// </summary>
    public class WarrantyBusiness : Business<WarrantyInfo, IWarrantyData>
    {
        public override CustomFlagsEnum GetFlag()
        {
            return CustomFlagsEnum.Support_ShowWarrantyAlert_SA;
        }

        /// <summary>
        /// Default constructor
        /// </summary>
        public WarrantyBusiness()
            : base()
        {
            this.bk = new WarrantyData();
        }

        /// <summary>
        /// Hands the given IWarrantyData to the base constructor in place of the default
        /// WarrantyData.
        /// </summary>
        public WarrantyBusiness(IWarrantyData data)
            : base(data)
        {

        }

        /// <summary>
        /// Gets the information
        /// </summary>
        /// <returns></returns>
        public override WarrantyInfo GetInformation() {
            return this.GetInformation(false);
        }

        /// <summary>
        /// With isRefresh the server is tried first, and a result without valid info counts as a
        /// failure. The cache then answers with unableToConnect set; if the cache has nothing
        /// valid, the invalid server result is kept, or a NotAvailable result is used when the
        /// server threw. Without isRefresh the cache wins whenever one exists, and the server is
        /// only the fallback.
        /// </summary>
        public WarrantyInfo GetInformation(bool isRefresh)
        {
            WarrantyInfo warrantyInfo = null;
            if (isRefresh)
            {
                try //from server
                {
                    warrantyInfo = this.GetFromServer();
                    if (!warrantyInfo.hasValidInfo)
                    {
                        // Sends an invalid server result to the cache path below while
                        // warrantyInfo still holds it.
                        throw new Exception();
                    }
                }
                catch (Exception) //cache
                {
                    WarrantyInfo fromCache = this.GetFromCache();
                    if (fromCache != null && fromCache.hasValidInfo)
                    {
                        warrantyInfo = fromCache;
                        warrantyInfo.unableToConnect = true;
                    }
                    else
                    {
                        warrantyInfo = warrantyInfo == null ? GetNoValidInformation() : warrantyInfo;
                    }
                }
            }
            else
            {
                if (this.bk.HasCachedWarranty()) //cache
                {
                    warrantyInfo = this.GetFromCache();
                }
                else //server then
                {
                    try
                    {
                        warrantyInfo = this.GetFromServer();
                    }
                    catch (Exception)
                    {
                        warrantyInfo = GetNoValidInformation();
                    }
                }
            }

            // GetAlert also sets expired on warrantyInfo when daysLeft is negative.
            warrantyInfo.Alert = this.GetAlert(warrantyInfo);


            // Always save to settings after get from xml. This prevents time out situations that 
            // leaves the LORRILIA status in wrong mode
            if (warrantyInfo.hasValidInfo && warrantyInfo.isFromServer)
                SaveOnSettings(warrantyInfo);

            return warrantyInfo;
        }


        /// <summary>
        /// If warranty information retrieval fails
        /// </summary>
        private WarrantyInfo GetNoValidInformation()
        {
            // The "NotAvailable" statusCode later makes GetAlert produce the WarrantyAlertNotFound
            // alert with TargetPipe "NotAvailable".
            return new WarrantyInfo() { statusCode = "NotAvailable", hasValidInfo = false };
        }

        /// <summary>
        /// Gets information from our saved copy of warranty information from a previous call to the server.
        /// </summary>
        private WarrantyInfo GetFromCache()
        {
            WarrantyInfo warrantyInfo = bk.GetWarrantyFromCache();
            // A cached entry without a wed value keeps whatever hasValidInfo the data object
            // returned.
            if (warrantyInfo != null && warrantyInfo.wed.HasValue) warrantyInfo.hasValidInfo = true;
            return warrantyInfo;
        }
        /// <summary>
        /// Gets information from the server.
        /// </summary>
        private WarrantyInfo GetFromServer()
        {
            WarrantyInfo warrantyInfo = bk.GetWarrantyFromEvritraServer();
            warrantyInfo.isFromServer = true;
            if (warrantyInfo.wed.HasValue) warrantyInfo.hasValidInfo = true;

            return warrantyInfo;
        }


        /// <summary>
        /// Gets the alert information
        /// </summary>
        /// <returns>Alert message</returns>
        private Entity.Alert GetAlert(WarrantyInfo warrantyInfo)
        {
            // With a wed value the alert follows daysLeft: 31 to 60 gives a NonCritical
            // "WarrantyBoxExpires,<days>", 1 to 30 gives a Critical one, 0 gives a Critical
            // "WarrantyBoxExpiresToday", and above 60 or below 0 gives none. Example: 45 days
            // gives "WarrantyBoxExpires,45", NonCritical. Without a wed value the statusCode picks
            // the description and TargetPipe, and any other code gives no alert.
            Entity.Alert alert = null;
            if (warrantyInfo != null)
            {
                if (warrantyInfo.wed.HasValue)
                {
                    // A negative count marks the warranty expired, skips the return below and ends
                    // in the final return null.
                    if (warrantyInfo.daysLeft < 0) 
                        warrantyInfo.expired = true;
                    else
                    {
                        if (warrantyInfo.daysLeft <= 60 && warrantyInfo.daysLeft > 30)
                        {
                            alert = NewWarrantyAlert();
                            alert.Description = "WarrantyBoxExpires," + warrantyInfo.daysLeft;
                            alert.Type = LORRILIAAlertType.NonCritical.ToString();
                        }
                        else if (warrantyInfo.daysLeft > 0 && warrantyInfo.daysLeft <= 30)
                        {
                            alert = NewWarrantyAlert();
                            alert.Description = "WarrantyBoxExpires," + warrantyInfo.daysLeft;
                            alert.Type = LORRILIAAlertType.Critical.ToString();

                        }
                        else if (warrantyInfo.daysLeft == 0)
                        {
                            alert = NewWarrantyAlert();
                            alert.Description = "WarrantyBoxExpiresToday";
                            alert.Type = LORRILIAAlertType.Critical.ToString();
                        }
                        return alert;
                    }
                }
                else
                {
                    if (warrantyInfo.statusCode == "NotConnected")
                    {
                        alert = NewWarrantyAlert();
                        alert.Description = "WarrantyAlertNotConnected";
                        alert.Type = LORRILIAAlertType.NonCritical.ToString();
                        alert.TargetPipe = "NotConnected";
                    }
                    else if (warrantyInfo.statusCode == "NotAvailable")
                    {
                        alert = NewWarrantyAlert();
                        alert.Description = "WarrantyAlertNotFound";
                        alert.Type = LORRILIAAlertType.NonCritical.ToString();
                        alert.TargetPipe = "NotAvailable";
                    }
                    else if (warrantyInfo.statusCode == "NotFound" || (warrantyInfo.statusCode == "OK" && !warrantyInfo.wed.HasValue))
                    {
                        alert = NewWarrantyAlert();
                        alert.Description = "WarrantyAlertNotFound";
                        alert.Type = LORRILIAAlertType.NonCritical.ToString();
                        alert.TargetPipe = "NotFound";
                    }
                    else if (warrantyInfo.statusCode == "RequestTimeout")
                    {
                        alert = NewWarrantyAlert();
                        alert.Description = "WarrantyAlertTimedOut";
                        alert.Type = LORRILIAAlertType.NonCritical.ToString();
                        alert.TargetPipe = "TimedOut";
                    }

                    return alert;
                }
            }
            return null;
        }

        private Entity.Alert NewWarrantyAlert()
        {
            // Every warranty alert shares the Id "WarrantyPerformance", which GetMainAlert and the
            // alert file's lookup and removal by id match on. Callers then set Description, Type
            // and, for status-code cases, TargetPipe.
            return new Entity.Alert()
            {
                Id = "WarrantyPerformance",
                Title = "WarrantyAlertTitle",
                Category = Entity.AlertCategory.WarrantyPerformance.ToString(),
                Module = global::Business.Desktop.Alert.ModuleAlert.warrantyScreen.ToString(),
                Menu = Entity.ButtonIdentifier.support.ToString(),
                ImgToken = AlertImgToken.warrantyAlert.ToString(),
                Img = null,
                TargetPipe = null,
                Ignored = false,
                Visible = true,
                Description = ""
            };
        }


        /// <summary>
        /// Save the warranty on the settings
        /// </summary>
        public void SaveOnSettings(WarrantyInfo warranty)
        {
            bk.SaveOnSettings(warranty);
        }

        public override Entity.Alert GetMainAlert(List<Entity.Alert> alerts)
        {
            WarrantyInfo warrantyInfo = this.GetInformation();
            // Example: a list holding a "WarrantyPerformance" alert with RemindMeType 0 suppresses
            // the result, while one with RemindMeType -1 does not. An empty list never suppresses
            // it.
            if (warrantyInfo != null && warrantyInfo.Alert != null && !alerts.Any(a => a.RemindMeType > -1 && a.Id == warrantyInfo.Alert.Id))
            {
                return warrantyInfo.Alert;
            }
            return null;
        }

    }
}
