namespace Entity
{
    /// <summary>
    /// The menu buttons an alert can point to; the member name is the Alert.Menu value.
    /// </summary>
    public enum ButtonIdentifier
    {
        system,
        support
    }
}
