namespace Entity
{
    /// <summary>
    /// The user's password and screen saver lock settings, as text.
    /// </summary>
    public class PasswordInfo
    {
        public string FullName { get; set; }
        public string PasswordRequired { get; set; }
        public string ActiveResumeLogon { get; set; }
        public string ActiveResumeScreen { get; set; }
    }
}
