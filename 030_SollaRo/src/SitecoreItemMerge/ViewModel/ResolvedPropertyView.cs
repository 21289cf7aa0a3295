/*
 * Adds nothing to the base; the separate type lets property rows be told apart from folders and
 * values.
 */
using SollaRo.SitecoreItemMerge.Support;
using SollaRo.SitecoreItemMerge.ViewModel.Base;
using SollaRo.SitecoreItemMerge.ViewModel.Contracts;

namespace SollaRo.SitecoreItemMerge.ViewModel
{
    public class ResolvedPropertyView : BaseResolvedTreeItem
    {
        public ResolvedPropertyView()
        {
        }
    }
}
