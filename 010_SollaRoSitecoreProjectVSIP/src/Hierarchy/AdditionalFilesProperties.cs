using System;
using System.Runtime.InteropServices;
using Microsoft.VisualStudio;
using Microsoft.VisualStudio.Project;

namespace SollaRo.SitecoreProject.VSIP.Hierarchy
{
    /// <summary>
    /// Properties for the Additional Files hierarchy node
    /// </summary>
    [CLSCompliant(false), ComVisible(true)]
    public class AdditionalFilesProperties : NodeProperties
    {
        public AdditionalFilesProperties(HierarchyNode node) : base(node)
        {
        }
    }
}
