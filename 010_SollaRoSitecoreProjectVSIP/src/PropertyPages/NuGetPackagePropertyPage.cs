/*
 * Holds NuGet package settings as eighteen fields behind property-grid properties, each stored in
 * the project under a property name with a NuGet prefix. BindProperties copies every value into
 * the fields without marking the page dirty. The setters mark it dirty only when the new value
 * differs from the current one. ApplyChanges writes all eighteen values back, whichever ones
 * changed, then clears the dirty flag. A new setting needs a field, a property and the same
 * property name in both BindProperties and ApplyChanges.
 */
using System;
using System.Runtime.InteropServices;
using Microsoft.VisualStudio;
using Microsoft.VisualStudio.Project;
using SollaRo.SitecoreProject.VSIP.PropertyPages.Controls;
using System.ComponentModel;

namespace SollaRo.SitecoreProject.VSIP.PropertyPages
{
    [ComVisible(true)]
    [Guid("C97C706A-8F11-48E9-80E0-AF862E0C3B2E")]
    public class NuGetPackagePropertyPage : TDSPropertyPageBase
    {

        public NuGetPackagePropertyPage()
        {
            // pageControl gets a NuGetPackageProperties tied to this page, the type BindProperties casts it
            // to before calling ReloadProperties.
            pageControl = new NuGetPackageProperties(this);
            Name = "NuGet Package";
        }

        #region Private fields
        /// <summary>
        /// The page's working copy: edits land here and reach the project only when ApplyChanges
        /// runs.
        /// </summary>
        private bool _generateNuGetPackage;
        private string _summary;
        private string _nugetExePath;
        private string _description;
        private string _title;
        private string _version;
        private string _packageId;
        private string _authors;
        private string _owners;
        private string _copyright;
        private string _licenseUrl;
        private string _iconUrl;
        private string _projectUrl;
        private string _tags;
        private string _releaseNotes;
        private string _language;
        private bool _requireLicenseAcceptance;
        private string _dependencies;        
        #endregion

        #region Public properties
        /// <summary>
        /// Read and written as NuGetGenerateNuGetPackage; the other seventeen values are stored
        /// whether this flag is true or false.
        /// </summary>
        [Category("NuGet")]
        [DisplayName("Generate NuGet package")]
        [Description("If true, a nuget package is generated during the build.")]
        public bool GenerateNuGetPackage
        {
            get { return _generateNuGetPackage; }
            set
            {
                // Because of the equality check, assigning the current value leaves IsDirty
                // unchanged, so re-entering the same value does not mark the page dirty.
                if (_generateNuGetPackage != value)
                {
                    _generateNuGetPackage = value;
                    IsDirty = true;
                }
            }
        }



        [Category("NuGet")]
        [DisplayName("Summary")]
        [Description("NuGet package summary text.")]
        public string Summary
        {
            get { return _summary; }
            set
            {
                // Strings are compared by value, so retyping identical text is not a change. Null
                // and an empty string differ, so replacing a null field with "" does mark the page
                // dirty.
                if (_summary != value)
                {
                    _summary = value;
                    IsDirty = true;
                }
            }
        }

        [Category("NuGet")]
        [DisplayName("Description")]
        [Description("NuGet package description text.")]
        public string Description
        {
            get { return _description; }
            set
            {
                if (_description != value)
                {
                    _description = value;
                    IsDirty = true;
                }
            }
        }

        [Category("NuGet")]
        [DisplayName("Title")]
        [Description("NuGet package title text.")]
        public string Title
        {
            get { return _title; }
            set
            {
                if (_title != value)
                {
                    _title = value;
                    IsDirty = true;
                }
            }
        }

        [Category("NuGet")]
        [DisplayName("Version")]
        [Description("NuGet package version.")]
        public string Version
        {
            get { return _version; }
            set
            {
                if (_version != value)
                {
                    // Kept as free text with no format check here; a value such as "1.0.0-beta" is
                    // stored exactly as typed.
                    _version = value;
                    IsDirty = true;
                }
            }
        }

