/*
 * While MoveToTopAtShrink is true on a TextBox, the box scrolls back to the start of its text
 * whenever it gets shorter.
 */
using System.Windows;
using System.Windows.Controls;

namespace SollaRo.SitecoreItemMerge.Behaviors
{
	static class ValueTextBoxReposition
	{
		public static readonly DependencyProperty MoveToTopAtShrink =
		  DependencyProperty.RegisterAttached("MoveToTopAtShrink", typeof(bool), typeof(ValueTextBoxReposition),
		  new UIPropertyMetadata(false, OnMoveToTopAtShrinkChanged));
		public static bool GetMoveToTopAtShrink(DependencyObject obj)
		{
			return (bool)obj.GetValue(MoveToTopAtShrink);
		}
		public static void SetMoveToTopAtShrink(DependencyObject obj, bool value)
		{
			obj.SetValue(MoveToTopAtShrink, value);
		}

		private static void OnMoveToTopAtShrinkChanged(object sender, DependencyPropertyChangedEventArgs e)
		{
			var txt = sender as TextBox;

			if (txt == null)
			{
				return;
			}

			if ((bool)e.NewValue)
			{
				txt.SizeChanged += txt_SizeChanged;
			}
			else
			{
				txt.SizeChanged -= txt_SizeChanged;
			}
		}

		private static void txt_SizeChanged(object sender, SizeChangedEventArgs e)
		{
			var txt = sender as TextBox;

			if (txt == null)
			{
				return;
			}

			// Only a height decrease counts, for example 120 to 80 but not 80 to 120. A change in
			// width alone does nothing.
			if (e.PreviousSize.Height > e.NewSize.Height)
			{
				txt.ScrollToHome();
			}
		}
	}
}
