/*
 * Edits the project's NuGet packaging settings as configuration properties grouped under the NuGet
 * category. BindProperties reads each stored property into a backing field, converting the two
 * flags with GetBoolean and a fallback of false. ApplyChanges writes every field back with
 * SetConfigProperty. Each public setter marks the page dirty only when the new value differs,
 * while binding writes the fields directly, so loading never marks it dirty. The stored name is
 * the public name with a NuGet prefix (Tags becomes NuGetTags), except NuGetExePath, which is
 * stored under its own name.
 */
using System;
using System.ComponentModel;
using System.Runtime.InteropServices;
using System.Windows.Forms;
using Microsoft.Build.Evaluation;
using Microsoft.VisualStudio.Shell.Interop;
using Microsoft.Win32;
using SollaRo.SitecoreProject.VSIP.Utils;
using SollaRo.SitecoreProject.VSIP.PropertyPages.Controls;
using SollaRo.SitecoreProject.VSIP.Dialogs;

namespace SollaRo.SitecoreProject.VSIP.PropertyPages
{
	[ComVisible(true)]
    [Guid("C97C706A-8F11-48E9-80E0-AF862E0C3B2E")]
    public class NuGetPackagePropertyPage : TDSPropertyPageBase
    {
		/// <summary>
		/// Backing fields, one per stored property. They hold the values read at the last bind plus
		/// any edits not yet applied.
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

        public NuGetPackagePropertyPage()
            : base()
        {
			this.qv = new NuGetPackageProperties(this);
			this.Name = "NuGet Package";
        }

