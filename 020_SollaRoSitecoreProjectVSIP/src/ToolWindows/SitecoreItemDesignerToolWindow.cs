/*
 * Hosts a template diagram in a tool window and links it to a project. LoadSitecoreItems gives the
 * diagram a data source of that project's templates and draws it. Double-clicking a template shape
 * maps the template's path to a file in the project folder and runs the default action of the
 * matching item node.
 */
using SollaRo.SitecoreCommon.Data.Items;
using SollaRo.SitecoreCommon.Diagrammer;
using SollaRo.SitecoreProject.VSIP.Utils;
using Microsoft.VisualStudio.Shell;
using System;
using System.IO;
using System.Runtime.InteropServices;
using System.Windows.Forms;

namespace SollaRo.SitecoreProject.VSIP.ToolWindows
{
    /// <summary>
    /// SitecoreItemDesignerToolWindow.
    /// </summary>
    [Guid("4801C938-867E-42a5-9F1C-31158A163398")]
    public class SitecoreItemDesignerToolWindow : ToolWindowPane
    {
        #region Fields

        /// <summary>
        /// Set by LoadSitecoreItems; the double-click handler reads its folder and tree, so it must
        /// be loaded first.
        /// </summary>
        private SitecoreProjectNode _project;
        private TemplateDiagram _itemDesigner;
        #endregion

        #region Constructor

        /// <summary>
        /// Initializes a new instance of the <see cref="ToolWindows.SitecoreItemDesignerToolWindow" /> class.
        /// </summary>
        public SitecoreItemDesignerToolWindow()
            : base(null)
        {
            this.Caption = Resources.SitecoreItemDesigner;
            this.BitmapResourceID = 301;
            this.BitmapIndex = 1;
            // The diagram control is created inside a system-aware DPI scope, which ends when the
            // using block closes.
            using (DpiHostingBehaviorHelper.EnterDpiScope(DpiHostingBehaviorHelper.DpiAwarenessContext.SystemAware))
            { 
                _itemDesigner = new TemplateDiagram(true);
                _itemDesigner.ShapeDoubleClicked += _itemDesigner_ShapeDoubleClicked;
            }
        }
        #endregion

        #region Properties

        /// <summary>
        /// This property returns the handle to the user control that should
        /// be hosted in the Tool Window.
        /// </summary>
        /// <value>The window.</value>
        public override IWin32Window Window
        {
            get { return _itemDesigner; }
        }
        #endregion

        #region Methods

        /// <summary>
        /// Loads the sitecore items.
        /// </summary>
        /// <param name="project">The project.</param>
        internal void LoadSitecoreItems(SitecoreProjectNode project)
        {
            _project = project;
            // A new data source is built on each load, so the diagram shows the project's
            // templates as they are now.
            VsipSitecoreDataSource ds = new VsipSitecoreDataSource(project);
            _itemDesigner.DataSource = ds;
            _itemDesigner.LoadDiagram();
        }

        private void _itemDesigner_ShapeDoubleClicked(object sender, ShapeEventArgs e)
        {
            // Shapes without a template or with an empty template path do nothing.
            if (e.Template != null && !String.IsNullOrEmpty(e.Template.Path))
            {
                // The template path is turned into an item file path with the project's
                // serialization file extension and joined to the project folder.
                string path = Path.Combine(_project.ProjectFolder, Support.MakeProjectItemPath(e.Template.Path, _project.GetSerializationFileExtension()));
                // If no node matches, or the match is not a SitecoreItemNode, the double-click is
                // ignored.
                SitecoreItemNode node = _project.FindChild(path) as SitecoreItemNode;
                if (node != null)
                {
                    node.DefaultNodeAction();
                }
            }
        }

        #endregion

    }
}
