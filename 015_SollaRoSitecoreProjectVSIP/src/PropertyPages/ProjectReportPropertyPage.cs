using System;
using System.Runtime.InteropServices;
using SollaRo.SitecoreProject.VSIP.PropertyPages.Controls;
using Microsoft.VisualStudio.Shell;
using Microsoft.VisualStudio;
using System.ComponentModel;
using System.Linq;

namespace SollaRo.SitecoreProject.VSIP.PropertyPages
{
    /// <summary>
    /// Class for the project report property page.
    /// It inherits from TDSPropertyPageBase
    /// </summary>
    [ComVisible(true)]
    [Guid("3D864C78-E201-4A8C-B3A8-9D3D24B3F993")]
    public class ProjectReportPropertyPage : TDSPropertyPageBase
    {
        /// <summary>
        /// The constructor sets the control type and the name of the property page
        /// </summary>
        public ProjectReportPropertyPage()
        {
            // Create the project report settings control
            qv = new ProjectReportControl(this);
            Name = "Project Report";
        }


        /// <summary>
        /// Private field that is assigned the value of the EnableProjectReport.
        /// </summary>
        private bool _enableProjectReport;
        /// <summary>
        /// Property that exposes the _enableProjectReport property.
        /// </summary>
        [Description("If true, TDS will generate a project report during a build.")]
        [Category("Project Report")]
        [DisplayName("Enable Project Report")]
        public bool EnableProjectReport
        {
            get { return _enableProjectReport; }
            set { _enableProjectReport = value; IsDirty = true; }
        }

        /// <summary>
        /// Private field that is assigned the value of the ProjectReportType.
        /// </summary>
        private string _projectReportType;
        /// <summary>
        /// Property that exposes the _projectReportType property.
        /// </summary>
        [Description("Internal report type identifier")]
        [Category("Project Report")]
        [DisplayName("Report type to generate")]
        public string ProjectReportType
        {
            get { return _projectReportType; }
            set { _projectReportType = value; IsDirty = true; }
        }


        /// <summary>
        /// Private field that is assigned the value of the SelectedFields.
        /// </summary>
        private string[] _selectedFields;
        /// <summary>
        /// Property that exposes the _selectedFields property.
        /// </summary>
        public string[] SelectedFields
        {
            get { return _selectedFields; }
            set { _selectedFields = value; IsDirty = true; }
        }

        /// <summary>
        /// Private field that is assigned the value of the ReportName.
        /// </summary>
        private string _reportName;
        /// <summary>
        /// Property that exposes the _reportName property.
        /// </summary>
        public string ReportName
        {
            get { return _reportName; }
            set { _reportName = value; IsDirty = true; }
        }

        private void SetProjectProperty(string propertyName, string value)
        {
            var currentValue = ProjectMgr.GetProjectProperty(propertyName);
            if (currentValue == value)
            {
                return;
            }
            ProjectMgr.SetProjectProperty(propertyName, value);
        }

        /// <summary>
        /// Returns false because the settings are not stored per user
        /// </summary>
        protected override bool EditingPerUserFile
        {
            get { return false; }
        }

        /// <summary>
        /// Binds the properties from the file to the page.
        /// </summary>
        protected override void BindProperties()
        {
            // Get the property from the project file and convert to bool and assign to private field
            bool.TryParse(GetConfigProperty ("EnableProjectReport"), out _enableProjectReport);

            _projectReportType = GetConfigProperty("ProjectReportType");

            var selectedFields = GetConfigProperty("ProjectReportSelectedFields");
            if (selectedFields == null)
            {
                _selectedFields = new string[]{};
            }
            else
            {
                _selectedFields = selectedFields.Split(new[] { '|' }, StringSplitOptions.RemoveEmptyEntries);    
            }

            _reportName = GetConfigProperty("ProjectReportReportName");

            // Now the properties are bound update the controls with new values.
            ((ProjectReportControl)qv).ReloadProperties();
        }

        protected override int ApplyChanges()
        {
            SetConfigProperty("EnableProjectReport", _enableProjectReport.ToString());

            SetConfigProperty("ProjectReportType", _projectReportType);

            if (_selectedFields == null || !_selectedFields.Any())
            {
                SetConfigProperty("ProjectReportSelectedFields", (string)null);
            }
            else
            {
                SetConfigProperty("ProjectReportSelectedFields", string.Join("|", _selectedFields));
            }
            
            
            SetConfigProperty("ProjectReportReportName", _reportName);

            // Clear the dirty flag
            IsDirty = false;

            // Return success DSP0004 - not used really anywhere just by the root calling function
            return VSConstants.S_OK;
        }
    }
}
