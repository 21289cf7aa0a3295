/*
 * Binds the package-generation settings of a SitecorePackagingPropertyPage to a form.
 * ReloadProperties copies the page's values into the controls, and the change handlers copy edits
 * back to the page unless _suppressChanges is set. The combo box stands for two boolean page
 * properties, so reads and writes translate between its index and that pair.
 */
using System;
using System.Windows.Forms;
using SollaRo.SitecoreProject.VSIP.Utils;

namespace SollaRo.SitecoreProject.VSIP.PropertyPages.Controls
{
  public partial class SitecorePackagingProperties : TDSPropertyControlPageBase
  {
    SitecorePackagingPropertyPage _parent;

    /// <summary>
    /// Starts true so that events fired by InitializeComponent and by the first ReloadProperties do
    /// not overwrite the page's properties before the form holds real values.
    /// </summary>
    bool _suppressChanges = true;

    public SitecorePackagingProperties(SitecorePackagingPropertyPage parent) : base(parent)
    {
      _parent = parent;
      InitializeComponent();
      BuildControlPropertyMap();
    }

    private void BuildControlPropertyMap()
    {
      AddToControlPropertyMap(this.GeneratePackage, "GeneratePackage");

      AddToControlPropertyMap(this.PackageName, "PackageName");
      AddToControlPropertyMap(this.AddDateTimeToPackageName, "AddDateTimeToPackageName");
      AddToControlPropertyMap(this.PackageReadme, "PackageReadme");
      AddToControlPropertyMap(this.PackagePublisher, "PackagePublisher");
      AddToControlPropertyMap(this.PackageVersion, "PackageVersion");
      AddToControlPropertyMap(this.PackageAuthor, "PackageAuthor");
      // The combo box is registered under both property names, so it is locked if either one is
      // set globally.
      AddToControlPropertyMap(this.PackageGenerationOptions, "SeperateFilesAndItems");
      AddToControlPropertyMap(this.PackageGenerationOptions, "PackageExcludeCode");
      AddToControlPropertyMap(this.SitecoreAssemblyPath, "SitecoreAssemblyPath");
    }

    private void GeneratePackage_CheckedChanged(object sender, EventArgs e)
    {
      // Panel state follows the checkbox even during reloads, so a reload with GeneratePackage
      // false leaves every package field disabled.
      this.MainPanel.Enabled = this.GeneratePackage.Checked;
      if (!_suppressChanges)
        _parent.GeneratePackage = this.GeneratePackage.Checked;
    }

    internal void ReloadProperties()
    {
      _suppressChanges = true;
      // Every mapped control is re-enabled first, because HighliteControlsInGlobalProperties only
      // locks controls and never unlocks them.
      ResetControlsInGlobalProperties();

      this.PackageName.Text = _parent.PackageName;
      this.PackageAuthor.Text = _parent.PackageAuthor;
      this.PackagePublisher.Text = _parent.PackagePublisher;
      this.PackageReadme.Text = _parent.PackageReadme;
      this.PackageVersion.Text = _parent.PackageVersion;
      this.SitecoreAssemblyPath.Text = _parent.SitecoreAssemblyPath;

      this.GeneratePackage.Checked = _parent.GeneratePackage;
      // Index 2 wins whenever ExcludeCode is set, whatever SeperateCodeAndItemPackages holds;
      // separate true with exclude false gives 1, and both false gives 0.
      if (_parent.SeperateCodeAndItemPackages)
      {
        if (_parent.ExcludeCode)
          this.PackageGenerationOptions.SelectedIndex = 2;
        else
          this.PackageGenerationOptions.SelectedIndex = 1;
      }
      else
      {
        if (_parent.ExcludeCode)
          this.PackageGenerationOptions.SelectedIndex = 2;
        else
          this.PackageGenerationOptions.SelectedIndex = 0;
      }
      this.AddDateTimeToPackageName.Checked = _parent.AddDateTimeToPackageName;
      _suppressChanges = false;

      HighliteControlsInGlobalProperties(this.ToolTips);
    }

    private void Package_TextChanged(object sender, EventArgs e)
    {
      // A change in any one text box writes all six text values to the page, since every text box
      // shares this handler.
      if (!_suppressChanges)
      {
        _parent.PackageName = this.PackageName.Text;
        _parent.PackageAuthor = this.PackageAuthor.Text;
        _parent.PackagePublisher = this.PackagePublisher.Text;
        _parent.PackageReadme = this.PackageReadme.Text;
        _parent.PackageVersion = this.PackageVersion.Text;
        _parent.SitecoreAssemblyPath = this.SitecoreAssemblyPath.Text;
      }
    }

    private void Package_CheckedChanged(object sender, EventArgs e)
    {
      if (!_suppressChanges)
        _parent.AddDateTimeToPackageName = this.AddDateTimeToPackageName.Checked;
    }

    /// <summary>
    /// The base class passes this key to Support.SetHelpContext when the form or one of its
    /// tab-stop controls gets focus.
    /// </summary>
    protected override string HelpKey
    {
      get
      {
        return "update-package";
      }
    }

    private void PackageGenerationOptions_SelectedIndexChanged(object sender, EventArgs e)
    {
      if (!_suppressChanges)
      {
        switch (this.PackageGenerationOptions.SelectedIndex)
        {
          case 0: // Generate a package with compiled code and items
            _parent.SeperateCodeAndItemPackages = false;
            _parent.ExcludeCode = false;
            break;
          case 1: // Generate separate code and item packages 
            _parent.SeperateCodeAndItemPackages = true;
            _parent.ExcludeCode = false;
            break;
          case 2: // Generate only an item package
            // Choosing item-only also clears SeperateCodeAndItemPackages, and a reload maps that
            // pair back to index 2.
            _parent.SeperateCodeAndItemPackages = false;
            _parent.ExcludeCode = true;
            break;
        }
      }
    }
  }
}
