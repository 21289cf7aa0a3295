/*
 * Backs the common replacements property page. BindProperties reads every Replacement item from
 * the MSBuild project's unconditioned item groups into a list and hands it to the
 * SitecoreReplacements control. ApplyChanges removes all those items and writes the control's
 * current list back as new items. Only groups with an empty Condition are read or cleared, so
 * items in conditioned groups are untouched. The control calls GetProjectRootFolder to resolve
 * paths and SetIsDirty to mark the page changed.
 */
using System;
using System.Collections.Generic;
using System.Runtime.InteropServices;
using System.ComponentModel;
using Microsoft.VisualStudio;
using Microsoft.VisualStudio.Shell.Interop;
using SollaRo.SitecoreProject.VSIP.PropertyPages.Controls;
using EnvDTE80;
using System.Windows.Forms;
using Microsoft.Build.BuildEngine;
using System.IO;

namespace SollaRo.SitecoreProject.VSIP.PropertyPages
{
    [ComVisible(true)]
    [Guid("022F283F-A862-4568-8AF2-56564C852B05")]
    public class SitecoreCommonReplacementPropertyPage : TDSPropertyPageBase, ISitecoreReplacementPropertyPage
    {
        private List<ReplacementItem> _replacementItems = new List<ReplacementItem>();

        public SitecoreCommonReplacementPropertyPage()
            : base()
        {
            _propertiesControl = new SitecoreReplacements(this);
            this.Name = "Common Replacements";
        }

        [DisplayName("CommonReplacementItems")]
        [Description("")]
        [Category("ReplacementItems")]
        public List<ReplacementItem> ReplacementItems
        {
            get
            {
                return this._replacementItems;
            }
        }

        protected override void BindProperties()
        {
            // The list is cleared first so that rebinding never duplicates entries.
            this._replacementItems.Clear();
            foreach (BuildItemGroup group in this.ProjectMgr.BuildProject.ItemGroups)
            {
                if (group.Condition == string.Empty)
                {
                    foreach (BuildItem item in group)
                    {
                        if (item.Name == "Replacement")
                        {
                            ReplacementItem newItem = new ReplacementItem();
                            newItem.Source = item.Include;
                            newItem.Target = item.GetMetadata("TargetPath");
                            // Missing or unparsable IsFolder metadata leaves the flag false.
                            bool.TryParse(item.GetMetadata("IsFolder"), out newItem.IsFolder);
                            this._replacementItems.Add(newItem);
                        }
                    }

                }

            }
            ((SitecoreReplacements)this._propertiesControl).LoadReplacementItems(this._replacementItems);
        }

        protected override int ApplyChanges()
        {
            // Items are collected first and removed afterwards, so the groups are not changed
            // while they are being enumerated.
            List<BuildItem> itemsToRemove = new List<BuildItem>();
            foreach (BuildItemGroup group in this.ProjectMgr.BuildProject.ItemGroups)
            {
                if (group.Condition == string.Empty)
                {
                    foreach (BuildItem item in group)
                    {
                        if (item.Name == "Replacement")
                        {
                            itemsToRemove.Add(item);
                        }
                    }
                }

            }
            foreach (BuildItem itemToRemove in itemsToRemove)
            {
                this.ProjectMgr.BuildProject.RemoveItem(itemToRemove);
            }

            // The page's list is replaced by the list the control returns, and that list becomes
            // the source of the new items.
            this._replacementItems = ((SitecoreReplacements)this._propertiesControl).GetReplacementItems();

            foreach (ReplacementItem item in this._replacementItems)
            {
                BuildItem newReplacement = this.ProjectMgr.BuildProject.AddNewItem("Replacement", item.Source, true);
                newReplacement.SetMetadata("TargetPath", item.Target);
                newReplacement.SetMetadata("IsFolder", item.IsFolder.ToString());
                // A source that begins with a dot, such as ".\Config\a.config", is also tagged
                // IsRelative=True; other sources get no IsRelative metadata.
                if (item.Source.StartsWith("."))
                {
                    newReplacement.SetMetadata("IsRelative", "True");
                }
            }

            // After the items are written back to the build project, the page is marked clean.
            this.IsDirty = false;
            return VSConstants.S_OK;
        }

        public string GetProjectRootFolder()
        {
            // If SourceWebPhysicalPath is set, it overrides the project folder. Only values
            // starting with .. are resolved against the project folder, so "..\Web" under
            // "C:\Src\Proj" becomes "C:\Src\Web" once Uri normalizes the path; other values are
            // returned as stored.
            string folder = this.ProjectMgr.GetProjectProperty("SourceWebPhysicalPath", true);
            if(string.IsNullOrEmpty(folder))
            {
                return this.ProjectMgr.ProjectFolder;
            }
            else
            {
                if(folder.StartsWith(".."))
                {
                    folder = Path.Combine(this.ProjectMgr.ProjectFolder, folder);
                    Uri normalized = new Uri(folder);
                    folder = normalized.LocalPath;
                }
                return folder;
            }
        }

        public void SetIsDirty()
        {
            this.IsDirty = true;
        }
    }
}
