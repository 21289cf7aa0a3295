/*
 * Hosts a template diagram in a Visual Studio tool window and feeds it the templates of a Sitecore
 * project. LoadSitecoreItems builds a VsipSitecoreDataSource, which reads every template item node
 * in the project cache, parses each into a template and skips repeated IDs; the diagram then loads
 * from that source. Double-clicking a shape maps its template path to a project item and runs that
 * node's default action.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Runtime.InteropServices;
using SollaRo.SitecoreCommon.Data;
using SollaRo.SitecoreCommon.Data.Items;
using SollaRo.SitecoreCommon.Diagrammer;
using SollaRo.SitecoreProject.VSIP.Utils;
using Microsoft.VisualStudio.Shell;

namespace SollaRo.SitecoreProject.VSIP.ToolWindows
{
    /// <summary>
    /// The GUID identifies this tool window type to the Visual Studio shell.
    /// </summary>
    [Guid("4801C938-867E-42a5-9F1C-31158A163398")]
    public class SitecoreItemDesignerToolWindow : ToolWindowPane
    {
        SitecoreProjectNode _project;
        TemplateDiagram _itemDesigner;

        public SitecoreItemDesignerToolWindow() :
            base(null)
        {
            Caption = Resources.SitecoreItemDesigner;
            BitmapResourceID = 301;
            BitmapIndex = 1;

            _itemDesigner = new TemplateDiagram(true);
            _itemDesigner.ShapeDoubleClicked += new TemplateDiagram.ShapeDoubleClickedEventHandler(_itemDesigner_ShapeDoubleClicked);
        }

        /// <summary>
        /// The shell displays whatever control this returns, here the diagram.
        /// </summary>
        public override System.Windows.Forms.IWin32Window Window
        {
            get
            {
                return _itemDesigner;
            }
        }

        /// <summary>
        /// Must run before any double-click is handled, because the handler uses _project; each
        /// call replaces the data source and reloads the diagram.
        /// </summary>
        internal void LoadSitecoreItems(SitecoreProjectNode project)
        {
            _project = project;

            var ds = new VsipSitecoreDataSource(project);
            _itemDesigner.DataSource = ds;
            _itemDesigner.LoadDiagram();
        }

        private void _itemDesigner_ShapeDoubleClicked(object sender, ShapeEventArgs e)
        {
            // Shapes without a template or path are ignored. Otherwise the path becomes a project
            // item path under the project folder, and the node found there runs its default action
            // if it is a SitecoreItemNode.
            if (e.Template != null && !string.IsNullOrEmpty(e.Template.Path))
            {
                var location = System.IO.Path.Combine(_project.ProjectFolder, Support.MakeProjectItemPath(e.Template.Path));
                var node = _project.FindChild(location) as SitecoreItemNode;
                if (node != null)
                    node.DefaultNodeAction();
            }
        }
    }

    public class VsipSitecoreDataSource : SitecoreDataSource
    {
        public override string Description
        {
            get { return "Team Development for Sitecore"; }
        }

        /// <summary>
        /// IDs of templates already added, so a template reached through more than one node is
        /// listed once.
        /// </summary>
        HashSet<Guid> _itemsAdded;

        public VsipSitecoreDataSource(Microsoft.VisualStudio.Package.HierarchyNode currentNode)
        {
            Items = new List<IItem>();
            _itemsAdded = new HashSet<Guid>();
            LoadItems(currentNode);
        }

        /// <summary>
        /// Flattens the item tree through Children and keeps only the templates, so nested
        /// templates are included.
        /// </summary>
        public override IEnumerable<TemplateItem> Templates
        {
            get
            {
                return Items.SelectRecursive(i => i.Children).OfType<TemplateItem>();
            }
        }

        public override IItem GetItem(Guid itemID)
        {
            return Items.FindRecursive(i => i.Children, i => i.ID == itemID);
        }

        /// <summary>
        /// ProjectMgr must be a SitecoreProjectNode; a file for which Factory.GetTemplate returns
        /// null is skipped.
        /// </summary>
        void LoadItems(Microsoft.VisualStudio.Package.HierarchyNode currentNode)
        {
            var folder = currentNode.ProjectMgr.ProjectFolder;

            foreach (var item in ((SitecoreProjectNode)currentNode.ProjectMgr).Cache.SitecoreCache.GetTemplateItemNodes())
            {
                var template = Factory.GetTemplate(item.ItemFilePath);
                if (template != null && !_itemsAdded.Contains(template.ID))
                {
                    Items.Add(template);
                    _itemsAdded.Add(template.ID);
                }
            }
        }
    }
}
