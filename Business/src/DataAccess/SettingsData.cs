/*
 * Maps the settings.xml file under the app-data folder onto SettingsInfo and writes single values
 * back to it. deskbandVisible comes from the exit code of an external query. Every other public
 * property is filled by reflection, and GetSettingsValue reloads the file for each property.
 */
using System.Xml;
using System;
using Entity;
using Business.DataAccess.Interfaces;

namespace Business.DataAccess
{
    using Util;

    public class SettingsData: Data, ISettingsData
    {       
        public SettingsInfo GetInformation()
        {
            SettingsInfo settingsInfo = new SettingsInfo();

            settingsInfo.deskbandVisible = VerifyDeskbandStatus();

            System.Reflection.PropertyInfo[] lstProperty = typeof(SettingsInfo).GetProperties();

            foreach (System.Reflection.PropertyInfo pi in lstProperty)
            {   
                // This property is skipped here because it was already set from the deskband query
                // rather than from the file.
                if (!pi.Name.Equals("deskbandVisible"))
                {
                    try
                    {
                        if (pi.PropertyType.Equals(typeof(System.Boolean)))
                        {
                            string value = GetSettingsValue(pi.Name);
                            // Only text that parses to 1 gives true; "0" or "2" give false, and
                            // non-numeric text throws and reaches the catch.
                            if (Convert.ToInt32(value).Equals(1))
                                pi.SetValue(settingsInfo, true, null);
                            else
                                pi.SetValue(settingsInfo, false, null);
                        }
                        else if (pi.PropertyType.Equals(typeof(DateTime?)))
                            pi.SetValue(settingsInfo, Util.ConvertToDateDefaultCulture(GetSettingsValue(pi.Name)), null);
                        else
                            pi.SetValue(settingsInfo, GetSettingsValue(pi.Name), null);
                    }
                    catch (Exception)
                    {
                        // A failure for one property, such as a missing element, stays confined to
                        // it: that property is set to null and the loop goes on.
                        pi.SetValue(settingsInfo, null, null);
                    }
                }
            }

            return settingsInfo;
        }

        public string GetSettingsValue(string key)
        {
            string configFile = Util.GetAppDataFolder() + @"\LORRILIA\Local Store\settings.xml";
            XmlDocument configXml = new XmlDocument();
            // With no resolver, external DTDs and entities are not fetched while the file loads.
            configXml.XmlResolver = null;
            configXml.Load(configFile);
            // Takes the first child of the root "config" element named key. A missing element
            // leaves node null, so the next line throws.
            XmlNode node = configXml["config"][key];
            return node.InnerText;
        }

        public void SetSettingsValue(string key, string value)
        {
            string configFile = Util.GetAppDataFolder() + @"\LORRILIA\Local Store\settings.xml";
            XmlDocument configXml = new XmlDocument();
            configXml.XmlResolver = null;
            configXml.Load(configFile);
            XmlNode node = configXml["config"][key];
            node.InnerText = value;
            // The whole document is written back to the same path after only this one element's
            // text has changed.
            configXml.Save(configFile);
        }

        private bool VerifyDeskbandStatus()
        {
            try
            {
                int codeReturn = Util.RunApplicationReturnCode(Environment.GetEnvironmentVariable("ProgramFiles") + @"\Lenovo\SimpleTap DeskBand\ShowBand.exe", "/query", true);
                // Only exit code 1 means the deskband is visible. Any other code, or an exception
                // (which is logged), gives false.
                if (codeReturn == 1)
                    return true;
            }
            catch (Exception ex)
            {
                Logger.getInstance().error(ex.Message);
            }

            return false;
           

        }
    }

}
