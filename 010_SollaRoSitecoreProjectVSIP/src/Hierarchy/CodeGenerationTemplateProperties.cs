/*
 * Properties object for code generation template nodes; it adds nothing to NodeProperties, so only
 * the base properties appear.
 */
using System;
using Microsoft.VisualStudio.Project;

namespace SollaRo.SitecoreProject.VSIP.Hierarchy
{
    [CLSCompliant(false)]
    [System.Runtime.InteropServices.ComVisible(true)]
    public class CodeGenerationTemplateProperties : Microsoft.VisualStudio.Project.NodeProperties
    {
        public CodeGenerationTemplateProperties(Microsoft.VisualStudio.Project.HierarchyNode node)
            : base(node)
        {
        }
    }
}
