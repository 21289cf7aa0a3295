/*
 * Edits the web-deploy packaging settings of its parent property page. ReloadProperties copies the
 * parent's values into a checkbox, a text box, a second checkbox and four radio buttons, and each
 * change handler writes the edited value back to the parent. The _suppressChanges flag stays
 * raised while controls are being filled so those writes do not loop back. UpdateControlStatus
 * enables or disables every packaging option from the build checkbox.
 */
using SollaRo.SitecoreProject.VSIP.Utils;

using System;

namespace SollaRo.SitecoreProject.VSIP.PropertyPages.Controls
{
    public partial class AzureDeployProperties : TDSPropertyControlPageBase
    {
        /// <summary>
        /// Owning page; it supplies the values on reload and receives every edit.
        /// </summary>
        private AzureDeployPropertyPage _parent;
        /// <summary>
        /// Starts true so events raised while the designer sets up controls, before the first
        /// reload, never reach the parent.
        /// </summary>
        private bool _suppressChanges = true;
        public AzureDeployProperties(AzureDeployPropertyPage parent) : base(parent)
        {
            _parent = parent;
            InitializeComponent();
            // Must follow InitializeComponent because the mapped controls are created there; only
            // these three are registered, not the radio buttons.
            BuildControlPropertyMap();
        }
        private void BuildControlPropertyMap()
        {
            AddToControlPropertyMap(BuildWebDeployPackage, "BuildWebDeploy");
            AddToControlPropertyMap(PackageName, "WebDeployPackageName");
            AddToControlPropertyMap(AppendDateAndTimeToPackageName, "WebDeployAppendDateAndTimeToPackageName");
        }
        protected override string HelpKey
        {
            get { return "webdeploy-package"; }
        }
        internal void ReloadProperties()
        {
            // Raised first so the Checked and Text assignments below fire their handlers without
            // writing the same values straight back to the parent.
            _suppressChanges = true;
            ResetControlsInGlobalProperties();

            BuildWebDeployPackage.Checked = _parent.BuildWebDeployPackage;
            PackageName.Text = _parent.WebDeployPackageName;
            AppendDateAndTimeToPackageName.Checked = _parent.AppendDateTimeToPackageName;
            // Only the matching radio button is set; the four share one group box, so checking one
            // clears the others. An unlisted value leaves the current selection as it was.
            switch (_parent.WebDeployPackageCodeAndItemOptions)
            {
                case Utils.AzureCodeAndItemPackageGenerationOptions.CodeAndItems:
                    CodeAndItemsPackage.Checked = true;
                    break;
                case Utils.AzureCodeAndItemPackageGenerationOptions.CMCDPackages:
                    CMCDPackage.Checked = true;
                    break;
                case Utils.AzureCodeAndItemPackageGenerationOptions.CodeOnly:
                    CodeOnlyPackage.Checked = true;
                    break;
                case Utils.AzureCodeAndItemPackageGenerationOptions.ItemOnly:
                    ItemOnlyPackage.Checked = true;
                    break;
                default:
                    break;
            }

            // Lowered before the status update so later user edits are written back.
            _suppressChanges = false;
            HighliteControlsInGlobalProperties(ToolTips);
            // Called explicitly because assigning Checked its current value raises no
            // CheckedChanged, which would leave the enabled state stale.
            UpdateControlStatus();
        }

        private void BuildWebDeployPackage_CheckedChanged(object sender, EventArgs e)
        {
            if (!_suppressChanges)
            {
                _parent.BuildWebDeployPackage = BuildWebDeployPackage.Checked;
            }
            // Runs even while suppressed so the enabled state follows the checkbox during reloads
            // too.
            UpdateControlStatus();
        }
        private void UpdateControlStatus()
        {
            // All six options follow one checkbox: with the build unchecked, the name, the
            // date-append and all four package types are disabled.
            CodeAndItemsPackage.Enabled = BuildWebDeployPackage.Checked;
            CMCDPackage.Enabled = BuildWebDeployPackage.Checked;
            CodeOnlyPackage.Enabled = BuildWebDeployPackage.Checked;
            ItemOnlyPackage.Enabled = BuildWebDeployPackage.Checked;
            AppendDateAndTimeToPackageName.Enabled = BuildWebDeployPackage.Checked;
            PackageName.Enabled = BuildWebDeployPackage.Checked;
        }

        private void CodeAndItemsPackage_CheckedChanged(object sender, EventArgs e)
        {
            // Unchecking the previous button also fires its handler, but the Checked test ignores
            // it, so one option change writes once.
            if (!_suppressChanges && CodeAndItemsPackage.Checked)
            {
                _parent.WebDeployPackageCodeAndItemOptions = AzureCodeAndItemPackageGenerationOptions.CodeAndItems;
            }
        }

        private void CodeOnlyPackage_CheckedChanged(object sender, EventArgs e)
        {
            if (!_suppressChanges && CodeOnlyPackage.Checked)
            {
                _parent.WebDeployPackageCodeAndItemOptions = AzureCodeAndItemPackageGenerationOptions.CodeOnly;
            }
        }

        private void ItemOnlyPackage_CheckedChanged(object sender, EventArgs e)
        {
            if (!_suppressChanges && ItemOnlyPackage.Checked)
            {
                _parent.WebDeployPackageCodeAndItemOptions = AzureCodeAndItemPackageGenerationOptions.ItemOnly;
            }
        }

        private void CMCDPackage_CheckedChanged(object sender, EventArgs e)
        {
            if (!_suppressChanges && CMCDPackage.Checked)
            {
                _parent.WebDeployPackageCodeAndItemOptions = AzureCodeAndItemPackageGenerationOptions.CMCDPackages;
            }
        }

        private void PackageName_TextChanged(object sender, EventArgs e)
        {
            if (!_suppressChanges)
            {
                _parent.WebDeployPackageName = PackageName.Text;
            }
        }

        private void AppendDateAndTimeToPackageName_CheckedChanged(object sender, EventArgs e)
        {
            if (!_suppressChanges)
            {
                _parent.AppendDateTimeToPackageName = AppendDateAndTimeToPackageName.Checked;
            }
        }
    }
}
