/*
 * Folder node of the resolved tree. It adds only an Items collection, created with the object and
 * without a setter, that holds nested folders or value rows.
 */
using SollaRo.SitecoreCommon.Data.Fields;
using SollaRo.SitecoreItemMerge.Support;
using SollaRo.SitecoreItemMerge.ViewModel.Base;
using SollaRo.SitecoreItemMerge.ViewModel.Contracts;
using System.Collections.ObjectModel;

namespace SollaRo.SitecoreItemMerge.ViewModel
{
    public class ResolvedFolderView : BaseResolvedTreeItem
    {
        public ResolvedFolderView()
        {
        }

        private ObservableCollection<IResolvedTreeItem> _items = new ObservableCollection<IResolvedTreeItem>();
        public ObservableCollection<IResolvedTreeItem> Items { get { return _items; } }
    }
}
