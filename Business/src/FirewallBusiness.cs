using System;
using System.Collections.Generic;
using System.Linq;
using System.Management;
using Business.DataAccess;
using Business.DataAccess.Interfaces;
using Entity;

namespace Business
{
    using Util;

    /// <summary>
    /// Supplies the firewall state to the app as a list of FirewallInfo, which holds at most the
    /// one entry that should be reported unless nothing reports as installed.
    /// </summary>
    public class FirewallBusiness : Business<List<FirewallInfo>, IFirewallData>
    {
        public FirewallBusiness() 
        {
            bk = new FirewallData();
        }
        public FirewallBusiness(IFirewallData data) : base(data) 
        {
        }
        public override CustomFlagsEnum GetFlag()
        {
            return CustomFlagsEnum.Security_ShowFirewallAlert_SA;
        }
        /// <summary>
        /// Returns the alert for the first reported firewall, or null when the list is empty, that
        /// entry has no alert, or the caller's list already holds an alert with the same Id and a
        /// RemindMeType of 0 or more.
        /// </summary>
        public override Entity.Alert GetMainAlert(List<Entity.Alert> alerts)
        {
            var firewallInfoList = GetInformation();

            Entity.Alert ret = null;

            // The count and null checks keep an empty or alert-less result from reaching the
            // lookup below.
            if (firewallInfoList != null && firewallInfoList.Count > 0 && firewallInfoList[0].Alert != null)
            {
                if (!alerts.Any(a => a.RemindMeType > -1 && a.Id == firewallInfoList[0].Alert.Id))
                {
                    ret = firewallInfoList[0].Alert;
                }
            }

            return ret;
        }

        /// <summary>
        /// Returns a list of FirewallItem.
        /// This function return the Windows Firewall and third parts firewalls enable and disable
        /// </summary>
        /// <returns></returns>
        public override List<FirewallInfo> GetInformation()
        {
            // Only ManagementException is turned into an error entry; any other exception leaves
            // this method.
            List<FirewallInfo> info = new List<FirewallInfo>();
            try
            {
                List<FirewallInfo> firewallinfo = GetAll();

                // The last installed firewall that reports enabled replaces anything kept before
                // it. When none is enabled, the first installed entry is kept, so a disabled
                // product still produces one result.
                foreach (FirewallInfo item in firewallinfo)
                {
                    //if you have a certain enabled firewall
                    if ("true".Equals(item.FireWallInstalled))
                    {
                        if (item.Enabled.Equals("true"))
                        {
                            info.Clear();
                            info.Add(item);
                        }

                        //if it is the first loop add firewall
                        if (info.Count() == 0)
                        {
                            info.Add(item);
                        }
                    }
                    else
                    {
                        //if it does not have any installed firewall, or GetAll failed with an error entry
                        info = firewallinfo;
                    }
                }

                // The alert is attached here, after one entry has been chosen, so only the
                // reported entry carries a FirewallPerformance alert.
                foreach (FirewallInfo item in info)
                    item.Alert = GetAlert(item);

                return info;
            }
            catch (ManagementException e)
            {
                // On a WMI failure the caller gets a single entry whose ERRO holds the message and
                // whose other fields are unset.
                info.Clear();
                info.Add(new FirewallInfo() { ERRO = e.Message });
                return info;
            }
        }

