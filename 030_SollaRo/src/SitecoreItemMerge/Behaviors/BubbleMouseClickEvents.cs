/*
 * An opt-in attached bool property that, while true on a UIElement, copies every preview
 * mouse-down and mouse-up it receives into a fresh MouseDown or MouseUp event raised on the
 * element's logical parent. The parent's handlers can then react to clicks even when the child
 * handles the bubbling event itself. Setting the property back to false removes both handlers.
 */
using SollaRo.SitecoreItemMerge.Contracts;
using System.Windows;
using System.Windows.Input;

namespace SollaRo.SitecoreItemMerge.Behaviors
{
	static class BubbleMouseClickEvents
	{
		public static bool GetEnable(DependencyObject obj)
		{
			return (bool)obj.GetValue(Enable);
		}

		public static void SetEnable(DependencyObject obj, bool value)
		{
			obj.SetValue(Enable, value);
		}
		/// <summary>
		/// The change callback runs only when the value actually changes, so setting true twice
		/// does not attach the handlers twice.
		/// </summary>
		public static readonly DependencyProperty Enable =
		  DependencyProperty.RegisterAttached("Enable", typeof(bool), typeof(BubbleMouseClickEvents),
		  new UIPropertyMetadata(false, OnCommandChanged));

		private static void OnCommandChanged(object sender, DependencyPropertyChangedEventArgs e)
		{
			var ele = sender as UIElement;

			if (ele == null)
			{
				return;
			}

			if ((bool)e.NewValue)
			{
				ele.PreviewMouseDown += ele_PreviewMouseDown;
				ele.PreviewMouseUp += ele_PreviewMouseUp;
			}
			else
			{
				ele.PreviewMouseDown -= ele_PreviewMouseDown;
				ele.PreviewMouseUp -= ele_PreviewMouseUp;
			}
		}

		private static void ele_PreviewMouseUp(object sender, MouseButtonEventArgs e)
		{
			var ele = sender as FrameworkElement;

			if (ele == null)
			{
				return;
			}

			// The copy keeps the original device, timestamp and changed button. The original event
			// is not marked handled, so it still continues its normal route.
			var upEvent = new MouseButtonEventArgs((MouseDevice)e.Device, e.Timestamp, e.ChangedButton);
			upEvent.RoutedEvent = Mouse.MouseUpEvent;
			((FrameworkElement)ele.Parent).RaiseEvent(upEvent);
		}

		private static void ele_PreviewMouseDown(object sender, MouseButtonEventArgs e)
		{
			var ele = sender as FrameworkElement;

			if (ele == null)
			{
				return;
			}

			var dwnEvent = new MouseButtonEventArgs((MouseDevice)e.Device, e.Timestamp, e.ChangedButton);
			dwnEvent.RoutedEvent = Mouse.MouseDownEvent;
			((FrameworkElement)ele.Parent).RaiseEvent(dwnEvent);
		}
	}
}
