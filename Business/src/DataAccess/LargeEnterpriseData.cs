/*
 * Reads custom settings from the Windows registry and from a folder of XML files. The folder
 * lookup and the flag lookup try four places in turn and stop at the first hit: the policy key
 * under HKLM, the policy key under HKCU, the plain key under HKLM, and the plain key under HKCU.
 * On 64-bit systems all four go through Wow6432Node. GetCustomFlags turns the names of
 * CustomFlagsEnum into a bit mask and records which bits came from policy keys. GetCustomMenuInfo
 * loads Custom.xml and a locale resources file from the custom folder into tab and menu-item
 * entities.
 */
namespace Business.DataAccess {
    using System;
    using System.Collections.Generic;
    using System.IO;
    using System.Linq;
    using System.Management;
    using System.Xml;
    using System.ComponentModel;
    using System.Drawing;
    using System.Runtime.CompilerServices;
    using System.Runtime.InteropServices;
    using System.Text.RegularExpressions;
    using Microsoft.Win32;
    using Util;
    using Business.DataAccess.Interfaces;

    public class LargeEnterpriseData : Data, ILargeEnterpriseData {

        /// <summary>
        /// Returns the subkey's "CustomFolder" value as text. It returns null when the subkey or
        /// the value is missing, and the key is closed before the value is converted.
        /// </summary>
        private string ReadRegFolder(RegistryKey baseReg, string path) {
            string retorno = null;
            RegistryKey reg = null;
            reg = baseReg.OpenSubKey(path);
            if (reg != null) {
                object valor = reg.GetValue("CustomFolder");
                reg.Close();
                if (valor != null) retorno = valor.ToString();
            }
            return retorno;
        }
        public string GetCustomFolder() {
            string folder = null;
            string path = null;
            // Wow6432Node holds the 32-bit registry view on 64-bit Windows, so every lookup below
            // reads that view.
            if (InitialValuesBusiness.Is64BitOperatingSystem)
                path = "SOFTWARE\\Wow6432Node\\";
            else
                path = "SOFTWARE\\";

            // Read in HKLM GPO folder
            folder = ReadRegFolder(Registry.LocalMachine, path + "Policies\\Evritra\\Evritra Solution Center\\Customizations");
            // An empty value counts as not found, so an empty policy entry falls through to the
            // next place.
            if (!string.IsNullOrEmpty(folder)) {
                return folder;
            }

            folder = ReadRegFolder(Registry.CurrentUser, path + "Policies\\Evritra\\Evritra Solution Center\\Customizations");
            if (!string.IsNullOrEmpty(folder)) {
                return folder;
            }

            folder = ReadRegFolder(Registry.LocalMachine, path + "Evritra\\Evritra Solution Center\\Customizations");
            if (!string.IsNullOrEmpty(folder)) {
                return folder;
            }

            // The last place is returned as is, so the result may be null or empty when no place
            // holds a value.
            folder = ReadRegFolder(Registry.CurrentUser, path + "Evritra\\Evritra Solution Center\\Customizations");
            return folder;
        }

