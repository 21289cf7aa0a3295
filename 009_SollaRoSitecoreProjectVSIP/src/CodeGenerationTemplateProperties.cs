/*
 * Property-grid object for a template node that adds nothing to NodeProperties; template nodes
 * create it from CreatePropertiesObject.
 */
using Microsoft.VisualStudio;
using Microsoft.VisualStudio.Package;
using System;
using System.Runtime.InteropServices;

namespace SollaRo.SitecoreProject.VSIP
{
    [CLSCompliant(false), ComVisible(true)]
    public class CodeGenerationTemplateProperties : NodeProperties
    {
        #region ctors

        public CodeGenerationTemplateProperties(HierarchyNode node)
            : base(node)
        {
        }
        #endregion
    }
}
