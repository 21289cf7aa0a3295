using System;

namespace SollaRo.SitecoreProject.VSIP.Utils
{
    public class ProjectPaths
    {
        /// <summary>
        /// Gets and sets the web project name
        /// </summary>
        public string WebProject { get; set; }
        /// <summary>
        /// gets and sets the virtual path
        /// </summary>
        public string VirtualPath { get; set; }
        /// <summary>
        /// Gets and sets the physical path
        /// </summary>
        public string PhysicalPath { get; set; }
        /// <summary>
        /// Gets and sets the project ID of this project
        /// </summary>
        public Guid ProjectId { get; set; }
    }
}
