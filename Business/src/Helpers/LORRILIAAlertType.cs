namespace Business.Helpers
{
    /// <summary>
    /// The alert types; ToString() gives the texts of Entity.AlertType.
    /// </summary>
    public enum LORRILIAAlertType : int
    {
        Critical,
        NonCritical
    }
}
