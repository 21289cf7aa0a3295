/*
 * Lets a left mouse press anywhere on a Border toggle a ToggleButton nested inside it, and run
 * that button's command. The search walks down through Decorator children and the visible children
 * of Panels. An element that is neither a Decorator nor a Panel, including a ToggleButton set
 * directly as a Decorator's child, is not toggled.
 */
using System.Windows;
using System.Windows.Controls;
using System.Windows.Controls.Primitives;
using System.Windows.Input;

namespace SollaRo.SitecoreItemMerge.Behaviors
{
	static class ClickableBorder
	{
		public static bool GetEnable(DependencyObject obj)
		{
			return (bool)obj.GetValue(Enable);
		}

		public static void SetEnable(DependencyObject obj, bool value)
		{
			obj.SetValue(Enable, value);
		}
		public static readonly DependencyProperty Enable =
		  DependencyProperty.RegisterAttached("Enable", typeof(bool), typeof(ClickableBorder),
		  new UIPropertyMetadata(false, OnCommandChanged));

		private static void OnCommandChanged(object sender, DependencyPropertyChangedEventArgs e)
		{
			var bdr = sender as Border;

			if (bdr == null)
			{
				return;
			}

			if ((bool)e.NewValue)
			{
				bdr.MouseDown += bdr_MouseDown;
			}
			else
			{
				bdr.MouseDown -= bdr_MouseDown;
			}
		}

		private static void bdr_MouseDown(object sender, MouseButtonEventArgs e)
		{
			var bdr = sender as Border;

			if (bdr == null)
			{
				return;
			}

			// A press of any other button is ignored.
			if (e.LeftButton == MouseButtonState.Pressed)
			{
				FindElementToClick(bdr);
			}
		}

		/// <summary>
		/// The break and the return end only the scan of the current panel. An enclosing panel's
		/// loop goes on with its remaining children, so toggle buttons in separate nested panels
		/// can each be toggled.
		/// </summary>
		private static void FindElementToClick(UIElement element)
		{
			if (element is Decorator)
			{
				FindElementToClick(((Decorator)element).Child);
			}
			else if (element is Panel)
			{
				foreach (UIElement item in ((Panel)element).Children)
				{
					if (item.Visibility == Visibility.Visible)
					{
						if (item is ToggleButton)
						{
							var btn = item as ToggleButton;

							// A null state becomes true, and true becomes false.
							if (btn.IsChecked.HasValue)
							{
								btn.IsChecked = !btn.IsChecked.Value;
							}
							else
							{
								btn.IsChecked = true;
							}

							// The toggle has already happened here. When there is no command or it
							// cannot execute, the rest of this panel is skipped without undoing
							// the toggle.
							if (btn.Command == null || !btn.Command.CanExecute(btn.CommandParameter))
							{
								break;
							}
							else
							{
								btn.Command.Execute(btn.CommandParameter);
								return;
							}
						}
						else
						{
							FindElementToClick(item);
						}
					}
				}
			}
		}
	}
}