        [Category("NuGet")]
        [DisplayName("Package Id")]
        [Description("NuGet package id.")]
        public string PackageId
        {
            get { return _packageId; }
            set
            {
                if (_packageId != value)
                {
                    _packageId = value;
                    IsDirty = true;
                }
            }
        }

        [Category("NuGet")]
        [DisplayName("Authors")]
        [Description("NuGet package authors.")]
        public string Authors
        {
            get { return _authors; }
            set
            {
                if (_authors != value)
                {
                    _authors = value;
                    IsDirty = true;
                }
            }
        }

        [Category("NuGet")]
        [DisplayName("Owners")]
        [Description("NuGet package Owners.")]
        public string Owners
        {
            get { return _owners; }
            set
            {
                if (_owners != value)
                {
                    _owners = value;
                    IsDirty = true;
                }
            }
        }

        [Category("NuGet")]
        [DisplayName("Copyright")]
        [Description("NuGet package copyright text.")]
        public string Copyright
        {
            get { return _copyright; }
            set
            {
                if (_copyright != value)
                {
                    _copyright = value;
                    IsDirty = true;
                }
            }
        }

        /// <summary>
        /// URL settings are plain strings with no validation on set or save, so any text is written
        /// as typed.
        /// </summary>
        [Category("NuGet")]
        [DisplayName("License Url")]
        [Description("NuGet package license url.")]
        public string LicenseUrl
        {
            get { return _licenseUrl; }
            set
            {
                if (_licenseUrl != value)
                {
                    _licenseUrl = value;
                    IsDirty = true;
                }
            }
        }

        [Category("NuGet")]
        [DisplayName("Icon Url")]
        [Description("NuGet package Icon Url.")]
        public string IconUrl
        {
            get { return _iconUrl; }
            set
            {
                if (_iconUrl != value)
                {
                    _iconUrl = value;
                    IsDirty = true;
                }
            }
        }

        [Category("NuGet")]
        [DisplayName("Project Url")]
        [Description("NuGet package project Url.")]
        public string ProjectUrl
        {
            get { return _projectUrl; }
            set
            {
                if (_projectUrl != value)
                {
                    _projectUrl = value;
                    IsDirty = true;
                }
            }
        }

        /// <summary>
        /// Tags are held as one string and stored without splitting.
        /// </summary>
        [Category("NuGet")]
        [DisplayName("Tags")]
        [Description("NuGet package tags.")]
        public string Tags
        {
            get { return _tags; }
            set
            {
                if (_tags != value)
                {
                    _tags = value;
                    IsDirty = true;
                }
            }
        }

        [Category("NuGet")]
        [DisplayName("RequireLicenseAcceptance")]
        [Description("NuGet package requires license acceptance.")]
        public bool RequireLicenseAcceptance
        {
            get { return _requireLicenseAcceptance; }
            set
            {
                // The flag follows the same change-only rule and is written back as "True" or
                // "False".
                if (_requireLicenseAcceptance != value)
                {
                    _requireLicenseAcceptance = value;
                    IsDirty = true;
                }
            }
        }

        [Category("NuGet")]
        [DisplayName("Dependencies")]
        [Description("NuGet package Dependencies.")]
        public string Dependencies
        {
            get { return _dependencies; }
            set
            {
                // Dependencies are held as a single string and passed through unparsed in both
                // directions.
                if (_dependencies != value)
                {
                    _dependencies = value;
                    IsDirty = true;
                }
            }
        }

        [Category("NuGet")]
        [DisplayName("ReleaseNotes")]
        [Description("NuGet package release notes.")]
        public string ReleaseNotes
        {
            get { return _releaseNotes; }
            set
            {
                if (_releaseNotes != value)
                {
                    _releaseNotes = value;
                    IsDirty = true;
                }
            }
        }

        /// <summary>
        /// Stored as NuGetLanguage, as free text with no check against culture names.
        /// </summary>
        [Category("NuGet")]
        [DisplayName("Language")]
        [Description("NuGet package Dependencies.")]
        public string Language
        {
            get { return _language; }
            set
            {
                if (_language != value)
                {
                    _language = value;
                    IsDirty = true;
                }
            }
        }

