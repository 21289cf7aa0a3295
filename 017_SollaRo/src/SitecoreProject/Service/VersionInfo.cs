namespace SollaRo.SitecoreProject.Service
{
    /// <summary>
    /// The file version of the connector
    /// </summary>
    public class VersionInfo
    {
        public int MajorVersion { get; set; }

        public int MinorVersion { get; set; }

        public int FileBuild { get; set; }

        public int FileRevision { get; set; }
    }
}
