namespace Entity.InformationChecker
{
    /// <summary>
    /// Enum form of AlertType: the outcome of checking a piece of information.
    /// </summary>
    public enum InformationStatus
    {
        None,
        Critical,
        NonCritical
    }
}
