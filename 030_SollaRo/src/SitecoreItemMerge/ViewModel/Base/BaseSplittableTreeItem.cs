/*
 * View-model base for tree items whose display is split into source and target columns. Column
 * widths, the target margin, expansion and selection live in the managed dictionary, so each
 * setter raises change events only on a real change. The names passed must match the property
 * names, because listeners and the DependsOn map key on them.
 */
using SollaRo.SitecoreItemMerge.Support;
using SollaRo.SitecoreItemMerge.ViewModel.Contracts;

namespace SollaRo.SitecoreItemMerge.ViewModel.Base
{
    public class BaseSplittableTreeItem : DependentBindingObject, ISplittableTreeItem
    {
        #region SourceColumnWidth
        public double SourceColumnWidth
        {
            // Reads 0.0 until set.
            get { return GetManagedValue<double>("SourceColumnWidth"); }
            set { SetManagedValue<double>("SourceColumnWidth", value); }
        }
        #endregion
        #region TargetColumnWidth
        public double TargetColumnWidth
        {
            get { return GetManagedValue<double>("TargetColumnWidth"); }
            set { SetManagedValue<double>("TargetColumnWidth", value); }
        }
        #endregion
        #region TargetColumnMargin
        public string TargetColumnMargin
        {
            get { return GetManagedValue<string>("TargetColumnMargin"); }
            set { SetManagedValue<string>("TargetColumnMargin", value); }
        }
        #endregion
        #region ResolvedTreeItem
        /// <summary>
        /// A plain auto-property, so assigning it raises no change events.
        /// </summary>
        public IResolvedTreeItem ResolvedTreeItem { get; set; }
        #endregion
        #region IsExpanded
        /// <summary>
        /// False until set; setting the same value again raises nothing.
        /// </summary>
        public bool IsExpanded
        {
            get { return GetManagedValue<bool>("IsExpanded"); }
            set { SetManagedValue<bool>("IsExpanded", value); }
        }
        #endregion
        #region IsSelected
        public bool IsSelected
        {
            get { return GetManagedValue<bool>("IsSelected"); }
            set { SetManagedValue<bool>("IsSelected", value); }
        }
        #endregion
    }
}
