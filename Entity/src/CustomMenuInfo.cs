using System.Collections.Generic;

namespace Entity
{
    /// <summary>
    /// The custom menu read from the enterprise folder; Tabs starts as an empty list.
    /// </summary>
    public class CustomMenuInfo
    {
        public string ApplicationTitle { get; set; }
        public string LogoPath { get; set; }
        public bool HasErrors { get; set; }
        public List<CustomMenuTabInfo> Tabs { get; set; } = new List<CustomMenuTabInfo>();
    }
}
