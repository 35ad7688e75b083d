using System.Collections.Generic;

namespace Entity
{
    /// <summary>
    /// One tab of the custom menu.
    /// </summary>
    public class CustomMenuTabInfo
    {
        public string Id { get; set; }
        public string Label { get; set; }
        public string IconPath { get; set; }
        public string Description { get; set; }
        public List<CustomMenuItemInfo> MenuItems { get; set; }
    }
}
