/*
 * Scrolls a TreeViewItem into view when it becomes selected, for items whose ShowSelected attached
 * property is true.
 */
using System.Windows;
using System.Windows.Controls;

namespace SollaRo.SitecoreItemMerge.Behaviors
{
	static class ShowSelectedItemInTree
	{
		public static readonly DependencyProperty ShowSelected =
		  DependencyProperty.RegisterAttached("ShowSelected", typeof(bool), typeof(ShowSelectedItemInTree),
		  new UIPropertyMetadata(false, OnShowSelectedChanged));
		public static bool GetShowSelected(DependencyObject obj)
		{
			return (bool)obj.GetValue(ShowSelected);
		}
		public static void SetShowSelected(DependencyObject obj, bool value)
		{
			obj.SetValue(ShowSelected, value);
		}

		private static void OnShowSelectedChanged(DependencyObject sender, DependencyPropertyChangedEventArgs e)
		{
			TreeViewItem tviItem = sender as TreeViewItem;

			if (tviItem != null && e.NewValue is bool)
			{
				if ((bool)e.NewValue)
				{
					tviItem.Selected += OnTreeViewItemSelected;
				}
				else
				{
					tviItem.Selected -= OnTreeViewItemSelected;
				}
			}
		}

		private static void OnTreeViewItemSelected(object sender, RoutedEventArgs e)
		{
			// Selected is a bubbling routed event, so ancestor items with this handler also
			// receive it, with themselves as sender. The IsSelected check keeps those ancestors
			// from scrolling, so only the item that was actually selected is brought into view.
			var tviSender = sender as TreeViewItem;

			if (tviSender != null && tviSender.IsSelected)
			{
				tviSender.BringIntoView();
			}
		}
	}
}
