/*
 * Picks an alert business type from a category string, creates an instance of it by reflection and
 * turns its Alerts into a list of string dictionaries for the caller. Errors are not thrown. Any
 * exception becomes a one-item list whose single dictionary has the key "ERRO", holding the
 * message and stack trace.
 */
using Entity;
using System;
using System.Collections.Generic;
using System.Diagnostics;
using Business;

namespace RenvoVel
{
    using Util;
    public static class AlertController
    {
        /// <summary>
        /// Gets the alert.
        /// </summary>
        public static List<Dictionary<String, String>> GetAlert(string alertCategoryType)
        {
            // These two are only used on the error path; on success the converted list is returned
            // directly.
            var result = new List<Dictionary<String, String>>();
            var dict = new Dictionary<String, String>();
            try
            {
                Type businessType = GetBusinessType(alertCategoryType);
                // If the category is unknown, businessType is null and Activator.CreateInstance
                // throws ArgumentNullException, which the catch below turns into an "ERRO" entry.
                var businessObj = (Business.Alert.AlertBusiness)Activator.CreateInstance(businessType);

                return Util.ConvertToListDictionary(businessObj.Alerts);

            }
            catch (Exception ex)
            {
                dict.Add("ERRO", ex.Message + " - " + ex.StackTrace);
                result.Add(dict);
                return result;
            }
        }

        private static Type GetBusinessType(string alertCategoryType)
        {
            Type type = null;

            // Matching is exact and case-sensitive; for example "DiagnosticPerformance" selects
            // the hardware-scan alert business, and any string not listed leaves the type null.
            switch (alertCategoryType)
            {
                case "BatteryPerformance":
                    { type = typeof(Business.Alert.BatteryAlertBusiness); } break;
                case "DeviceManager":
                    { type = typeof(Business.Alert.DeviceManagerAlertBusiness); } break;
                case "FirewallPerformance":
                    { type = typeof(Business.Alert.FirewallAlertBusiness); } break;
                case "DiagnosticPerformance":
                    { type = typeof(Business.Alert.HardwareScanAlertBusiness); } break;
                case "MemoryPerformance":
                    { type = typeof(Business.Alert.MemoryAlertBusiness); } break;
                case "RecoveryMediaPerformance":
                    { type = typeof(Business.Alert.RecoveryMediaAlertBusiness); } break;
                case "VirusProtectionPerformance":
                    { type = typeof(Business.Alert.VirusProtectionAlertBusiness); } break;
                case "WarrantyPerformance":
                    { type = typeof(Business.Alert.WarrantyAlertBusiness); } break;
            }
            return type;
        }

    }

}