        /// <summary>
        /// Returns the entire list of FirewallItem.
        /// If the Windows Firewall is active, it will return it and the name of a third-party firewall (Norton, Kaspersky, McAfee ...).
        /// If the third-party antivirus is inactive, it will return the Windows Firewall and all services of third-party antivirus installed on the computer.
        /// </summary>
        /// <returns></returns>
        private List<FirewallInfo> GetAll()
        {
            //ManagementObjectSearcher classes are use to create queries for WMI
            List<FirewallInfo> firewall = new List<FirewallInfo>();
            // The built-in firewall entry is always added first, so the list is never empty when
            // the query succeeds.
            try
            {
                bool fireWallEnabled = bk.FireWallEnabled();

                FirewallInfo firewallWindows = new FirewallInfo();

                firewallWindows.FireWallInstalled = "true";
                firewallWindows.ProductName = "Windows Firewall";
                // Enabled is stored as the lowercase text "true" or "false" because the callers
                // compare it with those exact strings.
                firewallWindows.Enabled = fireWallEnabled.ToString().ToLower();
                firewallWindows.Native = "true";
                firewallWindows.DIV = "DIV";
                firewall.Add(firewallWindows);

                /* Display other firewall software information 
                 * example: The install Norton will appear with its name, instead of Windows Firewall, informing that there are 2 firewalls */
                ManagementObjectSearcher searcher = new ManagementObjectSearcher("root\\SecurityCenter2", "SELECT * FROM FirewallProduct");
                // SecurityCenter2 returns one FirewallProduct row for each registered third-party
                // product, and each row gets its own entry.
                foreach (ManagementObject mo in searcher.Get())
                {
                    firewallWindows = new FirewallInfo();
                    firewallWindows.FireWallInstalled = "true";
                    firewallWindows.ProductName = Util.GetValue(mo["displayName"]);
                    int state = Convert.ToInt32(Util.GetValue(mo["ProductState"]));
                    
                    // ProductState is written in hex and left-padded to six digits, and the middle
                    // two digits decide the state. For example, 266256 becomes "41010", then
                    // "041010", and "10" marks the product as enabled.
                    string hexaCode = string.Format("{0:X}", state);
                    hexaCode = "000000" + hexaCode;
                    // Taking the last six characters keeps the byte positions fixed for short
                    // values and drops any higher digits from longer ones.
                    hexaCode = hexaCode.Substring(hexaCode.Length - 6);

                    if (hexaCode.Substring(2,2) == "10")
                        firewallWindows.Enabled = "true";
                    else
                        firewallWindows.Enabled = "false";
                    firewallWindows.Native = "false";
                    firewallWindows.DIV = "DIV";
                    firewall.Add(firewallWindows);
                }

                /* Case: not have firewall windows and no antivirus with installed firewall */
                if (firewall.Count() == 0)
                {
                    firewallWindows.FireWallInstalled = "false";
                    firewall.Add(firewallWindows);
                }
                return firewall;
            }
            catch (ManagementException e)
            {
                firewall.Clear();
                firewall.Add(new FirewallInfo() { ERRO = e.Message });
                return firewall;
            }
        }

        /// <summary>
        /// Get firewall alert
        /// </summary>
        /// <param name="firewall"></param>
        /// <returns></returns>
        public Entity.Alert GetAlert(FirewallInfo firewall)
        {
            // Only an Enabled value of exactly "false" produces an alert. Any other value returns
            // null.
            Entity.Alert a = null;

            if ("false".Equals(firewall.Enabled))
            {
                a = new Entity.Alert();
                // These are key strings, such as resource and screen names, rather than display
                // text. Id is the value that GetMainAlert checks against existing alerts.
                a.Id = "FirewallPerformance";
                a.Title = "FirewallAlertTitle";
                a.Category = "FirewallPerformance";
                a.Module = "firewallScreen";
                a.Menu = "security";
                a.ImgToken = "firewallAlert";
                a.TargetPipe = null;
                a.Ignored = false;
                a.Visible = true;
                a.Type = "NonCritical";
                a.Description = "FirewallDisabledAlert";
            }

            return a;
        }

        #region Metodos obsoletos

