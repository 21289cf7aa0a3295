/*
 * Edits the per-configuration project validation settings: whether validations run during the
 * build and the path to the settings file listing them. SetObjects records which configuration is
 * being edited, or "ALL" when several objects are passed. BindProperties loads both values and
 * reloads the ValidationsProperties control. ApplyChanges has the control save its validation
 * settings before writing the two properties.
 */
using System;
using System.ComponentModel;
using System.Runtime.InteropServices;
using EnvDTE;
using SollaRo.SitecoreProject.VSIP.PropertyPages.Controls;
using Microsoft.VisualStudio;
using Microsoft.VisualStudio.Project;

namespace SollaRo.SitecoreProject.VSIP.PropertyPages
{
    [ComVisible(true), Guid("23BB6C8B-358B-4B7D-9082-E3B3AB32E36F")]
    public class ValidationsPropertyPage : TDSPropertyPageBase
    {
        /// <summary>
        /// Marker for SelectedConfiguration when the page receives more than one object at once.
        /// </summary>
        private const string ConfigAll = "ALL";

        public ValidationsPropertyPage()
        {
            pageControl = new ValidationsProperties(this);
            Name = @"Validations";
        }

        private bool _enableValidations;
        [Category("Validations"), DisplayName("Enable project validations"), Description("If true, the TDS project is validated during the build.")]
        public bool EnableValidations
        {
            get { return _enableValidations; }
            set { _enableValidations = value; IsDirty = true; }
        }

        private string _validationSettingsFilePath;
        [Category("Validations"), DisplayName("Validation Settings File Path"), Description("Path to the file containing the validations to run.")]
        public string ValidationSettingsFilePath
        {
            get { return _validationSettingsFilePath; }
            // Changing the path raises IsDirty with SkipAutoSave held true, and the finally puts
            // it back to false even if the dirty notification throws.
            set
            {
                _validationSettingsFilePath = value;

                try
                {
                    SkipAutoSave = true;
                    IsDirty = true;
                }
                finally
                {
                    SkipAutoSave = false;
                }
            }
        }

        public string SelectedConfiguration { get; protected set; }

        /// <summary>
        /// Records the configuration being edited before handing the objects to the base page.
        /// </summary>
        public override void SetObjects(uint count, object[] punk)
        {
            // More than one object gives "ALL"; a single ProjectConfig gives its name. Any other
            // input, including null or an empty array, leaves the previous value in place.
            if (punk != null && punk.Length > 1)
                SelectedConfiguration = ConfigAll;
            else if (punk != null && punk.Length > 0 && punk[0] is ProjectConfig)
                SelectedConfiguration = ((ProjectConfig)punk[0]).ConfigName;
            
            base.SetObjects(count, punk);
        }

        protected override void BindProperties()
        {
            try
            {
                _enableValidations = GetBoolean(GetConfigProperty("EnableValidations"), false);
                _validationSettingsFilePath = GetConfigProperty("ValidationSettingsFilePath");

                ((ValidationsProperties) pageControl).ReloadProperties();
            }
            catch (SystemException)
            {
                throw new ApplicationException("There was an error getting the properties for the project. Please verify that the current configuration exists in the project file.");
            }
        }

        /// <summary>
        /// The control saves its validation settings first; the two configuration properties are
        /// written afterwards.
        /// </summary>
        protected override int ApplyChanges()
        {
            ((ValidationsProperties)pageControl).SaveValidationSettings();

            SetConfigProperty("EnableValidations", _enableValidations.ToString());
            SetConfigProperty("ValidationSettingsFilePath", _validationSettingsFilePath);

            IsDirty = false;
            return VSConstants.S_OK;
        }

        protected override bool EditingPerUserFile { get { return false; } }
    }
}
