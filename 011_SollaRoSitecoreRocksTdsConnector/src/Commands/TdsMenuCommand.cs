/*
 * Adds a content-tree context-menu entry for a single selected item, enabled only when
 * TdsCommandSender reports readiness for that item's server and database. CanExecute runs the
 * check, picks the icon and caches the item's project list in _projects. GetSubmenuCommands builds
 * the child commands from that cache, so it depends on CanExecute having run first. Execute does
 * nothing itself.
 */
using System.Collections.Generic;
using System.Linq;
using System.Windows.Controls;
using Sitecore.Rocks.Commands;
using Sitecore.Rocks.ContentTrees;
using Sitecore.Rocks.ContentTrees.Items;
using Sitecore.Rocks.Controls;
using Sitecore.Rocks.Data;

namespace SollaRo.SitecoreRocks.TdsConnector.Commands
{
  [Command]
  public class TdsMenuCommand : CommandBase
  {
    /// <summary>
    /// Set by CanExecute only when the readiness check passes; GetSubmenuCommands builds nothing
    /// while it is null.
    /// </summary>
    private IEnumerable<ProjectItemInfo> _projects;
    public TdsMenuCommand()
    {
      Text = "Team Developer for Sitecore";
      Group = "TDS";
      SortingValue = 5500;
    }

    public override bool CanExecute(object parameter)
    {
      if (parameter is ContentTreeContext )
      {
        var contentTree = ((ContentTreeContext) parameter).ContentTree;
        if (contentTree.SelectedItems.Count == 1 &&
            contentTree.SelectedItems.First() is ItemTreeViewItem)
        {
          var currentTreeItem = (ItemTreeViewItem) contentTree.SelectedItems.First();

          var tdsReady = TdsCommandSender.IsTdsReady(currentTreeItem.Site.Server,
              currentTreeItem.Item.ItemUri.DatabaseName.Name);

          // The plain icon is set first, so the tick icon replaces it only when some project
          // contains the item.
          Icon = new Icon(Constants.AssemblyName, "Resources/16x16/logo.png");

          if (tdsReady)
          {
            _projects = TdsCommandSender.GetTdsProjects(currentTreeItem.Site.Server,
            currentTreeItem.Item.ItemUri.DatabaseName.Name,
            currentTreeItem.Item.ItemId.ToGuid());

            if (_projects.Any(x => x.ContainsItem))
              Icon = new Icon(Constants.AssemblyName, "Resources/16x16/logotick.png");
          }
          return tdsReady;
        }
      }

      return false;
    }
    public override void Execute(object parameter)
    {
      /*
       * Nothing functionality happens when clicking the entry level menu, it 
       *  simply exposes the child menus...
       */
    }

    public override IEnumerable<ICommand> GetSubmenuCommands(object parameter)
    {
      var result = new List<ICommand>();
      if (parameter is ContentTreeContext)
      {
        var contentTree = ((ContentTreeContext)parameter).ContentTree;
        if (contentTree.SelectedItems.Count == 1 &&
            contentTree.SelectedItems.First() is ItemTreeViewItem &&
            _projects != null)
        {
          // Sync commands get only the projects containing the item, while GetItemMenuCommand gets
          // all of them. For example, with three projects and one containing the item, both sync
          // commands receive that one project. With none containing it, only the get command is
          // added.
          var containingProjects = _projects.Where(x => x.ContainsItem);
          if (containingProjects.Any())
          {
            result.Add(new SyncItemMenuCommand(containingProjects));
            result.Add(new SyncItemWithChildrenMenuCommand(containingProjects));
          }
          result.Add(new GetItemMenuCommand(_projects));
        }
      }
      // The list is empty unless exactly one item node is selected and CanExecute has cached
      // projects.
      return result;
    }
  }
}
