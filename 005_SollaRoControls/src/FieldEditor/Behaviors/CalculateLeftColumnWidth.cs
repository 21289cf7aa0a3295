/*
 * Keeps a field editor dialog model's LeftColumnWidth tied to the width of a ListBox through an
 * attached DialogModel property. Setting the property on a ListBox subscribes to its SizeChanged,
 * Loaded and Unloaded events and records the ListBox and its model in a shared static map guarded
 * by a lock. On each resize the model is looked up in that map and given half the usable width.
 * Unloading removes the entry, so resizes then change nothing until Loaded puts it back from the
 * current attached value.
 */
using System.Collections.Generic;
using System.Windows;
using System.Windows.Controls;

namespace SollaRo.Controls.FieldEditor.Behaviors
{
	public static class CalculateLeftColumnWidth
	{
		/// <summary>
		/// Maps each ListBox to the model it updates; entries are removed when the attached value
		/// changes away from a model or the ListBox is unloaded, and restored when it loads again.
		/// </summary>
		private static Dictionary<ListBox, ViewModels.FieldEditorDialogViewModel> _controlToPropertyMap = new Dictionary<ListBox, ViewModels.FieldEditorDialogViewModel>();
		/// <summary>
		/// Every read and write of _controlToPropertyMap takes this lock, including the handlers'
		/// lookups.
		/// </summary>
		private static object _controlToPropertyMapLock = new object();

		public static readonly DependencyProperty DialogModelProperty =
			DependencyProperty.RegisterAttached("DialogModel", typeof(ViewModels.FieldEditorDialogViewModel), typeof(CalculateLeftColumnWidth), new PropertyMetadata(null, OnDialogModelPropertyChanged));

		public static ViewModels.FieldEditorDialogViewModel GetDialogModel(DependencyObject obj)
		{
			return (ViewModels.FieldEditorDialogViewModel)obj.GetValue(DialogModelProperty);
		}

		public static void SetDialogModel(DependencyObject obj, ViewModels.FieldEditorDialogViewModel value)
		{
			obj.SetValue(DialogModelProperty, value);
		}

		private static void OnDialogModelPropertyChanged(DependencyObject dpo, DependencyPropertyChangedEventArgs args)
		{
			var list = dpo as ListBox;
			if (list == null)
				return;

			var old = (ViewModels.FieldEditorDialogViewModel)args.OldValue;
			var @new = (ViewModels.FieldEditorDialogViewModel)args.NewValue;

			// clear event handler and remove model
			if (old != null)
			{
				// Detaching first means that swapping one model for another leaves exactly one
				// subscription per event instead of doubled handlers.
				list.SizeChanged -= ListBox_SizeChanged;
				list.Loaded -= ListBox_Loaded;
				list.Unloaded -= ListBox_Unloaded;
				lock (_controlToPropertyMapLock)
				{
					if (_controlToPropertyMap.ContainsKey(list))
						_controlToPropertyMap.Remove(list);
				}
			}

            // add a handler and stash a reference
			if (@new != null)
            {
				list.SizeChanged += ListBox_SizeChanged;
				list.Loaded += ListBox_Loaded;
				list.Unloaded += ListBox_Unloaded;
				lock (_controlToPropertyMapLock)
				{
					// The indexer overwrites any existing entry, so setting a model twice does not
					// throw a duplicate-key error.
					_controlToPropertyMap[list] = @new;
				}
			}
		}

		static void ListBox_Loaded(object sender, RoutedEventArgs e)
		{
			var list = sender as ListBox;
			if (list == null)
				return;
			var model = GetDialogModel(list);
			if (model == null)
				return;
			lock (_controlToPropertyMapLock)
			{
				// The model is read again from the attached property, so the entry reflects the
				// value at load time, not the one first stored.
				_controlToPropertyMap[list] = model;
			}
		}

		static void ListBox_Unloaded(object sender, RoutedEventArgs e)
		{
			var list = sender as ListBox;
			if (list == null)
				return;
			lock (_controlToPropertyMapLock)
			{
				_controlToPropertyMap.Remove(list);
			}
		}

		static void ListBox_SizeChanged(object sender, SizeChangedEventArgs e)
		{
			var list = sender as ListBox;
			if (list == null)
				return;
			lock (_controlToPropertyMapLock)
			{
				ViewModels.FieldEditorDialogViewModel model;
				if (_controlToPropertyMap.TryGetValue(list, out model))
					model.LeftColumnWidth = (list.ActualWidth - 7)/2;
			}
		}
	}
}
