/*
 * Supplies the properties object for a CodeGenerationTemplateNode; it adds nothing to
 * NodeProperties, so the grid shows only what the base class provides.
 */
using System;

using Microsoft.VisualStudio;
using Microsoft.VisualStudio.Shell.Interop;
using Microsoft.VisualStudio.Project;


namespace SollaRo.SitecoreProject.VSIP.Hierarchy
{
    /// <summary>
    /// The properties of a CodeGenerationTemplateNode item.
    /// </summary>
    [CLSCompliant(false), System.Runtime.InteropServices.ComVisible(true)]
    public class CodeGenerationTemplateProperties : NodeProperties
    {
        public CodeGenerationTemplateProperties(HierarchyNode node)
            : base(node)
        {
        }
    }
}