        /// <summary>
        /// Returns a list of key-value pairs.
        /// This function return the Windows Firewall and third parts firewalls enable and disable
        /// </summary>
        /// <returns></returns>
        public static List<Dictionary<string, string>> GetFireWallData()
        {
            // Works like GetInformation but returns string dictionaries without alerts. It is kept
            // for callers that still use the dictionary form.
            List<Dictionary<string, string>> retVals = new List<Dictionary<string, string>>();
            Dictionary<string, string> item = new Dictionary<string, string>();
            try
            {
                List<Dictionary<string, string>> firewallinfo = GetAllObsolete();

                foreach (Dictionary<string, string> dic in firewallinfo)
                {
                    //if you have a certain enabled firewall
                    if (dic["FireWallInstalled"].Equals("true"))
                    {
                        // Dictionary.Add throws on a duplicate key, so each installed entry has to
                        // start from an empty dictionary.
                        item.Add("ProductName", dic["ProductName"]);
                        item.Add("Enabled", dic["Enabled"]);
                        item.Add("Native", dic["Native"]);
                        item.Add("DIV", dic["DIV"]);
                        if (item["Enabled"].Equals("true"))
                        {
                            retVals.Clear();
                            retVals.Add(item);
                        }

                        //if it is the first loop add firewall
                        if (retVals.Count() == 0)
                        {
                            retVals.Add(item);
                        }

                        // A new dictionary is needed here because the old one may already be
                        // stored in retVals. Reusing it would change the stored entry and make the
                        // next Add throw.
                        item = new Dictionary<string, string>();
                    }
                    else
                    {
                        //if it does not have any installed firewall
                        retVals = firewallinfo;
                    }
                }
                return retVals;
            }
            catch (ManagementException e)
            {
                item.Add("ERRO", e.Message);
                retVals.Add(item);
                return retVals;
            }
        }

        /// <summary>
        /// Returns the entire list of key-value pairs.
        /// If the Windows Firewall is active, it will return it and the name of a third-party firewall (Norton, Kaspersky, McAfee ...).
        /// If the third-party antivirus is inactive, it will return the Windows Firewall and all services of third-party antivirus installed on the computer.
        /// </summary>
        /// <returns></returns>
        [Obsolete]
        private static List<Dictionary<string, string>> GetAllObsolete()
        {
            //ManagementObjectSearcher classes are use to create queries for WMI
            List<Dictionary<string, string>> firewall = new List<Dictionary<string, string>>();
            // This one dictionary is also the one the catch block writes ERRO into, so the error
            // entry can contain keys left over from a partly built item.
            Dictionary<string, string> item = new Dictionary<string, string>();
            try
            {
                bool fireWallEnabled = new FirewallData().FireWallEnabled();

                item.Add("FireWallInstalled", "true");
                item.Add("ProductName", "Windows Firewall");
                item.Add("Enabled", fireWallEnabled.ToString().ToLower());
                item.Add("Native", "true");
                item.Add("DIV", "DIV");
                firewall.Add(item);

                /* Display other firewall software information 
                 * example: The install Norton will appear with its name, instead of Windows Firewall, informing that there are 2 firewalls */
                ManagementObjectSearcher searcher = new ManagementObjectSearcher("root\\SecurityCenter2", "SELECT * FROM FirewallProduct");
                foreach (ManagementObject mo in searcher.Get())
                {
                    // Each product gets a new dictionary so that entries already in the list are
                    // not changed.
                    item = new Dictionary<string, string>();
                    item.Add("FireWallInstalled", "true");
                    item.Add("ProductName", Util.GetValue(mo["displayName"]));
                    int state = Convert.ToInt32(Util.GetValue(mo["ProductState"]));

                    string hexaCode = string.Format("{0:X}", state);
                    hexaCode = "000000" + hexaCode;
                    hexaCode = hexaCode.Substring(hexaCode.Length - 6);

                    if (hexaCode.Substring(2, 2) == "10")
                        item.Add("Enabled", "true");
                    else
                        item.Add("Enabled", "false");
                    item.Add("Native", "false");
                    item.Add("DIV", "DIV");
                    if (item != null) firewall.Add(item);
                }

                /* Case: not have firewall windows and no antivirus with installed firewall */
                if (firewall.Count() == 0)
                {
                    item.Add("FireWallInstalled", "false");
                    item.Add("DIV", "DIV");
                    firewall.Add(item);
                }
                return firewall;
            }
            catch (ManagementException e)
            {
                item.Add("ERRO", e.Message);
                firewall.Add(item);
                return firewall;
            }
        }
        #endregion
    }
}
