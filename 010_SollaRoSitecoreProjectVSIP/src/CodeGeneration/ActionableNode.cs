using System;
using System.Collections.Generic;
using System.Linq;
using Microsoft.Build.Evaluation;

namespace SollaRo.SitecoreProject.VSIP.CodeGeneration
{
    using SollaRo.SitecoreProject.VSIP.Utils;

    [System.Diagnostics.DebuggerDisplay("{_name} - {Action}")]
    internal class ActionableNode
    {
        private string _name;
        public string SitecoreItemFilePath { get; set; }
        public Actions Action { get; set; }
        //A path to the T4 template on disk (Generally is coming from template folder)
        public string CodeGenTemplate { get; set; }
        public string CodeGenData { get; set; }
        public string CodeGenNamespace { get; set; }

        public uint ID { get; set; }
        public Guid SitecoreID { get; set; }
        public string TemplateSourcePath { get; set; }
        public SitecoreItemNode Node { get; set; }
        public bool IsTemplate { get; set; }

        public ActionableNode(SitecoreItemNode node, Actions action)
        {
            SitecoreProjectNode projNode = (SitecoreProjectNode)node.ProjectMgr;

            this.Action = action;
            this.ID = node.ID;
            this.SitecoreID = projNode.Cache.SitecoreCache.GetCacheEntry(node).Id;
            this.IsTemplate = projNode.Cache.SitecoreCache.IsTemplate(node);
            this._name = node.Caption;
            this.SitecoreItemFilePath = node.ItemFilePath;
            this.CodeGenData = node.CodeGenData;

            var codeGenT4Node = node.CalculatedCodeGenTemplateNode;

            if (codeGenT4Node == null)
            {
                this.CodeGenTemplate = ((SitecoreProjectNode)node.ProjectMgr).BaseTransformFile;

                // We track the path to the source of the template (t4 file or project file)
                // This coupled with the sitecore item full filename and the template guid will
                // provide enough information to determine when we need to "re-code-gen" a file
                // because of changes to the root template (that might not modify the item directly).
                this.TemplateSourcePath = node.ProjectMgr.ProjectFile;
            }
            else
            {
                this.CodeGenTemplate = codeGenT4Node.CodeGenTemplate;

                // NOTE: Because '<None>' is a special value within the settings, we need to
                //  null it out here to make the call below happy...

                // NOTE: If the 'none' value is going to be overridden with a previously exported
                //  value from the sitecore code generation widget, we can't allow 'none' as an
                //  option for code generation template
                if (this.CodeGenTemplate == "<None>")
                {
                    this.CodeGenTemplate = "";
                }

                // We track the path to the source of the template (t4 file or project file)
                // This coupled with the sitecore item full filename and the template guid will
                // provide enough information to determine when we need to "re-code-gen" a file
                // because of changes to the root template (that might not modify the item directly).
                this.TemplateSourcePath = codeGenT4Node.ItemFilePath;

            }

            this.CodeGenNamespace = node.CodeGenCalculatedNamespace;

            this.Node = node;

        }

    }

    internal class ActionableNodeEqualityComparer : IEqualityComparer<ActionableNode>
    {
        public bool Equals(ActionableNode x, ActionableNode y)
        {
            return x.SitecoreID.Equals(y.SitecoreID);
        }

        public int GetHashCode(ActionableNode obj)
        {
            return obj.SitecoreID.GetHashCode();
        }
    }
}
