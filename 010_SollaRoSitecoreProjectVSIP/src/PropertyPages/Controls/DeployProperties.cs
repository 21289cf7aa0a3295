/*
 * Shows a checklist of post-deployment actions, built from a fixed set of known action classes
 * plus any other actions already stored on the parent page, and keeps the parent's
 * PostDeployActions list in step with the checkboxes. ReloadProperties rebuilds the list and
 * blanks the detail fields. Selecting a row fills the class, description, parameter and order
 * fields from the PostDeployAction held in that row's Tag. Edits to those fields write back into
 * that same object and call SetDirty on the parent. While the code itself fills the list or the
 * fields, _suppressChanges is raised so the ItemChecked and TextChanged events it causes neither
 * change the parent's list nor mark the project changed.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Linq;
using System.Windows.Forms;
using SollaRo.SitecoreProject.VSIP.Controls;
using SollaRo.SitecoreProject.VSIP.Utils;

namespace SollaRo.SitecoreProject.VSIP.PropertyPages.Controls
{
    public class DeployProperties : TDSPropertyControlPageBase
    {
        /// <summary>
        /// Each ClassName is an assembly-qualified type name passed to Type.GetType, and stored
        /// actions are matched to these entries by exact string equality on it; ShortName is the
        /// row label.
        /// </summary>
        PostDeployActionInfo[] _knownPostDeployActions = new PostDeployActionInfo[]
            {
                new PostDeployActionInfo() { ClassName = "SollaRo.SitecoreProject.PackageInstallPostProcessor.BuiltIn.TriggerSaveEventsForPublishedItems, SollaRo.SitecoreProject.PackageInstallPostProcessor", ShortName = "Trigger Save Event" },
                new PostDeployActionInfo() { ClassName = "SollaRo.SitecoreProject.PackageInstallPostProcessor.BuiltIn.PublishDeployedItems, SollaRo.SitecoreProject.PackageInstallPostProcessor", ShortName = "Publish After Deploy" },
                new PostDeployActionInfo() { ClassName = "SollaRo.SitecoreProject.PackageInstallPostProcessor.BuiltIn.UpdateLinkDatabaseForDeployedItems, SollaRo.SitecoreProject.PackageInstallPostProcessor", ShortName  = "Update Link Database" },
                new PostDeployActionInfo() { ClassName = "SollaRo.SitecoreProject.PackageInstallPostProcessor.BuiltIn.ReplaceConfigFiles, SollaRo.SitecoreProject.PackageInstallPostProcessor", ShortName  = "Replace Config files" }
            };
        public class PostDeployActionInfo
        {
            public string ClassName { get; set; }
            public string ShortName { get; set; }
        }
        /// <summary>
        /// True while the list or detail fields are being filled by code, so the handlers below
        /// ignore the events that filling raises.
        /// </summary>
        bool _suppressChanges = false;
        DeployPropertyPage _parent;


        /// <summary>
        /// The parent supplies both the PostDeployActions list this page edits and SetDirty.
        /// </summary>
        public DeployProperties(DeployPropertyPage parent)
            : base(parent)
        {
            _parent = parent;
            InitializeComponent();
        }

        /// <summary>
        /// The rebuilt list has no selection, so the detail fields are blanked to match.
        /// </summary>
        internal void ReloadProperties()
        {
            LoadKnownPostStepAssemblyList();
            ClearPerItemProperties();
        }

        private void ClearPerItemProperties()
        {
            ClassName.Text = "";
            Description.Text = "";
            Parameter.Text = "";
            Parameter.Enabled = false;
            ExecutionOrder.Text = "";
            ExecutionOrder.Enabled = false;
        }

        /// <summary>
        /// Known actions come first, in array order: a row is checked and bound to the stored
        /// action when the parent has one with the same ClassName, otherwise it is unchecked. Any
        /// stored actions left over are appended as checked rows.
        /// </summary>
        private void LoadKnownPostStepAssemblyList()
        {
            _suppressChanges = true;
            PostStepList.Items.Clear();
            // A copy, so removing matched entries leaves the parent's list intact; whatever
            // remains afterwards is the set of unknown actions. If two stored actions share a
            // ClassName, only the first is matched and the second becomes an extra row.
            var availableSteps = new List<DeployPropertyPage.PostDeployAction>(_parent.PostDeployActions);
            foreach (var postStepInfo in _knownPostDeployActions)
            {
                // Any exception while loading the type or reading its attribute goes to the output
                // window and leaves the class name as the description.
                var description = postStepInfo.ClassName;
                try
                {
                    var type = Type.GetType(postStepInfo.ClassName);
                    if (type != null)
                        description = type.GetCustomAttributes(typeof(DescriptionAttribute), true).Cast<DescriptionAttribute>().FirstOrDefault().Description;
                }
                catch (Exception ex)
                {
                    ExtensibilitySupport.WriteExceptionToOutputWindow(ex);
                }

                var item = new ListViewItem(postStepInfo.ShortName);
                // Subitem 1 is the Order column and subitem 2 the Description column; the handlers
                // below read and write them by these indexes.
                item.SubItems.Add(new ListViewItem.ListViewSubItem());
                item.SubItems.Add(new ListViewItem.ListViewSubItem() { Text = description });
                var matchingStep = availableSteps.Where(ps => ps.ClassName == postStepInfo.ClassName).FirstOrDefault();
                // Unchecked rows still get a fresh PostDeployAction in Tag, so checking one later
                // has an object to add to the parent's list.
                if (matchingStep != null)
                {
                    availableSteps.Remove(matchingStep);
                    item.Checked = true;
                    item.Tag = matchingStep;
                    item.SubItems[1].Text = matchingStep.Order.ToString();
                }
                else
                    item.Tag = new DeployPropertyPage.PostDeployAction() { ClassName = postStepInfo.ClassName };

                PostStepList.Items.Add(item);
            }

            foreach (var step in availableSteps)
            {
                // Stored actions with no class name get no row.
                if (string.IsNullOrEmpty(step.ClassName)) continue;

                var description = step.ClassName;
                try
                {
                    var type = Type.GetType(step.ClassName);
                    if (type != null)
                        description = type.GetCustomAttributes(typeof(DescriptionAttribute), true).Cast<DescriptionAttribute>().FirstOrDefault().Description;
                }
                catch (Exception ex)
                {
                    ExtensibilitySupport.WriteExceptionToOutputWindow(ex);
                }

                // The label is the last dotted part of the type name: "Ns.Sub.MyStep, MyAssembly"
                // gives "Ns.Sub.MyStep", then "MyStep".
                var assemblyAndClass = step.ClassName.Split(new char[] { ',' }, StringSplitOptions.RemoveEmptyEntries)[0];
                var classNameParts = assemblyAndClass.Split(new char[] { '.' }, StringSplitOptions.RemoveEmptyEntries);
                var item = new ListViewItem(classNameParts[classNameParts.Length - 1]);
                item.SubItems.Add(new ListViewItem.ListViewSubItem() { Text = step.Order.ToString() });
                item.SubItems.Add(new ListViewItem.ListViewSubItem() { Text = description });
                item.Tag = step;
                item.Checked = true;
                PostStepList.Items.Add(item);
            }
            _suppressChanges = false;
        }

        /// <summary>
        /// Filling the fields under suppression keeps the TextChanged handlers from writing the
        /// shown values back and setting the page dirty. Parameter and order can be edited only
        /// while the row is checked.
        /// </summary>
        private void PostStepList_SelectedIndexChanged(object sender, EventArgs e)
        {
            var wasSuppressed = _suppressChanges;
            _suppressChanges = true;
            if (PostStepList.SelectedItems.Count > 0)
            {
                var listViewItem = PostStepList.SelectedItems[0];
                var deployStep = listViewItem.Tag as DeployPropertyPage.PostDeployAction;

                ClassName.Text = deployStep.ClassName;
                // The description comes from the row's subitem, so the type is not loaded again.
                Description.Text = listViewItem.SubItems[2].Text;
                Parameter.Text = deployStep.Parameter;
                Parameter.Enabled = listViewItem.Checked;
                ExecutionOrder.Text = deployStep.Order.ToString();
                ExecutionOrder.Enabled = listViewItem.Checked;
            }
            else
            {
                ClearPerItemProperties();
            }
            _suppressChanges = wasSuppressed;
        }

        /// <summary>
        /// A checked row's Tag is the same object held in the parent's list, so changing it here
        /// changes the stored action directly.
        /// </summary>
        private void Parameter_TextChanged(object sender, EventArgs e)
        {
            if (!_suppressChanges && PostStepList.SelectedItems.Count > 0)
            {
                var deployStep = PostStepList.SelectedItems[0].Tag as DeployPropertyPage.PostDeployAction;
                deployStep.Parameter = Parameter.Text;
                _parent.SetDirty();
            }
        }

        /// <summary>
        /// Checking adds the row's Tag object to the parent's list. Unchecking removes that same
        /// object, matched by reference, so another row with the same ClassName keeps its action.
        /// </summary>
        private void PostStepList_ItemChecked(object sender, ItemCheckedEventArgs e)
        {
            if (!_suppressChanges)
            {
                var listViewItem = e.Item;
                var deployStep = listViewItem.Tag as DeployPropertyPage.PostDeployAction;
                Parameter.Enabled = e.Item.Checked;
                ExecutionOrder.Enabled = e.Item.Checked;
                if (e.Item.Checked)
                    _parent.PostDeployActions.Add(deployStep);
                else
                {
                    var existingStep = _parent.PostDeployActions.Where(ds => ReferenceEquals(ds, deployStep)).FirstOrDefault();
                    if (existingStep != null)
                        _parent.PostDeployActions.Remove(existingStep);
                }
                // Selecting the row raises SelectedIndexChanged, which refreshes the detail fields
                // for the row just toggled.
                listViewItem.Selected = true;
                _parent.SetDirty();
            }
        }

        protected override string HelpKey
        {
            get { return "deploy"; }
        }

        /// <summary>
        /// Only digits and backspace pass as typed keys.
        /// </summary>
        private void ExecutionOrder_KeyPress(object sender, KeyPressEventArgs e)
        {
            if (!"0123456789\b".Contains(e.KeyChar))
                e.Handled = true;
        }

        /// <summary>
        /// The model changes only when the text parses. Empty text, or a value too large for int
        /// such as "99999999999", keeps the previous order and does not mark the page dirty.
        /// </summary>
        private void ExecutionOrder_TextChanged(object sender, EventArgs e)
        {
            if (!_suppressChanges && PostStepList.SelectedItems.Count > 0)
            {
                var listViewItem = PostStepList.SelectedItems[0];
                var deployStep = listViewItem.Tag as DeployPropertyPage.PostDeployAction;
                int order;
                if (int.TryParse(ExecutionOrder.Text, out order))
                {
                    deployStep.Order = order;
                    listViewItem.SubItems[1].Text = order.ToString();
                    _parent.SetDirty();
                }
            }
        }
        #region Component Designer generated code

        private System.ComponentModel.IContainer components = null;
        private System.Windows.Forms.Label label1;
        private System.Windows.Forms.ListView PostStepList;
        private System.Windows.Forms.ColumnHeader NameColumn;
        private System.Windows.Forms.ColumnHeader DescriptionColumn;
        private System.Windows.Forms.Label label2;
        private System.Windows.Forms.Label ClassName;
        private System.Windows.Forms.Label label4;
        private System.Windows.Forms.Label label5;
        private SollaRo.SitecoreProject.VSIP.Controls.CutCopyPasteTextBox Parameter;
        private System.Windows.Forms.Label Description;
        private System.Windows.Forms.ColumnHeader Order;
        private System.Windows.Forms.Label label3;
        private System.Windows.Forms.TextBox ExecutionOrder;

        protected override void Dispose(bool disposing)
        {
            if (disposing && (components != null))
            {
                components.Dispose();
            }
            base.Dispose(disposing);
        }

        /// <summary>
        /// The placeholder empty item added here is removed when LoadKnownPostStepAssemblyList
        /// clears the list.
        /// </summary>
        private void InitializeComponent()
        {
            System.Windows.Forms.ListViewItem listViewItem1 = new System.Windows.Forms.ListViewItem("");
            this.label1 = new System.Windows.Forms.Label();
            this.PostStepList = new System.Windows.Forms.ListView();
            this.NameColumn = new System.Windows.Forms.ColumnHeader();
            this.Order = new System.Windows.Forms.ColumnHeader();
            this.DescriptionColumn = new System.Windows.Forms.ColumnHeader();
            this.label2 = new System.Windows.Forms.Label();
            this.ClassName = new System.Windows.Forms.Label();
            this.label4 = new System.Windows.Forms.Label();
            this.label5 = new System.Windows.Forms.Label();
            this.Parameter = new SollaRo.SitecoreProject.VSIP.Controls.CutCopyPasteTextBox();
            this.Description = new System.Windows.Forms.Label();
            this.label3 = new System.Windows.Forms.Label();
            this.ExecutionOrder = new System.Windows.Forms.TextBox();
            this.SuspendLayout();
            // 
            // label1
            // 
            this.label1.Location = new System.Drawing.Point(3, 0);
            this.label1.Name = "label1";
            this.label1.Padding = new System.Windows.Forms.Padding(0, 0, 0, 3);
            this.label1.Size = new System.Drawing.Size(748, 33);
            this.label1.TabIndex = 0;
            this.label1.Text = "Please select the operations you wish TDS to perform after the deployment process" +
                " completes. These operations will be performed at the end of update package depl" +
                "oyments and web service deployments.";
            // 
            // PostStepList
            // 
            this.PostStepList.CheckBoxes = true;
            this.PostStepList.Columns.AddRange(new System.Windows.Forms.ColumnHeader[] {
            this.NameColumn,
            this.Order,
            this.DescriptionColumn});
            this.PostStepList.FullRowSelect = true;
            this.PostStepList.HeaderStyle = System.Windows.Forms.ColumnHeaderStyle.Nonclickable;
            listViewItem1.StateImageIndex = 0;
            this.PostStepList.Items.AddRange(new System.Windows.Forms.ListViewItem[] {
            listViewItem1});
            this.PostStepList.Location = new System.Drawing.Point(3, 36);
            this.PostStepList.MultiSelect = false;
            this.PostStepList.Name = "PostStepList";
            this.PostStepList.Size = new System.Drawing.Size(745, 154);
            this.PostStepList.TabIndex = 1;
            this.PostStepList.UseCompatibleStateImageBehavior = false;
            this.PostStepList.View = System.Windows.Forms.View.Details;
            this.PostStepList.ItemChecked += new System.Windows.Forms.ItemCheckedEventHandler(this.PostStepList_ItemChecked);
            this.PostStepList.SelectedIndexChanged += new System.EventHandler(this.PostStepList_SelectedIndexChanged);
            // 
            // NameColumn
            // 
            this.NameColumn.Text = "Name";
            this.NameColumn.Width = 250;
            // 
            // Order
            // 
            this.Order.Text = "Order";
            this.Order.Width = 40;
            // 
            // DescriptionColumn
            // 
            this.DescriptionColumn.Text = "Description";
            this.DescriptionColumn.Width = 445;
            // 
            // label2
            // 
            this.label2.AutoSize = true;
            this.label2.Location = new System.Drawing.Point(3, 203);
            this.label2.Name = "label2";
            this.label2.Padding = new System.Windows.Forms.Padding(0, 0, 0, 4);
            this.label2.Size = new System.Drawing.Size(66, 17);
            this.label2.TabIndex = 2;
            this.label2.Text = "Class Name:";
            // 
            // ClassName
            // 
            this.ClassName.AutoSize = true;
            this.ClassName.Location = new System.Drawing.Point(92, 203);
            this.ClassName.Name = "ClassName";
            this.ClassName.Size = new System.Drawing.Size(39, 13);
            this.ClassName.TabIndex = 3;
            this.ClassName.Text = "{class}";
            // 
            // label4
            // 
            this.label4.AutoSize = true;
            this.label4.Location = new System.Drawing.Point(3, 222);
            this.label4.Name = "label4";
            this.label4.Padding = new System.Windows.Forms.Padding(0, 0, 0, 4);
            this.label4.Size = new System.Drawing.Size(63, 17);
            this.label4.TabIndex = 4;
            this.label4.Text = "Description:";
            // 
            // label5
            // 
            this.label5.AutoSize = true;
            this.label5.Location = new System.Drawing.Point(3, 259);
            this.label5.Name = "label5";
            this.label5.Size = new System.Drawing.Size(58, 13);
            this.label5.TabIndex = 5;
            this.label5.Text = "Parameter:";
            // 
            // Parameter
            // 
            this.Parameter.Location = new System.Drawing.Point(95, 256);
            this.Parameter.Name = "Parameter";
            this.Parameter.Size = new System.Drawing.Size(653, 20);
            this.Parameter.TabIndex = 6;
            this.Parameter.TextChanged += new System.EventHandler(this.Parameter_TextChanged);
            // 
            // Description
            // 
            this.Description.Location = new System.Drawing.Point(95, 222);
            this.Description.Name = "Description";
            this.Description.Size = new System.Drawing.Size(653, 26);
            this.Description.TabIndex = 7;
            this.Description.Text = "Description\r\nDescription";
            // 
            // label3
            // 
            this.label3.AutoSize = true;
            this.label3.Location = new System.Drawing.Point(3, 285);
            this.label3.Name = "label3";
            this.label3.Size = new System.Drawing.Size(86, 13);
            this.label3.TabIndex = 8;
            this.label3.Text = "Execution Order:";
            // 
            // ExecutionOrder
            // 
            this.ExecutionOrder.Location = new System.Drawing.Point(95, 282);
            this.ExecutionOrder.Name = "ExecutionOrder";
            this.ExecutionOrder.Size = new System.Drawing.Size(36, 20);
            this.ExecutionOrder.TabIndex = 9;
            this.ExecutionOrder.TextChanged += new System.EventHandler(this.ExecutionOrder_TextChanged);
            this.ExecutionOrder.KeyPress += new System.Windows.Forms.KeyPressEventHandler(this.ExecutionOrder_KeyPress);
            // 
            // DeployProperties
            // 
            this.AutoScaleDimensions = new System.Drawing.SizeF(6F, 13F);
            this.AutoScaleMode = System.Windows.Forms.AutoScaleMode.Font;
            this.Controls.Add(this.ExecutionOrder);
            this.Controls.Add(this.label3);
            this.Controls.Add(this.Description);
            this.Controls.Add(this.Parameter);
            this.Controls.Add(this.label5);
            this.Controls.Add(this.label4);
            this.Controls.Add(this.ClassName);
            this.Controls.Add(this.label2);
            this.Controls.Add(this.PostStepList);
            this.Controls.Add(this.label1);
            this.Name = "DeployProperties";
            this.Size = new System.Drawing.Size(751, 402);
            this.ResumeLayout(false);
            this.PerformLayout();

        }
        #endregion

    }
}
