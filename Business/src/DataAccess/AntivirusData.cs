/*
 * Reports antivirus products registered with Windows Security Center through WMI and turns each
 * product's numeric state into two string flags: scanning enabled and up to date. GetAntivirusData
 * does the work. When the query returns nothing, it uses DirectoryPreload, which probes a fixed
 * list of installer paths on disk, to decide whether a product was preloaded. Every flag is stored
 * as the string "true" or "false", not as a boolean.
 */
using System;
using System.Collections.Generic;
using System.Management;
using System.IO;
using Business.DataAccess.Interfaces;
using Entity;

namespace Business.DataAccess
{
    using Util = Util.Util;

    public class AntivirusData : Data, IAntivirusData
    {
        /// <summary>
        /// Returns one entry per product the query yields, or a single entry with
        /// AntivirusInstalled "false" when it yields none, so the list is never empty.
        /// </summary>
        public List<AntiVirus> GetAntivirusData()
        {
            List<AntiVirus> lstResult = new List<AntiVirus>();
            // Created before the loop so that, when the query returns no rows, this same blank
            // instance is the one marked as not installed and added below.
            AntiVirus av = new AntiVirus();

            // The query runs only when Get() is enumerated, and each AntivirusProduct instance in
            // the SecurityCenter2 namespace becomes one AntiVirus entry.
            ManagementObjectSearcher mos = new ManagementObjectSearcher(@"root\SecurityCenter2", "SELECT displayName, instanceGuid, pathToSignedProductExe, pathToSignedReportingExe, productState FROM AntivirusProduct");

            foreach (ManagementObject mo in mos.Get())
            {
                av = new AntiVirus();
                av.AntivirusInstalled = "true";
                av.PreLoaded = "false";
                av.ProductName = Util.GetValue(mo["displayName"]);
                av.ProductState = Util.GetValue(mo["ProductState"]);
                // Known state codes are matched as exact decimal strings and mapped to fixed flag
                // pairs, and several codes share a pair. Any code not listed falls through to the
                // hex-digit decoding in the else branch.
                if (Util.GetValue(mo["ProductState"]) == "262144")
                {
                    av.ScanningStatusEnabled = "false";
                    av.UpToDateStatus = "true";
                }
                else if (Util.GetValue(mo["ProductState"]) == "262160")
                {
                    av.ScanningStatusEnabled = "false";
                    av.UpToDateStatus = "false";
                }
                else if (Util.GetValue(mo["ProductState"]) == "266240")
                {
                    av.ScanningStatusEnabled = "true";
                    av.UpToDateStatus = "true";
                }
                else if (Util.GetValue(mo["ProductState"]) == "266256")
                {
                    av.ScanningStatusEnabled = "true";
                    av.UpToDateStatus = "false";
                }
                else if (Util.GetValue(mo["ProductState"]) == "393216")
                {
                    av.ScanningStatusEnabled = "false";
                    av.UpToDateStatus = "true";
                }
                else if (Util.GetValue(mo["ProductState"]) == "393232")
                {
                    av.ScanningStatusEnabled = "false";
                    av.UpToDateStatus = "false";
                }
                else if (Util.GetValue(mo["ProductState"]) == "393488")
                {
                    av.ScanningStatusEnabled = "false";
                    av.UpToDateStatus = "false";
                }
                else if (Util.GetValue(mo["ProductState"]) == "397312")
                {
                    av.ScanningStatusEnabled = "true";
                    av.UpToDateStatus = "true";
                }
                else if (Util.GetValue(mo["ProductState"]) == "397328")
                {
                    av.ScanningStatusEnabled = "true";
                    av.UpToDateStatus = "false";
                }
                else if (Util.GetValue(mo["ProductState"]) == "397584")
                {
                    av.ScanningStatusEnabled = "true";
                    av.UpToDateStatus = "false";
                }
                else if (Util.GetValue(mo["ProductState"]) == "327680")
                {
                    av.ScanningStatusEnabled = "false";
                    av.UpToDateStatus = "true";
                }
                else if (Util.GetValue(mo["ProductState"]) == "331776")
                {
                    av.ScanningStatusEnabled = "true";
                    av.UpToDateStatus = "true";
                }
                else if (Util.GetValue(mo["ProductState"]) == "327696")
                {
                    av.ScanningStatusEnabled = "false";
                    av.UpToDateStatus = "false";
                }
                else if (Util.GetValue(mo["ProductState"]) == "397568")
                {
                    av.ScanningStatusEnabled = "true";
                    av.UpToDateStatus = "true";
                }
                else
                {
                    // If active then Hex "1" represent for enable, in 2nd & 3rd digit.
                    // Hex "0" rep for active and Hex "10" rep for disable in 4th & 5th digit.
                    int iProductState = Convert.ToInt32(Util.GetValue(mo["ProductState"]));
                    // A non-numeric state makes Convert.ToInt32 above throw, and this method does
                    // not catch it. The value is formatted as upper-case hex and left-padded to
                    // exactly six digits, so 4096 becomes "1000" and then "001000".
                    string productState = string.Format("{0:X}", iProductState);
                    productState = "000000" + productState;
                    productState = productState.Substring(productState.Length - 6);
                    // Digits 2-3 and 4-5 of the padded string are compared. For "001000" they are
                    // "10" and "00", giving scanning "true" and up to date "true". For 16, padded
                    // to "000010", they are "00" and "10", giving "false" and "false".
                    av.ScanningStatusEnabled = productState.Substring(2, 2) == "10" ? "true" : "false";
                    av.UpToDateStatus = productState.Substring(4, 2) == "00" ? "true" : "false";
                }

                if (av != null)
                    lstResult.Add(av);
            }

            // With no products found, the blank instance is marked not installed, and PreLoaded
            // records whether any preload path exists on disk.
            if (lstResult.Count == 0)
            {
                av.AntivirusInstalled = "false";

                av.PreLoaded = (DirectoryPreload() == null) ? "false" : "true";

                lstResult.Add(av);
            }

            return lstResult;
        }


        /// <summary>
        /// Candidate installer paths, checked in this order by DirectoryPreload.
        /// </summary>
        private static readonly string[] PRELOAD_DEFAULT_DIRECTORY = new string[]{
            @"C:\Program Files\MLPS\apps\antivirus\NORTONIS\ALL\Setup.exe",
            @"C:\SWTOOLS\antivirus\NORTONIS\ALL\Setup.exe",
            @"C:\application\mcafee\langsel.exe"
        };
        /// <summary>
        /// Returns the last path in the list that exists, because the loop keeps overwriting
        /// filepath instead of stopping at the first match. Returns null when none exist or when
        /// checking throws.
        /// </summary>
        public static string DirectoryPreload()
        {

            try
            {
                string filepath = null;

                foreach (string file in PRELOAD_DEFAULT_DIRECTORY)
                {

                    if (File.Exists(file))
                    {

                        filepath = file;

                    }
                }

                return filepath;



            }
            catch
            {

                return null;
            }



        }
    }
}
