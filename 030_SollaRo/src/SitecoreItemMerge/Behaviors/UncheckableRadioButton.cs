/*
 * Lets a RadioButton with AllowUncheck set be cleared by clicking it again. Its Tag records
 * whether it was already checked before the current click.
 */
using System.Windows;
using System.Windows.Controls;

namespace SollaRo.SitecoreItemMerge.Behaviors
{
	static class UncheckableRadioButton
	{
		public static readonly DependencyProperty AllowUncheck =
		  DependencyProperty.RegisterAttached("AllowUncheck", typeof(bool), typeof(UncheckableRadioButton),
		  new UIPropertyMetadata(false, OnAllowUncheckChanged));
		public static bool GetAllowUncheck(DependencyObject obj)
		{
			return (bool)obj.GetValue(AllowUncheck);
		}
		public static void SetAllowUncheck(DependencyObject obj, bool value)
		{
			obj.SetValue(AllowUncheck, value);
		}

		private static void OnAllowUncheckChanged(object sender, DependencyPropertyChangedEventArgs e)
		{
			var rb = sender as RadioButton;

			if (rb == null)
			{
				return;
			}

			if ((bool)e.NewValue)
			{
				rb.Click += btn_Click;
				rb.Unchecked += btn_Unchecked;
			}
			else
			{
				rb.Click -= btn_Click;
				rb.Unchecked -= btn_Unchecked;
			}
		}

		private static void btn_Click(object sender, RoutedEventArgs e)
		{
			var rb = sender as RadioButton;
			// By the time Click is raised, the click has already set IsChecked to true. Trace:
			// first click, Tag is null, so the button stays checked and Tag becomes true. Second
			// click, Tag is true, so IsChecked is set to false and Tag becomes false.
			var wasInitedChecked = (bool?)rb.Tag;

			if (wasInitedChecked.HasValue && wasInitedChecked.Value)
			{
				rb.IsChecked = false;
			}

			rb.Tag = rb.IsChecked.Value;
		}

		private static void btn_Unchecked(object sender, RoutedEventArgs e)
		{
			var rb = sender as RadioButton;
			// When another button in the group takes the check, the flag is reset. The next click
			// on this button then checks it again rather than clearing it.
			rb.Tag = false;
		}
	}
}