        /// <summary>
        /// Splits the flag name at '_': the first part names a subkey and the second part names a
        /// value. For example, "A_B" reads value "B" under path + "\A". A name without '_' makes
        /// the [1] index throw.
        /// </summary>
        private bool? ReadRegValues(RegistryKey baseReg, string path, string flagName) {
            bool? tem = null;

            string group = flagName.Split('_')[0];
            string key = flagName.Split('_')[1];

            RegistryKey reg = baseReg.OpenSubKey(path + "\\" + group);
            if (reg != null) {
                object valor = reg.GetValue(key);
                reg.Close();
                // The value must be a DWORD, because the unboxing cast to int throws for other
                // registry types. Any nonzero number gives true and 0 gives false.
                if (valor != null)
                    return Convert.ToBoolean((int)valor);
            }

            // Still null here, which means the subkey or the value is absent and tells the caller
            // to try the next place.
            return tem;

        }
        /// <summary>
        /// Verificar se o registro existe para valor da flag na GPO
        /// </summary>
        /// <param name="flagName"></param>
        /// <returns></returns>
        private bool? ReadFlag(string flagName, out bool isPolicy) {
            // isPolicy becomes true only when the value comes from one of the two policy keys. A
            // hit under a plain key leaves it false.
            isPolicy = false;
            string path;

            if (InitialValuesBusiness.Is64BitOperatingSystem) path = "SOFTWARE\\Wow6432Node\\"; else path = "SOFTWARE\\";

            // Read in HKLM GPO
            bool? tem = ReadRegValues(Registry.LocalMachine, path + "Policies\\Evritra\\Evritra Solution Center\\", flagName);
            if (tem != null) {
                isPolicy = true;
                return tem;
            }

            // Read in HCU GPO
            tem = ReadRegValues(Registry.CurrentUser, path + "Policies\\Evritra\\Evritra Solution Center\\", flagName);
            if (tem != null) {
                isPolicy = true;
                return tem;
            }

            // Read in HKLM
            tem = ReadRegValues(Registry.LocalMachine, path + "Evritra\\Evritra Solution Center\\", flagName);
            if (tem != null)
                return tem;

            // Read in HCU
            return ReadRegValues(Registry.CurrentUser, path + "Evritra\\Evritra Solution Center\\", flagName);

        }
        /// <summary>
        /// Every flag starts as shown. Names containing "_SA" skip the registry and stay shown,
        /// while the others can be switched off by a registry value of 0.
        /// </summary>
        public long GetCustomFlags(Entity.LargeEnterpriseInfo info, ref bool hasLERegistry) {
            long customFlags = 0;
            string[] values = Enum.GetNames(typeof(Entity.CustomFlagsEnum)); //pegar do enumeration de flags CustomFlagsEnum;
            foreach (string flag in values) {
                bool isPolicy = false;

                // The unboxing cast succeeds only when the underlying type of CustomFlagsEnum is
                // long.
                long flagValue = (long)Enum.Parse(typeof(Entity.CustomFlagsEnum), flag);

                bool bMostrar = true;
                if (!flag.Contains("_SA")) {
                    bool? bMostrarValor = ReadFlag(flag, out isPolicy);
                    if (bMostrarValor != null) {
                        bMostrar = (bool)bMostrarValor;
                        // hasLERegistry is only ever set to true here and never reset, so the
                        // caller's value survives when no flag is found.
                        hasLERegistry = true;
                    }
                }

                if (bMostrar) {
                    // XOR adds a value that is not yet in the mask. A value that two names share
                    // would cancel itself out.
                    customFlags ^= flagValue; // Add/Remove
                }

                if (isPolicy) {
                    // info must be non-null whenever any flag comes from a policy key. isPolicy is
                    // reset for each name, so "_SA" names never reach this line.
                    info.policies ^= flagValue; // Add the policy value 
                }
            }
            return customFlags;
        }

