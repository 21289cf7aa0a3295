/*
 * Property object for AdditionalFilesFolderNode with no members of its own; everything comes from
 * NodeProperties.
 */
#region

using System;
using System.Runtime.InteropServices;
using Microsoft.VisualStudio.Project;

#endregion

namespace SollaRo.SitecoreProject.VSIP.Hierarchy
{
    [ComVisible(true)]
    [CLSCompliant(false)]
    public class AdditionalFilesProperties : NodeProperties
    {
        public AdditionalFilesProperties(HierarchyNode node)
            : base(node)
        {
        }
    }
}
