/*
 * Property page for the "Replacement" build items, which are kept in item groups whose Condition
 * names one build configuration. BindProperties reads the items of every selected configuration,
 * keeps only those common to all of them in _replacementItems, and loads them into the
 * SitecoreReplacements control. ApplyChanges deletes those stored items from each selected
 * configuration's groups and writes the control's current list back into each configuration. It
 * then makes the stored list equal to what it applied, so the next apply deletes exactly those
 * items.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Globalization;
using System.IO;
using System.Linq;
using System.Runtime.InteropServices;
using System.Windows.Forms;
using SollaRo.SitecoreProject.VSIP.PropertyPages.Controls;
using SollaRo.SitecoreProject.VSIP.Utils;
using Microsoft.Build.BuildEngine;
using Microsoft.VisualStudio;
using Microsoft.VisualStudio.Package;
using Microsoft.VisualStudio.Shell.Interop;

namespace SollaRo.SitecoreProject.VSIP.PropertyPages
{
    [ComVisible(true)]
    [Guid("1B8B81C3-0655-4924-8085-EE9162DB40E5")]
    public class SitecoreConfigurationReplacementPropertyPage : TDSPropertyPageBase, ISitecoreReplacementPropertyPage
    {
        /// <summary>
        /// Items shared by all selected configurations, as last bound or applied; ApplyChanges uses
        /// this list to decide which existing project items to delete before rewriting.
        /// </summary>
        private readonly List<ReplacementItem> _replacementItems = new List<ReplacementItem>();

        /// <summary>
        /// Initializes a new instance of the <see cref="SitecoreConfigurationReplacementPropertyPage"/> class.
        /// </summary>
        public SitecoreConfigurationReplacementPropertyPage()
        {
			// The control is given this page, so it can reach members such as SetIsDirty and
			// GetProjectRootFolder.
			this._propertiesControl = new SitecoreReplacements(this);
			Name = "File Replacement";
			
		}

        /// <summary>
        /// Loads project properties into the property window.
        /// </summary>
        protected override void BindProperties()
        {
            var configurations = GetProjectConfigurations();
            // Cleared first so stale items never survive; on the early return below the control is
            // not reloaded.
            _replacementItems.Clear();

            if (configurations.Length == 0)
            {
                return;
            }

            List<ReplacementItem> commonReplacementItems = null;

            // Must match a group's Condition text exactly, spaces included; for "Debug" this is "
            // '$(Configuration)' == 'Debug' ". A group written with other spacing is not found.
            var configstring = string.Format(CultureInfo.InvariantCulture,
                                        " '$(Configuration)' == '{0}' ",
                                        configurations[0].ConfigName);

            // Only the first matching group is read; if none matches, commonReplacementItems stays
            // null and nothing is loaded.
            foreach (BuildItemGroup tempItemGroup in ProjectMgr.BuildProject.ItemGroups)
            {
                if (tempItemGroup.Condition == configstring)
                {
                    commonReplacementItems = GetReplacementItemsForConfig(tempItemGroup);
                    break;
                }
            }

            var isFirst = true;
            foreach (var tempProjectConfig in configurations)
            {
                // The first configuration already seeded the common list, so it is skipped here.
                if (isFirst)
                {
                    isFirst = false;
                    continue;
                }

                List<ReplacementItem> configReplacementItems = null;

                configstring = string.Format(CultureInfo.InvariantCulture,
                                             " '$(Configuration)' == '{0}' ",
                                             tempProjectConfig.ConfigName);

                foreach (BuildItemGroup tempItemGroup in ProjectMgr.BuildProject.ItemGroups)
                {
                    if (tempItemGroup.Condition == configstring)
                    {
                        configReplacementItems = GetReplacementItemsForConfig(tempItemGroup);
                        break;
                    }
                }

                // A configuration with no matching group counts as empty. Example: Debug has A and
                // B, Release has only B, so the common list becomes B.
                if (commonReplacementItems != null)
                {
                    commonReplacementItems =
                        commonReplacementItems.Intersect(configReplacementItems ?? new List<ReplacementItem>(), new ReplacementItem.Compare()).ToList();
                }

                // Once the common list is null or empty no later intersection can add items, so
                // the loop stops early.
                if (commonReplacementItems == null || !commonReplacementItems.Any())
                {
                    break;
                }
            }

            if (commonReplacementItems != null)
            {
                _replacementItems.AddRange(commonReplacementItems);
            }

            ((SitecoreReplacements)_propertiesControl).LoadReplacementItems(_replacementItems);
        }


        /// <summary>
        /// Builds one ReplacementItem per "Replacement" build item in the group: Include becomes
        /// Source, TargetPath metadata becomes Target, and IsPerUser records whether the item was
        /// imported.
        /// </summary>
        private static List<ReplacementItem> GetReplacementItemsForConfig(BuildItemGroup itemGroup)
        {
            var configReplacementItems = new List<ReplacementItem>();

            foreach (BuildItem tempItem in itemGroup)
            {
                if (tempItem.Name == "Replacement")
                {
                    var tempReplacementItem = new ReplacementItem();
                    tempReplacementItem.Source = tempItem.Include;
                    tempReplacementItem.Target = tempItem.GetMetadata("TargetPath");
                    // Metadata that is missing or not "true"/"false" leaves IsFolder false.
                    Boolean.TryParse(tempItem.GetMetadata("IsFolder"), out tempReplacementItem.IsFolder);
                    tempReplacementItem.IsPerUser = tempItem.IsImported;
                    configReplacementItems.Add(tempReplacementItem);
                }
            }

            return configReplacementItems;
        }

        /// <summary>
        /// Applies changes to the configuration
        /// </summary>
        /// <issues>Does not support the use case when user selects multiple configurations and then changes an attribute</issues>
        protected override int ApplyChanges()
        {
            // First non-imported group matching the current configuration; it is reset at the end
            // of each configuration so each one finds its own group.
            BuildItemGroup configItemGroup = null;

            foreach (var tempProjectConfig in GetProjectConfigurations())
            {
                var configstring = string.Format(CultureInfo.InvariantCulture,
                                                 " '$(Configuration)' == '{0}' ",
                                                 tempProjectConfig.ConfigName);
                // Matches are collected here and removed only after the groups have been
                // enumerated, so no group changes while it is being walked.
                var itemsToRemove = new List<BuildItem>();

                foreach (BuildItemGroup itemGroup in ProjectMgr.BuildProject.ItemGroups)
                {
                    if (itemGroup.Condition == configstring)
                    {
                        if (configItemGroup == null && !itemGroup.IsImported)
                        {
                            configItemGroup = itemGroup;
                        }

                        foreach (BuildItem tempItem in itemGroup)
                        {
                            if (tempItem.Name == "Replacement")
                            {
                                var tempReplacementItem = new ReplacementItem();
                                tempReplacementItem.Source = tempItem.Include;
                                tempReplacementItem.Target = tempItem.GetMetadata("TargetPath");
								Boolean.TryParse(tempItem.GetMetadata("IsFolder"), out tempReplacementItem.IsFolder);
                                tempReplacementItem.IsPerUser = tempItem.IsImported;
                                // Only items equal (by ReplacementItem.Compare) to ones the page
                                // loaded are deleted, so items found in only some selected
                                // configurations stay.
                                if (_replacementItems.Contains(tempReplacementItem, new ReplacementItem.Compare()))
                                {
                                    itemsToRemove.Add(tempItem);
                                }
                            }
                        }
                    }
                }

                var importedItemIncludeValues = new List<String>();
				foreach (var tempItem in itemsToRemove)
				{
					// Imported items cannot be removed from this project file, so their sources
					// are remembered instead and are not added a second time below.
					if (!tempItem.IsImported)
					{
						ProjectMgr.BuildProject.RemoveItem(tempItem);
					}
					else
					{
						importedItemIncludeValues.Add(tempItem.Include);
					}
				}

				
                // With no writable group for this configuration, a new group is created and given
                // the configuration's condition.
                if (configItemGroup == null || (configItemGroup.Count == 0 && configItemGroup.Condition == ""))
                {
                    configItemGroup = ProjectMgr.BuildProject.AddNewItemGroup();
                    configItemGroup.Condition = configstring;
                }

                // Every item in the control is written to every selected configuration. The
                // include is treated as a literal, so wildcard characters in the path are escaped
                // rather than expanded.
                foreach (var tempReplacementItem in ((SitecoreReplacements)_propertiesControl).GetReplacementItems())
                {
                    if (!importedItemIncludeValues.Contains(tempReplacementItem.Source))
                    {
                        var tempItem = configItemGroup.AddNewItem("Replacement", tempReplacementItem.Source, true);
                        tempItem.SetMetadata("TargetPath", tempReplacementItem.Target);
                        tempItem.SetMetadata("IsFolder", tempReplacementItem.IsFolder.ToString());
						// Sources such as "..\Config\Web.config" are flagged with IsRelative
						// metadata.
						if (tempReplacementItem.Source.StartsWith("."))
						{
							tempItem.SetMetadata("IsRelative", "True");
						}
                    }
                }


                configItemGroup = null;
            }

            // The applied list becomes the new baseline that the next ApplyChanges deletes before
            // rewriting.
            var appliedReplacementItems = ((SitecoreReplacements)_propertiesControl).GetReplacementItems().ToList();
            _replacementItems.Clear();
            _replacementItems.AddRange(appliedReplacementItems);

            // Marks the project file as needing a save and the page as clean.
            ProjectMgr.SetProjectFileDirty(true);
            IsDirty = false;


            return VSConstants.S_OK;
        }


        /// <summary>
        /// Returns the SourceWebPhysicalPath property, or the project folder when it is empty.
        /// Example: project folder C:\Sln\Tds\ and value ..\Web combine to C:\Sln\Tds\..\Web, which
        /// Uri.LocalPath turns into C:\Sln\Web. A relative value that does not start with ".." is
        /// returned unchanged.
        /// </summary>
        public string GetProjectRootFolder()
        {

            var projectRootFolder = ProjectMgr.GetProjectProperty("SourceWebPhysicalPath", true);

            if (String.IsNullOrEmpty(projectRootFolder))
            {
                return ProjectMgr.ProjectFolder;
            }

            if (projectRootFolder.StartsWith(".."))
            {
                projectRootFolder = Path.Combine(ProjectMgr.ProjectFolder, projectRootFolder);
                var uri = new Uri(projectRootFolder);
                projectRootFolder = uri.LocalPath;
            }

            return projectRootFolder;
        }

        public void SetIsDirty()
        {
            IsDirty = true;
        }

        [DisplayName("ConfigSpecificReplacementItems")]
        [Description("")]
        [Category("ReplacementItems")]
        public List<ReplacementItem> ReplacementItems
        {
            get
            {
               return _replacementItems;
            }
        }

    }
}
