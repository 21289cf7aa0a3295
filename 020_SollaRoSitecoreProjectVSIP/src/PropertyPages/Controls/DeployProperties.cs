/*
 * Shows the post-deploy steps as a checkbox list and keeps the parent page's PostDeployActions
 * list in step with it. LoadKnownPostStepAssemblyList builds one row per built-in step, claiming
 * any matching configured entry by class name, then appends the configured steps that are left;
 * each row's Tag holds the PostDeployAction object that the editors write into. Selecting a row
 * copies its values into the detail fields, and editing those fields or toggling a checkbox writes
 * back into the tagged object and calls SetDirty. The _suppressChanges flag blocks these
 * write-backs while the code itself fills the list or the fields.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Data;
using System.Linq;
using System.Windows.Forms;

namespace SollaRo.SitecoreProject.VSIP.PropertyPages.Controls
{
    public partial class DeployProperties : TDSPropertyControlPageBase
    {
        /// <summary>
        /// Pairs an assembly-qualified type name with the label shown in the Name column for a
        /// built-in step.
        /// </summary>
        public class PostDeployActionInfo
        {
            public string ClassName { get; set; }
            public string ShortName { get; set; }
        }

        DeployPropertyPage _parent;
        /// <summary>
        /// True while code fills the list or the detail fields, so the TextChanged and ItemChecked
        /// handlers treat only user actions as edits.
        /// </summary>
        bool _suppressChanges = false;

        /// <summary>
        /// Built-in steps are always listed, configured or not, and in this order.
        /// </summary>
        PostDeployActionInfo[] _knownPostDeployActions = new[]
        {
            new PostDeployActionInfo()
            {
                ClassName = "SollaRo.SitecoreProject.PackageInstallPostProcessor.BuiltIn.TriggerSaveEventsForPublishedItems, " + 
                            "SollaRo.SitecoreProject.PackageInstallPostProcessor",
                ShortName = "Trigger Save Event",
            },
            new PostDeployActionInfo()
            {
                ClassName = "SollaRo.SitecoreProject.PackageInstallPostProcessor.BuiltIn.PublishDeployedItems, " +
                            "SollaRo.SitecoreProject.PackageInstallPostProcessor",
                ShortName = "Publish After Deploy",
            },
            new PostDeployActionInfo()
            {
                ClassName = "SollaRo.SitecoreProject.PackageInstallPostProcessor.BuiltIn.UpdateLinkDatabaseForDeployedItems, " +
                            "SollaRo.SitecoreProject.PackageInstallPostProcessor",
                ShortName = "Update Link Database",
            },
            new PostDeployActionInfo()
            {
                ClassName = "SollaRo.SitecoreProject.PackageInstallPostProcessor.BuiltIn.ReplaceConfigFiles, " +
                            "SollaRo.SitecoreProject.PackageInstallPostProcessor",
                ShortName = "Replace Config files",
            }
        };
        public DeployProperties(DeployPropertyPage parent) : base(parent)
        {
            _parent = parent;
            InitializeComponent();
        }

        /// <summary>
        /// Blanks the detail fields because clearing and refilling the list leaves no row selected.
        /// </summary>
        internal void ReloadProperties()
        {
            LoadKnownPostStepAssemblyList();
            ClearPerItemProperties();
        }

        /// <summary>
        /// Disabling both editors means no edit can be made while no step is selected.
        /// </summary>
        void ClearPerItemProperties()
        {
            ClassName.Text = "";
            Description.Text = "";
            Parameter.Text = "";
            Parameter.Enabled = false;
            ExecutionOrder.Text = "";
            ExecutionOrder.Enabled = false;
        }

        void LoadKnownPostStepAssemblyList()
        {
            PostStepList.Items.Clear();
            _suppressChanges = true;
            // The copy lets matched entries be removed without touching the parent's list, so
            // whatever is left after the first loop is the custom steps.
            var postStepsRemaining = new List<DeployPropertyPage.PostDeployAction>(_parent.PostDeployActions);
            foreach (var postStepInfo in _knownPostDeployActions)
            {
                // The class name stays as the description when the type can't be loaded or reading
                // its attribute throws.
                string desc = postStepInfo.ClassName;
                try
                {
                    var type = Type.GetType(postStepInfo.ClassName);
                    if (type != null)
                    {
                        // A type without DescriptionAttribute makes FirstOrDefault null, and the
                        // exception from .Description is caught below, so desc keeps the class
                        // name.
                        desc = type.GetCustomAttributes(typeof(DescriptionAttribute), true).Cast<DescriptionAttribute>().FirstOrDefault().Description;
                    }
                }
                catch (Exception exc)
                {
                    Utils.ExtensibilitySupport.WriteExceptionToOutputWindow(exc);
                }

                var item = new ListViewItem(postStepInfo.ShortName);
                // An empty Order cell keeps the description at index 2, which SelectedIndexChanged
                // reads, and Order at index 1, which ExecutionOrder_TextChanged writes.
                item.SubItems.Add(new ListViewItem.ListViewSubItem());
                item.SubItems.Add(new ListViewItem.ListViewSubItem() { Text = desc });

                // Only the first configured entry with this class name is claimed, so a duplicate
                // stays in postStepsRemaining and appears again as a separate custom row.
                var postStep = postStepsRemaining.Where(ps => ps.ClassName == postStepInfo.ClassName).FirstOrDefault();
                if (postStep != null)
                {
                    postStepsRemaining.Remove(postStep);
                    item.Checked = true;
                    item.Tag = postStep;
                    item.SubItems[1].Text = postStep.Order.ToString();
                }
                else
                {
                    // An unconfigured step gets a fresh action that is not in the parent's list;
                    // checking the row later adds this same object.
                    item.Tag = new DeployPropertyPage.PostDeployAction { ClassName = postStepInfo.ClassName };
                }
                PostStepList.Items.Add(item);
            }

            foreach (var postStep in postStepsRemaining)
            {
                // Entries with no class name are not shown, but they stay in the parent's list.
                if (string.IsNullOrEmpty(postStep.ClassName))
                    continue;

                string desc = postStep.ClassName;
                try
                {
                    var type = Type.GetType(postStep.ClassName);
                    if (type != null)
                    {
                        desc = type.GetCustomAttributes(typeof(DescriptionAttribute), true).Cast<DescriptionAttribute>().FirstOrDefault().Description;
                    }
                }
                catch (Exception exc)
                {
                    Utils.ExtensibilitySupport.WriteExceptionToOutputWindow(exc);
                }

                // The Name column shows the last dotted segment of the type part, e.g.
                // "A.B.MyStep, MyAsm" splits to "A.B.MyStep", then to A, B, MyStep, giving
                // "MyStep".
                var classAndAssembly = postStep.ClassName.Split(new[] { ',' }, StringSplitOptions.RemoveEmptyEntries);
                var classParts = classAndAssembly[0].Split(new[] { '.' }, StringSplitOptions.RemoveEmptyEntries);
                var item = new ListViewItem(classParts[classParts.Length - 1]);
                item.SubItems.Add(new ListViewItem.ListViewSubItem() { Text = postStep.Order.ToString() });
                item.SubItems.Add(new ListViewItem.ListViewSubItem() { Text = desc });
                item.Tag = postStep;
                item.Checked = true;
                PostStepList.Items.Add(item);
            }

            _suppressChanges = false;
        }

        private void PostStepList_SelectedIndexChanged(object sender, EventArgs e)
        {
            // Filling the fields raises both TextChanged handlers, and the flag keeps them from
            // writing the values back and marking the page dirty.
            _suppressChanges = true;
            if (PostStepList.SelectedItems.Count != 0)
            {
                var item = PostStepList.SelectedItems[0];
                var deployStep = (item.Tag as DeployPropertyPage.PostDeployAction);
                ClassName.Text = deployStep.ClassName;
                Description.Text = item.SubItems[2].Text;
                Parameter.Text = deployStep.Parameter;
                // The editors are enabled only for checked rows, the steps that are in the
                // parent's list.
                Parameter.Enabled = item.Checked;
                ExecutionOrder.Text = deployStep.Order.ToString();
                ExecutionOrder.Enabled = item.Checked;
            }
            else
            {
                ClearPerItemProperties();
            }
            _suppressChanges = false;
        }

        private void Parameter_TextChanged(object sender, EventArgs e)
        {
            if (!_suppressChanges && PostStepList.SelectedItems.Count != 0)
            {
                var item = PostStepList.SelectedItems[0];
                var deployStep = (item.Tag as DeployPropertyPage.PostDeployAction);
                // For a checked row the tagged object is the same instance held in the parent's
                // list, so this assignment updates the configuration directly.
                deployStep.Parameter = Parameter.Text;
                _parent.SetDirty();
            }
        }

        /// <summary>
        /// Check changes made while the list is loaded by code are ignored through
        /// _suppressChanges, so only user toggles add or remove steps.
        /// </summary>
        private void PostStepList_ItemChecked(object sender, ItemCheckedEventArgs e)
        {
            if (!_suppressChanges)
            {
                var item = e.Item;
                var deployStep = (item.Tag as DeployPropertyPage.PostDeployAction);
                Parameter.Enabled = e.Item.Checked;
                ExecutionOrder.Enabled = e.Item.Checked;

                if (e.Item.Checked)
                {
                    _parent.PostDeployActions.Add(deployStep);
                }
                else
                {
                    // Removal matches by reference, so only the entry tagged on this row is removed.
                    var step = _parent.PostDeployActions.Where(ds => ReferenceEquals(ds, deployStep)).FirstOrDefault();
                    if (step != null)
                        _parent.PostDeployActions.Remove(step);
                }
                // Selecting the toggled row makes SelectedIndexChanged refresh the detail fields
                // for it.
                item.Selected = true;
                _parent.SetDirty();
            }
        }

        protected override string HelpKey { get { return "deploy"; } }

        private void ExecutionOrder_KeyPress(object sender, KeyPressEventArgs e)
        {
            // Only digits and backspace get through; the text can still fail to parse, for example
            // when every digit is deleted.
            if (!"0123456789\b".Contains(e.KeyChar))
            {
                e.Handled = true;
            }
        }

        private void ExecutionOrder_TextChanged(object sender, EventArgs e)
        {
            if (!_suppressChanges && PostStepList.SelectedItems.Count != 0)
            {
                var item = PostStepList.SelectedItems[0];
                var deployStep = (item.Tag as DeployPropertyPage.PostDeployAction);

                int order;
                // Empty text or a value above int.MaxValue fails to parse and leaves Order
                // unchanged; "12" sets Order to 12 and shows "12" in the Order column.
                if (int.TryParse(ExecutionOrder.Text, out order))
                {
                    deployStep.Order = order;
                    item.SubItems[1].Text = order.ToString();
                    _parent.SetDirty();
                }
            }
        }
    }
}
