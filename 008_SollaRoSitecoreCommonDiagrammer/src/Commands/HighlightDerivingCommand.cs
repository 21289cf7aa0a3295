/*
 * Context-menu command that narrows the diagram to the templates deriving from a selected one. It
 * follows the same path as the base-template command but calls AddDeriversOf, which draws from
 * GetDirectDerivingTemplates. The document Tag must be a DrawingDocumentTag and the selected
 * shape's Tag a ShapeTag.
 */
using SollaRo.SitecoreCommon.Data.Items;
using Nevron.Diagram;
using Nevron.Diagram.WinForm;
using Nevron.Diagram.WinForm.Commands;
using Nevron.UI.WinForm.Controls;
using System.Windows.Forms;

namespace SollaRo.SitecoreCommon.Diagrammer.Commands {
	internal class HighlightDerivingCommand : NDiagramButtonCommand {
		private static string MENU_TEXT = "Show deriving templates";

		private static string MENU_TOOLTIP = "Shows only this template and its deriving templates.";

		public static ImageList ImageListCustom = null;

		public static int COMMAND_ID = 166;

		static HighlightDerivingCommand() {
			HighlightDerivingCommand.ImageListCustom = NDWFR.ImageListAction;
		}

		public HighlightDerivingCommand():base((int)DiagramCommandRange.Custom, COMMAND_ID, MENU_TEXT, MENU_TOOLTIP) { }

		public override void Execute() {
			NView view = this.Commander.GetFocusedView();
			NShape shape = null;
			if (view != null) {
				var nodes = view.Selection.Nodes;
				shape = view.Selection.FirstNode as NShape;
				var dview = view as NDrawingView;
				if (dview != null) {
					NTool tool = dview.Controller.ActiveTool;
				}
			}
			// Without a focused view, or with no shape as the first selected node, the diagram is
			// left unchanged.
			if (shape != null) {
				var tag = shape.Tag as ShapeTag;
				TemplateItem template = tag.DataSource;

				DrawingDocumentTag docTag = (DrawingDocumentTag)this.Commander.Document.Tag;
				// On an unfiltered diagram this replaces the working set. On a filtered one it is
				// unioned with the working set, and Union drops templates already present.
				docTag.AddDeriversOf(template);
				TemplateDiagram.AddTemplatesToDiagram(docTag.TemplatesWorkingSet, this.Commander.Document, this.Commander.StatusBar);
			}
		}

		public override bool GetImageInfo(out ImageList imageList, out int imageIndex) {
			imageList = HighlightDerivingCommand.ImageListCustom;
			imageIndex = 15;
			return true;
		}
	}
}
