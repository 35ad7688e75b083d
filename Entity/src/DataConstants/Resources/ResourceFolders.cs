namespace Entity.DataConstants.Resources
{
    /// <summary>
    /// Folder, under the application data folder, of the profile, settings and alert files.
    /// </summary>
    public static class ResourceFolders
    {
        public const string LOCAL_STORE = @"\LORRILIA\Local Store\";
    }
}
