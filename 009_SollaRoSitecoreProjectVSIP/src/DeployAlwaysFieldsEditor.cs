/*
 * Provides a modal property-grid editor for choosing which fields of an item are always deployed.
 * EditValue finds the owning project through the selected item's properties object, in the same
 * way as the configuration editor. It then opens the EditFieldLevelDeployment dialog for that
 * project and the selected item node. Only an OK result replaces the property with the dialog's
 * CheckedFields. Cancelling, a missing editor service or a missing project all return the incoming
 * value unchanged.
 */
using System;
using System.ComponentModel;
using System.Drawing.Design;
using System.Windows.Forms;
using System.Windows.Forms.Design;
using System.Runtime.InteropServices;
using SollaRo.SitecoreProject.VSIP.Controls;
using SollaRo.SitecoreProject.VSIP.Dialogs;

namespace SollaRo.SitecoreProject.VSIP
{
	#region DeployAlwaysFieldsEditor
	/// <summary>
	/// Editor for the Deploy Always property, allows UI to select available fields to ensure always makes it to
	/// target machine if changed
	/// </summary>
	[ComVisible(true), Guid("A93A33AE-112F-4d3b-AF44-52C00A858C99"), CLSCompliant(false)]
	public class DeployAlwaysFieldsEditor : UITypeEditor
	{
		/// <summary>
		/// Default constructor
		/// </summary>

		public DeployAlwaysFieldsEditor() {}

		/// <summary>
		/// Specifies editor of Modal type
		/// </summary>
		/// <param name="context"></param>
		/// <returns></returns>

		public override UITypeEditorEditStyle GetEditStyle(ITypeDescriptorContext context)
			{ return UITypeEditorEditStyle.Modal; }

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
			// The dialog is shown with ShowDialog rather than through this service, so the service
			// only acts as a gate: when the host offers none, nothing is edited.
			IWindowsFormsEditorService edSvc = (IWindowsFormsEditorService)provider.GetService(typeof(IWindowsFormsEditorService));

			if (edSvc != null)
			{
                // Note we need some toughness here to handle multi-select where we will be passed an array
                SitecoreProjectNode project = null;
                SitecoreItemNode node = null;

                // Docs suggest that value should be null if not a single object
                if (context.Instance is SitecoreItemNodeProperties)
                    node = (context.Instance as SitecoreItemNodeProperties).Node as SitecoreItemNode;
                else if (context.Instance is object[])
                    node = ((context.Instance as object[])[0] as SitecoreItemNodeProperties).Node as SitecoreItemNode;
                if (node != null)
                    project = node.ProjectMgr as SitecoreProjectNode;

                // Without a project the dialog has nothing to list fields from, so the current
                // value is kept.
                if (project == null)
                    return value;

                // Should just be the single selected item, not sure how a multi-select would have accessed the editor
                using (EditFieldLevelDeployment editor = new EditFieldLevelDeployment(project, node))
                {
                    // The dialog's CheckedFields replace the property only when the dialog closes with
                    // OK; any other result falls through.
                    if (editor.ShowDialog() == DialogResult.OK)
                        return editor.CheckedFields;
                }

			}
			// Reached on cancel as well as when no editor service is available, so the property is
			// left as it was.
			return value;
 		}
	}
	#endregion
}
