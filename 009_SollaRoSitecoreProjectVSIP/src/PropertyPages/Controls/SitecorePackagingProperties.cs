/*
 * Two-way binding between the packaging form and its SitecorePackagingPropertyPage.
 * ReloadProperties copies the page's values into the controls. The change handlers copy the
 * control values back into the page's properties, whose setters mark the page dirty. The
 * _suppressChanges flag stops the handlers from writing back while the controls are being filled
 * from the page.
 */
using System;
using System.Windows.Forms;

namespace SollaRo.SitecoreProject.VSIP.PropertyPages.Controls
{
    public partial class SitecorePackagingProperties : TDSPropertyControlPageBase
    {
        private SitecorePackagingPropertyPage _parent;
        /// <summary>
        /// Starts true so that events raised before the first ReloadProperties finishes never
        /// overwrite the page's values with empty control contents.
        /// </summary>
        private bool _suppressChanges = true;

        public SitecorePackagingProperties( SitecorePackagingPropertyPage parent )
            : base( parent )
        {
            this._parent = parent;

            InitializeComponent();
        }

        private void GeneratePackage_CheckedChanged( object sender, EventArgs e )
        {
            // Runs even while suppressed, so a reload that checks GeneratePackage still enables
            // the panel holding the other settings.
            MainPanel.Enabled = GeneratePackage.Checked;
            if( !_suppressChanges )
                _parent.GeneratePackage = GeneratePackage.Checked;
        }

        private void SitecorePackagingProperties_Load( object sender, EventArgs e )
        {
            ReloadProperties();
        }

        internal void ReloadProperties()
        {
            // Setting Text and Checked below raises the change handlers; the flag makes them
            // no-ops until every control holds the page's value.
            _suppressChanges = true;

            PackageAuthor.Text = _parent.PackageAuthor;
            PackagePublisher.Text = _parent.PackagePublisher;
            PackageReadme.Text = _parent.PackageReadme;
            PackageVersion.Text = _parent.PackageVersion;
            SitecoreAssemblyPath.Text = _parent.SitecoreAssemblyPath;
            GeneratePackage.Checked = _parent.GeneratePackage;
            SeperateCodeAndItemPackages.Checked = _parent.SeperateCodeAndItemPackages;
            AddDateTimeToPackageName.Checked = _parent.AddDateTimeToPackageName;

            _suppressChanges = false;
        }

        /// <summary>
        /// Shared by all five text boxes, so any single edit writes all five strings back to the
        /// page and marks it dirty.
        /// </summary>
        private void Package_TextChanged( object sender, EventArgs e )
        {
            if( !_suppressChanges )
            {
                _parent.PackageAuthor = PackageAuthor.Text;
                _parent.PackagePublisher = PackagePublisher.Text;
                _parent.PackageReadme = PackageReadme.Text;
                _parent.PackageVersion = PackageVersion.Text;
                _parent.SitecoreAssemblyPath = SitecoreAssemblyPath.Text;
            }
        }

        private void Package_CheckedChanged( object sender, EventArgs e )
        {
            if( !_suppressChanges )
            {
                _parent.SeperateCodeAndItemPackages = SeperateCodeAndItemPackages.Checked;
                _parent.AddDateTimeToPackageName = AddDateTimeToPackageName.Checked;
            }
        }

        /// <summary>
        /// Fixed help key reported by this page to its base class.
        /// </summary>
        protected override string HelpKey
        {
            get
            {
                return "PropPackaging";
            }
        }
    }
}