		/// <summary>
		/// Description, DisplayName and Category are standard System.ComponentModel metadata that a
		/// property grid uses for help text, label and grouping.
		/// </summary>
		[Description("If true, a nuget package is generated during the build.")]
		[DisplayName("Generate NuGet package")]
		[Category("NuGet")]
		public bool GenerateNuGetPackage
		{
			get
			{
				return _generateNuGetPackage;
			}
			set
			{
				// Comparing first means that setting the same value again leaves IsDirty
				// unchanged. Every setter below follows this pattern.
				if (_generateNuGetPackage != value)
				{
					_generateNuGetPackage = value;
					this.IsDirty = true;
				}
			}
		}
		[Category("NuGet")]
		[DisplayName("Summary")]
		[Description("NuGet package summary text.")]
		public string Summary
		{
			get
			{
				return _summary;
			}
			set
			{
				// Strings compare by value, so null and empty differ: setting an empty string over
				// a null field marks the page dirty.
				if (_summary != value)
				{
					_summary = value;
					this.IsDirty = true;
				}
			}
		}
		[Category("NuGet")]
		[DisplayName("Description")]
		[Description("NuGet package description text.")]
		public string Description
		{
			get
			{
				return _description;
			}
			set
			{
				if (_description != value)
				{
					_description = value;
					this.IsDirty = true;
				}
			}
		}
		[Description("NuGet package title text.")]
		[DisplayName("Title")]
		[Category("NuGet")]
		public string Title
		{
			get
			{
				return _title;
			}
			set
			{
				if (_title != value)
				{
					_title = value;
					this.IsDirty = true;
				}
			}
		}
		[Category("NuGet")]
		[Description("NuGet package version.")]
		[DisplayName("Version")]
		public string Version
		{
			get
			{
				return _version;
			}
			set
			{
				if (_version != value)
				{
					_version = value;
					this.IsDirty = true;
				}
			}
		}
		[DisplayName("Package Id")]
		[Description("NuGet package id.")]
		[Category("NuGet")]
		public string PackageId
		{
			get
			{
				return _packageId;
			}
			set
			{
				if (_packageId != value)
				{
					_packageId = value;
					this.IsDirty = true;
				}
			}
		}
		[DisplayName("Authors")]
		[Category("NuGet")]
		[Description("NuGet package authors.")]
		public string Authors
		{
			get
			{
				return _authors;
			}
			set
			{
				if (_authors != value)
				{
					_authors = value;
					this.IsDirty = true;
				}
			}
		}
		[DisplayName("Owners")]
		[Description("NuGet package Owners.")]
		[Category("NuGet")]
		public string Owners
		{
			get
			{
				return _owners;
			}
			set
			{
				if (_owners != value)
				{
					_owners = value;
					this.IsDirty = true;
				}
			}
		}
		[Category("NuGet")]
		[DisplayName("Copyright")]
		[Description("NuGet package copyright text.")]
		public string Copyright
		{
			get
			{
				return _copyright;
			}
			set
			{
				if (_copyright != value)
				{
					_copyright = value;
					this.IsDirty = true;
				}
			}
		}
		[DisplayName("License Url")]
		[Description("NuGet package license url.")]
		[Category("NuGet")]
		public string LicenseUrl
		{
			get
			{
				return _licenseUrl;
			}
			set
			{
				if (_licenseUrl != value)
				{
					_licenseUrl = value;
					this.IsDirty = true;
				}
			}
		}
		[Description("NuGet package Icon Url.")]
		[Category("NuGet")]
		[DisplayName("Icon Url")]
		public string IconUrl
		{
			get
			{
				return _iconUrl;
			}
			set
			{
				if (_iconUrl != value)
				{
					_iconUrl = value;
					this.IsDirty = true;
				}
			}
		}
		[DisplayName("Project Url")]
		[Description("NuGet package project Url.")]
		[Category("NuGet")]
		public string ProjectUrl
		{
			get
			{
				return _projectUrl;
			}
			set
			{
				if (_projectUrl != value)
				{
					_projectUrl = value;
					this.IsDirty = true;
				}
			}
		}
		[Description("NuGet package tags.")]
		[Category("NuGet")]
		[DisplayName("Tags")]
		public string Tags
		{
			get
			{
				return _tags;
			}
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
		/// Stored as NuGetRequireLicenseAcceptance and read back through GetBoolean with false as
		/// the fallback.
		/// </summary>
		[DisplayName("RequireLicenseAcceptance")]
		[Description("NuGet package requires license acceptance.")]
		[Category("NuGet")]
		public bool RequireLicenseAcceptance
		{
			get
			{
				return _requireLicenseAcceptance;
			}
			set
			{
				if (_requireLicenseAcceptance != value)
				{
					_requireLicenseAcceptance = value;
					this.IsDirty = true;
				}
			}
		}
		[DisplayName("Dependencies")]
		[Description("NuGet package Dependencies.")]
		[Category("NuGet")]
		public string Dependencies
		{
			get
			{
				return _dependencies;
			}
			set
			{
				if (_dependencies != value)
				{
					_dependencies = value;
					this.IsDirty = true;
				}
			}
		}
		[Description("NuGet package release notes.")]
		[Category("NuGet")]
		[DisplayName("ReleaseNotes")]
		public string ReleaseNotes
		{
			get
			{
				return _releaseNotes;
			}
			set
			{
				if (_releaseNotes != value)
				{
					_releaseNotes = value;
					this.IsDirty = true;
				}
			}
		}
		[Description("NuGet package Dependencies.")]
		[Category("NuGet")]
		[DisplayName("Language")]
		public string Language
		{
			get
			{
				return _language;
			}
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
		/// Unlike the others, the stored property name here equals the public name, NuGetExePath.
		/// </summary>
		[DisplayName("NuGet Exe Path")]
		[Category("NuGet")]
		[Description("Path to the NuGet command line executable.")]
		public string NuGetExePath
		{
			get
			{
				return _nugetExePath;
			}
			set
			{
				if (_nugetExePath != value)
				{
					_nugetExePath = value;
					this.IsDirty = true;
				}
			}
		}

		protected override void BindProperties()
        {
			// Fields are assigned directly rather than through the setters, so loading does not
			// set IsDirty. ReloadProperties runs last, after every field holds its new value.
			try
			{
				// false is passed to GetBoolean as the fallback for this flag.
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
				// Each string field takes whatever GetConfigProperty returns for the current
				// configuration, including null or empty.
				_language = GetConfigProperty("NuGetLanguage");
				_requireLicenseAcceptance = GetBoolean(GetConfigProperty("NuGetRequireLicenseAcceptance"), false);
				_dependencies = GetConfigProperty("NuGetDependencies");

                ((NuGetPackageProperties)this.qv).ReloadProperties();
            }
			catch (System.SystemException)
			{
                // Any SystemException from reading becomes an ApplicationException whose message
                // points at a missing configuration.
                throw new System.ApplicationException("There was an error getting the properties for the project. Please verify that the current configuration exists in the project file.");
            }
        }

        protected override int ApplyChanges()
        {
			// bool.ToString stores the flag as True or False.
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
			// All eighteen values are written on every apply, changed or not, and only then is the
			// dirty flag cleared.
			SetConfigProperty("NuGetDependencies", _dependencies);
			this.IsDirty = false;
			// 0 is the COM S_OK value, the same result the other pages return as VSConstants.S_OK.
			return 0;
		}

        protected override bool EditingPerUserFile
        {
            get
            {
                return false;
            }
        }
    }
}
