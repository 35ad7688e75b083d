namespace Entity
{
    /// <summary>
    /// Enterprise policy bits and the custom menu, which starts as an empty menu.
    /// </summary>
    public class LargeEnterpriseInfo
    {
        public long customFlags { get; set; }
        public long policies { get; set; }
        public CustomMenuInfo customMenu { get; set; } = new CustomMenuInfo();
    }
}
