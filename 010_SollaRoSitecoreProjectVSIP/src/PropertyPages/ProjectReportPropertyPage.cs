/*
 * Edits per-configuration settings for project report generation: whether it runs, the report
 * type, the selected fields and the report name. BindProperties reads them through
 * GetConfigProperty and reloads the ProjectReportControl; ApplyChanges writes them back through
 * SetConfigProperty and clears the dirty flag that every setter raises.
 */
using System;
using System.ComponentModel;
using System.Linq;
using System.Runtime.InteropServices;
using SollaRo.SitecoreProject.VSIP.PropertyPages.Controls;
using Microsoft.VisualStudio;

namespace SollaRo.SitecoreProject.VSIP.PropertyPages
{
    [ComVisible(true), Guid("3D864C78-E201-4A8C-B3A8-9D3D24B3F993")]
    public class ProjectReportPropertyPage : TDSPropertyPageBase
    {
        private bool _enableProjectReport;
        private string _projectReportType;
        private string _reportName;

        [Category("Project Report"), DisplayName("Enable Project Report"), Description("If true, TDS will generate a project report during a build.")]
        public bool EnableProjectReport
        {
            get { return _enableProjectReport; }
            set { _enableProjectReport = value; IsDirty = true; }
        }

        [Category("Project Report"), DisplayName("Report type to generate"), Description("Internal report type identifier")]
        public string ProjectReportType
        {
            get { return _projectReportType; }
            set { _projectReportType = value; IsDirty = true; }
        }

        private string[] _selectedFields;
        public string[] SelectedFields
        {
            get { return _selectedFields; }
            set { _selectedFields = value; IsDirty = true; }
        }

        public string ReportName
        {
            get { return _reportName; }
            set { _reportName = value; IsDirty = true; }
        }

        public ProjectReportPropertyPage()
        {
            pageControl = new ProjectReportControl(this);
            Name = @"Project Report";
        }

        private void SetProjectProperty(string propertyName, string value)
        {
            if (ProjectMgr.GetProjectProperty(propertyName) == value)
                return;

            ProjectMgr.SetProjectProperty(propertyName, value);
        }

        protected override bool EditingPerUserFile { get { return false; } }

        protected override void BindProperties()
        {
            // TryParse leaves the flag false when the property is missing or not a valid boolean.
            bool.TryParse(GetConfigProperty("EnableProjectReport"), out _enableProjectReport);
            _projectReportType = GetConfigProperty("ProjectReportType");

            var selectedFields = GetConfigProperty("ProjectReportSelectedFields");
            // Fields are stored as one pipe-separated string, and empty entries are dropped.
            // Example: "Title||Path" gives ["Title", "Path"]; a missing property gives an empty
            // array.
            _selectedFields = selectedFields == null ? new string[0] : selectedFields.Split(new[] { '|' }, StringSplitOptions.RemoveEmptyEntries);

            _reportName = GetConfigProperty("ProjectReportReportName");

            ((ProjectReportControl)pageControl).ReloadProperties();
        }

        protected override int ApplyChanges()
        {
            SetConfigProperty("EnableProjectReport", _enableProjectReport.ToString());
            SetConfigProperty("ProjectReportType", _projectReportType);

            // Null or empty selections are written as null rather than an empty string; otherwise
            // the fields are joined with "|" again.
            if (_selectedFields == null || !_selectedFields.Any())
                SetConfigProperty("ProjectReportSelectedFields", null);
            else
                SetConfigProperty("ProjectReportSelectedFields", string.Join("|", _selectedFields));
	        SetConfigProperty("ProjectReportReportName", _reportName);

            IsDirty = false;
            return VSConstants.S_OK;
        }
    }
}
