/*
 * Carries a snapshot of install progress: whether it has finished and the latest status message
 * text.
 */
using System;

namespace SollaRo.SitecoreProject.Service.Packaging
{
    /// <summary>
    /// Package installation status
    /// </summary>
    [Serializable]
    public class PackageInstallStatus
    {
        public bool Complete { get; set; }
        public string Status { get; set; }
    }
}
