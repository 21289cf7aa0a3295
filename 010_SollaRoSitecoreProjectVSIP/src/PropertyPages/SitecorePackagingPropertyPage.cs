/*
 * Edits the per-configuration settings for building an update package: package metadata, readme
 * text, the assembly path, and flags for generation, splitting code from items, excluding code and
 * time-stamping the name. BindProperties reads each value through GetConfigProperty, fills in
 * defaults and reloads the SitecorePackagingProperties control. ApplyChanges writes the values
 * back under the same property names and clears the dirty flag that every setter raises. The
 * readme is stored HTML-encoded, so it is decoded on read and encoded on write.
 */
using System;
using System.ComponentModel;
using System.Runtime.InteropServices;
using System.Web;
using SollaRo.SitecoreProject.VSIP.PropertyPages.Controls;
using Microsoft.VisualStudio;
using Microsoft.VisualStudio.Project;

namespace SollaRo.SitecoreProject.VSIP.PropertyPages
{
    [ComVisible(true), Guid("64DF072B-AE18-473f-91A7-AF8252F4FB1F")]
    public class SitecorePackagingPropertyPage : TDSPropertyPageBase
    {
        private bool _generatePackage;
        /// <summary>
        /// Persisted under the property name "SeperateFilesAndItems", not under this field's name.
        /// </summary>
        private bool _seperateCodeAndItemPackages;
        private bool _addDateTimeToPackageName;
        private string _packageName;
        private string _packageAuthor;
        private string _packagePublisher;
        private string _packageVersion;
        private string _packageReadme;
        private string _sitecoreAssemblyPath;
        private bool _excludeCode;

        [Category("Packaging"), DisplayName("GeneratePackage"), Description("If true, a package is generated during the build.")]
        public bool GeneratePackage
        {
            get { return _generatePackage; }
            set { _generatePackage = value; IsDirty = true; }
        }

        [Category("Packaging"), DisplayName("SeperateCodeAndItemPackages"), Description("If true, two packages are built. One containing code, the other containing the sitecore items.")]
        public bool SeperateCodeAndItemPackages
        {
            get { return _seperateCodeAndItemPackages; }
            set { _seperateCodeAndItemPackages = value; IsDirty = true; }
        }

        [Category("Packaging"), DisplayName("AddDateTimeToPackageName"), Description("If true, the current date and time are added to the package name.")]
        public bool AddDateTimeToPackageName
        {
            get { return _addDateTimeToPackageName; }
            set { _addDateTimeToPackageName = value; IsDirty = true; }
        }

        [Category("Packaging"), DisplayName("PackageName"), Description("The name of the generated package.")]
        public string PackageName
        {
            get { return _packageName; }
            set { _packageName = value; IsDirty = true; }
        }

        [Category("Packaging"), DisplayName("PackageAuthor"), Description("The package author string for the generated package.")]
        public string PackageAuthor
        {
            get { return _packageAuthor; }
            set { _packageAuthor = value; IsDirty = true; }
        }

        [Category("Packaging"), DisplayName("PackagePublisher"), Description("The package publisher string for the generated package.")]
        public string PackagePublisher
        {
            get { return _packagePublisher; }
            set { _packagePublisher = value; IsDirty = true; }
        }

        [Category("Packaging"), DisplayName("PackageVersion"), Description("The package version string for the generated package.")]
        public string PackageVersion
        {
            get { return _packageVersion; }
            set { _packageVersion = value; IsDirty = true; }
        }

        [Category("Packaging"), DisplayName("PackageReadme"), Description("The readme text for the generated package.")]
        public string PackageReadme
        {
            get { return _packageReadme; }
            set { _packageReadme = value; IsDirty = true; }
        }

        [Category("Packaging"), DisplayName("SitecoreAssemblyPath"), Description("The path to the sitecore assemblies required for packaging. This folder should contain Sitecore.Kernel, Sitecore.Logging, Sitecore.Update and Sitecore.Zip assemblies.")]
        public string SitecoreAssemblyPath
        {
            get { return _sitecoreAssemblyPath; }
            set { _sitecoreAssemblyPath = value; IsDirty = true; }
        }

        /// <summary>
        /// Persisted as "PackageExcludeCode".
        /// </summary>
        public bool ExcludeCode
        {
            get { return _excludeCode; }
            set { _excludeCode = value; IsDirty = true; }
        }

        public SitecorePackagingPropertyPage()
        {
            pageControl = new SitecorePackagingProperties(this);
            Name = @"Update Package";
        }

        /// <summary>
        /// Reads per-configuration values, so the fields reflect whichever configuration the page
        /// is bound to.
        /// </summary>
        protected override void BindProperties()
        {
            try
            {
                _packageName = GetConfigProperty("PackageName");
                _packageAuthor = GetConfigProperty("PackageAuthor");
                _packagePublisher = GetConfigProperty("PackagePublisher");
                _packageVersion = GetConfigProperty("PackageVersion");
                _packageReadme = GetConfigProperty("PackageReadme");
                // Decoding turns stored entities back into plain text for editing; for example
                // "a&lt;b" becomes "a<b".
                _packageReadme = CleanTextProperty(_packageReadme);
                _sitecoreAssemblyPath = GetConfigProperty("SitecoreAssemblyPath");
                // Each boolean is read with false as the fallback given to GetBoolean.
                _generatePackage = GetBoolean(GetConfigProperty("GeneratePackage"), false);
                _seperateCodeAndItemPackages = GetBoolean(GetConfigProperty("SeperateFilesAndItems"), false);
                _excludeCode = GetBoolean(GetConfigProperty("PackageExcludeCode"), false);
                _addDateTimeToPackageName = GetBoolean(GetConfigProperty("AddDateTimeToPackageName"), false);

                // A missing or empty package name falls back to the project's caption; that
                // fallback is saved on the next ApplyChanges.
                if (string.IsNullOrEmpty(_packageName))
                    _packageName = ProjectMgr.Caption;

                ((SitecorePackagingProperties)pageControl).ReloadProperties();
            }
            catch (SystemException)
            {
                // Only SystemException-derived failures are rewrapped; this message points at a
                // missing configuration as a likely cause.
                throw new ApplicationException("There was an error getting the properties for the project. Please verify that the current configuration exists in the project file.");
            }
        }

        /// <summary>
        /// HTML-decodes the text; paired with the HtmlEncode in ApplyChanges, this keeps the stored
        /// form encoded and the edited form plain.
        /// </summary>
        private string CleanTextProperty(string propetyValue)
        {
            return HttpUtility.HtmlDecode(propetyValue);
        }

        protected override int ApplyChanges()
        {
            SetConfigProperty("PackageName", _packageName);
            SetConfigProperty("PackageAuthor", _packageAuthor);
            SetConfigProperty("PackagePublisher", _packagePublisher);
            SetConfigProperty("PackageVersion", _packageVersion);
            // Encoding keeps markup characters out of the stored value; for example "a<b" is
            // written as "a&lt;b".
            SetConfigProperty("PackageReadme", HttpUtility.HtmlEncode(_packageReadme));
            SetConfigProperty("SitecoreAssemblyPath", _sitecoreAssemblyPath);
            SetConfigProperty("GeneratePackage", _generatePackage.ToString());
            SetConfigProperty("SeperateFilesAndItems", _seperateCodeAndItemPackages.ToString());
            SetConfigProperty("PackageExcludeCode", _excludeCode.ToString());
            SetConfigProperty("AddDateTimeToPackageName", _addDateTimeToPackageName.ToString());

            IsDirty = false;
            return VSConstants.S_OK;
        }

        protected override bool EditingPerUserFile { get { return false; } }
    }
}
