/*
 * Edits the project's Replacement items. Each one maps a Source include to TargetPath and IsFolder
 * metadata, and lives inside item groups whose condition names one build configuration.
 * BindProperties reads those groups, keeps only the items that appear in every configuration by
 * ReplacementItem.Compare, and hands that list to the SitecoreReplacements control. ApplyChanges
 * takes the control's list back, deletes the matching XML elements from the configuration groups
 * and writes a fresh copy into each configuration's group. Each ReplacementItem holds its current
 * XML element in CurrentElement, which is how later saves and RemoveReplacement find and delete
 * it.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Globalization;
using System.Linq;
using Microsoft.VisualStudio;
using System.Runtime.InteropServices;
using Microsoft.Build.Construction;
using Microsoft.VisualStudio.Project;
using Microsoft.VisualStudio.Shell.Interop;
using SollaRo.SitecoreProject.VSIP.PropertyPages.Controls;
using System.ComponentModel.Design;
using Microsoft.VisualStudio.Shell;

namespace SollaRo.SitecoreProject.VSIP.PropertyPages
{
  [Guid("1B8B81C3-0655-4924-8085-EE9162DB40E5")]
  [ComVisible(true)]
  public class SitecoreConfigurationReplacementPropertyPage : TDSPropertyPageBase, ISitecoreReplacementPropertyPage
  {

    /// <summary>
    /// Rebuilt on every BindProperties call. The same instance is passed to the control and exposed
    /// through ReplacementItems, so the page and the control share it.
    /// </summary>
    private List<ReplacementItem> _replacementItems = new List<ReplacementItem>();

    public SitecoreConfigurationReplacementPropertyPage()
    {
      control = new Controls.SitecoreReplacements(this);
      Name = "File Replacement";
    }


    protected override void BindProperties()
    {
      var configs = GetProjectConfigurations();

      _replacementItems.Clear();

      if (configs.Length == 0)
      {
          return;
      }


      // Get the items for the first configuration
      List<ReplacementItem> intersectedItems = new List<ReplacementItem>();
      // The condition must match character for character, padding spaces included; a group written
      // as '$(Configuration)'=='Debug' without the spaces is ignored.
      string first_config_filter = string.Format(CultureInfo.InvariantCulture, " '$(Configuration)' == '{0}' ", configs[0].ConfigName);

      foreach (var item in ProjectMgr.BuildProject.Xml.ItemGroups)
      {
        if (item.Condition == first_config_filter)
        {
          intersectedItems.AddRange(GetReplacementItemsForConfig(item));
        }
      }
        
      // intersect with the rest of the configurations	
      bool first = true;
      foreach (var config in configs)
      {
        // The first configuration already seeded intersectedItems, so it is skipped here.
        if (first)
        {
          first = false;
          continue;
        }

        List<ReplacementItem> listForConfig = new List<ReplacementItem>();
        string item_config_filter = string.Format(CultureInfo.InvariantCulture, " '$(Configuration)' == '{0}' ", config.ConfigName);

        foreach (var item in ProjectMgr.BuildProject.Xml.ItemGroups)
        {
          if (item.Condition == item_config_filter)
          {
            listForConfig.AddRange(GetReplacementItemsForConfig(item));
          }

        }

        if (listForConfig != null)
        {
          // Intersect keeps the distinct items of the running list that also occur in this
          // configuration, so the surviving objects and their CurrentElement come from the first
          // configuration. Example: Debug holds A and B and Release holds B and C, so only B is
          // shown, pointing at Debug's element.
          intersectedItems = Enumerable.ToList(Enumerable.Intersect(intersectedItems, listForConfig, new ReplacementItem.Compare()));
        }

        // If no intersection then break as we never will get one...
        if (intersectedItems == null || !intersectedItems.Any())
        {
          break;
        }
      }

      if (intersectedItems != null)
      {
        _replacementItems.AddRange(intersectedItems);
      }

      ((SitecoreReplacements)control).LoadReplacementItems(_replacementItems);
    }


    /// <summary>
    /// Turns every Replacement item in one group into a ReplacementItem and ignores items of other
    /// types.
    /// </summary>
    private static List<ReplacementItem> GetReplacementItemsForConfig(ProjectItemGroupElement items)
    {
      var itemList = new List<ReplacementItem>();

      foreach (var item in items.Items)
      {
        if (item.ItemType == "Replacement")
        {
          var replacementItem = new ReplacementItem();
          replacementItem.Source = item.Include;
          replacementItem.Target = GetMetadataValue(item, "TargetPath");

          // If IsFolder metadata is missing, GetMetadataValue returns null; TryParse then writes
          // false, as it does for text it cannot parse.
          bool.TryParse(GetMetadataValue(item, "IsFolder"), out replacementItem.IsFolder);
          replacementItem.IsPerUser = false;

          // Keeping the element lets ApplyChanges, RemoveFromOtherConfigurations and
          // RemoveReplacement delete it from the project XML later.
          replacementItem.CurrentElement = item;

          itemList.Add(replacementItem);
        }
      }

      return itemList;
    }

    /// <summary>
    /// Returns the value of the first metadata child with exactly this name, or null when there is
    /// none.
    /// </summary>
    private static string GetMetadataValue(ProjectItemElement item, string metadataElementName)
    {
      var metadataElement = item.Metadata.Where(m => m.Name == metadataElementName)
          .FirstOrDefault();

      if (metadataElement != null)
      {
        return metadataElement.Value;
      }

      return null;

    }




    protected override int ApplyChanges()
    {

      ProjectItemGroupElement itemGroupElement = null;
      var replacementItems = ((SitecoreReplacements)control).GetReplacementItems().ToList();
      var addedElements = new List<KeyValuePair<ReplacementItem, ProjectItemElement>>();

      // each configuration this property page currently supports
      foreach (var config in GetProjectConfigurations())
      {

        // find the existing ItemGroupElement if it exists for this configuration
        string config_filter = string.Format(CultureInfo.InvariantCulture, " '$(Configuration)' == '{0}' ", config.ConfigName);
        // Only the first group matching this configuration receives the new items.
        // itemGroupElement is null here because it is reset at the end of every pass.
        foreach (var item in ProjectMgr.BuildProject.Xml.ItemGroups)
        {
          if (item.Condition == config_filter && itemGroupElement == null)
          {
            itemGroupElement = item;
            break;
          }
        }

        // remove existing items (the real project file doesn't know anything about the copy to output, etc)
        foreach (var replacementItem in replacementItems)
        {
          if (replacementItem.CurrentElement != null)
          {
            // The element is removed only while it is still attached. CurrentElement is cleared
            // afterwards, so the passes for later configurations skip this item.
            if (replacementItem.CurrentElement.Parent != null && replacementItem.CurrentElement.Parent.Children.Contains(replacementItem.CurrentElement))
            {
              // This must run before RemoveChild, because it needs the element's Parent to rebuild
              // the item for comparison. It deletes equal copies in the configuration groups and
              // keeps this configuration's group even if that group empties.
              RemoveFromOtherConfigurations(replacementItem.CurrentElement, itemGroupElement);
              ProjectElementContainer itemGroup = replacementItem.CurrentElement.Parent;
              itemGroup.RemoveChild(replacementItem.CurrentElement);

              // If the removal of this replacement item just removed the last child within this ItemGroupElement then we need to remove the group; otherwise the build fails.
              if ((itemGroup != itemGroupElement) && itemGroup.Count == 0)
              {
                itemGroup.Parent.RemoveChild(itemGroup);
              }

              replacementItem.CurrentElement = null;
            }
          }
        }


        if (itemGroupElement == null || (itemGroupElement.Count == 0 && itemGroupElement.Condition == ""))
        {
          // No ItemGroupElement defining the web project or we reused the one with the defaults - either way, clear it out
          itemGroupElement = ProjectMgr.BuildProject.Xml.AddItemGroup();
          itemGroupElement.Condition = config_filter;
        }

        // Add the replacment items to the file
        foreach (var replacementItem in replacementItems)
        {
          // Every configuration gets its own element. For example, 2 items across Debug and
          // Release write 4 elements.
          var replacementNode = ProjectMgr.BuildProject.Xml.CreateItemElement("Replacement", replacementItem.Source);
          itemGroupElement.AppendChild(replacementNode);
          addedElements.Add(new KeyValuePair<ReplacementItem, ProjectItemElement>(replacementItem, replacementNode));
          replacementNode.AddMetadata("TargetPath", replacementItem.Target);
          replacementNode.AddMetadata("IsFolder", replacementItem.IsFolder.ToString());
          if (replacementItem.Source.StartsWith("."))
            replacementNode.AddMetadata("IsRelative", "True");
        }


        // Reset the item group for the next configuration
        itemGroupElement = null;
      }

      // CurrentElement is reassigned only after all configurations are written; setting it inside
      // the loop would let the next configuration's removal pass delete the element just added.
      // The pairs are replayed in order, so each item ends up pointing at its element in the last
      // configuration.
      foreach (var pair in addedElements)
      {
        pair.Key.CurrentElement = pair.Value;
      }

      // the replacements directory may now be malformed
      CleanBuildFolders();

      ProjectMgr.SetProjectFileDirty(true);
      this.IsDirty = false;

      return VSConstants.S_OK;
    }


    private void RemoveFromOtherConfigurations(ProjectItemElement element, ProjectItemGroupElement keepGroup)
    {
      // element's parent must be an item group that still contains it; otherwise the cast or First
      // throws.
      var original = GetReplacementItemsForConfig((ProjectItemGroupElement)element.Parent).First(i => i.CurrentElement == element);
      var comparer = new ReplacementItem.Compare();
      foreach (var config in GetProjectConfigurations())
      {
        string config_filter = string.Format(CultureInfo.InvariantCulture, " '$(Configuration)' == '{0}' ", config.ConfigName);
        // ToList takes a snapshot because emptied groups are removed from the project during the
        // loop.
        foreach (var group in ProjectMgr.BuildProject.Xml.ItemGroups.Where(g => g.Condition == config_filter).ToList())
        {
          // Matches by ReplacementItem.Compare and excludes only element itself, so equal
          // duplicates in element's own group are removed too.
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

    /// <summary>
    /// Recursively deletes the active configuration's output folder, whose path joins the project
    /// base URI with its output path. Any exception is swallowed and leaves the folder as it was.
    /// It does nothing unless ProjectMgr is a SitecoreProjectNode.
    /// </summary>
    protected virtual void CleanBuildFolders()
    {
      var sitecoreProject = ProjectMgr as SitecoreProjectNode;
      if (sitecoreProject != null)
      {
        try
        {
          var path = sitecoreProject.BaseURI.AbsoluteUrl + sitecoreProject.GetOutputPath(sitecoreProject.ActiveConfigurationName);
          if (System.IO.Directory.Exists(path))
          {
            System.IO.Directory.Delete(path, true);
          }
        }
        catch (Exception)
        {
          // fail silently...
        }
      }
    }






    #region ISitecoreReplacementPropertyPage Members

    /// <summary>
    /// Resolves SourceWebPhysicalPath to a folder. A value starting with ".." is joined to the
    /// project folder and normalized through Uri, so project folder C:\p\Proj\ with ..\Web gives
    /// C:\p\Web. Any other non-empty value is returned unchanged.
    /// </summary>
    public string GetProjectRootFolder()
    {
      var path = ProjectMgr.GetProjectProperty("SourceWebPhysicalPath", true);

      if (string.IsNullOrEmpty(path))
      {
        // Default to the project folder itself (not web folder)
        return ProjectMgr.ProjectFolder;
      }
      else
      {

        if (path.StartsWith(".."))
        {
          path = System.IO.Path.Combine(ProjectMgr.ProjectFolder, path);

          Uri uri = new Uri(path);
          path = uri.LocalPath;
        }

        return path;
      }

    }



    public void SetIsDirty()
    {
      IsDirty = true;
    }
    #endregion



    [
      Description(""),
      DisplayName("ConfigSpecificReplacementItems"),
      Category("ReplacementItems")
    ]
    public List<ReplacementItem> ReplacementItems
    {
      get { return _replacementItems; }
    }


    /// <summary>
    /// Removes the item from the page list and at once from the project XML, along with equal
    /// copies in every configuration group. Because keepGroup is null, any other group left empty
    /// is removed, while the element's own group stays even if it ends up empty.
    /// </summary>
    public void RemoveReplacement(ReplacementItem replacementItem)
    {
      if (this._replacementItems.Contains(replacementItem))
      {
        _replacementItems.Remove(replacementItem);
      }

      if (replacementItem.CurrentElement != null)
      {
        RemoveFromOtherConfigurations(replacementItem.CurrentElement, null);
        replacementItem.CurrentElement.Parent.RemoveChild(replacementItem.CurrentElement);
      }
    }



    protected override bool EditingPerUserFile
    {
      get { return false; }
    }
  }
}
