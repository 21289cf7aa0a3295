/*
 * Snapshots what code generation needs from one Sitecore item node: its action, IDs, item file
 * path, code gen data, namespace and T4 template. The template comes from the node's calculated
 * template node, or else from the project's base transform file. The comparer matches snapshots by
 * Sitecore Guid alone.
 */
using System;
using System.Collections.Generic;
using SollaRo.SitecoreProject.VSIP.CodeGeneration.Models;
using SollaRo.SitecoreCommon.Data.Items;

namespace SollaRo.SitecoreProject.VSIP.CodeGeneration
{
    [System.Diagnostics.DebuggerDisplay("{_name} - {Action}")]
    class ActionableNode
    {
        // debugging only
        string _name;

        public string SitecoreItemFilePath { get; set; }

        public Actions Action { get; set; }

        public string CodeGenTemplate { get; set; }
        public string CodeGenData { get; set; }
        public string CodeGenNamespace { get; set; }

        public uint ID { get; set; }
        public Guid SitecoreID { get; set; }

        public string TemplateSourcePath { get; set; }

        public ActionableNode(SitecoreItemNode node, Actions action)
        {
            Action = action;
            ID = node.ID;

            // When the node has no cache entry, SitecoreID keeps its default value.
            var cacheEntry = ((SitecoreProjectNode)node.ProjectMgr).Cache.SitecoreCache.GetCacheEntry(node);
            if (cacheEntry != null)
                SitecoreID = cacheEntry.Id;

            // debugging only
            _name = node.Caption;

            // the location of the Sitecore item serialization file
            SitecoreItemFilePath = node.ItemFilePath;


            CodeGenData = node.CodeGenData;
            var templateNode = node.CalculatedCodeGenTemplateNode;

            // Without a template node the base transform file applies, and the project file
            // becomes the source named in template errors.
            if (templateNode == null)
            {
                CodeGenTemplate = ((SitecoreProjectNode)node.ProjectMgr).BaseTransformFile;
                TemplateSourcePath = node.ProjectMgr.ProjectFile;
            }
            else
            {
                CodeGenTemplate = templateNode.CodeGenTemplate;

                // "<None>" becomes an empty string, which makes GetT4File throw for this node.
                if (CodeGenTemplate == "<None>")
                    CodeGenTemplate = "";

                TemplateSourcePath = templateNode.ItemFilePath;
            }

            CodeGenNamespace = node.CodeGenCalculatedNamespace;
        }
    }

    class ActionableNodeEqualityComparer : IEqualityComparer<ActionableNode>
    {
        #region IEqualityComparer<ActionableNode> Members

        public bool Equals(ActionableNode x, ActionableNode y)
        {
            // Snapshots with different actions or templates still match, and so do any whose
            // SitecoreID was never set.
            return x.SitecoreID.Equals(y.SitecoreID);
        }

        public int GetHashCode(ActionableNode obj)
        {
            return obj.SitecoreID.GetHashCode();
        }

        #endregion
    }
}
