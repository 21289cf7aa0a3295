using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Diagnostics;
using System.Diagnostics.CodeAnalysis;
using System.Linq;
using System.Windows.Forms;
using SollaRo.SitecoreProject.VSIP.Controls;

namespace SollaRo.SitecoreProject.VSIP.PropertyPages.Controls
{
    /// <summary>
    /// Property page for configuring Sitecore projects
    /// </summary>
    [SuppressMessage("Microsoft.MaintainabilityRules", "SA1407:ArithmeticExpressionsMustDeclarePrecedence", Justification = "Legacy style")]
    [SuppressMessage("Microsoft.MaintainabilityRules", "SA1411:AttributeConstructorMustNotUseUnnecessaryParenthesis", Justification = "Legacy style")]
    public partial class SitecoreGeneralProperties : TDSPropertyControlPageBase
    {
        private SitecoreGeneralPropertyPage _propertyPage;
        private bool _suppressChanges = true;

        /// <summary>
        /// Initializes a new instance of the <see cref="SitecoreGeneralProperties"/> class.
        /// </summary>
        /// <param name="propertyPage">The general property page.</param>
        public SitecoreGeneralProperties(SitecoreGeneralPropertyPage propertyPage)
            : base(propertyPage)
        {
            _propertyPage = propertyPage;
            InitializeComponent();
        }

        /// <summary>
        /// Gets the help key.
        /// </summary>
        protected override string HelpKey
        {
            get { return "PropGeneral"; }
        }

        private void SitecoreGeneralProperties_Load(object sender, EventArgs e)
        {
            LoadAvailableWebProjects();
        }

        /// <summary>
        /// Loads the available web projects.
        /// </summary>
        private void LoadAvailableWebProjects()
        {
            var projects = _propertyPage.GetProjects(true);
            this.SourceWebProject.Items.Add(new WebProjectDetails { DisplayName = "<none>", PropertyValue = "" });

            foreach (KeyValuePair<string, TDSPropertyPageBase.ProjectInfo> info in projects)
            {
                var projectInfo = info.Value;
                var webProjectDetails = new WebProjectDetails();
                webProjectDetails.DisplayName = info.Key;
                webProjectDetails.PropertyValue = string.Format("{0}|{1}", projectInfo.ProjectId.ToString("B"), projectInfo.UniqueName);
                this.SourceWebProject.Items.Add(webProjectDetails);
            }
        }

        /// <summary>
        /// Reloads the properties.
        /// </summary>
        internal void ReloadProperties()
        {
            _suppressChanges = true;
            SourceWebPhysicalPath.Text = _propertyPage.SourceWebPhysicalPath;
            SourceWebVirtualPath.Text = _propertyPage.SourceWebVirtualPath;
            LoadExcludedAssemblies();
            foreach (WebProjectDetails item in SourceWebProject.Items)
            {
                if (item.PropertyValue == _propertyPage.SourceWebProject)
                {
                    SourceWebProject.SelectedItem = item;
                    break;
                }
            }

            this.SitecoreDatabase.Text = _propertyPage.SitecoreDatabase;
            _suppressChanges = false;
        }

        private void SourceWebProject_SelectedIndexChanged(object sender, EventArgs e)
        {
            if (!_suppressChanges)
            {
                _propertyPage.SourceWebProject = ((WebProjectDetails)SourceWebProject.SelectedItem).PropertyValue;
                SourceWebPhysicalPath.Text = _propertyPage.SourceWebPhysicalPath;
                SourceWebVirtualPath.Text = _propertyPage.SourceWebVirtualPath;
            }
        }

        /// <summary>
        /// Handles the TextChanged event of the SitecoreDatabase control.
        /// </summary>
        /// <param name="sender">The source of the event.</param>
        /// <param name="e">The <see cref="System.EventArgs"/> instance containing the event data.</param>
        private void SitecoreDatabase_TextChanged(object sender, EventArgs e)
        {
            if (!_suppressChanges)
            {
                _propertyPage.SitecoreDatabase = SitecoreDatabase.Text;
            }
        }

