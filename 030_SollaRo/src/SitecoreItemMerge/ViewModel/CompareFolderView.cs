/*
 * Folder node of the compare tree. Its Items collection is created with the object and has no
 * setter, so children are added to it and it is never replaced.
 */
using SollaRo.SitecoreItemMerge.ViewModel.Base;
using SollaRo.SitecoreItemMerge.ViewModel.Contracts;
using System.Collections.ObjectModel;

namespace SollaRo.SitecoreItemMerge.ViewModel
{
    public class CompareFolderView : BaseSplittableTreeItem
    {
        public CompareFolderView()
        {
        }

        public string Name { get; set; }
        public string FolderValue { get; set; }

        private ObservableCollection<ISplittableTreeItem> _items = new ObservableCollection<ISplittableTreeItem>();
        public ObservableCollection<ISplittableTreeItem> Items { get { return _items; } }
    }
}
