/*
 * Holds four version number parts and a flag for whether the access guid was accepted.
 */
namespace SollaRo.Razl.Service.Data
{
    public class VersionInfo
    {
        public int MajorVersion { get; set; }
        public int MinorVersion { get; set; }
        public int FileBuild { get; set; }
        public int FileRevision { get; set; }
        public bool AccessGuidOk { get; set; }
    }
}
