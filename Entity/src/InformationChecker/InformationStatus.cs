namespace Entity.InformationChecker
{
    /// <summary>
    /// The outcome of checking a piece of information; only the namespace is used (by using
    /// lines), no member.
    /// </summary>
    public enum InformationStatus
    {
    }
}
