/*
 * Code-behind for a user control whose constructor only loads its XAML layout.
 */
using System.Windows.Controls;

namespace SollaRo.Controls.SitecoreGuid
{
    /// <summary>
    /// Interaction logic for SitecoreGuidControl.xaml
    /// </summary>
    public partial class SitecoreGuidControl : UserControl
    {
        public SitecoreGuidControl()
        {
            InitializeComponent();
        }
    }
}
