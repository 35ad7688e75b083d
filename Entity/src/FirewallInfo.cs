/*
 * Holds one firewall product's readings with no logic; each flag stays the string given, and unset
 * properties, Alert included, stay null.
 */
namespace Entity
{
    /// <summary>
    /// One firewall product; flags are text.
    /// </summary>
    public class FirewallInfo
    {
        public string FireWallInstalled { get; set; }
        public string ProductName { get; set; }
        public string Enabled { get; set; }
        public string Native { get; set; }
        public string DIV { get; set; }
        public string ERRO { get; set; }
        public Alert Alert { get; set; }
    }
}
