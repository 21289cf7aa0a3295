/*
 * Keeps four web deploy package settings in fields that back property-grid properties.
 * BindProperties loads them from project properties, and ApplyChanges writes them back. Every
 * setter marks the page dirty, but BindProperties assigns the fields directly, so loading never
 * does. Booleans and the enum are stored as their ToString text and parsed back on load, so both
 * methods must keep using the same property names. ApplyChanges clears the dirty flag once all
 * four values are written.
 */
using System;
using System.Runtime.InteropServices;
using Microsoft.VisualStudio;
using Microsoft.VisualStudio.Project;
using SollaRo.SitecoreProject.VSIP.PropertyPages.Controls;
using SollaRo.SitecoreProject.VSIP.Utils;
using System.ComponentModel;

namespace SollaRo.SitecoreProject.VSIP.PropertyPages
{
    [ComVisible(true)]
    [Guid("02B86B2D-5240-48F1-BCBC-C5ABEA36F57A")]
    public class AzureDeployPropertyPage : TDSPropertyPageBase
    {
        private bool _buildWebDeployPackage;
        private AzureCodeAndItemPackageGenerationOptions _webDeployPackageCodeAndItemOptions;
        private string _webDeployPackageName;
        private bool _webDeployAppendDateTimeToPackageName;

        public AzureDeployPropertyPage()
        {
            // pageControl is set to an AzureDeployProperties tied to this page; BindProperties later casts
            // pageControl back to that type, so assigning a different type here would make that cast throw.
            pageControl = new AzureDeployProperties(this);
            Name = "WebDeploy Package";
        }

        [Category("Azure Web Deploy Package")]
        [DisplayName("Build Web Deploy Package")]
        [Description("If true, a web deploy package is generated during the build.")]
        public bool BuildWebDeployPackage
        {
            get { return _buildWebDeployPackage; }
            // Marks the page dirty on every assignment, even when the new value equals the old
            // one.
            set
            {
                _buildWebDeployPackage = value;
                IsDirty = true;
            }
        }

        [Category("Azure Web Deploy Package")]
        [DisplayName("Azure Code and Items Packaging")]
        [Description("Controls the packaging of code and items")]
        public AzureCodeAndItemPackageGenerationOptions WebDeployPackageCodeAndItemOptions
        {
            get { return _webDeployPackageCodeAndItemOptions; }
            set
            {
                _webDeployPackageCodeAndItemOptions = value;
                IsDirty = true;
            }
        }


        [Category("Azure Web Deploy Package")]
        [DisplayName("Append Data and Time to Package Name")]
        [Description("If true, the date and time are appended to the package name.")]
        public bool AppendDateTimeToPackageName
        {
            get { return _webDeployAppendDateTimeToPackageName; }
            set
            {
                _webDeployAppendDateTimeToPackageName = value;
                IsDirty = true;
            }
        }

        [Category("Azure Web Deploy Package")]
        [DisplayName("Web Deploy package name")]
        [Description("Set the package name.")]
        public string WebDeployPackageName
        {
            get { return _webDeployPackageName; }
            set
            {
                _webDeployPackageName = value;
                IsDirty = true;
            }
        }

        protected override bool EditingPerUserFile { get { return false; } }

        protected override void BindProperties()
        {
            try
            {                
                _buildWebDeployPackage = GetBoolean(GetConfigProperty("BuildWebDeploy"), false);
                // An absent, empty or unrecognised value makes TryParse fail, and CodeAndItems is
                // used instead. ApplyChanges writes the member name, which parses back to the same
                // member on the next load.
                if (!Enum.TryParse(GetConfigProperty("WebDeployPackageCodeAndItemOptions"), out _webDeployPackageCodeAndItemOptions))
                    _webDeployPackageCodeAndItemOptions = AzureCodeAndItemPackageGenerationOptions.CodeAndItems;

                _webDeployPackageName = GetConfigProperty("WebDeployPackageName");
                _webDeployAppendDateTimeToPackageName = GetBoolean(GetConfigProperty("WebDeployAppendDateAndTimeToPackageName"), false);
                ((AzureDeployProperties)pageControl).ReloadProperties();
            }
            catch (SystemException)
            {
                // Any SystemException raised while reading, such as one from a missing
                // configuration, is rethrown as this ApplicationException; exceptions not derived
                // from SystemException pass through unchanged.
                throw new ApplicationException("There was an error getting the properties for the project. Please verify that the current configuration exists in the project file.");
            }
        }

        protected override int ApplyChanges()
        {
            // bool.ToString writes "True" or "False", and that text is what the next
            // BindProperties reads back.
            SetConfigProperty("BuildWebDeploy", _buildWebDeployPackage.ToString());
            SetConfigProperty("WebDeployPackageCodeAndItemOptions", _webDeployPackageCodeAndItemOptions.ToString());
            SetConfigProperty("WebDeployPackageName", _webDeployPackageName);
            SetConfigProperty("WebDeployAppendDateAndTimeToPackageName", _webDeployAppendDateTimeToPackageName.ToString());
            // Cleared only after all four writes succeed; if a write throws, IsDirty stays set.
            IsDirty = false;
            return VSConstants.S_OK;
        }
    }
}
