/*
 * Command that clears the document's template filter and redraws every template. Enabled reads the
 * DrawingDocumentTag on the commander's document. Execute resets that tag's working set, then
 * passes the full list to TemplateDiagram.AddTemplatesToDiagram.
 */
using Nevron.Diagram.WinForm;
using Nevron.Diagram.WinForm.Commands;
using System.Windows.Forms;

namespace SollaRo.SitecoreCommon.Diagrammer.Commands {
	internal class FilterCommand : NDiagramButtonCommand {
		public static int COMMAND_ID = 167;

		private static string MENU_TEXT = "Remove Filter";

		private static string MENU_TOOLTIP = "Removes the current filter and shows all templates.";

		public static ImageList ImageListCustom = null;

		static FilterCommand() {
			ImageListCustom = NDWFR.ImageListFormat;
		}

		public FilterCommand():base((int)DiagramCommandRange.Custom, COMMAND_ID, MENU_TEXT, MENU_TOOLTIP) { }

		public override bool Enabled {
			get {
				// If the commander, document or tag is missing, this returns false, so the button
				// stays disabled until a tagged document is loaded.
				if (this.Commander == null) { return false; }
				var doc = this.Commander.Document;
				if (doc == null) { return false; }
				var tag = doc.Tag as DrawingDocumentTag;
				if (tag == null) { return false; }
				return tag.IsWorkingSetFiltered;
			}
		}

		public override void Execute() {
			var tag = (DrawingDocumentTag)this.Commander.Document.Tag;
			// After the reset the working set is the same list as Templates, so
			// IsWorkingSetFiltered becomes false and this command disables itself.
			tag.ResetWorkingSet();
			TemplateDiagram.AddTemplatesToDiagram(tag.Templates, this.Commander.Document, this.Commander.StatusBar);
		}

		public override bool GetImageInfo(out ImageList imageList, out int imageIndex) {
			imageList = FilterCommand.ImageListCustom;
			imageIndex = 16;
			return true;
		}
	}
}
