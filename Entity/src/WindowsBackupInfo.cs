namespace Entity
{
    /// <summary>
    /// Status and dates of the Windows backup, as text.
    /// </summary>
    public class WindowsBackupInfo
    {
        public string winStatus { get; set; }
        public string winLastBackup { get; set; }
        public string winNextBackup { get; set; }
    }
}
