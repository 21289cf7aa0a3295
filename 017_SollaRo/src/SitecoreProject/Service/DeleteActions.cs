namespace SollaRo.SitecoreProject.Service
{
    /// <summary>
    /// How an item is removed from Sitecore
    /// </summary>
    public enum DeleteActions
    {
        Delete = 0,
        SitecoreRecycle = 1
    }
}