        // Read custom resources file name by the current Thread UI Culture
        // Returns a default value if the locale specified doesn't have a custom resource file
        private string resourcesFolderName = string.Empty;
        /// <summary>
        /// Built once and cached. For example, a UI culture "pt-BR" gives
        /// "resources\pt_BR\resources.xml", and later culture changes are not picked up.
        /// </summary>
        private string ResourcesFolderName {
            get {
                if (string.IsNullOrEmpty(resourcesFolderName)) {
                    string locale = System.Globalization.CultureInfo.CurrentUICulture.ToString().Replace('-', '_');
                    // If you want to have one resource file per locale
                    string baseResourcesPath = @"resources\{0}\resources.xml";
                    resourcesFolderName = string.Format(baseResourcesPath, locale);
                }
                return resourcesFolderName;
            }
        }
        /// <summary>
        /// Returns null when the folder does not exist or a FileNotFoundException is raised. Any
        /// other exception leaves a partly filled object with HasErrors set.
        /// </summary>
        public Entity.CustomMenuInfo GetCustomMenuInfo(string customFolderPath) {
            Entity.CustomMenuInfo customMenuInfo = null;

            // The custom folder exists
            if (Directory.Exists(customFolderPath)) {
                customMenuInfo = new Entity.CustomMenuInfo();
                customMenuInfo.Tabs = new List<Entity.CustomMenuTabInfo>();
                string menuXmlPath = Path.Combine(customFolderPath, "Custom.xml");

                string resourcesXmlPath = Path.Combine(customFolderPath, ResourcesFolderName);
                // If the locale resources file doesn't exist, then use the default one
                if (!File.Exists(resourcesXmlPath)) {
                    // Falls back to en_US. If the fallback folder is missing too, the load raises
                    // DirectoryNotFoundException, which ends in HasErrors rather than null.
                    resourcesXmlPath = Path.Combine(customFolderPath, @"resources\en_US\resources.xml");
                }
                string customIconFolderPath = Path.Combine(customFolderPath, "Icon");

                try {
                    // The menu file loads before the resources file, so a missing Custom.xml
                    // returns null before the resources are touched.
                    XmlDocument xmlDocumentMenu = LoadXmlDocument(menuXmlPath);

                    // Load the resources file and the custom icon folder
                    XmlDocument xmlDocumentResources = LoadXmlDocument(resourcesXmlPath);

                    // Application title (Optional)
                    XmlElement xmlElementResourceAppTitle = xmlDocumentResources["resources"]["ApplicationTitle"];
                    if (xmlElementResourceAppTitle != null)
                        customMenuInfo.ApplicationTitle = xmlElementResourceAppTitle.InnerText;

                    // Application logo (Optional)
                    customMenuInfo.LogoPath = Path.Combine(customIconFolderPath, "logo.png");
                    // An empty LogoPath means no logo.png exists in the Icon folder.
                    if (!File.Exists(customMenuInfo.LogoPath)) customMenuInfo.LogoPath = "";

                    // Read tab information (first level of nodes)
                    foreach (XmlElement xmlElementMenu in xmlDocumentMenu["menu"].OfType<XmlElement>()) {
                        Entity.CustomMenuTabInfo customMenuTabInfo = new Entity.CustomMenuTabInfo();
                        customMenuTabInfo.Id = GetAttributeValue(xmlElementMenu, "id");
                        customMenuTabInfo.Label = GetTranslatedAttributeValue(xmlElementMenu, "label", xmlDocumentResources);
                        customMenuTabInfo.IconPath = GetIconPath(xmlElementMenu, "icon", customIconFolderPath);
                        customMenuTabInfo.Description = GetTranslatedAttributeValue(xmlElementMenu, "tooltip", xmlDocumentResources);

                        customMenuTabInfo.MenuItems = new List<Entity.CustomMenuItemInfo>();

                        // The tab is added before its items are read, so after an error it stays
                        // in Tabs with only the items read so far.
                        customMenuInfo.Tabs.Add(customMenuTabInfo);

                        // Read menu items inside the tab information node
                        foreach (XmlElement xmlElementMenuItem in xmlElementMenu.OfType<XmlElement>()) {
                            Entity.CustomMenuItemInfo customMenuItemInfo = new Entity.CustomMenuItemInfo();
                            customMenuItemInfo.Id = GetAttributeValue(xmlElementMenuItem, "id");
                            customMenuItemInfo.Label = GetTranslatedAttributeValue(xmlElementMenuItem, "label", xmlDocumentResources);
                            customMenuItemInfo.IconPath = GetIconPath(xmlElementMenuItem, "icon", customIconFolderPath);
                            // Item icons are cleared when their file is missing. Tab icons are not
                            // checked this way.
                            if (!File.Exists(customMenuItemInfo.IconPath)) customMenuItemInfo.IconPath = string.Empty;
                            customMenuItemInfo.Type = GetAttributeValue(xmlElementMenuItem, "type");
                            customMenuItemInfo.Command = GetAttributeValue(xmlElementMenuItem, "command");
                            customMenuItemInfo.Parameters = GetAttributeValue(xmlElementMenuItem, "params");
                            // Mark the menu items pointing to a non existent file
                            if (IsInvalidExecutable(customMenuItemInfo)) customMenuItemInfo.HasError = true;
                            customMenuTabInfo.MenuItems.Add(customMenuItemInfo);
                        }
                    }
                } catch (FileNotFoundException) {
                    customMenuInfo = null;
                } catch (Exception) {
                    customMenuInfo.HasErrors = true;
                }
            }
            return customMenuInfo;
        }

