/*
 * Keeps a list of Alert objects in an XML file under the application-data folder and reads them
 * back. CreateAlertFile turns each alert into an element through CreateAlert, which copies every
 * public property by reflection, and then overwrites the file. GetAlertList, GetAlert and
 * RemoveAlert load that file and find fields by element name. All methods share the static
 * xmlDocument, which every public method except CreateAlert replaces with a new document at its
 * start, so CreateAlert only works after one of them has set it.
 */
using System;
using System.Collections.Generic;
using System.Xml;
using System.IO;
using Entity;
using System.Reflection;

namespace Business.Alert
{
    using Util;

    public static class AlertFileWriter
    {
        #region Constants
        /// <summary>
        /// This is appended to Util.GetAppDataFolder(), and every method rebuilds the same folder
        /// and file name, so changing either constant moves the writer and the readers together.
        /// </summary>
        private static string APP_DATA_LORRILIA = "\\LORRILIA\\Local Store\\";
        private static string LORRILIA_ALERT_FILE = "alerts.xml";
        private static string ROOT_NODE = "lstAlerts";
        private static string CHILD_NODE = "alert";
        /// <summary>
        /// Each public method except CreateAlert assigns this; rootElement holds the root built by
        /// the last CreateAlertFile call.
        /// </summary>
        private static XmlDocument xmlDocument;
        private static XmlElement rootElement;        
        #endregion

        #region GenerateFile
        /// <summary>
        /// Keeps the list order and drops null entries, so a list of [a, null, b] yields two
        /// elements.
        /// </summary>
        private static List<XmlElement> ConvertToNodes(List<Entity.Alert> lstAlerts)
        {
            List<XmlElement> list = new List<XmlElement>();
            foreach (Entity.Alert alert in lstAlerts)
            {
                if (alert != null)
                    list.Add(CreateAlert(alert));
            }
            
            return list;
        }


        public static void CreateAlertFile(List<Entity.Alert> lstAlerts)
        {
            xmlDocument = new XmlDocument();
            // After the new document is assigned, because CreateAlert builds elements from it.
            List<XmlElement> notificationsNodes = ConvertToNodes(lstAlerts);
            // On a freshly created document DocumentElement is null, and InsertBefore with a null
            // reference node adds at the end, so the declaration becomes the first node and the
            // root appended below follows it.
            XmlDeclaration xmldecl = xmlDocument.CreateXmlDeclaration("1.0", "utf-8", string.Empty);
            XmlElement root = xmlDocument.DocumentElement;
            xmlDocument.InsertBefore(xmldecl, root);
            rootElement = xmlDocument.CreateElement(ROOT_NODE);
                        
            foreach (XmlElement element in notificationsNodes)
            {
                rootElement.AppendChild(element);
            }
            xmlDocument.AppendChild(rootElement);

            // Creates the folder when it is missing so the Save call does not fail for lack of it;
            // Save replaces any existing file.
            DirectoryInfo dir = new DirectoryInfo(Util.GetAppDataFolder() + APP_DATA_LORRILIA);
            if (!dir.Exists)
                dir.Create();

            xmlDocument.Save(Util.GetAppDataFolder() + APP_DATA_LORRILIA + LORRILIA_ALERT_FILE);


        }

        /// <summary>
        /// Each public property of Alert becomes a child element named by the property with a
        /// lower-case first letter (as the readers look it up), with null written as an empty
        /// string and a boolean as 0 or 1.
        /// </summary>
        public static XmlElement CreateAlert(Entity.Alert alert)
        {
            XmlElement child = xmlDocument.CreateElement(CHILD_NODE);
            // Readers find children by element name, so the order GetProperties returns does not
            // matter. Example: RemindMeType 2 becomes <remindMeType>2</remindMeType> and Ignored
            // true becomes <ignored>1</ignored>.
            PropertyInfo[] lstPropertys = typeof(Entity.Alert).GetProperties();
            string value = string.Empty;

            foreach (PropertyInfo prop in lstPropertys)
            {
                if (prop.GetValue(alert, null) != null)
                    value = prop.GetValue(alert, null).ToString();
                else
                    value = "";
                if (prop.GetValue(alert, null) is bool)
                    value = Convert.ToInt32(prop.GetValue(alert, null)).ToString();
                child.AppendChild(xmlDocument.CreateElement(char.ToLower(prop.Name[0]) + prop.Name.Substring(1))).InnerText = value;

            }

            return child;
        }
        #endregion

        #region Interface
        
