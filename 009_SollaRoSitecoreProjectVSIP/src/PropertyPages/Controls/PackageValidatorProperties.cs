/*
 * A WinForms property-page control edits two lists held by its parent page: the package paths to
 * validate and the configurations that install a package if it is missing. ReloadProperties
 * refills both list boxes from the parent's collections while a flag mutes the change handlers,
 * then sets the button states. Each add or remove rebuilds the parent's package collection from
 * the list box and marks the page dirty. Checking a configuration adds it to, or removes it from,
 * the parent's collection directly. Browsing turns the chosen file into a path relative to the
 * project file when both share their first three URI segments.
 */
using System;
using System.Web;
using System.Windows.Forms;

namespace SollaRo.SitecoreProject.VSIP.PropertyPages.Controls
{
    public partial class PackageValidatorProperties : TDSPropertyControlPageBase
    {
        PackageValidatorPropertyPage _parent;
        /// <summary>
        /// Set while the lists are refilled, so handlers raised during Clear and Add neither change
        /// the parent's collections nor mark the page dirty.
        /// </summary>
        bool _supressChanges;

        public PackageValidatorProperties(PackageValidatorPropertyPage packageValidatorPropertyPage) : base(packageValidatorPropertyPage)
        {
            _parent = packageValidatorPropertyPage;

            InitializeComponent();
        }

        internal void ReloadProperties()
        {
            _supressChanges = true;
            LoadSelectedPackages();
            LoadValidateOnlyConfigurations();
            _supressChanges = false;

            UpdateButtons();
        }


        private void LoadValidateOnlyConfigurations()
        {
            this.InstallPackageConfigurations.Items.Clear();

            foreach (var item in _parent.EligibleConfigurations)
            {
                // Each eligible configuration is listed, and it starts checked only if the
                // parent's install collection already holds it.
                this.InstallPackageConfigurations.Items.Add(item, _parent.InstallPackageConfigurations.Contains(item));
            }
        }

        private void LoadSelectedPackages()
        {
            this.SelectedPackages.Items.Clear();

            foreach (var package in _parent.PackagesToValidate)
            {
                SelectedPackages.Items.Add(package);
            }
        }

        private void SelectedPackages_SelectedIndexChanged(object sender, EventArgs e)
        {
            if (!_supressChanges)
                UpdateButtons();
        }

        private void UpdateButtons()
        {
            // Remove needs a selected entry, where SelectedIndex -1 means none; Add needs a
            // non-empty path.
            RemoveFromList.Enabled = SelectedPackages.SelectedIndex == -1 ? false : true;
            AddToList.Enabled = PackagePath.Text.Length == 0 ? false : true;
        }

        private void AddToList_Click(object sender, EventArgs e)
        {
            // Items.Add returns the new item's index, so the added path becomes the selection and
            // Remove is enabled.
            SelectedPackages.SelectedIndex = SelectedPackages.Items.Add(PackagePath.Text);
            PackagePath.Text = "";

            UpdatePackagesToValidate();
            _parent.MakeDirty();
            UpdateButtons();
        }

        private void UpdatePackagesToValidate()
        {
            // The parent collection is rebuilt from the list box in display order, so it mirrors
            // the list exactly, duplicates included.
            _parent.PackagesToValidate.Clear();
            foreach (string item in this.SelectedPackages.Items)
            {
                _parent.PackagesToValidate.Add(item);
            }
        }

        private void RemoveFromList_Click(object sender, EventArgs e)
        {
            if (SelectedPackages.SelectedItem != null)
            {
                // The removed path goes back into the text box, so it can be edited and added
                // again.
                PackagePath.Text = SelectedPackages.SelectedItem as string;
                SelectedPackages.Items.Remove(SelectedPackages.SelectedItem);
            }

            UpdatePackagesToValidate();
            _parent.MakeDirty();
            UpdateButtons();
        }

        private void BrowseForPackage_Click(object sender, EventArgs e)
        {
            BrowseForPackageDialog.FileName = PackagePath.Text;
            BrowseForPackageDialog.Filter = "Sitecore Package (*.zip)|*.zip|All Files (*.*)|*.*";
            BrowseForPackageDialog.AddExtension = true;
            BrowseForPackageDialog.CheckPathExists = true;
            BrowseForPackageDialog.DefaultExt = "zip";

            if (BrowseForPackageDialog.ShowDialog() == DialogResult.OK)
            {
                PackagePath.Text = MakeProjectRelativePath(BrowseForPackageDialog.FileName);
            }

            UpdateButtons();
        }

        private string MakeProjectRelativePath(string path)
        {
            Uri fileUri = new Uri(path);
            Uri projectUri = new Uri(_parent.ProjectMgr.ProjectFolder + "\\" + _parent.ProjectMgr.ProjectFile);

            //Check for the first 3 segments: file:///  , e.g. drive:/ 
            if (fileUri.Segments.Length > 3 && projectUri.Segments.Length > 3 &&
             fileUri.Segments[0] == projectUri.Segments[0] &&
              fileUri.Segments[1] == projectUri.Segments[1] &&
               fileUri.Segments[2] == projectUri.Segments[2])
            {
                //On the same root
                Uri relativeUri = projectUri.MakeRelativeUri(fileUri);

                // Example: file C:\Work\Pkg\a.zip and project C:\Work\Proj\p.scproj share the
                // segments "/", "C:/" and "Work/"; MakeRelativeUri gives "../Pkg/a.zip", which is
                // unescaped and becomes "..\Pkg\a.zip".
                string relativePath = Uri.UnescapeDataString(relativeUri.OriginalString).Replace("/", "\\");

                if (!relativePath.StartsWith("."))
                {
                    // A file in the project's own folder comes back as "a.zip", so this turns it
                    // into ".\a.zip".
                    relativePath = ".\\" + relativePath;
                }

                return relativePath;
            }

            // A file on another drive, or with three or fewer segments, keeps the absolute path as
            // chosen.
            return path;
        }

        private void InstallPackageConfigurations_ItemCheck(object sender, ItemCheckEventArgs e)
        {
            if (!_supressChanges)
            {
                // NewValue is the state being applied, because ItemCheck is raised before the
                // item's check state changes.
                if (e.NewValue == CheckState.Checked)
                {
                    this._parent.InstallPackageConfigurations.Add(InstallPackageConfigurations.Items[e.Index] as string);
                }
                else
                {
                    this._parent.InstallPackageConfigurations.Remove(InstallPackageConfigurations.Items[e.Index] as string);
                }

                _parent.MakeDirty();
            }
        }

        protected override string HelpKey
        {
            get { return "PropPackageValidator"; }
        }
    }
}
