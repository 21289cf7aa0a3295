/*
 * Context-menu command that narrows the diagram to a selected template and its base templates.
 * Execute takes the first selected shape in the focused view and reads the TemplateItem from its
 * ShapeTag. The document's DrawingDocumentTag then updates the working set, and the document is
 * redrawn from that set.
 */
using SollaRo.SitecoreCommon.Data;
using SollaRo.SitecoreCommon.Data.Items;
using Nevron.Diagram.WinForm;
using Nevron.Diagram.WinForm.Commands;
using Nevron.UI.WinForm.Controls;
using System.Windows.Forms;

namespace SollaRo.SitecoreCommon.Diagrammer.Commands {
	internal class HighlightBasesCommand:NDiagramButtonCommand {
		private static string MENU_TEXT = "Show base templates";

		private static string MENU_TOOLTIP = "Shows only this template and all its base templates.";

		public static ImageList ImageListCustom = null;

		public static int COMMAND_ID = 165;

		static HighlightBasesCommand() {
			HighlightBasesCommand.ImageListCustom = NDWFR.ImageListAction;
		}

		public HighlightBasesCommand():base((int)DiagramCommandRange.Custom, COMMAND_ID, MENU_TEXT, MENU_TOOLTIP) { }

		public override void Execute() {
			NView view = this.Commander.GetFocusedView();
			Nevron.Diagram.NShape shape = null;
			if (view != null) {
				var nodes = view.Selection.Nodes;
				shape = view.Selection.FirstNode as Nevron.Diagram.NShape;
			}
			// If there is no focused view, or the first selected node is not a shape, the command
			// does nothing.
			if (shape != null) {
				var tag = shape.Tag as ShapeTag;
				TemplateItem template = tag.DataSource;

				DrawingDocumentTag docTag = (DrawingDocumentTag)this.Commander.Document.Tag;
				// When the diagram is already filtered this adds to the working set, so using it
				// on several shapes in turn collects their templates instead of replacing them.
				docTag.AddBasesOf(template);
				TemplateDiagram.AddTemplatesToDiagram(docTag.TemplatesWorkingSet, this.Commander.Document, this.Commander.StatusBar);
			}
		}

		public override bool GetImageInfo(out ImageList imageList, out int imageIndex) {
			imageList = HighlightBasesCommand.ImageListCustom;
			imageIndex = 14;
			return true;
		}
	}
}