        /// <summary>
        /// Returns an empty list when the file does not exist. Any exception, such as a missing
        /// child element or an empty remindMeType, is swallowed and stops the reading, leaving only
        /// the alerts read before it.
        /// </summary>
        public static List<Entity.Alert> GetAlertList()
        {
            xmlDocument = new XmlDocument();
            List<Entity.Alert> lstAlerts = new List<Entity.Alert>();
            if (File.Exists(Util.GetAppDataFolder() + APP_DATA_LORRILIA + LORRILIA_ALERT_FILE))
            {
                try
                {
                    xmlDocument.Load(Util.GetAppDataFolder() + APP_DATA_LORRILIA + LORRILIA_ALERT_FILE);
                    foreach (XmlNode node in xmlDocument[ROOT_NODE].ChildNodes)
                    {
                        Entity.Alert alert = new Entity.Alert();
                        alert.Category = node["category"].InnerText;
                        alert.Description = node["description"].InnerText;
                        alert.Id = node["id"].InnerText;
                        // An empty value leaves the new Alert's default; "1" reads back as true
                        // and "0" as false, the reverse of the writer's mapping.
                        if (node["ignored"].InnerText != "")
                        alert.Ignored = Convert.ToBoolean(Convert.ToInt32(node["ignored"].InnerText));
                        alert.Menu = node["menu"].InnerText;
                        alert.Module = node["module"].InnerText;
                        alert.ImgToken = node["imgToken"].InnerText;
                        alert.RemindMeType = Convert.ToInt32(node["remindMeType"].InnerText);
                        alert.RemindMeDate = node["remindMeDate"].InnerText;
                        alert.TargetPipe = node["targetPipe"].InnerText;
                        alert.Title = node["title"].InnerText;
                        alert.Type = node["type"].InnerText;
                        if (node["visible"].InnerText != "")
                        alert.Visible = Convert.ToBoolean(Convert.ToInt32(node["visible"].InnerText));
                        lstAlerts.Add(alert);
                    }
                }
                catch (Exception)
                {
                }

            }
            return lstAlerts;
        }

        /// <summary>
        /// Compares the argument with each alert's id element and removes only the first match; the
        /// file is saved only when something was removed. A missing file makes Load throw to the
        /// caller.
        /// </summary>
        public static void RemoveAlert(string alertCategoryType)
        {
            xmlDocument = new XmlDocument();
            xmlDocument.Load(Util.GetAppDataFolder() + APP_DATA_LORRILIA + LORRILIA_ALERT_FILE);
            XmlNode xmlNode = null;
            foreach (XmlNode node in xmlDocument[ROOT_NODE].ChildNodes)
            {
                if (node["id"].InnerText == alertCategoryType)
                {
                    xmlNode = node;
                    break;
                }
            }
            if (xmlNode != null)
            {
                xmlDocument[ROOT_NODE].RemoveChild(xmlNode);
                xmlDocument.Save(Util.GetAppDataFolder() + APP_DATA_LORRILIA + LORRILIA_ALERT_FILE);
            }
        }

        /// <summary>
        /// The first alert whose id matches wins. When none matches, this returns a new, empty
        /// Alert rather than null, and exceptions from a missing file or element reach the caller.
        /// </summary>
        public static Entity.Alert GetAlert(string alertCategoryType)
        {
            xmlDocument = new XmlDocument();
            xmlDocument.Load(Util.GetAppDataFolder() + APP_DATA_LORRILIA + LORRILIA_ALERT_FILE);
            Entity.Alert alert = new Entity.Alert();
            foreach (XmlNode node in xmlDocument[ROOT_NODE].ChildNodes)
            {
                if (node["id"].InnerText == alertCategoryType)
                {
                    alert.Category = node["category"].InnerText;
                    alert.Description = node["description"].InnerText;
                    alert.Id = node["id"].InnerText;
                    if (node["ignored"].InnerText != "")
                    alert.Ignored = Convert.ToBoolean(Convert.ToInt32(node["ignored"].InnerText));
                    alert.Menu = node["menu"].InnerText;
                    alert.Module = node["module"].InnerText;
                    alert.RemindMeType = Convert.ToInt32(node["remindMeType"].InnerText);
                    alert.RemindMeDate = node["remindMeDate"].InnerText;
                    alert.TargetPipe = node["targetPipe"].InnerText;
                    alert.Title = node["title"].InnerText;
                    alert.Type = node["type"].InnerText;
                    if (node["visible"].InnerText != "") //PRIVIVAN333 might be ""
                    alert.Visible = Convert.ToBoolean(Convert.ToInt32(node["visible"].InnerText));
                    break;
                }
            }
            return alert;
        }
        #endregion
    }
}
