/*
 * Edits the project's `Replacement` items on a property page and writes them back into every build
 * configuration. `BindProperties` reads the `Replacement` items from each configuration's
 * condition-matched item groups and keeps only those common to all configurations. It hands them
 * to the `SitecoreReplacements` control. `ApplyChanges` takes the control's list and removes the
 * old elements plus their equal copies in other configurations. It then writes one fresh element
 * per item into each configuration's group, deletes the active build output folder and marks the
 * project file dirty. Each `ReplacementItem` is tied to its project XML element through
 * `CurrentElement`.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Globalization;
using System.IO;
using System.Linq;
using System.Windows.Forms;
using SollaRo.SitecoreProject.Tasks;
using Microsoft.Build.Construction;
using Microsoft.VisualStudio;
using Microsoft.VisualStudio.Project;
using Microsoft.VisualStudio.Shell;
using SollaRo.SitecoreProject.VSIP.PropertyPages.Controls;

namespace SollaRo.SitecoreProject.VSIP.PropertyPages
{
	[System.Runtime.InteropServices.ComVisible(true)]
	[System.Runtime.InteropServices.Guid("1B8B81C3-0655-4924-8085-EE9162DB40E5")]
	public class SitecoreConfigurationReplacementPropertyPage: TDSPropertyPageBase, ISitecoreReplacementPropertyPage
	{

		#region Member Variables

		/// <summary>
		/// Creates the `SitecoreReplacements` control with this page as its owner, so the control
		/// can call back into the page.
		/// </summary>
		public SitecoreConfigurationReplacementPropertyPage()
			: base()
		{
			this.pageControl = new SitecoreReplacements(this);
			this.Name = "File Replacement";
		}

		/// <summary>
		/// Holds the items common to every configuration, filled by `BindProperties` and shrunk by
		/// `RemoveReplacement`.
		/// </summary>
		private List<ReplacementItem> _replacementItems = new List<ReplacementItem>();
		#endregion

		#region PropertyPageBase Functions
		protected override void BindProperties()
		{
			var clist = GetProjectConfigurations();
			_replacementItems.Clear();

			// With no configurations the method returns before the control is loaded, so the
			// control keeps whatever it showed before.
			if (clist.Length == 0)
				return;

			var items = new List<ReplacementItem>();

			// Get the items for the first config
			var configuration = string.Format(CultureInfo.InvariantCulture, " '$(Configuration)' == '{0}' ", clist[0].ConfigName);

			// Groups are matched by exact string equality on the condition, spaces included, so a
			// group whose condition is written any other way is not read.
			foreach (ProjectItemGroupElement group in ProjectMgr.BuildProject.Xml.ItemGroups)
			{
				if (group.Condition == configuration)
				{
					items.AddRange(GetReplacementItemsForConfig(group));
				}
			}

			// Iterate over the rest, discarding items that don't exist in all configs.
			bool firstConfig = true;
			foreach (ProjectConfig config in clist)
			{
				if (firstConfig)
				{
					firstConfig = false;
					continue;
				}
				List<ReplacementItem> thisConfigItems = new List<ReplacementItem>();

				configuration = string.Format(CultureInfo.InvariantCulture, " '$(Configuration)' == '{0}' ", config.ConfigName);
				foreach (ProjectItemGroupElement group in ProjectMgr.BuildProject.Xml.ItemGroups)
				{
					if (group.Condition == configuration)
					{
						thisConfigItems.AddRange(GetReplacementItemsForConfig(group));
					}
				}

				if (thisConfigItems != null)
				{
					// `Intersect` keeps elements from the first sequence, so surviving items still
					// point at the first configuration's elements. For example, Debug {A, B} and
					// Release {B, C} leave {B}.
					items = items.Intersect(thisConfigItems, new ReplacementItem.Compare()).ToList();
				}
				if ((items == null) || (!items.Any()))
				{
					// Nothing left to do
					break;
				}
			}

			// By this point, `items` only has items that are common to every config.
			if (items != null)
			{
				_replacementItems.AddRange(items);
			}

			((SitecoreReplacements)this.pageControl).LoadReplacementItems(this._replacementItems);
		}

		private static List<ReplacementItem> GetReplacementItemsForConfig(ProjectItemGroupElement items)
		{
			var replacements = new List<ReplacementItem>();

			foreach (ProjectItemElement item in items.Items)
			{
				if (item.ItemType == "Replacement")
				{
					var rItem = new ReplacementItem();
					rItem.Source = item.Include;
					rItem.Target = GetMetadataValue(item, "TargetPath");
					// A missing or unparseable `IsFolder` value makes `TryParse` leave `IsFolder`
					// false.
					bool.TryParse(GetMetadataValue(item, "IsFolder"), out rItem.IsFolder);
					// Always false
					rItem.IsPerUser = false;
					// Ties the item to its XML element so `ApplyChanges` and `RemoveReplacement`
					// can later remove that exact element.
					rItem.CurrentElement = item;
					replacements.Add(rItem);
				}
			}

			return replacements;
		}

		/// <summary>
		/// Helper function to get the value of a ProjectItemElement's metadata element.
		/// </summary>
		private static string GetMetadataValue(ProjectItemElement item, string metadataElementName)
		{
			// Only the first metadata element with the name counts; if there is none, the result
			// is null.
			var matchingElement = item.Metadata.Where(m => m.Name == metadataElementName).FirstOrDefault();

			return (matchingElement != null) ? matchingElement.Value : null;
		}

		protected override int ApplyChanges()
		{
			ProjectItemGroupElement elementGroup = null;
			var rItems = ((SitecoreReplacements)this.pageControl).GetReplacementItems().ToList();
			var newElements = new List<KeyValuePair<ReplacementItem, ProjectItemElement>>();

			foreach (ProjectConfig config in this.GetProjectConfigurations())
			{
				var configuration = string.Format(CultureInfo.InvariantCulture, " '$(Configuration)' == '{0}' ", config.ConfigName);

				foreach (ProjectItemGroupElement group in ProjectMgr.BuildProject.Xml.ItemGroups)
				{
					// Takes only the first group whose condition matches this configuration as the
					// target for new elements.
					if (group.Condition == configuration && (elementGroup == null))
					{
						//Use the first group as the starting point
						elementGroup = group;
						break;
					}
				}

				//Remove all the previous replacement elements
				foreach (var item in rItems)
				{
					// RemoveChild will throw an exception if the object doesn't exist -- check 
					// to see if we need to remove it.
					if (item.CurrentElement != null && item.CurrentElement.Parent != null && item.CurrentElement.Parent.Children.Contains(item.CurrentElement))
					{
						// Equal copies are removed first because `RemoveFromOtherConfigurations`
						// reads `element.Parent`, which no longer holds the element once it is
						// removed.
						RemoveFromOtherConfigurations(item.CurrentElement, elementGroup);
						var parent = item.CurrentElement.Parent;
						parent.RemoveChild(item.CurrentElement);

						// If all the children are gone, then remove the itemGroupElement
						if (parent != elementGroup && parent.Count == 0)
						{
							// An emptied group is dropped unless it is the group about to receive
							// this configuration's new elements.
							parent.Parent.RemoveChild(parent);
						}
						// Clearing the link makes later configuration passes skip this item, so
						// old elements are removed only once.
						item.CurrentElement = null;
					}
				}

				// Add back the ones that are still in the list
				if (elementGroup == null || (elementGroup.Count == 0 && elementGroup.Condition == ""))
				{
					// A configuration with no matching group gets a new group carrying its
					// condition.
					elementGroup = ProjectMgr.BuildProject.Xml.AddItemGroup();
					elementGroup.Condition = configuration;
				}

				foreach (var item in rItems)
				{
					var newReplacementItem = ProjectMgr.BuildProject.Xml.CreateItemElement("Replacement", item.Source);
					elementGroup.AppendChild(newReplacementItem);
					newElements.Add(new KeyValuePair<ReplacementItem, ProjectItemElement>(item, newReplacementItem));
					newReplacementItem.AddMetadata("TargetPath", item.Target);
					newReplacementItem.AddMetadata("IsFolder", item.IsFolder.ToString());
					if (item.Source.StartsWith("."))
					{
						newReplacementItem.AddMetadata("IsRelative", "True");

					}
				}
				// Reset so the next configuration looks up its own group.
				elementGroup = null;
			}

			foreach (var pair in newElements)
			{
				// Links are set only after all passes; set inside the loop, the next pass would
				// delete the elements just written. With Debug and Release, each item ends up
				// linked to its Release element.
				pair.Key.CurrentElement = pair.Value;
			}

			// call the function to remove the build folders
			this.CleanBuildFolders();

			// The project file is left dirty for saving, while the page itself becomes clean.
			ProjectMgr.SetProjectFileDirty(true);
			this.IsDirty = false;
			return VSConstants.S_OK;

		}

		// Removes the element's equals from the groups of each configuration of the page, the element itself excepted
		private void RemoveFromOtherConfigurations(ProjectItemElement element, ProjectItemGroupElement keepGroup)
		{
			// Rebuilds the item for this element from its parent group so it can be compared with
			// the others; the parent must be an item group.
			var original = GetReplacementItemsForConfig((ProjectItemGroupElement)element.Parent).First(i => i.CurrentElement == element);
			var comparer = new ReplacementItem.Compare();
			foreach (ProjectConfig config in this.GetProjectConfigurations())
			{
				var configuration = string.Format(CultureInfo.InvariantCulture, " '$(Configuration)' == '{0}' ", config.ConfigName);
				// `ToList` snapshots the groups because emptied groups are removed while looping.
				foreach (ProjectItemGroupElement group in ProjectMgr.BuildProject.Xml.ItemGroups.Where(g => g.Condition == configuration).ToList())
				{
					// The items are read into a list first, so removing children from the group
					// during this loop does not disturb the enumeration.
					foreach (var other in GetReplacementItemsForConfig(group).Where(i => i.CurrentElement != element && comparer.Equals(i, original)))
					{
						group.RemoveChild(other.CurrentElement);
						if (group != keepGroup && group.Count == 0)
						{
							group.Parent.RemoveChild(group);
						}
					}
				}
			}
		}

		// Deletes the build output folders to ensure that no artifacts are left 
		protected virtual void CleanBuildFolders()
		{
			var scProjNode = ProjectMgr as SitecoreProjectNode;

			if (scProjNode != null)
			{
				// Any failure while deleting is ignored, so applying changes still finishes.
				try
				{
					// The output path for the active configuration is appended to the project's
					// base URI.
					var buildFolder = scProjNode.BaseURI.AbsoluteUrl + scProjNode.GetOutputPath(scProjNode.ActiveConfigurationName);
					if (Directory.Exists(buildFolder))
						Directory.Delete(buildFolder, true);
				}
				catch (Exception)
				{
					//eat the exception
				}
			}
		}
		#endregion

		#region ISitecoreReplacementPropertyPage Members

		public string GetProjectRootFolder()
		{
			// Blank values fall back to the project folder; values starting with `..` are resolved
			// against it; anything else is returned unchanged.
			string rootFolder = this.ProjectMgr.GetProjectProperty("SourceWebPhysicalPath", true);
			if (string.IsNullOrEmpty(rootFolder))
			{
				return this.ProjectMgr.ProjectFolder;
			}
			else if (rootFolder.StartsWith(".."))
			{
				// Using a directory that's relative to the *project* directory
				rootFolder = Path.Combine(this.ProjectMgr.ProjectFolder, rootFolder);

				// `Uri.LocalPath` collapses the `..` segments, e.g. `C:\Proj\Site\..\Web` becomes
				// `C:\Proj\Web`.
				var uri = new Uri(rootFolder);
				rootFolder = uri.LocalPath;
				return rootFolder;
			}
			else
			{
				return rootFolder;
			}
		}

		public void SetIsDirty()
		{
			this.IsDirty = true;
		}
		#endregion

		[DisplayName("ConfigSpecificReplacementItems")]
		[Category("ReplacementItems")]
		[Description("")]
		public List<ReplacementItem> ReplacementItems
		{
			// Returns the live list, not a copy.
			get { return _replacementItems; }
		}

		public void RemoveReplacement(ReplacementItem replacementItem)
		{
			if (_replacementItems.Contains(replacementItem))
				_replacementItems.Remove(replacementItem);

			if (replacementItem.CurrentElement != null)
			{
				// Passing a null keep group lets every emptied group in the other configurations
				// be removed.
				RemoveFromOtherConfigurations(replacementItem.CurrentElement, null);
				replacementItem.CurrentElement.Parent.RemoveChild(replacementItem.CurrentElement);
			}

		}

		/// <summary>
		/// Edits go to the shared project file, which matches `IsPerUser` being false on every item
		/// read.
		/// </summary>
		protected override bool EditingPerUserFile
		{
			get { return false; }
		}
	}
}
