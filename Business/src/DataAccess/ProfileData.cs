/*
 * Reads and writes the flat profile.xml under the app data folder. Each public property of
 * ProfileInfo maps to the child element of <profile> with the same name. The document is loaded
 * once in the constructor and kept in memory; every write changes that copy and saves the whole
 * file back. Booleans are stored as "1" or "0", and ints and strings as their text.
 */
using System;
using System.Xml;
using System.Reflection;
using Entity;

namespace Business.DataAccess
{
    using Util;

    public class ProfileData : Data,Interfaces.IProfileData
    {
        private XmlDocument xml;
        private string profileFile;

        /// <summary>
        /// Construtor que carrega o arquivo de configuração do lorrilia
        /// </summary>
        public ProfileData()
        {
            profileFile = Util.GetAppDataFolder() + @"\LORRILIA\Local Store\profile.xml";
            xml = new XmlDocument(); 
            // Load throws if the file is missing or is not well-formed XML, so the object cannot
            // be built without a readable profile.
            xml.Load(profileFile);
        }

        public ProfileInfo GetInformation()
        {
            ProfileInfo pi = new ProfileInfo();

            PropertyInfo[] propertys = typeof(ProfileInfo).GetProperties();
            foreach (PropertyInfo pInfo in propertys)
            {
                try
                {
                    if (pInfo.PropertyType.Equals(typeof(bool)))
                    {
                        string value = GetProfileValue(pInfo.Name);
                        // Only text that converts to 1 gives true; "0" or any other integer gives
                        // false. Text that is not an integer throws and falls into the catch
                        // below.
                        if(Convert.ToInt32(value).Equals(1))
                            pInfo.SetValue(pi, true, null);
                        else
                            pInfo.SetValue(pi, false, null);
                    }
                    else
                    {
                        string value =  GetProfileValue(pInfo.Name);
                        if (pInfo.PropertyType.Equals(typeof(Int32)))
                            pInfo.SetValue(pi, Convert.ToInt32(value), null);
                        else
                            pInfo.SetValue(pi, value, null);
                    }
                }
                catch (Exception)
                {
                    // A missing element or an unconvertible value leaves this property set with
                    // null instead of stopping the loop, so one bad key does not block the others.
                    pInfo.SetValue(pi, null, null);
                }
            }
            return pi;
        }

        /// <summary>
        /// Pega o valor do profile com o nome da key passada
        /// </summary>
        /// <param name="key"></param>
        /// <returns></returns>
        public string GetProfileValue(string key)
        {
            // A missing <profile> or key element makes the indexer return null, and InnerText then
            // throws NullReferenceException.
            return xml["profile"][key].InnerText;
        }

        /// <summary>
        /// Seta o valor de uma key no arquivo de profile
        /// </summary>
        /// <param name="key"></param>
        /// <param name="value"></param>
        public void SetProfileValue(string key, string value)
        {
            xml["profile"][key].InnerText = value;
            xml.Save(profileFile);
        }

        /// <summary>
        /// Salva os parametros do profile passado no arquivo de profile
        /// </summary>
        /// <param name="profile"></param>
        public void SaveProfileInfo(ProfileInfo profile)
        {
            Type myType = typeof(ProfileInfo);
            PropertyInfo[] myArrayPropertyInfo = myType.GetProperties();

            string value = string.Empty;
            foreach (PropertyInfo pInfo in myArrayPropertyInfo)
            {
                value = string.Empty;
                // Null values and values of other types are written as empty strings. Each
                // property makes its own SetProfileValue call, so the file is saved once per
                // property.
                if ((pInfo.GetValue(profile, null) is String) ||
                    (pInfo.GetValue(profile, null) is int))
                    value = pInfo.GetValue(profile, null).ToString();

                else if (pInfo.GetValue(profile, null) is bool)
                    value = Convert.ToBoolean(pInfo.GetValue(profile, null)) ? "1" : "0";

                SetProfileValue(pInfo.Name, value);
            }
        }
    }
}
