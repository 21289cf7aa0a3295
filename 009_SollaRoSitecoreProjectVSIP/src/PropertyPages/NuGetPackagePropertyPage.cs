/*
 * Edits the NuGet package settings of the selected build configuration. These are a switch for
 * generating the package, the path to the NuGet command-line executable, and package metadata such
 * as id, version, authors, URLs and dependencies. BindProperties reads each value from the
 * configuration into a backing field and then asks the hosted control to refresh. ApplyChanges
 * writes every field back under the same key names and clears IsDirty. Between the two, the
 * control edits the properties, and each setter marks the page dirty only when the new value
 * differs from the stored one. The keys that are read and written must stay paired, or a value
 * saved under one name is never read back.
 */
using System;
using System.ComponentModel;
using System.Runtime.InteropServices;
using Microsoft.VisualStudio;
using Microsoft.VisualStudio.Shell.Interop;
using SollaRo.SitecoreProject.VSIP;
using SollaRo.SitecoreProject.VSIP.PropertyPages.Controls;

namespace SollaRo.SitecoreProject.VSIP.PropertyPages
{
    /// <summary>
    /// Provides properties for the NuGet build.
    /// </summary>
    [Guid("C97C706A-8F11-48E9-80E0-AF862E0C3B2E")]
    [ComVisible(true)]
    public class NuGetPackagePropertyPage : TDSPropertyPageBase
    {
        #region Fields

        /// <summary>
        /// BindProperties fills these backing fields directly and bypasses the setters, so loading
        /// a configuration does not raise IsDirty.
        /// </summary>
        bool _generateNuGetPackage;
        string _summary;
        string _nugetExePath;
        string _description;
        string _title;
        string _version;
        string _packageId;
        string _authors;
        string _owners;
        string _copyright;
        string _licenseUrl;
        string _iconUrl;
        string _projectUrl;
        string _tags;
        string _releaseNotes;
        string _language;
        /// <summary>
        /// Held as a bool but persisted as text through bool.ToString, so the configuration holds
        /// True or False.
        /// </summary>
        bool _requireLicenseAcceptance;
        /// <summary>
        /// Kept as one free-text string; this page does not split or parse individual dependencies.
        /// </summary>
        string _dependencies;

        #endregion

        #region Constructors

        /// <summary>
        /// Initializes a new instance of the <see cref="NuGetPackagePropertyPage"/> class.
        /// </summary>
        public NuGetPackagePropertyPage()
        {
            // The control is created before any binding, and BindProperties casts nc back to
            // NuGetPackageProperties, so nc must keep that type for the life of the page.
            this.nc = new NuGetPackageProperties(this);
            this.Name = "NuGet Package";
        }

        #endregion

        #region Public Properties

        /// <summary>
        /// Indicates whether NuGet packages should be generated during the build.
        /// </summary>
        /// <value><c>true</c> if generate NuGet package; otherwise, <c>false</c>.</value>
        [DisplayName("Generate NuGet package")]
        [Category("NuGet")]
        [Description("If true, a nuget package is generated during the build.")]
        public bool GenerateNuGetPackage
        {
            get { return _generateNuGetPackage; }
            set
            {
                // The comparison guards IsDirty. Assigning true over true leaves the page clean,
                // while a change from false to true marks it dirty.
                if (_generateNuGetPackage != value)
                {
                    _generateNuGetPackage = value;
                    this.IsDirty = true;
                }
            }
        }

        /// <summary>
        /// Summary of the nuget package.
        /// </summary>
        [DisplayName("Summary")]
        [Category("NuGet")]
        [Description("NuGet package summary text.")]
        public string Summary
        {
            get { return _summary; }
            set
            {
                // String inequality compares content, so retyping the same summary does not dirty
                // the page. Changing null to an empty string does dirty it, because the two are
                // unequal.
                if (_summary != value)
                {
                    _summary = value;
                    this.IsDirty = true;
                }
            }
        }

        /// <summary>
        /// Description of the nuget package.
        /// </summary>
        [DisplayName("Description")]
        [Category("NuGet")]
        [Description("NuGet package description text.")]
        public string Description
        {
            get { return _description; }
            set
            {
                if (_description != value)
                {
                    _description = value;
                    this.IsDirty = true;
                }
            }
        }


