namespace SollaRo.SitecoreProject.Service
{
    /// <summary>
    /// The action a history entry records
    /// </summary>
    public enum HistoryAction
    {
        Unknown = 0,
        AddedVersion = 1,
        Copied = 2,
        Created = 3,
        Deleted = 4,
        Moved = 5,
        Saved = 6,
        RemovedVersion = 7
    }
}
