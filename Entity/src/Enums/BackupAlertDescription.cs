namespace Entity.Enums
{
    /// <summary>
    /// The backup alert's descriptions; only the namespace is used (by using lines), no member.
    /// </summary>
    public enum BackupAlertDescription
    {
    }
}
