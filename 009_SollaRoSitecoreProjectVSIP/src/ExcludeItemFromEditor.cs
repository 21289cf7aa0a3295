/*
 * Provides a drop-down property-grid editor that lets the user tick the project's build
 * configurations an item should be left out of. EditValue finds the owning project through the
 * selected item's properties object and fills a checklist with the project's configuration names.
 * It seeds the checklist from the current value, shows it as a drop-down and returns the
 * checklist's string. When there is no editor service or no project, the incoming value is
 * returned unchanged.
 */
using System;
using System.ComponentModel;
using System.Drawing.Design;
using System.Windows.Forms;
using System.Windows.Forms.Design;
using System.Runtime.InteropServices;

namespace SollaRo.SitecoreProject.VSIP
{
	#region ExcludeItemFromEditor
	/// <summary>
	/// Editor for the ExcludeItemFrom property, allows UI to select available configurations to exclude item from
	/// </summary>
	[ComVisible(true), Guid("D70819D8-A64C-4710-807D-09793102820A"), CLSCompliant(false)]
	public class ExcludeItemFromEditor : UITypeEditor
	{
		/// <summary>
		/// Default constructor
		/// </summary>

		public ExcludeItemFromEditor() {}

		/// <summary>
		/// Specifies editor of DropDown type
		/// </summary>
		/// <param name="context"></param>
		/// <returns></returns>

		public override UITypeEditorEditStyle GetEditStyle(ITypeDescriptorContext context)
			{ return UITypeEditorEditStyle.DropDown; }


		/// <summary>
		/// Called when user attempts to modify property. This allows developer to launch 
		/// custom UI
		/// </summary>
		/// <param name="context"></param>
		/// <param name="provider"></param>
		/// <param name="value"></param>
		/// <returns></returns>
		public override object EditValue(ITypeDescriptorContext context, IServiceProvider provider, object value)
		{
			// The editor service comes from the property grid host, and it is the only way to show
			// the drop-down.
			IWindowsFormsEditorService edSvc = (IWindowsFormsEditorService)provider.GetService(typeof(IWindowsFormsEditorService));

			if (edSvc != null)
			{
                // Note we need some toughness here to handle multi-select where we will be passed an array
                SitecoreProjectNode project = null;

                // Docs suggest that value should be null if not a single object
                if (context.Instance is SitecoreItemNodeProperties)
                    project = ((context.Instance as SitecoreItemNodeProperties).Node as SitecoreItemNode).ProjectMgr as SitecoreProjectNode;
                else if (context.Instance is object[])
                    project = (((context.Instance as object[])[0] as SitecoreItemNodeProperties).Node as SitecoreItemNode).ProjectMgr as SitecoreProjectNode;

                // Without an owning project there are no configuration names to offer, so the
                // property keeps its current value.
                if (project == null)
                    return value;

                // Load Configs
                Controls.AvailableConfigChecklist configList = new Controls.AvailableConfigChecklist(project.GetProjectConfigNames());
				// The current value is handed to the checklist as text, so the user starts from
				// the existing selection rather than an empty one.
				configList.CheckedConfigs = value.ToString();

				// DropDownControl does not return until the drop-down closes, so CheckedConfigs
				// read on the next line already holds the user's ticks.
				edSvc.DropDownControl(configList);
                return configList.CheckedConfigs;
			}
			// Reached only when the host supplies no editor service.
			return value;
 		}
	}
	#endregion
}
