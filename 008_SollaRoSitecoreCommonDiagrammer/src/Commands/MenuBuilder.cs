/*
 * Reduces the standard diagram main menu to File and View entries. BuildMainMenu sets the
 * command-id arrays before calling the base builder, because the base reads them to create each
 * menu. Every other group gets an empty array, and its menu is then removed.
 */
using Nevron.Diagram.WinForm;
using Nevron.Diagram.WinForm.Commands;
using Nevron.UI.WinForm.Commands;
using Nevron.UI.WinForm.Controls;
using System.Collections.Generic;

namespace SollaRo.SitecoreCommon.Diagrammer.Commands {
    public class MenuBuilder : NDiagramMainMenuBuilder {
		public override NMenuBar BuildMainMenu() {
            // Customize the standard command ids.
            this.InsertCommandIds = new int[0];
            this.EditCommandIds = new int[0];
            this.ActionCommandIds = new int[0];
            this.FormatCommandIds = new int[0];
            this.LayoutCommandIds = new int[0];
            this.ToolsCommandIds = new int[0];
            this.HelpCommandIds = new int[0];

            List<int> fileCommands = new List<int>();
            fileCommands.Add(6);
            fileCommands.Add(10);
            fileCommands.Add(3);
            fileCommands.Add(5);
            fileCommands.Add(4);

            this.FileCommandIds = fileCommands.ToArray();

			List<int> viewCommands = new List<int>();
			viewCommands.Add(23);
			viewCommands.Add(31);
			viewCommands.Add(22);
			viewCommands.Add(49);
			viewCommands.Add(50);
			viewCommands.Add(51);
			this.ViewCommandIds = viewCommands.ToArray();

            // Now build it.
            NMenuBar mainMenu = base.BuildMainMenu();

            // Remove empty menus
            for (int i = mainMenu.Commands.Count - 1; i >= 0; i--) {
                if (mainMenu.Commands[i].Commands.Count == 0)
                    mainMenu.Commands.RemoveAt(i);
            }

            return mainMenu;
        }
    }
}
