/*
 * Options page surface whose child controls InitializeComponent builds in the designer partial.
 */
using System.Windows.Forms;

namespace SollaRo.SitecoreProject.VSIP.Options.Controls
{
	public partial class SyncWindowLanguageOptionsControl : UserControl
	{
		public SyncWindowLanguageOptionsControl()
		{
			InitializeComponent();
		}
	}
}