        private XmlDocument LoadXmlDocument(string filename) {
            XmlDocument document = new XmlDocument();
            // A null resolver stops the parser from fetching external DTDs or entities named in
            // the files.
            document.XmlResolver = null;
            document.Load(filename);
            return document;
        }
        /// <summary>
        /// Returns an empty string, never null, when the element, its attributes or the named
        /// attribute is missing.
        /// </summary>
        private string GetAttributeValue(XmlElement xmlElement, string attributeName) {
            string attributeValue = string.Empty;

            // Check the element or the attribute isn't null
            if (xmlElement != null && xmlElement.Attributes != null && xmlElement.Attributes[attributeName] != null) {
                attributeValue = xmlElement.Attributes[attributeName].Value;
            }
            return attributeValue;
        }
        /// <summary>
        /// Only values in the form $(id) are translated, and anything else gives an empty string.
        /// For example, label="$(Tools)" matches with group 1 "Tools" and yields the inner text of
        /// &lt;resources&gt;&lt;Tools&gt;. Only the first match is used, and text around it is
        /// dropped.
        /// </summary>
        private string GetTranslatedAttributeValue(XmlElement xmlElement, string attributeName, XmlDocument xmlTranslations) {
            string attributeValue = string.Empty;
            string rawValue = GetAttributeValue(xmlElement, attributeName);
            string pattern = @"\$\((\w+)\)";

            // If the attribute have the pattern $(id) is a resource and it need be treated
            if (!string.IsNullOrEmpty(rawValue) && Regex.IsMatch(rawValue, pattern)) {
                string translationId = Regex.Match(rawValue, pattern).Groups[1].Value;
                // A missing resource element makes this throw, which the caller turns into
                // HasErrors.
                attributeValue = xmlTranslations["resources"][translationId].InnerText;
            }
            return attributeValue;
        }
        /// <summary>
        /// Does not check that the file exists. If the attribute holds a rooted path, Path.Combine
        /// returns that path unchanged.
        /// </summary>
        private string GetIconPath(XmlElement xmlElement, string attributeName, string iconFolderPath) {
            string iconRelativePath = string.Empty;
            string iconName = GetAttributeValue(xmlElement, attributeName);

            if (!string.IsNullOrEmpty(iconName)) {
                iconRelativePath = Path.Combine(iconFolderPath, iconName);
            }

            return iconRelativePath;
        }
        /// <summary>
        /// Only items whose Type is exactly "exe" are checked. Any exception during the check
        /// counts as valid.
        /// </summary>
        private bool IsInvalidExecutable(Entity.CustomMenuItemInfo menuItem) {
            bool result = false;
            try {
                if (menuItem.Type == "exe") {
                    // Check if the "command" value is null or doesn't point to an existing file 
                    if (string.IsNullOrEmpty(menuItem.Command) || !File.Exists(menuItem.Command)) {
                        result = true;
                    }
                }
            } catch (Exception) { ; }
            return result;
        }
    }
}
