using System;
using System.Runtime.InteropServices;
using Microsoft.VisualStudio.Project;

namespace SollaRo.SitecoreProject.VSIP.Hierarchy
{
    /// <summary>
    /// Properties for the Sitecore Roles hierarchy node
    /// </summary>
    [CLSCompliant(false), ComVisible(true)]
    public class SitecoreRolesProperties : NodeProperties
    {
        public SitecoreRolesProperties(HierarchyNode node) : base(node)
        {
        }
    }
}
