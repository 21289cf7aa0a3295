using System;
using EnvDTE;

namespace SollaRo.SitecoreProject.VSIP.Utils
{
    public class ProjectInfo
    {
        /// <summary>
        /// Gets and sets the project name
        /// </summary>
        public string UniqueName { get; set; }
        /// <summary>
        /// Gets and sets the project ID
        /// </summary>
        public Guid ProjectId { get; set; }
        /// <summary>
        /// Gets and sets the type of project
        /// </summary>
        public Guid Type { get; set; }
        /// <summary>
        /// Gets the project object
        /// </summary>
        public Project Project { get; set; }
    }
}
