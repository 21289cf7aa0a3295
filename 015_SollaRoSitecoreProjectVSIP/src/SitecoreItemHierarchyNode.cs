/*
 * Shows a Sitecore item node's settings in the Visual Studio property grid and supplies the
 * editors that some of those settings open. SitecoreItemNodeProperties passes each property read
 * and write through to the SitecoreItemNode it wraps. Only SitecorePath is converted on the way
 * out, and FileName and FullPath come from the project item and the node's Url. The three
 * UITypeEditor classes find the SitecoreProjectNode from the grid's context instance, which is one
 * properties object or, when several nodes are selected, an array whose first entry is used. If no
 * editor service or project is found, each editor returns the incoming value unchanged.
 */
using System;
using System.Collections.Generic;
using System.Diagnostics;
using System.Drawing.Design;
using System.IO;
using System.Linq;
using System.Resources;
using System.Runtime.InteropServices;
using System.Windows.Forms;
using System.Windows.Forms.Design;
using SollaRo.SitecoreProject.VSIP.Controls;
using SollaRo.SitecoreProject.VSIP.Dialogs;
using SollaRo.SitecoreProject.VSIP.Utils;
using Microsoft.VisualStudio;
using Microsoft.VisualStudio.Project;
using Microsoft.VisualStudio.Shell;
using Microsoft.VisualStudio.Shell.Interop;
using Microsoft.VisualStudio.TextManager.Interop;
using Microsoft.Build.Execution;
using Microsoft.Build.Evaluation;
using ProjectItem = Microsoft.Build.Evaluation.ProjectItem;
using Microsoft.VisualStudio.Project.Automation;
using SollaRo.SitecoreCommon.Data.Items;
using System.ServiceModel.Channels;
using System.ComponentModel;
using System.ComponentModel.Design;
using Microsoft.Build.Framework;

namespace SollaRo.SitecoreProject.VSIP
{
    /// <summary>
    /// Property object for one Sitecore item node; the node passed in must be a SitecoreItemNode,
    /// because most members cast Node to that type on every access.
    /// </summary>
    [ComVisible(true)]
    [CLSCompliant(false)]
    [Guid("05590B58-97ED-4256-B5B9-616012E00559")]
    public class SitecoreItemNodeProperties : NodeProperties
    {
        public SitecoreItemNodeProperties(HierarchyNode node) : base(node)
        {
            
        }

        [DisplayName("SitecorePath")]
        [Description("Path to the sitecore item on the sitecore server")]
        [Category("Sitecore")]
        public string SitecorePath
        {
            [DebuggerStepThrough]
            get
            {
                // The stored path is passed through Support.MakeSitecorePath, so the grid shows
                // the converted form rather than the raw value kept on the node; the property is
                // read-only.
                return Support.MakeSitecorePath(((SitecoreItemNode)this.Node).SitecorePath);
            }
        }

        /// <summary>
        /// Values written here go straight to the node with no validation in this class.
        /// </summary>
        [DisplayName("Child Item Synchronization")]
        [Description("All items under this node are always included in sitecore synchronization")]
        [Category("Deploy")]
        public ChildItemSynchronizationOptions ChildItemSynchronization
        {
            [DebuggerStepThrough]
            get
            {
                return ((SitecoreItemNode)this.Node).ChildItemSynchronization;
            }
            [DebuggerStepThrough()]
            set
            {
                ((SitecoreItemNode)this.Node).ChildItemSynchronization = value;
            }
        }

        [Category("Deploy")]
        [DisplayName("Item Deployment")]
        [Description("Only deploy this item if it doesn't exist in sitecore")]
        public ItemDeploymentOptions ItemDeployment
        {
            [DebuggerStepThrough]
            get
            {
                return ((SitecoreItemNode)this.Node).ItemDeployment;
            }
            [DebuggerStepThrough()]
            set
            {
                ((SitecoreItemNode)this.Node).ItemDeployment = value;
            }
        }

