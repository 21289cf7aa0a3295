using System.Windows;

namespace SollaRo.SitecoreItemMerge
{
    /// <summary>
    /// Interaction logic for App.xaml
    /// </summary>
    public partial class App : Application
    {
    }
}
