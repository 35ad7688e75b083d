namespace Business.Desktop.Alert
{
    /// <summary>
    /// The screens an alert opens (Alert.Module); also the ids of the status file's entries.
    /// </summary>
    public enum ModuleAlert : int
    {
        hardDriveScreen,
        memoryScreen,
        backupScreen,
        recoveryMediaScreen,
        latestUpdatesScreen,
        virusScreen,
        firewallScreen,
        hardwareCheckScreen,
        deviceManagerScreen,
        warrantyScreen,
        productRegistrationScreen
    }
}
