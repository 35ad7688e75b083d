namespace Entity
{
    /// <summary>
    /// Registration date of this machine, as text; Cached when it comes from the saved setting.
    /// </summary>
    public class ProductRegistrationInfo
    {
        public string RegistrationDate { get; set; }
        public bool Cached { get; set; }
        public Alert Alert { get; set; }
    }
}