        [Category("NuGet")]
        [DisplayName("NuGet Exe Path")]
        [Description("Path to the NuGet command line executable.")]
        public string NuGetExePath
        {
            get { return _nugetExePath; }
            set
            {
                // The executable path is stored through the same GetConfigProperty and
                // SetConfigProperty pair as the package metadata, and nothing here checks that the
                // file exists.
                if (_nugetExePath != value)
                {
                    _nugetExePath = value;
                    IsDirty = true;
                }
            }
        }
        #endregion

        /// <summary>
        /// Assigns the fields directly, bypassing the properties, so loading never sets IsDirty
        /// even when the values differ from what the page held before.
        /// </summary>
        protected override void BindProperties()
        {
            try
            {                
                // The two flags go through GetBoolean with false supplied; every other setting is
                // taken as the raw string GetConfigProperty returns.
                _generateNuGetPackage = GetBoolean(GetConfigProperty("NuGetGenerateNuGetPackage"), false);
                _nugetExePath = GetConfigProperty("NuGetExePath");
                _summary = GetConfigProperty("NuGetSummary");
                _description = GetConfigProperty("NuGetDescription");
                _title = GetConfigProperty("NuGetTitle");
                _version = GetConfigProperty("NuGetVersion");
                _packageId = GetConfigProperty("NuGetPackageId");
                _authors = GetConfigProperty("NuGetAuthors");
                _owners = GetConfigProperty("NuGetOwners");
                _copyright = GetConfigProperty("NuGetCopyright");
                _licenseUrl = GetConfigProperty("NuGetLicenseUrl");
                _iconUrl = GetConfigProperty("NuGetIconUrl");
                _projectUrl = GetConfigProperty("NuGetProjectUrl");
                _tags = GetConfigProperty("NuGetTags");
                _releaseNotes = GetConfigProperty("NuGetReleaseNotes");
                _language = GetConfigProperty("NuGetLanguage");
                _requireLicenseAcceptance = GetBoolean(GetConfigProperty("NuGetRequireLicenseAcceptance"), false);
                _dependencies = GetConfigProperty("NuGetDependencies");
                ((NuGetPackageProperties)pageControl).ReloadProperties();
            }
            catch (SystemException)
            {
                // A SystemException from any read or from ReloadProperties becomes this
                // ApplicationException. Fields assigned before the failure keep their new values,
                // and later ones keep their old ones.
                throw new ApplicationException("There was an error getting the properties for the project. Please verify that the current configuration exists in the project file.");
            }
        }

        /// <summary>
        /// Writes every setting, in the same order BindProperties reads them, so untouched values
        /// are rewritten with what was loaded.
        /// </summary>
        protected override int ApplyChanges()
        {
            // bool.ToString yields "True" or "False", the text stored for both flags.
            SetConfigProperty("NuGetGenerateNuGetPackage", _generateNuGetPackage.ToString());
            SetConfigProperty("NuGetExePath", _nugetExePath);
            SetConfigProperty("NuGetSummary", _summary);
            SetConfigProperty("NuGetDescription", _description);
            SetConfigProperty("NuGetTitle", _title);
            SetConfigProperty("NuGetVersion", _version);
            SetConfigProperty("NuGetPackageId", _packageId);
            SetConfigProperty("NuGetAuthors", _authors);
            SetConfigProperty("NuGetOwners", _owners);
            SetConfigProperty("NuGetCopyright", _copyright);
            SetConfigProperty("NuGetLicenseUrl", _licenseUrl);
            SetConfigProperty("NuGetIconUrl", _iconUrl);
            SetConfigProperty("NuGetProjectUrl", _projectUrl);
            SetConfigProperty("NuGetTags", _tags);
            SetConfigProperty("NuGetReleaseNotes", _releaseNotes);
            SetConfigProperty("NuGetLanguage", _language);
            SetConfigProperty("NuGetRequireLicenseAcceptance", _requireLicenseAcceptance.ToString());
            SetConfigProperty("NuGetDependencies", _dependencies);
            // Reached only if every write succeeds; an exception from SetConfigProperty leaves
            // IsDirty set.
            IsDirty = false;
            return VSConstants.S_OK;
        }

        protected override bool EditingPerUserFile { get { return false; } }
    }
}
