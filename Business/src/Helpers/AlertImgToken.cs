namespace Business.Helpers
{
    /// <summary>
    /// The alert image tokens; ToString() gives the texts of Entity.AlertImage.
    /// </summary>
    public enum AlertImgToken : int
    {
        warrantyAlert
    }
}
