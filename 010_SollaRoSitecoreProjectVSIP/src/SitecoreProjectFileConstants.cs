namespace SollaRo.SitecoreProject.VSIP
{
    /// <summary>
    /// Metadata names of the SitecoreItem items in a .scproj file.
    /// </summary>
    public static class SitecoreProjectFileConstants
    {
        public const string Include = "Include";
        public const string SitecoreName = "SitecoreName";
        public const string ChildItemSynchronization = "ChildItemSynchronization";
        public const string ItemDeployment = "ItemDeployment";
        public const string ExcludeItemFrom = "ExcludeItemFrom";
        public const string DeployAlwaysFields = "DeployAlwaysFields";
        public const string CodeGenTemplate = "CodeGenTemplate";
        public const string CodeGenData = "CodeGenData";
        public const string CodeGenNamespace = "CodeGenNamespace";
    }
}