        /// <summary>
        /// Edited through ExcludeItemFromEditor, which writes back the string of checked
        /// configuration names produced by AvailableConfigChecklist.
        /// </summary>
        [DisplayName("Exclude Item From")]
        [Category("Deploy")]
        [Editor(typeof(ExcludeItemFromEditor),
            typeof(UITypeEditor))]
        [Description("A list of configurations that this item is excluded from.")]
        public string ExcludeItemFrom
        {
            [DebuggerStepThrough]
            get
            {
                return ((SitecoreItemNode)this.Node).ExcludeItemFrom;
            }
            [DebuggerStepThrough()]
            set
            {
                ((SitecoreItemNode)this.Node).ExcludeItemFrom = value;
            }
        }

        [LocDisplayName("FileName"), 
        SRCategory("Misc"), 
        SRDescription("FileNameDescription")]
        public string FileName
        {
            get
            {
                // Reads the Include metadata of the node's backing project item.
                return this.Node.ItemNode.GetMetadata(ProjectFileConstants.Include);
            }
            set
            {
                // A new name goes through the node's SetEditLabel instead of changing the metadata
                // directly, so it follows the node's own label-editing path.
                this.Node.SetEditLabel(value);
            }
        }

        [SRDescription("FullPathDescription"), 
        SRCategory("Misc"), 
        LocDisplayName("FullPath")]
        public string FullPath
        {
            get
            {
                // Read-only; reports the node's Url as the full path.
                return this.Node.Url;
            }
        }

        [SRCategory("Misc")]
        [DisplayName("File System Alias")]
        [SRDescription("Allows the name of the Sitecore item in the file system to be different than the actual item")]
        public string Alias
        {
            [DebuggerStepThrough]
            get
            {
                return ((SitecoreItemNode)this.Node).Alias;
            }
            [DebuggerStepThrough]
            set
            {
                ((SitecoreItemNode)this.Node).Alias = value;
            }
        }

        [DisplayName("Custom Data"),
        Category("Code Generation"),
        SRDescription("Pass custom data to the template generating code for this item.")]
        public string CodeGenData
        {
            [DebuggerStepThrough]
            get { return ((SitecoreItemNode)this.Node).CodeGenData; }
            [DebuggerStepThrough]
            set { ((SitecoreItemNode)this.Node).CodeGenData = value; }
        }


        /// <summary>
        /// An empty value means the template is inherited from the parent and the literal
        /// "&lt;None&gt;" means no template; CodeGenTemplateEditor maps these to and from its list
        /// entries.
        /// </summary>
        [Editor(typeof(CodeGenTemplateEditor),
            typeof(UITypeEditor)),
        SRDescription("Specify the template to use to generate code for this item. If this is left blank, the template is inherited from the parent."),
        DisplayName("Code Generation Template"),
        Category("Code Generation")]
        public string CodeGenTemplate
        {
            [DebuggerStepThrough]
            get { return ((SitecoreItemNode)this.Node).CodeGenTemplate; }
            [DebuggerStepThrough]
            set { ((SitecoreItemNode)this.Node).CodeGenTemplate = value; }
        }


        [SRDescription("Specify the namespace to use for this class. This overrides the current namespace value calculated from the parent path."), 
        Category("Code Generation"), 
        DisplayName("Namespace")]
        public string CodeGenNamespace
        {
            [DebuggerStepThrough]
            get { return ((SitecoreItemNode)this.Node).CodeGenNamespace; }
            [DebuggerStepThrough]
            set { ((SitecoreItemNode)this.Node).CodeGenNamespace = value; }
        }

        /// <summary>
        /// The setter receives the list that DeployAlwaysFieldsEditor returns when its dialog is
        /// confirmed.
        /// </summary>
        [Editor(typeof(DeployAlwaysFieldsEditor),
            typeof(System.Drawing.Design.UITypeEditor))]
        [DisplayName("Deploy Always Fields")]
        [SRDescription("List of fields to always deploy for this item")]
        [SRCategory("Deploy")]
        public List<string> DeployAlwaysFields
        {
            [DebuggerStepThrough]
            get
            {
                return ((SitecoreItemNode)this.Node).DeployAlwaysFields;
            }
            [DebuggerStepThrough]
            set
            {
                ((SitecoreItemNode)this.Node).DeployAlwaysFields = value;
            }
        }


    }