        /// <summary>
        /// Title of the nuget package.
        /// </summary>
        [DisplayName("Title")]
        [Category("NuGet")]
        [Description("NuGet package title text.")]
        public string Title
        {
            get { return _title; }
            set
            {
                if (_title != value)
                {
                    _title = value;
                    this.IsDirty = true;
                }
            }
        }

        /// <summary>
        /// Version of the nuget package.
        /// </summary>
        [DisplayName("Version")]
        [Category("NuGet")]
        [Description("NuGet package version.")]
        public string Version
        {
            get { return _version; }
            set
            {
                // The version is kept as raw text and nothing on this page checks its format, so
                // whatever is entered is what ApplyChanges writes.
                if (_version != value)
                {
                    _version = value;
                    this.IsDirty = true;
                }
            }
        }

        /// <summary>
        /// Package id nuget package
        /// </summary>
        [DisplayName("Package Id")]
        [Category("NuGet")]
        [Description("NuGet package id.")]
        public string PackageId
        {
            get { return _packageId; }
            set
            {
                if (_packageId != value)
                {
                    _packageId = value;
                    this.IsDirty = true;
                }
            }
        }

        /// <summary>
        /// Authors of the nuget package.
        /// </summary>
        [DisplayName("Authors")]
        [Category("NuGet")]
        [Description("NuGet package authors.")]
        public string Authors
        {
            get { return _authors; }
            set
            {
                if (_authors != value)
                {
                    _authors = value;
                    this.IsDirty = true;
                }
            }
        }

        /// <summary>
        /// Owners of the nuget package.
        /// </summary>
        [DisplayName("Owners")]
        [Category("NuGet")]
        [Description("NuGet package Owners.")]
        public string Owners
        {
            get { return _owners; }
            set
            {
                if (_owners != value)
                {
                    _owners = value;
                    this.IsDirty = true;
                }
            }
        }

        /// <summary>
        /// Copyright of the nuget package.
        /// </summary>
        [DisplayName("Copyright")]
        [Category("NuGet")]
        [Description("NuGet package copyright text.")]
        public string Copyright
        {
            get { return _copyright; }
            set
            {
                if (_copyright != value)
                {
                    _copyright = value;
                    this.IsDirty = true;
                }
            }
        }

        /// <summary>
        /// License URL for the nuget package.
        /// </summary>
        [DisplayName("License Url")]
        [Category("NuGet")]
        [Description("NuGet package license url.")]
        public string LicenseUrl
        {
            get { return _licenseUrl; }
            set
            {
                // URL values are plain strings; no parsing or validation happens before they are
                // stored.
                if (_licenseUrl != value)
                {
                    _licenseUrl = value;
                    this.IsDirty = true;
                }
            }
        }

        /// <summary>
        /// Icon URL for the nuget package.
        /// </summary>
        [DisplayName("Icon Url")]
        [Category("NuGet")]
        [Description("NuGet package Icon Url.")]
        public string IconUrl
        {
            get { return _iconUrl; }
            set
            {
                if (_iconUrl != value)
                {
                    _iconUrl = value;
                    this.IsDirty = true;
                }
            }
        }

        /// <summary>
        /// Project URL for the nuget package.
        /// </summary>
        [DisplayName("Project Url")]
        [Category("NuGet")]
        [Description("NuGet package project Url.")]
        public string ProjectUrl
        {
            get { return _projectUrl; }
            set
            {
                if (_projectUrl != value)
                {
                    _projectUrl = value;
                    this.IsDirty = true;
                }
            }
        }

        /// <summary>
        /// Tags for the nuget package.
        /// </summary>
        [DisplayName("Tags")]
        [Category("NuGet")]
        [Description("NuGet package tags.")]
        public string Tags
        {
            get { return _tags; }
            set
            {
                if (_tags != value)
                {
                    _tags = value;
                    this.IsDirty = true;
                }
            }
        }

        /// <summary>
        /// Indicates whether package will require licence acceptance.
        /// </summary>
        [DisplayName("RequireLicenseAcceptance")]
        [Category("NuGet")]
        [Description("NuGet package requires license acceptance.")]
        public bool RequireLicenseAcceptance
        {
            get { return _requireLicenseAcceptance; }
            set
            {
                // Same change-only dirtying as the generate flag: toggling to the value already
                // held has no effect on IsDirty.
                if (_requireLicenseAcceptance != value)
                {
                    _requireLicenseAcceptance = value;
                    this.IsDirty = true;
                }
            }
        }


