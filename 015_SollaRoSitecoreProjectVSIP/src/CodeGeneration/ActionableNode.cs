/*
 * Captures a snapshot of one item node for a code generation pass. The constructor reads the node,
 * its project and the project's cache once, then stores the action, ids, file path, data,
 * namespace and the chosen template, so later steps need not query the hierarchy again.
 * ActionableNodeEqualityComparer treats two snapshots as equal when their SitecoreID matches,
 * whatever their Action or file path.
 */
using System;

using EnvDTE;
using Microsoft.VisualStudio.Project;
using SollaRo.SitecoreProject.VSIP.Hierarchy;
using SollaRo.SitecoreProject.VSIP.Utils;

namespace SollaRo.SitecoreProject.VSIP.CodeGeneration
{
    [System.Diagnostics.DebuggerDisplay("{_name} - {Action}")]
    class ActionableNode
    {
        string _name;

        public string SitecoreItemFilePath { get; set; }
        public Actions Action { get; set; }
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
            var projectNode = (node.ProjectMgr as SitecoreProjectNode);
            Action = action;
            ID = node.ID;
            SitecoreID = projectNode.Cache.SitecoreCache.GetCacheEntry(node).Id;
            IsTemplate = projectNode.Cache.SitecoreCache.IsTemplate(node);
            _name = node.Caption;
            SitecoreItemFilePath = node.ItemFilePath;
            CodeGenData = node.CodeGenData;
            var calcNode = node.CalculatedCodeGenTemplateNode;

            // With no calculated template node, the project's BaseTransformFile is used and the
            // project file is recorded as where that choice came from.
            if (null == calcNode)
            {
                CodeGenTemplate = ((SitecoreProjectNode)node.ProjectMgr).BaseTransformFile;
                TemplateSourcePath = node.ProjectMgr.ProjectFile;
            }
            else
            {
                CodeGenTemplate = calcNode.CodeGenTemplate;
                // The literal "<None>" is stored as an empty string, so callers see an empty
                // template rather than that marker.
                if (CodeGenTemplate == "<None>")
                    CodeGenTemplate = "";
                TemplateSourcePath = calcNode.ItemFilePath;
            }
            CodeGenNamespace = node.CodeGenCalculatedNamespace;

            Node = node;
        }
    }

    class ActionableNodeEqualityComparer : System.Collections.Generic.IEqualityComparer<ActionableNode>
    {
        public bool Equals(ActionableNode x, ActionableNode y)
        {
            // Only SitecoreID is compared, so a set built with this comparer keeps one entry per
            // item even when two nodes carry different actions.
            return x.SitecoreID.Equals(y.SitecoreID);
        }

        public int GetHashCode(ActionableNode obj)
        {
            return obj.SitecoreID.GetHashCode();
        }
    }
}
