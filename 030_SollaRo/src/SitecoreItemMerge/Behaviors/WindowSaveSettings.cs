/*
 * A Window with the OnClose attached property set to true saves the application's default settings
 * each time its Closing event fires.
 */
using System.ComponentModel;
using System.Windows;

namespace SollaRo.SitecoreItemMerge.Behaviors
{
	static class WindowSaveSettings
	{
		public static readonly DependencyProperty OnClose =
		  DependencyProperty.RegisterAttached("OnClose", typeof(bool), typeof(WindowSaveSettings),
		  new UIPropertyMetadata(false, OnOnCloseChanged));

		public static bool GetOnClose(DependencyObject obj)
		{
			return (bool)obj.GetValue(OnClose);
		}
		public static void SetOnClose(DependencyObject obj, bool value)
		{
			obj.SetValue(OnClose, value);
		}

		private static void OnOnCloseChanged(DependencyObject sender, DependencyPropertyChangedEventArgs e)
		{
			Window window = sender as Window;

			if (window != null && e.NewValue is bool)
			{
				if ((bool)e.NewValue)
				{
					window.Closing += OnClosing;
				}
				else
				{
					window.Closing -= OnClosing;
				}
			}
		}

		private static void OnClosing(object sender, CancelEventArgs e)
		{
			// This runs whether or not another Closing handler cancels the close, so settings may
			// be saved while the window stays open.
			Properties.Settings.Default.Save();
		}
	}
}
