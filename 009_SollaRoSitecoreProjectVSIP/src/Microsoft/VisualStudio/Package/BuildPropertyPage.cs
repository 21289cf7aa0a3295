/*
 * Exposes one build setting, the output path, as a per-configuration project property.
 * BindProperties reads it into the field, the setter marks the page dirty, and ApplyChanges writes
 * it back and clears the flag. Both need ProjectMgr: without it, binding reads nothing and
 * applying returns E_INVALIDARG.
 */
using System;
using System.Globalization;
using System.Runtime.InteropServices;
using System.Security.Permissions;
using System.Windows.Forms;

using Microsoft.VisualStudio;
using Microsoft.VisualStudio.Shell;
using Microsoft.VisualStudio.Shell.Interop;
using Microsoft.Win32;

namespace Microsoft.VisualStudio.Project
{
    [CLSCompliant(false)]
    [ComVisible(true), Guid("9B3DEA40-7F29-4a17-87A4-00EE08E8241E")]
    public class BuildPropertyPage : SettingsPage
    {
        #region fields
        private string outputPath;
        #endregion

        #region properties
        [SRCategoryAttribute("BuildCaption")]
        [LocDisplayName("OutputPath")]
        [SRDescriptionAttribute("OutputPathDescription")]
        public string OutputPath
        {
            get { return this.outputPath; }
            // Marking the page dirty tells the host there are unsaved edits; ApplyChanges resets
            // the flag after writing.
            set { this.outputPath = value; this.IsDirty = true; }
        }
        #endregion

        #region ctor
        public BuildPropertyPage()
        {
            this.Name = SR.GetString(SR.BuildCaption, CultureInfo.CurrentUICulture);
        }
        #endregion

        #region overridden methods
        public override string GetClassName()
        {
            return this.GetType().FullName;
        }

        protected override void BindProperties()
        {
            if (this.ProjectMgr == null)
            {
                return;
            }

            // The property key is the enum member's name as text, so renaming that member changes
            // which project property is read and written.
            this.outputPath = this.GetConfigProperty(BuildPropertyPageTag.OutputPath.ToString());
        }

        protected override int ApplyChanges()
        {
            if (this.ProjectMgr == null)
            {
                return Microsoft.VisualStudio.VSConstants.E_INVALIDARG;
            }

            this.SetConfigProperty(BuildPropertyPageTag.OutputPath.ToString(), this.outputPath);
            this.IsDirty = false;
            return VSConstants.S_OK;
        }
     
        #endregion
    }    
}