    /// <summary>
    /// Drop-down editor that lets the user tick project configurations to exclude the item from.
    /// </summary>
    [Guid("D70819D8-A64C-4710-807D-09793102820A")]
    [ComVisible(true)]
    [CLSCompliant(false)]
    public class ExcludeItemFromEditor : UITypeEditor
    {

        public ExcludeItemFromEditor() { }

        public override System.Drawing.Design.UITypeEditorEditStyle GetEditStyle(System.ComponentModel.ITypeDescriptorContext context)
        {
            return System.Drawing.Design.UITypeEditorEditStyle.DropDown;
        }
        public override object EditValue(ITypeDescriptorContext context, IServiceProvider provider, object value)
        {
            // GetService can return null outside an editing host; in that case the value is
            // returned as it came in.
            IWindowsFormsEditorService edSvc = (IWindowsFormsEditorService)provider.GetService(
                typeof(IWindowsFormsEditorService));

            if (edSvc != null)
            {
                SitecoreProjectNode project = null;
                if (context.Instance is SitecoreItemNodeProperties)
                {
                    project = (context.Instance as SitecoreItemNodeProperties).Node.ProjectMgr as SitecoreProjectNode;
                }
                else if (context.Instance is object[])
                {
                    // With several nodes selected, the grid passes an array, and only its first
                    // element is used to locate the project.
                    project = ((SitecoreItemNodeProperties)((object[])context.Instance)[0]).Node.ProjectMgr as SitecoreProjectNode;
                }

                if (project == null)
                    return value;

                // get all the configs from the project and add them to a new checked collection list box
                AvailableConfigChecklist ccl = new AvailableConfigChecklist(project.GetProjectConfigNames());
                // The current string is handed to the checklist so that configurations already
                // listed start out checked.
                ccl.CheckedConfigs = value.ToString();

                // DropDownControl blocks until the drop-down closes, so reading CheckedConfigs
                // afterwards returns the user's final selection.
                edSvc.DropDownControl(ccl);

                value = ccl.CheckedConfigs;
            }

            return value;
        }

    }

    [CLSCompliant(false)]
    [Guid("5D70A7EA-E324-4C9F-B400-9E25CA13FD03")]
    [ComVisible(true)]
    public class CodeGenTemplateEditor : UITypeEditor
    {
        /// <summary>
        /// Kept in a field because the SelectedIndexChanged handler has no other way to reach the
        /// editor service; each EditValue call replaces it.
        /// </summary>
        private IWindowsFormsEditorService _edSvc = null;

        public override System.Drawing.Design.UITypeEditorEditStyle GetEditStyle(System.ComponentModel.ITypeDescriptorContext context)
        {
            return System.Drawing.Design.UITypeEditorEditStyle.DropDown;
        }

