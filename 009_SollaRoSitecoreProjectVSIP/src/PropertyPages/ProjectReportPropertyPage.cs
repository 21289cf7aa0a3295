/*
 * Edits the per-configuration project report settings: whether a report is generated, the report
 * type, its name and the fields it includes. BindProperties reads them from the configuration,
 * turns the stored pipe-separated field list into an array, and then refreshes the hosted
 * ProjectReportControl. ApplyChanges joins the array back and writes all four keys. The setters
 * mark the page dirty on every assignment.
 */
using System;
using System.Linq;
using System.Runtime.InteropServices;
using SollaRo.SitecoreProject.VSIP.PropertyPages.Controls;
using Microsoft.Build.Evaluation;
using Microsoft.VisualStudio;
using Microsoft.VisualStudio.Project;
using Microsoft.VisualStudio.Shell.Interop;

namespace SollaRo.SitecoreProject.VSIP.PropertyPages
{
    /// <summary>
    /// Manages project properties for the project report.
    /// </summary>
    [ComVisible(true),
    Guid("3D864C78-E201-4A8C-B3A8-9D3D24B3F993")]
    public class ProjectReportPropertyPage : TDSPropertyPageBase
    {
        bool _enableProjectReport;
        string _projectReportType;
        /// <summary>
        /// Holds field names, none of which may contain the pipe character, since that is the
        /// stored separator.
        /// </summary>
        string[] _selectedFields;
        string _reportName;

        /// <summary>
        /// Affects a configuration
        /// </summary>
        [System.ComponentModel.Category("Project Report")]
        [System.ComponentModel.Description("If true, TDS will generate a project report during a build.")]
        [System.ComponentModel.DisplayName("Enable Project Report")]
        public bool EnableProjectReport
        {
            get { return _enableProjectReport; }
            set
            {
                _enableProjectReport = value;
                IsDirty = true;
            }
        }
        
        /// <summary>
        /// Type of project report to generate
        /// </summary>
        [System.ComponentModel.DisplayName("Report type to generate")]
        [System.ComponentModel.Description("Internal report type identifier")]
        [System.ComponentModel.Category("Project Report")]
        public string ProjectReportType
        {
            get { return _projectReportType; }
            set
            {
                _projectReportType = value;
                IsDirty = true;
            }
        }

        /// <summary>
        /// Fields that are selected to be a part of the report
        /// </summary>
        public string[] SelectedFields
        {
            get { return _selectedFields; }
            set
            {
                // The array is stored by reference, so changing its elements later does not dirty
                // the page unless the property is assigned again.
                _selectedFields = value;
                IsDirty = true;
            }
        }

        /// <summary>
        /// Name of the report
        /// </summary>
        public string ReportName
        {
            get { return _reportName; }
            set
            {
                _reportName = value;
                IsDirty = true;
            }
        }

        /// <summary>
        /// Initializes a new instance of the <see cref="ProjectReportPropertyPage"/> class.
        /// </summary>
        public ProjectReportPropertyPage()
        {
            this.nc = new ProjectReportControl(this);
            this.Name = "Project Report";
        }

        /// <summary>
        /// Sets the project property.
        /// </summary>
        /// <param name="propertyName">Name of the property.</param>
        /// <param name="value">The value.</param>
        private void SetProjectProperty(string propertyName, string value)
        {
            // Compares against the current value and skips the write when the two are equal,
            // including when both are null, so an unchanged value causes no project edit.
            var curValue = ProjectMgr.GetProjectProperty(propertyName);
            if (curValue == value)
            {
                return;
            }

            ProjectMgr.SetProjectProperty(propertyName, value);
        }

        /// <summary>
        /// We may not want to allow per-user configurations for some settings.
        /// </summary>
        protected override bool EditingPerUserFile { get { return false; } }

        protected override void BindProperties()
        {
            // bool.TryParse accepts True in any casing; a missing or unparseable value sets the
            // field to false.
            bool.TryParse(this.GetConfigProperty("EnableProjectReport"), out _enableProjectReport);
            _projectReportType = this.GetConfigProperty("ProjectReportType");

            var selectedFields = this.GetConfigProperty("ProjectReportSelectedFields");
            if (selectedFields == null)
            {
                _selectedFields = new string[0];
            }
            else
            {
                // For example, Name||Path| splits into Name and Path, because empty entries are
                // dropped.
                _selectedFields = selectedFields.Split(new[]{'|'}, StringSplitOptions.RemoveEmptyEntries);
            }
            _reportName = this.GetConfigProperty("ProjectReportReportName");

            ((ProjectReportControl) this.nc).ReloadProperties();
        }

        protected override int ApplyChanges()
        {
            SetConfigProperty("EnableProjectReport", _enableProjectReport.ToString());
            this.SetConfigProperty("ProjectReportType", _projectReportType);
            // An empty or null selection is stored as null rather than as an empty string.
            if (_selectedFields == null || !_selectedFields.Any())
            {
                SetConfigProperty("ProjectReportSelectedFields", null);
            }
            else
            {
                // Joins with the same separator BindProperties splits on, so Name and Path become
                // Name|Path.
                SetConfigProperty("ProjectReportSelectedFields", string.Join("|", _selectedFields));
            }
            SetConfigProperty("ProjectReportReportName", _reportName);


            // IsDirty is cleared only after all four keys have been written.
            IsDirty = false;

            return VSConstants.S_OK;
        }
    }
}
