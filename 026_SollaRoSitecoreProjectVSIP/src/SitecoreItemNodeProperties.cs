/*
 * Exposes a Sitecore item node's settings in the Visual Studio property grid.
 * SitecoreItemNodeProperties reads and writes each value straight through to the SitecoreItemNode
 * behind Node, and its attributes place the values in grid categories. Three UITypeEditor classes
 * provide a drop-down checklist, a drop-down list and a modal dialog. Each editor finds the owning
 * SitecoreProjectNode from context.Instance, shows its control, and returns the chosen value. When
 * no editor service or project is found, the editor returns the value it was given, so the
 * property stays unchanged.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Drawing.Design;
using System.Windows.Forms.Design;
using System.Linq;
using System.Runtime.InteropServices;
using System.Security.Permissions;
using Microsoft.VisualStudio;
using Microsoft.VisualStudio.Project;
using System.IO;
using System.Windows.Forms;
using Microsoft.Build.Evaluation;
using Microsoft.VisualStudio.Shell;
using Microsoft.VisualStudio.Shell.Interop;

namespace SollaRo.SitecoreProject.VSIP
{
    [ComVisible(true)]
    [CLSCompliant(false)]
    [Guid("05590B58-97ED-4256-B5B9-616012E00559")]
    public class SitecoreItemNodeProperties : NodeProperties
    {
        /// <summary>
        /// NodeProperties keeps the node. Every property below casts Node to SitecoreItemNode, so
        /// any other node type makes those getters and setters throw InvalidCastException.
        /// </summary>
        public SitecoreItemNodeProperties(HierarchyNode node) : base(node)
        {
        }

        #region Sitecore Properties
        [Category("Sitecore")]
        [DisplayName("SitecorePath")]
        [Description("Path to the sitecore item on the sitecore server")]
        public string SitecorePath
        {
            // The node's stored path passes through MakeSitecorePath before display. With no
            // setter, the grid shows this value as read-only.
            get { return Utils.Support.MakeSitecorePath(((SitecoreItemNode)Node).SitecorePath); }
        }

        [Category("Deploy")]
        [Description("All items under this node are always included in sitecore synchronization")]
        [DisplayName("Child Item Synchronization")]
        public ChildItemSynchronizationOptions ChildItemSynchronization
        {
            get { return ((SitecoreItemNode)Node).ChildItemSynchronization; }
            set { ((SitecoreItemNode)Node).ChildItemSynchronization = value; }
        }

        [Category("Deploy")]
        [DisplayName("Item Deployment")]
        [Description("Only deploy this item if it doesn't exist in sitecore")]
        public ItemDeploymentOptions ItemDeployment
        {
            get { return ((SitecoreItemNode)Node).ItemDeployment; }
            set { ((SitecoreItemNode)Node).ItemDeployment = value; }
        }

        /// <summary>
        /// The Editor attribute makes the grid open ExcludeItemFromEditor's configuration checklist
        /// instead of a plain text box.
        /// </summary>
        [Editor(typeof(ExcludeItemFromEditor), typeof(UITypeEditor))]
        [Description("A list of configurations that this item is excluded from.")]
        [Category("Deploy")]
        [DisplayName("Exclude Item From")]
        public string ExcludeItemFrom
        {
            get { return ((SitecoreItemNode)Node).ExcludeItemFrom; }
            set { ((SitecoreItemNode)Node).ExcludeItemFrom = value; }
        }

        [LocDisplayName(SR.FileName)]
        [SRCategoryAttribute(SR.Misc)]
        [SRDescriptionAttribute(SR.FileNameDescription)]
        public string FileName
        {
            get
            {
                // Reads the Include metadata of the node's MSBuild item, which is the name as it
                // is written in the project file.
                return this.Node.ItemNode.GetMetadata(ProjectFileConstants.Include);
            }

            set
            {
                // Renaming goes through SetEditLabel, so a change made here takes the same path as
                // editing the node's label in the hierarchy.
                this.Node.SetEditLabel(value);
            }
        }

        /// <summary>
        /// Returns the Full Path to the file represented as a node in the hierarchy.
        /// </summary>
        [LocDisplayName(SR.FullPath)]
        [SRCategoryAttribute(SR.Misc)]
        [SRDescriptionAttribute(SR.FullPathDescription)]
        public string FullPath
        {
            get { return this.Node.Url; }
        }

        [DisplayName("File System Alias")]
        [SRDescription("Allows the name of the Sitecore item in the file system to be different than the actual item")]
        [SRCategory(SR.Misc)]
        public string Alias
        {
            get { return ((SitecoreItemNode)Node).Alias; }
            set { ((SitecoreItemNode) Node).Alias = value; }
        }

        [Category("Code Generation")]
        [SRDescription("Pass custom data to the template generating code for this item.")]
        [DisplayName("Custom Data")]
        public string CodeGenData
        {
            get { return ((SitecoreItemNode)Node).CodeGenData; }
            set { ((SitecoreItemNode) Node).CodeGenData = value; }
        }

        [Category("Code Generation")]
        [SRDescription("Specify the namespace to use for this class. This overrides the current namespace value calculated from the parent path.")]
        [DisplayName("Namespace")]
        public string CodeGenNamespace
        {
            get { return ((SitecoreItemNode)Node).CodeGenNamespace; }
            set { ((SitecoreItemNode) Node).CodeGenNamespace = value; }
        }

        [Category("Code Generation")]
        [DisplayName("Code Generation Template")]
        [SRDescription("Specify the template to use to generate code for this item. If this is left blank, the template is inherited from the parent.")]
        [Editor(typeof(CodeGenTemplateEditor), typeof(UITypeEditor))]
        public string CodeGenTemplate
        {
            get { return ((SitecoreItemNode)Node).CodeGenTemplate; }
            set { ((SitecoreItemNode) Node).CodeGenTemplate = value; }
        }

        [DisplayName("Deploy Always Fields")]
        [SRDescription("List of fields to always deploy for this item")]
        [SRCategory("Deploy")]
        [Editor(typeof(DeployAlwaysFieldsEditor), typeof(UITypeEditor))]
        public List<string> DeployAlwaysFields
        {
            // The getter hands out the node's own list. DeployAlwaysFieldsEditor's dialog result
            // is assigned back through the setter.
            get { return ((SitecoreItemNode) Node).DeployAlwaysFields; }
            set { ((SitecoreItemNode) Node).DeployAlwaysFields = value; }
        }
        
        #endregion
    }

    [Guid("D70819D8-A64C-4710-807D-09793102820A")]
    [ComVisible(true)]
    [CLSCompliant(false)]
    public class ExcludeItemFromEditor : UITypeEditor
    {
        public ExcludeItemFromEditor()
        {
        }

        /// <summary>
        /// DropDown makes the grid show an arrow button that calls EditValue.
        /// </summary>
        public override UITypeEditorEditStyle GetEditStyle(ITypeDescriptorContext context)
        {
            return UITypeEditorEditStyle.DropDown;
        }

        public override object EditValue(ITypeDescriptorContext context, IServiceProvider provider, object value)
        {
            // Without the WinForms editor service nothing can be shown, so the incoming value is
            // returned unchanged.
            IWindowsFormsEditorService windowsEditorService = (IWindowsFormsEditorService) provider.GetService(typeof(IWindowsFormsEditorService));

            if (windowsEditorService != null)
            {
                SitecoreProjectNode project = null;

                // Instance is a single properties object when one node is selected, and an
                // object[] when several are selected. In the array case, only element 0 is used to
                // find the project.
                if (context.Instance is SitecoreItemNodeProperties)
                    project = ((SitecoreItemNode) ((SitecoreItemNodeProperties) context.Instance).Node).ProjectMgr as SitecoreProjectNode;
                else if (context.Instance is object[])
                    project = ((SitecoreItemNode) ((SitecoreItemNodeProperties) ((object[]) context.Instance)[0]).Node).ProjectMgr as SitecoreProjectNode;

                // The as-cast gives null when ProjectMgr is not a SitecoreProjectNode, and the
                // original value is then kept.
                if (project == null)
                    return value;

                // The checklist offers the project's configuration names and is preloaded from the
                // current string value.
                Controls.AvailableConfigChecklist control = new Controls.AvailableConfigChecklist(project.GetProjectConfigNames());

                control.CheckedConfigs = value.ToString();

                // DropDownControl blocks until the drop-down closes, so CheckedConfigs is read
                // only after the user has finished.
                windowsEditorService.DropDownControl(control);

                return control.CheckedConfigs;
            }

            return value;
        }
    }

    [Guid("5D70A7EA-E324-4C9F-B400-9E25CA13FD03")]
    [ComVisible(true)]
    [CLSCompliant(false)]
    public class CodeGenTemplateEditor : UITypeEditor
    {
        /// <summary>
        /// Holds the service from the latest EditValue call so the SelectedIndexChanged handler can
        /// close the drop-down.
        /// </summary>
        private IWindowsFormsEditorService _edSvc;

        public override UITypeEditorEditStyle GetEditStyle(ITypeDescriptorContext context)
        {
            return UITypeEditorEditStyle.DropDown;
        }

        public override object EditValue(ITypeDescriptorContext context, IServiceProvider provider, object value)
        {
            SitecoreProjectNode project = null;

            _edSvc = (IWindowsFormsEditorService)provider.GetService(typeof(IWindowsFormsEditorService));

            if (_edSvc != null)
            {
                if (context.Instance is SitecoreItemNodeProperties)
                    project = ((SitecoreItemNode)((SitecoreItemNodeProperties)context.Instance).Node).ProjectMgr as SitecoreProjectNode;
                else if (context.Instance is object[])
                    project = ((SitecoreItemNode)((SitecoreItemNodeProperties)((object[])context.Instance)[0]).Node).ProjectMgr as SitecoreProjectNode;

                if (project == null)
                    return value;

                ListBox lb = new ListBox();
                lb.BorderStyle = BorderStyle.None;
                // Two fixed display entries come first, followed by one entry per CodeGenTemplate
                // item in the MSBuild project.
                lb.Items.Add(Resources.INHERIT_FROM_PARENT);
                lb.Items.Add(Resources.NONE);
                // Only the file name is kept, so the stored value carries no folder.
                foreach (ProjectItem item in project.BuildProject.GetItems("CodeGenTemplate"))
                    lb.Items.Add(Path.GetFileName(item.EvaluatedInclude));

                // The stored form differs from the display form: an empty string means inherit and
                // "<None>" means none. For example, a stored "" selects the INHERIT_FROM_PARENT
                // entry.
                string curValue = value.ToString();
                if (string.IsNullOrEmpty(curValue))
                    curValue = Resources.INHERIT_FROM_PARENT;
                else if (curValue == "<None>")
                    curValue = Resources.NONE;

                lb.SelectedItem = curValue;
                // The handler is attached after the preselection, because attaching it earlier
                // would let setting SelectedItem fire it and close the drop-down at once.
                lb.SelectedIndexChanged += new EventHandler(EditCodeGenTemplateList_SelectedIndexChanged);
                _edSvc.DropDownControl(lb);

                string val = (string)lb.SelectedItem;

                // Maps the display entries back to their stored forms, reversing the earlier
                // mapping. Choosing INHERIT_FROM_PARENT yields "", and choosing NONE yields
                // "<None>".
                if (val == Resources.INHERIT_FROM_PARENT)
                    val = "";
                else if (val == Resources.NONE)
                    val = "<None>";

                return val;
            }

            return value;
        }

        /// <summary>
        /// The drop-down closes on the first selection change, so a single click commits the
        /// choice.
        /// </summary>
        private void EditCodeGenTemplateList_SelectedIndexChanged(object sender, EventArgs e)
        {
            _edSvc.CloseDropDown();
        }
    }

    [ComVisible(true)]
    [CLSCompliant(false)]
    [Guid("A93A33AE-112F-4d3b-AF44-52C00A858C99")]
    public class DeployAlwaysFieldsEditor : UITypeEditor
    {
        public DeployAlwaysFieldsEditor()
        {
        }

        public override UITypeEditorEditStyle GetEditStyle(ITypeDescriptorContext context)
        {
            // Modal makes the grid show an ellipsis button, and EditValue opens a dialog.
            return UITypeEditorEditStyle.Modal;
        }

        public override object EditValue(ITypeDescriptorContext context, IServiceProvider provider, object value)
        {
            IWindowsFormsEditorService windowsEditorService = (IWindowsFormsEditorService) provider.GetService(typeof(IWindowsFormsEditorService));

            if (windowsEditorService != null)
            {
                SitecoreProjectNode project = null;

                if (context.Instance is SitecoreItemNodeProperties)
                    project = ((SitecoreItemNode) ((SitecoreItemNodeProperties) context.Instance).Node).ProjectMgr as SitecoreProjectNode;
                else if (context.Instance is object[])
                    project = ((SitecoreItemNode) ((SitecoreItemNodeProperties) ((object[]) context.Instance)[0]).Node).ProjectMgr as SitecoreProjectNode;

                if (project == null)
                    return value;

                // The dialog receives the project and the node. With several nodes selected, it
                // receives only the first node.
                Dialogs.EditFieldLevelDeployment dlg = new Dialogs.EditFieldLevelDeployment(project, (SitecoreItemNode) (context.Instance is object[] ? ((SitecoreItemNodeProperties) ((object[]) context.Instance)[0]).Node : ((SitecoreItemNodeProperties) context.Instance).Node));
                // Only an OK result replaces the value. Any other dialog result falls through and
                // returns the original list.
                if (dlg.ShowDialog() == DialogResult.OK)
                    return dlg.CheckedFields;
            }

            return value;
        }
    }
}