        /// <summary>
        /// Loads the excluded assemblies.
        /// </summary>
        private void LoadExcludedAssemblies()
        {
            if (!_propertyPage.ExcludedAssemblies.Any())
            {
                _propertyPage.ExcludedAssemblies.Add("Sitecore.*.dll");
            }

            this.ExcludedAssemblies.Items.Clear();
            this.ExcludedAssemblies.Items.AddRange(_propertyPage.ExcludedAssemblies.ToArray());
        }

        /// <summary>
        /// Handles the SelectedValueChanged event of the ExcludedAssemblies control.
        /// </summary>
        /// <param name="sender">The source of the event.</param>
        /// <param name="e">The <see cref="System.EventArgs"/> instance containing the event data.</param>
        private void ExcludedAssemblies_SelectedValueChanged(object sender, EventArgs e)
        {
            this.RemoveAssembly.Enabled = true;
        }

        /// <summary>
        /// Handles the Click event of the AddAssembly control.
        /// </summary>
        /// <param name="sender">The source of the event.</param>
        /// <param name="e">The <see cref="System.EventArgs"/> instance containing the event data.</param>
        private void AddAssembly_Click(object sender, EventArgs e)
        {
            this.ExcludedAssemblies.Items.Add(this.AssemblyToAdd.Text);
            this.ExcludedAssemblies.SelectedItem = this.AssemblyToAdd.Text;
            this.AssemblyToAdd.Text = "";
            this.AddAssembly.Enabled = false;
            this.RemoveAssembly.Enabled = true;
            UpdateExcludedAssemblies();
        }

        /// <summary>
        /// Handles the Click event of the RemoveAssembly control.
        /// </summary>
        /// <param name="sender">The source of the event.</param>
        /// <param name="e">The <see cref="System.EventArgs"/> instance containing the event data.</param>
        private void RemoveAssembly_Click(object sender, EventArgs e)
        {
            if (this.ExcludedAssemblies.SelectedItem != null)
            {
                this.AssemblyToAdd.Text = this.ExcludedAssemblies.SelectedItem as string;
                this.ExcludedAssemblies.Items.Remove(this.ExcludedAssemblies.SelectedItem);
            }

            this.RemoveAssembly.Enabled = false;
            UpdateExcludedAssemblies();
        }

        /// <summary>
        /// Handles the TextChanged event of the AssemblyToAdd control.
        /// </summary>
        /// <param name="sender">The source of the event.</param>
        /// <param name="e">The <see cref="System.EventArgs"/> instance containing the event data.</param>
        private void AssemblyToAdd_TextChanged(object sender, EventArgs e)
        {
            if (string.IsNullOrEmpty(this.AssemblyToAdd.Text))
            {
                this.AddAssembly.Enabled = false;
            }
            else
            {
                this.AddAssembly.Enabled = true;
            }
        }

        /// <summary>
        /// Updates the excluded assemblies.
        /// </summary>
        private void UpdateExcludedAssemblies()
        {
            _propertyPage.ExcludedAssemblies = this.ExcludedAssemblies.Items.Cast<object>().Where(ea => ea is string).Select(ea => ea as string).ToList();
        }

        /// <summary>
        /// Private class that provides debug interface for web projects
        /// </summary>
        [DebuggerDisplay("DisplayName={DisplayName}&Value={PropertyValue}")]
        private class WebProjectDetails
        {
            /// <summary>
            /// Friendly name of project
            /// </summary>
            public string DisplayName;

            /// <summary>
            /// The value to use when setting the web project property
            /// </summary>
            public string PropertyValue;

            /// <summary>
            /// Converts the class instance to the DisplayName
            /// </summary>
            /// <returns>Returns the DisplayName</returns>
            public override string ToString()
            {
                return DisplayName;
            }
        }
    }
}
