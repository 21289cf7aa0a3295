/*
 * Packaging property page holding eight build settings in memory between the project configuration
 * and the form. BindProperties reads each setting by name from the configuration, stores it in the
 * fields and then refreshes the form. The form writes edits through the public setters, each of
 * which sets IsDirty. ApplyChanges writes every field back under the same names and clears
 * IsDirty. The form receives this page in its constructor, so the two share the values through
 * these properties.
 */
using System;
using System.ComponentModel;
using System.Runtime.InteropServices;
using System.Windows.Forms;
using Microsoft.VisualStudio;

namespace SollaRo.SitecoreProject.VSIP.PropertyPages
{
    [ComVisible( true ), Guid( "64DF072B-AE18-473f-91A7-AF8252F4FB1F" )]
    public class SitecorePackagingPropertyPage : TDSPropertyPageBase
    {
        /// <summary>
        /// Backing fields hold the edited values. BindProperties writes to them directly, so
        /// loading does not mark the page dirty.
        /// </summary>
        private bool _generatePackage;
        private bool _seperateCodeAndItemPackages;
        private bool _addDateTimeToPackageName;
        private string _packageAuthor;
        private string _packagePublisher;
        private string _packageVersion;
        private string _packageReadme;
        private string _sitecoreAssemblyPath;

        /// <summary>
        /// Every setter sets IsDirty, even if the new value equals the old one. The flag stays set
        /// until ApplyChanges.
        /// </summary>
        [DisplayName( "GeneratePackage" ), Category( "Packaging" ), Description( "If true, a package is generated during the build." )]
        public bool GeneratePackage
        {
            get
            {
                return this._generatePackage;
            }
            set
            {
                this._generatePackage = value;
                this.IsDirty = true;
            }
        }

        [DisplayName( "SeperateCodeAndItemPackages" ), Category( "Packaging" ), Description( "If true, two packages are built. One containing code, the other containing the sitecore items." )]
        public bool SeperateCodeAndItemPackages
        {
            get
            {
                return this._seperateCodeAndItemPackages;
            }
            set
            {
                this._seperateCodeAndItemPackages = value;
                this.IsDirty = true;
            }
        }

        [DisplayName( "AddDateTimeToPackageName" ), Category( "Packaging" ), Description( "If true, the current date and time are added to the package name." )]
        public bool AddDateTimeToPackageName
        {
            get
            {
                return this._addDateTimeToPackageName;
            }
            set
            {
                this._addDateTimeToPackageName = value;
                this.IsDirty = true;
            }
        }

        [DisplayName( "PackageAuthor" ), Category( "Packaging" ), Description( "The package author string for the generated package." )]
        public string PackageAuthor
        {
            get
            {
                return this._packageAuthor;
            }
            set
            {
                this._packageAuthor = value;
                this.IsDirty = true;
            }
        }

        [DisplayName( "PackagePublisher" ), Category( "Packaging" ), Description( "The package publisher string for the generated package." )]
        public string PackagePublisher
        {
            get
            {
                return this._packagePublisher;
            }
            set
            {
                this._packagePublisher = value;
                this.IsDirty = true;
            }
        }

        [DisplayName( "PackageVersion" ), Category( "Packaging" ), Description( "The package version string for the generated package." )]
        public string PackageVersion
        {
            get
            {
                return this._packageVersion;
            }
            set
            {
                this._packageVersion = value;
                this.IsDirty = true;
            }
        }

        [DisplayName( "PackageReadme" ), Category( "Packaging" ), Description( "The readme text for the generated package." )]
        public string PackageReadme
        {
            get
            {
                return this._packageReadme;
            }
            set
            {
                this._packageReadme = value;
                this.IsDirty = true;
            }
        }

        [DisplayName( "SitecoreAssemblyPath" ), Category( "Packaging" ), Description( "The path to the sitecore assemblies required for packaging. This folder should contain Sitecore.Kernel, Sitecore.Logging, Sitecore.Update and Sitecore.Zip assemblies." )]
        public string SitecoreAssemblyPath
        {
            get
            {
                return this._sitecoreAssemblyPath;
            }
            set
            {
                this._sitecoreAssemblyPath = value;
                this.IsDirty = true;
            }
        }

        /// <summary>
        /// The form is created here with a reference back to this page. BindProperties later casts
        /// _propertiesControl back to SitecorePackagingProperties, so this must stay that type.
        /// </summary>
        public SitecorePackagingPropertyPage()
        {
            this._propertiesControl = new SollaRo.SitecoreProject.VSIP.PropertyPages.Controls.SitecorePackagingProperties( this );
            this.Name = "Update Package";
        }

        /// <summary>
        /// Boolean settings go through GetBoolean with false as the fallback argument. After all
        /// fields are set, the form is reloaded so its controls match the fresh values.
        /// </summary>
        protected override void BindProperties()
        {
            try
            {
                this._packageAuthor = this.GetConfigProperty( "PackageAuthor" );
                this._packagePublisher = this.GetConfigProperty( "PackagePublisher" );
                this._packageVersion = this.GetConfigProperty( "PackageVersion" );
                this._packageReadme = this.GetConfigProperty( "PackageReadme" );
                this._sitecoreAssemblyPath = this.GetConfigProperty( "SitecoreAssemblyPath" );
                this._generatePackage = this.GetBoolean( this.GetConfigProperty( "GeneratePackage" ), false );
                // This property is stored under the configuration name SeperateFilesAndItems, not
                // its own name. ApplyChanges writes the same key.
                this._seperateCodeAndItemPackages = this.GetBoolean( this.GetConfigProperty( "SeperateFilesAndItems" ), false );
                this._addDateTimeToPackageName = this.GetBoolean( this.GetConfigProperty( "AddDateTimeToPackageName" ), false );

                ( ( SollaRo.SitecoreProject.VSIP.PropertyPages.Controls.SitecorePackagingProperties )this._propertiesControl ).ReloadProperties();
            }
            catch( SystemException )
            {
                // Any SystemException from reading is replaced by this message. The original
                // exception is not passed along as an inner exception.
                throw new ApplicationException( "There was an error getting the properties for the project. Please verify that the current configuration exists in the project file." );
            }
        }

        /// <summary>
        /// All eight settings are written on each apply, whether or not each one changed.
        /// </summary>
        protected override int ApplyChanges()
        {
            this.SetConfigProperty( "PackageAuthor", this._packageAuthor );
            this.SetConfigProperty( "PackagePublisher", this._packagePublisher );
            this.SetConfigProperty( "PackageVersion", this._packageVersion );
            this.SetConfigProperty( "PackageReadme", this._packageReadme );
            this.SetConfigProperty( "SitecoreAssemblyPath", this._sitecoreAssemblyPath );
            // bool.ToString writes "True" or "False", which BindProperties later reads back
            // through GetBoolean.
            this.SetConfigProperty( "GeneratePackage", this._generatePackage.ToString() );
            this.SetConfigProperty( "SeperateFilesAndItems", this._seperateCodeAndItemPackages.ToString() );
            this.SetConfigProperty( "AddDateTimeToPackageName", this._addDateTimeToPackageName.ToString() );
            // Cleared only after all eight writes have been issued.
            this.IsDirty = false;

            return VSConstants.S_OK;
        }
    }
}