        /// <summary>
        /// Dependencies for the nuget package.
        /// </summary>
        [DisplayName("Dependencies")]
        [Category("NuGet")]
        [Description("NuGet package Dependencies.")]
        public string Dependencies
        {
            get { return _dependencies; }
            set
            {
                if (_dependencies != value)
                {
                    _dependencies = value;
                    this.IsDirty = true;
                }
            }
        }

        /// <summary>
        /// Release notes for the nuget package.
        /// </summary>
        [DisplayName("ReleaseNotes")]
        [Category("NuGet")]
        [Description("NuGet package release notes.")]
        public string ReleaseNotes
        {
            get { return _releaseNotes; }
            set
            {
                if (_releaseNotes != value)
                {
                    _releaseNotes = value;
                    this.IsDirty = true;
                }
            }
        }

        /// <summary>
        /// Language the nuget package is in.
        /// </summary>
        [DisplayName("Language")]
        [Category("NuGet")]
        [Description("NuGet package Dependencies.")]
        public string Language
        {
            get { return _language; }
            set
            {
                if (_language != value)
                {
                    _language = value;
                    this.IsDirty = true;
                }
            }
        }

        /// <summary>
        /// Path to the Nuget command line executable.
        /// </summary>
        [DisplayName("NuGet Exe Path")]
        [Category("NuGet")]
        [Description("Path to the NuGet command line executable.")]
        public string NuGetExePath
        {
            get { return _nugetExePath; }
            set
            {
                // Stored as entered; the page does not check that the executable exists at this
                // path.
                if (_nugetExePath != value)
                {
                    _nugetExePath = value;
                    this.IsDirty = true;
                }
            }
        }


        #endregion
       
        /// <summary>
        /// Loads the NuGet settings from the current configuration
        /// </summary>
        protected override void BindProperties()
        {
            // All fields are read inside one try. If any key fails, the load stops: the fields
            // already assigned keep their new values and the control is not refreshed.
            try
            {
                // Get properties
                 _generateNuGetPackage = this.GetBoolean(this.GetConfigProperty("NuGetGenerateNuGetPackage"), false);
                // Text settings are assigned exactly as GetConfigProperty returns them, so a key
                // missing from the configuration leaves whatever that call yields for it.
                _nugetExePath = this.GetConfigProperty("NuGetExePath");
                _summary = this.GetConfigProperty("NuGetSummary");
                _description = this.GetConfigProperty("NuGetDescription");
                _title = this.GetConfigProperty("NuGetTitle");
                _version = this.GetConfigProperty("NuGetVersion");
                _packageId = this.GetConfigProperty("NuGetPackageId");
                _authors = this.GetConfigProperty("NuGetAuthors");
                 _owners= this.GetConfigProperty("NuGetOwners");
                _copyright = this.GetConfigProperty("NuGetCopyright");
                _licenseUrl = this.GetConfigProperty("NuGetLicenseUrl");
                _iconUrl = this.GetConfigProperty("NuGetIconUrl");
                _projectUrl = this.GetConfigProperty("NuGetProjectUrl");
                _tags = this.GetConfigProperty("NuGetTags");
                _releaseNotes = this.GetConfigProperty("NuGetReleaseNotes");
                _language= this.GetConfigProperty("NuGetLanguage");
                // Parsed the same way as the generate flag, with false passed to GetBoolean as the
                // fallback argument.
                _requireLicenseAcceptance = this.GetBoolean(this.GetConfigProperty("NuGetRequireLicenseAcceptance"), false);
                _dependencies = this.GetConfigProperty("NuGetDependencies");

                // Put props in the boxes
                ((NuGetPackageProperties)nc).ReloadProperties();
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
           // Every key is written on each apply, whether or not its field changed, and the key
           // names mirror those in BindProperties one for one.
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
            // Booleans are written through ToString, giving True or False, which BindProperties
            // reads back through GetBoolean.
            SetConfigProperty("NuGetRequireLicenseAcceptance", _requireLicenseAcceptance.ToString());
            SetConfigProperty("NuGetDependencies", _dependencies);
         
            // IsDirty is cleared only after all the writes. If a SetConfigProperty call throws,
            // the page stays dirty and S_OK is never returned.
            this.IsDirty = false;
            // This method itself never returns a failure code; failures surface only as exceptions
            // from the writes above.
            return VSConstants.S_OK;
        }

        /// <summary>
        /// We may not want to allow per-user configurations for some settings.
        /// </summary>
        protected override bool EditingPerUserFile { get { return false; } }



    }
}
