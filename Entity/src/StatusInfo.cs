namespace Entity
{
    /// <summary>
    /// The alert status of one screen, e.g. Id "warrantyScreen", Status "Critical".
    /// </summary>
    public class StatusInfo
    {
        public string Id { get; set; }
        public string Status { get; set; }
    }
}
