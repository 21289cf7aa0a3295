/*
 * Help button that opens the help page through the shell, showing an image from the help image
 * list that the static constructor loads.
 */
using Nevron.Diagram.WinForm;
using Nevron.Diagram.WinForm.Commands;
using System.Diagnostics;
using System.Windows.Forms;

namespace SollaRo.SitecoreCommon.Diagrammer.Commands {
	internal class HelpCommand : NDiagramButtonCommand {
		public static int COMMAND_ID = 168;

		public static ImageList ImageListCustom = null;

		private const string HELP_URL = "http://www.templatediagram.example/Support/SitecoreTemplateDiagram.aspx";

		private static string MENU_TEXT = "Help";

		private static string MENU_TOOLTIP = "Go to the product web site for help.";

		static HelpCommand() {
			HelpCommand.ImageListCustom = NDWFR.ImageListHelp;
		}

		public HelpCommand():base((int)DiagramCommandRange.Custom, COMMAND_ID, MENU_TEXT, MENU_TOOLTIP) { }

		public override void Execute() {
			this.Execute(HELP_URL);
		}

		public override bool GetImageInfo(out ImageList imageList, out int imageIndex) {
			imageList = HelpCommand.ImageListCustom;
			imageIndex = 0;
			return true;
		}

		private void Execute(string url) {
			var ps = new ProcessStartInfo(url);
			// Shell execution passes the URL to the system's default handler. Without it,
			// Process.Start would try to run the URL as an executable file.
			ps.UseShellExecute = true;
			Process.Start(ps);
		}
	}
}
