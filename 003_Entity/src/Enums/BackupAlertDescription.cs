namespace Entity.Enums
{
    /// <summary>
    /// The Alert.Description values of the backup alert.
    /// </summary>
    public enum BackupAlertDescription
    {
        BackupNoCriticalNoTools,
        FHDisabled,
        FirstBackup,
        BackupNoCritical30,
        BackupCritical60
    }
}
