/*
 * Edits the per-configuration validation settings: a switch that turns on project validation
 * during the build, and the path of the file listing which validations run. SetObjects records
 * which configuration is being edited, or ALL when several are selected, before handing the
 * objects to the base page. ApplyChanges first has the hosted ValidationsProperties control save
 * the validation settings, then writes the two configuration values.
 */
using System;
using System.ComponentModel;
using System.Linq;
using System.Runtime.InteropServices;
using System.Security.Principal;
using SollaRo.SitecoreProject.VSIP.PropertyPages.Controls;
using Microsoft.VisualStudio;
using Microsoft.VisualStudio.Project;
using Microsoft.VisualStudio.Shell.Interop;

namespace SollaRo.SitecoreProject.VSIP.PropertyPages
{
    /// <summary>
    /// Mange project properties for validations.
    /// </summary>
    [ComVisible(true),
    Guid("23BB6C8B-358B-4B7D-9082-E3B3AB32E36F")]
    public class ValidationsPropertyPage : TDSPropertyPageBase
    {
        /// <summary>
        /// Marker stored in SelectedConfiguration when more than one object is being edited at
        /// once.
        /// </summary>
        private const string ConfigAll = "ALL";

        private bool _enableValidations;
        private string _validationSettingsFilePath;

        /// <summary>
        /// Initializes a new instance of the <see cref="ValidationsPropertyPage"/> class.
        /// </summary>
        public ValidationsPropertyPage()
        {
            this.nc = new ValidationsProperties(this);
            this.Name = "Validations";
        }

        /// <summary>
        /// Indicates whether or not to validate the project.
        /// </summary>
        [Category("Validations")]
        [Description("If true, the TDS project is validated during the build.")]
        [DisplayName("Enable project validations")]
        public bool EnableValidations
        {
            set
            {
                _enableValidations = value;
                IsDirty = true;
            }
            get { return _enableValidations; }
        }


        /// <summary>
        /// Path to the file containing the Validations to run.
        /// </summary>
        [Category("Validations")]
        [Description("Path to the file containing the validations to run.")]
        [DisplayName("Validation Settings File Path")]
        public string ValidationSettingsFilePath
        {
            get { return _validationSettingsFilePath; }
            set
            {
                _validationSettingsFilePath = value;
                try
                {
                    this.SkipAutoSave = true; // tells the UI not to change the project if someone makes a change to this property. it goes to disk on ApplyChanges
                    IsDirty = true;
                }
                finally
                {
                    // The finally resets SkipAutoSave even if raising IsDirty throws, so later
                    // property edits are saved normally.
                    this.SkipAutoSave = false;
                }
            }
        }


        /// <summary>
        /// The configuration that is being edited.
        /// </summary>
        public string SelectedConfiguration { get; protected set; }

        /// <summary>
        /// Determines the current configuration
        /// </summary>
        /// <param name="count"></param>
        /// <param name="punk"></param>
        public override void SetObjects(uint count, object[] punk)
        {
            // For example, two selected configurations give ALL, and one ProjectConfig gives its
            // name. A null or empty array, or one that is not a ProjectConfig, leaves the previous
            // value in place.
            if (punk != null && punk.Length > 1)
            {
                this.SelectedConfiguration = ConfigAll;
            }
            else if (punk != null && punk.Length > 0 && punk[0] is ProjectConfig)
            {
                this.SelectedConfiguration = ((ProjectConfig)punk[0]).ConfigName;
            }

            // Called after SelectedConfiguration is set, so anything the base call triggers sees
            // the new selection.
            base.SetObjects(count, punk);
        }

        /// <summary>
        /// Loads the validation settings from the current configuration
        /// </summary>
        protected override void BindProperties()
        {
            try
            {
                // Get properties
                _enableValidations = GetBoolean(GetConfigProperty("EnableValidations"), false);
                // Taken as returned; this page does not check the path.
                _validationSettingsFilePath = GetConfigProperty("ValidationSettingsFilePath");

                // Put props in the boxes
                ((ValidationsProperties)nc).ReloadProperties();
            }
            catch (SystemException ex)
            {
                // Something fundamentally wrong with the project
                throw new ApplicationException("There was an error getting the properties for the project. Please verify that the current configuration exists in the project file.");
            }
        }

        /// <summary>
        /// Persist settings to the file system
        /// </summary>
        protected override int ApplyChanges()
        {
            // save the validation
            ((ValidationsProperties) nc).SaveValidationSettings();

            // These writes happen only if the save above succeeded. If it throws, neither value is
            // written and IsDirty stays true.
            SetConfigProperty("EnableValidations", _enableValidations.ToString());
            SetConfigProperty("ValidationSettingsFilePath", _validationSettingsFilePath);

            IsDirty = false;

            return VSConstants.S_OK;
        }

        /// <summary>
        /// We may not want to allow per-user configurations for some settings.
        /// </summary>
        protected override bool EditingPerUserFile { get { return false; } }


    }
}
