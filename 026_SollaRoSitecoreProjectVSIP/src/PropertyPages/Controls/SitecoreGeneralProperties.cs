/*
 * Shows the settings of a SitecoreGeneralPropertyPage in WinForms controls and writes the user's
 * edits back to it. ReloadProperties fills every control from the page while _suppressChanges is
 * true, so the change handlers that fire during the reload return early; once the flag clears,
 * each handler copies its control's value into the matching page property. The "items changed
 * after" setting is stored either as a yyyy-MM-dd date or as an MSBuild property-function string
 * that counts days back from now, and ReloadProperties parses either form back into the radio
 * buttons. Days typed from the keyboard are debounced: the key-press handler records a time and
 * the timer tick applies the value later. Source web projects are matched between the list box and
 * the page by a signature string.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Windows.Forms;
using System.Linq;
using SollaRo.SitecoreProject.VSIP.Utils;

namespace SollaRo.SitecoreProject.VSIP.PropertyPages.Controls
{
    public partial class SitecoreGeneralProperties : TDSPropertyControlPageBase
    {
        /// <summary>
        /// One entry in the SourceWebProjects list box; ToString returns DisplayName, so that is
        /// the text the list shows.
        /// </summary>
        private class WebProjectDetails
        {
            public string DisplayName;
            /// <summary>
            /// Built as "{project-guid-in-braces}|UniqueName"; every match against the page's
            /// SourceWebProjects compares this value.
            /// </summary>
            public string Signature;
            public string PhysicalPath;
            public string VirtualPath;
            public Guid ProjectId;

            public override string ToString()
            {
                return DisplayName;
            }
        }

        protected override string HelpKey
        {
            get { return "PropGeneral"; }
        }

        /// <summary>
        /// Wraps a day count N into an expression; for example, 7 yields
        /// $([System.DateTime]::Now.AddDays(-7).ToString("yyyy-MM-dd")). ReloadProperties strips
        /// both parts to recover N.
        /// </summary>
        private const string ITEMS_CHANGED_AFTER_DAYS_PREFIX = "$([System.DateTime]::Now.AddDays(-";
        private const string ITEMS_CHANGED_AFTER_DAYS_SUFFIX = ").ToString(\"yyyy-MM-dd\"))";

        private SitecoreGeneralPropertyPage _propertyPage;
        /// <summary>
        /// Starts true so that events raised by InitializeComponent and the constructor do not
        /// write to the page before the first reload.
        /// </summary>
        private bool _suppressChanges = true;
        /// <summary>
        /// Limits the database warning to the first time the field is entered in this control
        /// instance.
        /// </summary>
        private bool _databaseWarningShown;
        /// <summary>
        /// Time of the latest key press in the days box; null when no keyboard update is pending.
        /// </summary>
        private DateTime? _possibleItemsChangedAfterDaysUpdateTime;

        public SitecoreGeneralProperties(SitecoreGeneralPropertyPage propertyPage) : base(propertyPage)
        {
            _propertyPage = propertyPage;
            InitializeComponent();

            // Replaces the designer's string items with enum values, so the handler can cast
            // SelectedItem to AssemblyStatus and the reload can select the page's value.
            this.AssemblyStatusList.Items.Clear();
            this.AssemblyStatusList.Items.Add(AssemblyStatus.Exclude);
            this.AssemblyStatusList.Items.Add(AssemblyStatus.Include);
        }

        /// <summary>
        /// Shows the page's values again after the page reverted its serialization format.
        /// </summary>
        internal void ReloadSerializationProperty()
        {
            ReloadProperties();
        }

        internal void ReloadProperties()
        {
            // Every control assignment below raises change events; the flag keeps those handlers
            // from writing the values back to the page.
            _suppressChanges = true;

            ManageRoles.Checked = _propertyPage.ManageRoles;

            this.AssemblyStatusList.SelectedItem = _propertyPage.AssemblyStatus;

            // Load web project selection list
            LoadSitecoreProjectsIntoWebProjectSelectionList();

            LoadExcludedAssemblies();

            // Check all of the selected web projects
            int i = 0;
            // A project counts as selected if it matches the single SourceWebProject value or any
            // entry in the SourceWebProjects list. The indexes are only collected here and are
            // checked later.
            List<int> projectIndexes = new List<int>();
            foreach (WebProjectDetails details in this.SourceWebProjects.Items)
            {
                // Check if web project is in the current SourceWebProjects
                if (details.Signature == _propertyPage.SourceWebProject ||
                    _propertyPage.SourceWebProjects.Where(swp => swp.Signature == details.Signature).Any())
                    projectIndexes.Add(i);
                i++;
            }

            // Remove any stale Web Projects
            foreach (var swp in _propertyPage.SourceWebProjects.ToList())
            {
                // The loop iterates over a ToList copy so entries can be removed from the page's
                // list. An entry is dropped when no project in the current list box has its
                // signature.
                if (!this.SourceWebProjects.Items.Cast<WebProjectDetails>().Where(wpd => wpd.Signature == swp.Signature).Any())
                    _propertyPage.SourceWebProjects.Remove(swp);
            }

            // The boxes are checked while changes are suppressed, so ItemCheck does not add a
            // second copy of entries the page already holds.
            projectIndexes.ForEach(index => this.SourceWebProjects.SetItemCheckState(index, CheckState.Checked));

            SitecoreDatabase.Text = _propertyPage.SitecoreDatabase;

            // Both inputs are disabled first. Setting a radio button's Checked raises its
            // CheckedChanged handler, which does not test the suppress flag and re-enables only
            // the matching input.
            if (!string.IsNullOrEmpty(_propertyPage.IncludeItemsChangedAfter))
            {
                this.IncludeItemsChangedAfterDate.Enabled = false;
                this.IncludeItemsChangedAfterDays.Enabled = false;

                this.EnableDeployItemsChangedAfter.Checked = true;
                this.DeployItemChangedAfterPanel.Enabled = true;

                string deployItemChangedAfter = _propertyPage.IncludeItemsChangedAfter;

                DateTime dt;
                // A plain date string selects the absolute form. Otherwise the prefix and suffix
                // are stripped, so the expression for 30 days becomes "30". If that still fails to
                // parse, the absolute form is shown with the current date.
                if (DateTime.TryParse(deployItemChangedAfter, out dt))
                {
                    this.IncludeItemsChangedAfterDate.Value = dt;
                    this.ItemsChangedAfterAbsoluteDate.Checked = true;
                }
                else
                {
                    deployItemChangedAfter = deployItemChangedAfter
                        .Replace(ITEMS_CHANGED_AFTER_DAYS_PREFIX, "")
                        .Replace(ITEMS_CHANGED_AFTER_DAYS_SUFFIX, "");

                    int daysOff;
                    if (int.TryParse(deployItemChangedAfter, out daysOff))
                    {
                        this.ItemsChangedAfterRelativeDate.Checked = true;
                        // The value must lie within the box's range of 0 to 10000.
                        this.IncludeItemsChangedAfterDays.Value = daysOff;
                    }
                    else
                    {
                        this.ItemsChangedAfterAbsoluteDate.Checked = true;
                        this.IncludeItemsChangedAfterDate.Value = DateTime.Now;
                    }
                }
            }
            else
            {
                // With no stored value, the panel is disabled and the absolute-date option is
                // pre-selected for when the user enables it.
                this.EnableDeployItemsChangedAfter.Checked = false;
                this.IncludeItemsChangedAfterDays.Enabled = false;
                this.DeployItemChangedAfterPanel.Enabled = false;
                this.ItemsChangedAfterAbsoluteDate.Checked = true; // Default to absolute date.
            }

            // While excluded files are imported, both assembly controls are read-only.
            if (_propertyPage.IsExcludedFilesImported())
            {
                this.AssemblyStatusList.Enabled = false;
                this.ExcludedAssemblies.Enabled = false;
            }
            else
            {
                this.AssemblyStatusList.Enabled = true;
                this.ExcludedAssemblies.Enabled = true;
            }

            // Only from this point do the control handlers write user edits to the page.
            _suppressChanges = false;
        }

        /// <summary>
        /// Rebuilds the list box from the solution's web projects, sorted by project name, and
        /// shows each dictionary key as its display name.
        /// </summary>
        private void LoadSitecoreProjectsIntoWebProjectSelectionList()
        {
            SourceWebProjects.Items.Clear();

            Dictionary<string, ProjectInfo> projects = Support.GetWebProjects(true);
            foreach (var prj in projects.OrderBy(kvp => kvp.Value.Project.Name))
            {
                WebProjectDetails wpd = new WebProjectDetails();
                wpd.DisplayName = prj.Key;
                wpd.Signature = string.Format("{0}|{1}", prj.Value.ProjectId.ToString("B"), prj.Value.UniqueName);
                ProjectPaths paths = Support.GetProjectPaths(_propertyPage.ProjectMgr, wpd.Signature);
                // A relative path is prefixed with ".\" unless it already starts with "..\"; for
                // example, "Web" becomes ".\Web".
                wpd.PhysicalPath = paths.PhysicalPath.StartsWith("..\\") ? paths.PhysicalPath : ".\\" + paths.PhysicalPath;
                wpd.VirtualPath = paths.VirtualPath;
                wpd.ProjectId = paths.ProjectId;

                SourceWebProjects.Items.Add(wpd);
            }
        }

        private void SitecoreDatabase_TextChanged(object sender, EventArgs e)
        {
            if (_suppressChanges) return;
            _propertyPage.SitecoreDatabase = SitecoreDatabase.Text;
        }

        private void LoadExcludedAssemblies()
        {
            ExcludedAssemblies.Clear();
            ExcludedAssemblies.Strings = _propertyPage.ExcludedAssemblies;
        }

        /// <summary>
        /// Updates the property page with the current excluded assemblies list.
        /// </summary>
        private void UpdateExcludedAssemblies()
        {
            // Keeps only the string entries of the list and stores them as a new list.
            _propertyPage.ExcludedAssemblies = (from ea in ExcludedAssemblies.Strings.Cast<object>()
                                                where ea is string
                                                select ea as string).ToList();
        }

        private void AssemblyStatusList_SelectedValueChanged(object sender, EventArgs e)
        {
            if (_suppressChanges) return;

            _propertyPage.AssemblyStatus = (AssemblyStatus)this.AssemblyStatusList.SelectedItem;
        }

        private void ExcludedAssemblies_Changed(object sender, EventArgs e)
        {
            if (_suppressChanges) return;

            UpdateExcludedAssemblies();
        }

        private void SitecoreDatabase_Enter(object sender, EventArgs e)
        {
            // The warning appears only when the project already has child nodes.
            if (_propertyPage.ProjectMgr.FirstChild != null)
            {
                if (!_databaseWarningShown)
                {
                    Support.ShowMessage(
                    string.Format(Resources.ChangeSitecoreDatabase),
                        MessageBoxButtons.OK, MessageBoxIcon.Warning);

                    _databaseWarningShown = true;
                }
            }
        }

        private void ManageRoles_CheckedChanged(object sender, EventArgs e)
        {
            if (_suppressChanges) return;

            // Roles cannot be turned off while the roles folder has children. Re-checking the box
            // raises this handler again with Checked true, which takes the else branch and stores
            // true.
            if (!ManageRoles.Checked && ((SitecoreProjectNode)_propertyPage.ProjectMgr).SitecoreRolesFolder.FirstChild != null)
            {
                Support.ShowMessage(
                    Resources.GeneralPropertiesRemoveAllRoles,
                    MessageBoxButtons.OK, MessageBoxIcon.Warning);

                ManageRoles.Checked = true;
            }
            else
                _propertyPage.ManageRoles = ManageRoles.Checked;
        }

        private void IncludeItemsChangedAfterDate_ValueChanged(object sender, EventArgs e)
        {
            if (_suppressChanges)
                return;

            // With the feature off, the setting is cleared rather than written.
            if (EnableDeployItemsChangedAfter.Checked)
            {
                _propertyPage.IncludeItemsChangedAfter = IncludeItemsChangedAfterDate.Value.ToString("yyyy-MM-dd");
            }
            else
            {
                _propertyPage.IncludeItemsChangedAfter = null;
            }
        }

        private void EnableDeployItemsChangedAfter_CheckedChanged(object sender, EventArgs e)
        {
            if (_suppressChanges) return;

            // Turning the feature on stores whichever form is currently selected; turning it off
            // clears the setting to null and disables the panel.
            if (EnableDeployItemsChangedAfter.Checked)
            {
                if (ItemsChangedAfterAbsoluteDate.Checked)
                {
                    _propertyPage.IncludeItemsChangedAfter = IncludeItemsChangedAfterDate.Value.ToString("yyyy-MM-dd");
                }
                else
                {
                    _propertyPage.IncludeItemsChangedAfter = ITEMS_CHANGED_AFTER_DAYS_PREFIX + IncludeItemsChangedAfterDays.Value.ToString() + ITEMS_CHANGED_AFTER_DAYS_SUFFIX;
                }

                DeployItemChangedAfterPanel.Enabled = true;
            }
            else
            {
                _propertyPage.IncludeItemsChangedAfter = null;
                DeployItemChangedAfterPanel.Enabled = false;
            }
        }

        private void ItemsChangedAfterAbsoluteDate_CheckedChanged(object sender, EventArgs e)
        {
            // Runs even during a reload, so the enabled state of the inputs always follows the
            // radio selection.
            this.IncludeItemsChangedAfterDate.Enabled = ItemsChangedAfterAbsoluteDate.Checked;
        }

        private void ItemsChangedAfterRelativeDate_CheckedChanged(object sender, EventArgs e)
        {
            this.IncludeItemsChangedAfterDays.Enabled = ItemsChangedAfterRelativeDate.Checked;
        }

        private void IncludeItemsChangedAfterDays_ValueChanged(object sender, EventArgs e)
        {
            if (_suppressChanges) return;

            UpdateIncludeItemsChangedAfter();
        }

        /// <summary>
        /// Stores the day count as a relative expression, or null when the feature is off. It skips
        /// the write when the value is unchanged, and holds the suppress flag during the assignment
        /// so that any handler raised meanwhile returns early.
        /// </summary>
        private void UpdateIncludeItemsChangedAfter()
        {
            if (EnableDeployItemsChangedAfter.Checked)
            {
                string includeItemsChangedAfter = ITEMS_CHANGED_AFTER_DAYS_PREFIX + IncludeItemsChangedAfterDays.Value.ToString() + ITEMS_CHANGED_AFTER_DAYS_SUFFIX;
                if (_propertyPage.IncludeItemsChangedAfter != includeItemsChangedAfter)
                {
                    _suppressChanges = true;
                    _propertyPage.IncludeItemsChangedAfter = includeItemsChangedAfter;
                    _suppressChanges = false;
                }
            }
            else
            {
                _propertyPage.IncludeItemsChangedAfter = null;
            }
        }

        /// <summary>
        /// Queue updates because the user is rapidly typing in numbers.
        /// </summary>
        private void IncludeItemsChangedAfterDays_KeyPress(object sender, KeyPressEventArgs e)
        {
            // Only records the time; the timer tick performs the update once typing pauses.
            _possibleItemsChangedAfterDaysUpdateTime = DateTime.Now;
        }

        /// <summary>
        /// Runs on every timer tick. An update is applied only when more than 300 ms have passed
        /// since the last key press. For example, with keys pressed at 0 ms and 200 ms, the first
        /// tick after 500 ms applies the value and clears the pending time.
        /// </summary>
        private void ItemsChangeAfterKeyboardUpdateTimer_Tick(object sender, EventArgs e)
        {
            if (_possibleItemsChangedAfterDaysUpdateTime != null)
            {
                if ((DateTime.Now - (DateTime)_possibleItemsChangedAfterDaysUpdateTime).TotalMilliseconds > 300)
                {
                    UpdateIncludeItemsChangedAfter();
                    _possibleItemsChangedAfterDaysUpdateTime = null;
                }
            }
        }

        /// <summary>
        /// ItemCheck fires before the box's state changes, so e.NewValue gives the state being set.
        /// </summary>
        private void SourceWebProjects_ItemCheck(object sender, ItemCheckEventArgs e)
        {
            if (_suppressChanges)
                return;

            WebProjectDetails wpd = SourceWebProjects.Items[e.Index] as WebProjectDetails;

            if (e.NewValue == CheckState.Checked)
            {
                _propertyPage.SourceWebProjects.Add(new SitecoreGeneralPropertyPage.SourceWebProjectInfo()
                {
                    Signature = wpd.Signature,
                    PhysicalPath = wpd.PhysicalPath,
                    VirtualPath = wpd.VirtualPath,
                    ProjectId = wpd.ProjectId
                });
            }
            else
            {
                // Removes only the first entry with a matching signature. The break is needed
                // because changing the list while enumerating it would fail on the next step.
                foreach (var swp in _propertyPage.SourceWebProjects)
                {
                    if (swp.Signature == wpd.Signature)
                    {
                        _propertyPage.SourceWebProjects.Remove(swp);
                        break;
                    }
                }
            }
        }
    }
}
