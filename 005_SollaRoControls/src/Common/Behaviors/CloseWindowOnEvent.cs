/*
 * Lets a view model close its dialog without holding a reference to the window. Setting the
 * attached property on a Window subscribes to the source's CloseWindow event and records the
 * source-to-window pair in a static map. When the source raises the event, the handler looks up
 * the window, copies the event's DialogResult onto it and closes it. Changing the property unhooks
 * and forgets the old source before the new one is hooked.
 */
using System;
using System.Collections.Generic;
using System.Windows;
using SollaRo.Controls.Common.Contracts;

namespace SollaRo.Controls.Common.Behaviors
{
    public static class CloseWindowOnEvent
    {
        public static readonly DependencyProperty CloseWindowEventSourceProperty
           = DependencyProperty.RegisterAttached("CloseWindowEventSource"
                  , typeof(ICloseWindowEventSource)
                  , typeof(CloseWindowOnEvent)
                  , new PropertyMetadata(null, OnCloseWindowEventSourcePropertyChanged));

        public static ICloseWindowEventSource GetCloseWindowEventSource(DependencyObject obj)
        {
            return (ICloseWindowEventSource)obj.GetValue(CloseWindowEventSourceProperty);
        }

        public static void SetCloseWindowEventSource(DependencyObject obj, ICloseWindowEventSource value)
        {
            obj.SetValue(CloseWindowEventSourceProperty, value);
        }

        private static void OnCloseWindowEventSourcePropertyChanged(DependencyObject dpo, DependencyPropertyChangedEventArgs args)
        {
            // Only Window targets are handled; on any other element the value is stored but has no
            // effect.
            var dialogWindow = dpo as Window;
            if (dialogWindow == null)
            {
                return;
            }

            var oldEventSource = (ICloseWindowEventSource)args.OldValue;
            var newEventSource = (ICloseWindowEventSource)args.NewValue;

            if (oldEventSource != null)
            {
                oldEventSource.CloseWindow -= OnCloseWindowEvent;

				lock (_eventSourceToWindowMapLock)
				{
					if (_eventSourceToWindowMap.ContainsKey(oldEventSource))
					{
						_eventSourceToWindowMap.Remove(oldEventSource);
					}
				}
            }

            if (newEventSource != null)
            {
                newEventSource.CloseWindow += OnCloseWindowEvent;
                dialogWindow.Closed -= OnDialogWindowClosed;
                dialogWindow.Closed += OnDialogWindowClosed;

				lock (_eventSourceToWindowMapLock)
				{
					// The indexer overwrites, so a source attached to a second window afterwards
					// closes only that window. An entry stays in the map until the property
					// changes on its window or the window closes.
					_eventSourceToWindowMap[newEventSource] = dialogWindow;
				}
            }
        }

        private static Dictionary<ICloseWindowEventSource, Window> _eventSourceToWindowMap = new Dictionary<ICloseWindowEventSource, Window>();
		private static object _eventSourceToWindowMapLock = new object();

        private static void OnDialogWindowClosed(object sender, EventArgs e)
        {
            var closedWindow = (Window)sender;
            closedWindow.Closed -= OnDialogWindowClosed;
            closedWindow.ClearValue(CloseWindowEventSourceProperty);
        }

        private static void OnCloseWindowEvent(object sender, CloseWindowEventSourceEventArgs e)
        {
            var eventSource = sender as ICloseWindowEventSource;
            if (eventSource == null)
            {
                return;
            }

			lock (_eventSourceToWindowMapLock)
			{
				Window windowFromEventSource;
				if (_eventSourceToWindowMap.TryGetValue(eventSource, out windowFromEventSource))
				{
					// WPF allows DialogResult to be set only on a window opened with ShowDialog.
					windowFromEventSource.DialogResult = e.DialogResult;
					windowFromEventSource.Close();
				}
			}
        }
    }
}
