using Business.DataAccess;
using Business.DataAccess.Interfaces;
using Entity;

namespace Business
{
    /// <summary>
    /// Business face of settings.xml.
    /// </summary>
    public class SettingsBusiness : Business<SettingsInfo, ISettingsData>
    {
        public SettingsBusiness()
        {
            this.bk = new SettingsData();
        }

        public override SettingsInfo GetInformation()
        {
            return this.bk.GetInformation();
        }

        /// <summary>
        /// A key missing from settings.xml gives "", never null; a missing file still throws.
        /// </summary>
        public string GetSettingsValue(string key)
        {
            try
            {
                return this.bk.GetSettingsValue(key) ?? "";
            }
            catch (System.NullReferenceException)
            {
                return "";
            }
        }

        public void SetSettingsValue(string key, string value)
        {
            this.bk.SetSettingsValue(key, value);
        }
    }
}
