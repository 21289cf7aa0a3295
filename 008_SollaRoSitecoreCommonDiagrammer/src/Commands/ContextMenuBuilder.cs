/*
 * Builds the right-click menu for the template diagram. A 2D UML shape gets the two highlight
 * commands, and the drawing document gets the remove-filter command only while its working set is
 * filtered. Anything else gets an empty menu, because BuildContextMenu starts from a new menu and
 * adds only these commands.
 */
using SollaRo.SitecoreCommon.Data.Items;
using Nevron.Diagram;
using Nevron.Diagram.Filters;
using Nevron.Diagram.Shapes;
using Nevron.Diagram.WinForm.Commands;
using Nevron.UI.WinForm.Commands;
using Nevron.UI.WinForm.Controls;
using System.Linq;

namespace SollaRo.SitecoreCommon.Diagrammer.Commands {
	internal class ContextMenuBuilder : NDiagramContextMenuBuilder {

		public override NContextMenu BuildContextMenu(object obj) {
			NContextMenu menu = new NContextMenu(this.Manager);

			this.AddSpecificCommands(obj, menu);

			return menu;
		}

		protected override void AddSpecificCommands(object obj, NContextMenu menu) {
			// Every UML shape's Tag must be a ShapeTag with a DataSource, or the lookups below
			// throw.
			if (NFilters.Shape2D.Filter(obj) && obj is NUmlShape) {
				NUmlShape shape = obj as NUmlShape;
				ShapeTag shapeTag = shape.Tag as ShapeTag;
				NCommand cmdHighlightBases = CreateCommand(HighlightBasesCommand.COMMAND_ID, true);
				NCommand cmdHighlightDeriving = CreateCommand(HighlightDerivingCommand.COMMAND_ID, false);
				// A count of zero means the template has no bases once the standard template is
				// left out, so there is nothing to highlight.
				if (shapeTag.DataSource.BaseTemplateIds.GetBaseTemplatesWithoutStandardTemplate().Count() == 0) {
					// if no base templates, disable the command
					cmdHighlightBases.Enabled = false;
					cmdHighlightBases.Properties.Selectable = false; // needed to fade the command's text
					cmdHighlightBases.Properties.FadeImage = true;
				}
				menu.Commands.Add(cmdHighlightBases);
				menu.Commands.Add(cmdHighlightDeriving);
			} else if (obj is NDrawingDocument && ((DrawingDocumentTag)((NDrawingDocument)obj).Tag).IsWorkingSetFiltered) {
                menu.Commands.Add(CreateCommand(FilterCommand.COMMAND_ID, false));
            }
		}
	}
}
