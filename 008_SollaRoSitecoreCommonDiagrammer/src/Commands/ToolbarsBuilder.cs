/*
 * Builds the single docking toolbar of the diagram window. Both builders fill only the standard
 * group with a fixed id list, let the base class build the toolbars, and keep only the first one.
 * ToolbarsBuilder pins that toolbar, restricts some commands in the free version, and appends the
 * filter and help buttons. ToolbarsBuilderDisabledFilter leaves the toolbar unpinned, appends a
 * filter button that is never enabled, and adds no help button.
 */
using Nevron.Diagram.WinForm;
using Nevron.Diagram.WinForm.Commands;
using Nevron.UI.WinForm.Commands;
using Nevron.UI.WinForm.Controls;
using System.Collections.Generic;

namespace SollaRo.SitecoreCommon.Diagrammer.Commands {
	internal class ToolbarsBuilder : NDiagramToolbarsBuilder {
		private const string LICENSE_REQUIRED_TOOLTIP = "Not available in free version.";

		private bool IsFullVersion { get; set; }

		public ToolbarsBuilder(bool isFullVersion)
			: base() {
			this.IsFullVersion = isFullVersion;
		}

		/// <summary>
		/// The id arrays are set before base.BuildToolbars because the base reads them. Emptying
		/// the other groups leaves nothing for their toolbars, and only the first toolbar is
		/// returned anyway.
		/// </summary>
		public override NDockingToolbar[] BuildToolbars() {
			// customize the standard command ids
			this.ActionCommandIds = new int[0];
			this.BeginGroupCommandIds = new int[0];
			this.FormatCommandIds = new int[0];
			this.LayoutCommandIds = new int[0];
			this.LibraryCommandIds = new int[0];
			this.ToolsCommandIds = new int[0];
			this.ViewCommandIds = new int[0];

			List<int> standard = new List<int>();
			standard.Add(4);
			standard.Add(5);
			standard.Add(6);
			standard.Add(10);
			standard.Add(22);
			standard.Add(23);
			standard.Add(31);
			standard.Add(43);
			standard.Add(49);
			standard.Add(50);
			standard.Add(51);
			standard.Add(71);
			standard.Add(83);
			this.StandardCommandIds = standard.ToArray();

			NDockingToolbar[] toolbars = base.BuildToolbars();
			List<NDockingToolbar> tbList = new List<NDockingToolbar>(toolbars);

			// Relies on the base builder returning the standard toolbar at index 0.
			NDockingToolbar standardToolbar = tbList[0];
			// These settings stop the user from hiding, moving, floating or resetting the toolbar,
			// and remove its gripper.
			standardToolbar.AllowHide = false;
			standardToolbar.HasPendantCommand = false;
			standardToolbar.HasGripper = false;
			standardToolbar.Moveable = false;
			standardToolbar.CanFloat = false;
			standardToolbar.AllowReset = false;
			// The free-version restrictions are applied by position, so they depend on the order
			// in which the base builder places the standard commands.
			if (!this.IsFullVersion) {
				standardToolbar.Commands[1].Enabled = false;
				// Unlike the two commands below, this one also loses its keyboard shortcut.
				standardToolbar.Commands[1].Properties.Shortcut = null;
				standardToolbar.Commands[1].Properties.TooltipText = LICENSE_REQUIRED_TOOLTIP;
				standardToolbar.Commands[1].Properties.FadeImage = true;
				standardToolbar.Commands[1].Properties.Selectable = false;
				// RemoveAt shifts later commands left, so indexes 2 and 3 below now point to the
				// commands that were at 3 and 4. In total three commands are disabled and one is
				// removed.
				standardToolbar.Commands.RemoveAt(2);
				standardToolbar.Commands[2].Enabled = false;
				standardToolbar.Commands[2].Properties.TooltipText = LICENSE_REQUIRED_TOOLTIP;
				standardToolbar.Commands[2].Properties.FadeImage = true;
				standardToolbar.Commands[2].Properties.Selectable = false;
				standardToolbar.Commands[3].Enabled = false;
				standardToolbar.Commands[3].Properties.TooltipText = LICENSE_REQUIRED_TOOLTIP;
				standardToolbar.Commands[3].Properties.FadeImage = true;
				standardToolbar.Commands[3].Properties.Selectable = false;
			}

			// The filter and help buttons are appended after the restrictions, so the index-based
			// edits above never reach them.
			standardToolbar.Commands.Add(CreateCommand(FilterCommand.COMMAND_ID, true));

			standardToolbar.Commands.Add(CreateCommand(HelpCommand.COMMAND_ID, true));

			return new NDockingToolbar[] { standardToolbar };
		}
	}

	/// <summary>
	/// Variant with the same id list. Its filter button is created disabled and faded; it adds no
	/// help button and does not pin the toolbar.
	/// </summary>
	internal class ToolbarsBuilderDisabledFilter : NDiagramToolbarsBuilder {
		public override NDockingToolbar[] BuildToolbars() {
			// customize the standard command ids
			this.ActionCommandIds = new int[0];
			this.BeginGroupCommandIds = new int[0];
			this.FormatCommandIds = new int[0];
			this.LayoutCommandIds = new int[0];
			this.LibraryCommandIds = new int[0];
			this.ToolsCommandIds = new int[0];
			this.ViewCommandIds = new int[0];

			List<int> standard = new List<int>();
			standard.Add(4);
			standard.Add(5);
			standard.Add(6);
			standard.Add(10);
			standard.Add(22);
			standard.Add(23);
			standard.Add(31);
			standard.Add(43);
			standard.Add(49);
			standard.Add(50);
			standard.Add(51);
			standard.Add(71);
			standard.Add(83);
			this.StandardCommandIds = standard.ToArray();

			NDockingToolbar[] toolbars = base.BuildToolbars();
			List<NDockingToolbar> tbList = new List<NDockingToolbar>(toolbars);

			NDockingToolbar standardToolbar = tbList[0];
			// disable Filter button
			var filterCommand = CreateCommand(FilterCommand.COMMAND_ID, true);
			filterCommand.Enabled = false;
			filterCommand.Properties.FadeImage = true;
			filterCommand.Properties.Selectable = false;
			standardToolbar.Commands.Add(filterCommand);
			return new NDockingToolbar[] { standardToolbar };
		}
	}
}