        public override object EditValue(ITypeDescriptorContext context, IServiceProvider provider, object value)
        {
            _edSvc = (IWindowsFormsEditorService)provider.GetService(
                typeof(IWindowsFormsEditorService));

            if (_edSvc != null)
            {
                SitecoreProjectNode project = null;

                if (context.Instance is SitecoreItemNodeProperties)
                {
                    project = (context.Instance as SitecoreItemNodeProperties).Node.ProjectMgr as SitecoreProjectNode;
                }
                else if (context.Instance is object[])
                {
                    project = ((SitecoreItemNodeProperties)((object[])context.Instance)[0]).Node.ProjectMgr as SitecoreProjectNode;
                }

                if (project == null)
                    return value;

                System.Windows.Forms.ListBox listBox = new ListBox();
                listBox.BorderStyle = BorderStyle.None;

                // The two special entries go first, ahead of the template file names.
                listBox.Items.Add(Resources.INHERIT_FROM_PARENT);
                listBox.Items.Add(Resources.NONE);

                // get all items in the CodeGenTemplate ItemGroup and load them into the list box
                foreach (Microsoft.Build.Evaluation.ProjectItem item in project.BuildProject.GetItems("CodeGenTemplate"))
                {
                    // Only the file name is shown and returned, not the include path.
                    listBox.Items.Add(Path.GetFileName(item.EvaluatedInclude));
                }
                // Stored values are mapped to list entries: "" selects the inherit entry, "<None>"
                // selects the none entry, and any other string such as "Class.tt" is selected by
                // matching it to a file name.
                string strVal = value.ToString();

                if (string.IsNullOrEmpty(strVal))
                {
                    strVal = Resources.INHERIT_FROM_PARENT;
                }
                else if (strVal == "<None>")
                {
                    strVal = Resources.NONE;
                }
                listBox.SelectedItem = strVal;
                // Choosing an entry closes the drop-down at once, so a single click both selects
                // and commits.
                listBox.SelectedIndexChanged += new EventHandler(EditCodeGenTemplateList_SelectedIndexChanged);
                _edSvc.DropDownControl(listBox);

                // The mapping is reversed for storage: the inherit entry becomes "", the none
                // entry becomes "<None>", and a file name is returned as is.
                string result = listBox.SelectedItem as string;
                if (result == Resources.INHERIT_FROM_PARENT)
                {
                    result = string.Empty;
                }
                else if (result == Resources.NONE)
                {
                    result = "<None>";
                }
                return result;
            }

            return value;
        }

        private void EditCodeGenTemplateList_SelectedIndexChanged(object sender, EventArgs e)
        {
            // Ends the blocking DropDownControl call in EditValue, which then reads SelectedItem.
            _edSvc.CloseDropDown();
        }

    }

    /// <summary>
    /// Modal editor that opens a field selection dialog for the item's always-deployed fields.
    /// </summary>
    [Guid("A93A33AE-112F-4d3b-AF44-52C00A858C99"), 
    ComVisible(true), 
    CLSCompliant(false)]
    public class DeployAlwaysFieldsEditor : UITypeEditor
    {
        public DeployAlwaysFieldsEditor() { }

        public override System.Drawing.Design.UITypeEditorEditStyle GetEditStyle(System.ComponentModel.ITypeDescriptorContext context)
        {
            return System.Drawing.Design.UITypeEditorEditStyle.Modal;
        }
        public override object EditValue(ITypeDescriptorContext context, IServiceProvider provider, object value)
        {
            IWindowsFormsEditorService edSvc = (IWindowsFormsEditorService)provider.GetService(
                typeof(IWindowsFormsEditorService));

            if (edSvc != null)
            {
                SitecoreProjectNode project = null;
                SitecoreItemNode node = null;
                if (context.Instance is SitecoreItemNodeProperties)
                {
                    // The node is needed as well as the project, because the dialog is built for
                    // this specific item.
                    node = (SitecoreItemNode)(context.Instance as SitecoreItemNodeProperties).Node;
                    project = (context.Instance as SitecoreItemNodeProperties).Node.ProjectMgr as SitecoreProjectNode;
                }
                else if (context.Instance is object[])
                {
                    // For a multi-selection, the project is taken from the first node in the
                    // array.
                    node = (SitecoreItemNode)((SitecoreItemNodeProperties)((object[])context.Instance)[0]).Node;
                    project = node.ProjectMgr as SitecoreProjectNode;
                }

                if (project == null)
                    return value;

                // The form is disposed when the block ends; only an OK result returns its
                // CheckedFields, and any other result falls through and returns the original
                // value.
                using (var editForm = new EditFieldLevelDeployment(project, node))
                {
                    if (editForm.ShowDialog() == DialogResult.OK)
                    {
                        return editForm.CheckedFields;
                    }
                }
            }

            return value;
        }

    }
}
