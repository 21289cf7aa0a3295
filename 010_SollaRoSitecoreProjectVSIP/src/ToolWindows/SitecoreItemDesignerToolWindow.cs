using System;
using System.IO;
using System.Runtime.InteropServices;
using System.Windows.Forms;
using Microsoft.VisualStudio.Shell;
using Microsoft.VisualStudio.Shell.Interop;
using Microsoft.VisualStudio.OLE.Interop;
using Microsoft.VisualStudio.Project;
using SollaRo.SitecoreCommon.Data;
using SollaRo.SitecoreCommon.Data.Items;
using SollaRo.SitecoreCommon.Diagrammer;
using Microsoft.Build.Evaluation;
using System.Collections.Generic;
using System.Linq;
using SollaRo.SitecoreProject.VSIP.Utils;

namespace SollaRo.SitecoreProject.VSIP.ToolWindows {

	[ Guid("4801C938-867E-42a5-9F1C-31158A163398") ]
	public class SitecoreItemDesignerToolWindow : ToolWindowPane {
		SitecoreProjectNode _project;
		TemplateDiagram _itemDesigner;

		public SitecoreItemDesignerToolWindow() : base(null) {
			// Set the window title reading it from the resources.
			this.Caption = Resources.SitecoreItemDesigner;
			// Set the image that will appear on the tab of the window frame
			// when docked with an other window
			// The resource ID correspond to the one defined in the resx file
			// while the Index is the offset in the bitmap strip. Each image in
			// the strip being 16x16.
			this.BitmapResourceID = 301;
			this.BitmapIndex = 1;

			_itemDesigner = new TemplateDiagram(true);
			_itemDesigner.ShapeDoubleClicked += _itemDesigner_ShapeDoubleClicked;
		}

		public override IWin32Window Window {
			get { return _itemDesigner; }
		}

		internal void LoadSitecoreItems(SitecoreProjectNode project) {
			_project = project;
			var ds = new VsipSitecoreDataSource(project);
			_itemDesigner.DataSource = ds;
			_itemDesigner.LoadDiagram();
		}

		private void _itemDesigner_ShapeDoubleClicked(object sender, ShapeEventArgs e) {
			if (e.Template != null && !string.IsNullOrEmpty(e.Template.Path)) {
				var templatePath = Path.Combine(_project.ProjectFolder, e.Template.Path.MakeProjectItemPath(_project.GetSerializationFileExtension()));
				var jumpToNode = _project.FindChild(templatePath) as SitecoreItemNode;
				if (jumpToNode != null) {
					jumpToNode.DefaultNodeAction();
				}
			}
		}
	}
	public class VsipSitecoreDataSource : SitecoreDataSource {
		private HashSet<Guid> _itemsAdded;
		public override string Description => "Team Development for Sitecore";

		public VsipSitecoreDataSource(HierarchyNode currentNode) {
            Items = new List<IItem>();
			_itemsAdded = new HashSet<Guid>();
			LoadItems(currentNode);
		}
		public override IEnumerable<TemplateItem> Templates {
			get {
				return Items.SelectRecursive(i => i.Children).OfType<TemplateItem>();
			}
		}

		public override IItem GetItem(Guid itemID) {
			return Items.FindRecursive(i => i.Children, i => i.ID == itemID);
		}

		private void LoadItems(HierarchyNode currentNode) {
			var project = (SitecoreProjectNode)currentNode.ProjectMgr;
			var templateFiles = project.Cache.SitecoreCache.GetTemplateItemNodes();
			foreach (var templateFile in templateFiles) {
				var t = Factory.GetTemplate(templateFile.ItemFilePath);
				if (t != null) {
					if (!_itemsAdded.Contains(t.ID)) {
						Items.Add(t);
						_itemsAdded.Add(t.ID);
					}
				}
			}
		}
	}
}
