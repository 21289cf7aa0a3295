// Test-only stand-in for the VS package's receivers of Sitecore Rocks calls (one project bound to http://cm.local, master): records each call it gets.
using System;
using System.Collections.Generic;

namespace SollaRo.SitecoreProject.VSIP.Utils
{
    public class TdsCommandReceiver
    {
        public static readonly Guid ProjectId = new Guid("5b0c6a8e-2f7d-4c1e-9a3b-7d2e4f6a8c10");
        public const string ProjectName = "TDS.Master";
        public const string ProjectUrl = "http://cm.local";
        public const string ProjectDatabase = "master";

        public static readonly List<Guid> ProjectItems = new List<Guid>();
        public static readonly List<string> Calls = new List<string>();

        internal static void Record(string call)
        {
            Calls.Add(call);
            Console.WriteLine("VS package received " + call);
        }

        public static IEnumerable<object> GetTdsProjects(string url, string database, Guid itemId)
        {
            Record($"GetTdsProjects({url}, {database}, {itemId})");

            var projectItems = new List<ProjectItemInfo>();
            if (string.Equals(ProjectDatabase, database, StringComparison.InvariantCultureIgnoreCase) &&
                (ProjectUrl.StartsWith(url, StringComparison.InvariantCultureIgnoreCase) || ProjectUrl.StartsWith("http://" + url, StringComparison.InvariantCultureIgnoreCase)))
            {
                projectItems.Add(new ProjectItemInfo { ItemId = itemId, ContainsItem = ProjectItems.Contains(itemId), ProjectName = ProjectName, ProjectId = ProjectId });
            }

            return projectItems;
        }

        public static void FindInProject(Guid projectId, Guid itemId)
        {
            Record($"FindInProject({projectId}, {itemId})");
        }

        public static void SyncItem(Guid projectId, Guid itemId, bool withChildren)
        {
            Record($"SyncItem({projectId}, {itemId}, {withChildren})");
        }

        public static void GetNewItems(Guid projectId, Guid itemId, string startPath)
        {
            Record($"GetNewItems({projectId}, {itemId}, {startPath})");
            if (projectId == ProjectId)
            {
                ProjectItems.Add(itemId);
            }
        }
    }

    public static class ItemUriManager
    {
        public static void ItemSaved(string itemUri) => TdsCommandReceiver.Record($"ItemSaved({itemUri})");

        public static void ItemAdded(string newItemUri, string parentUri) => TdsCommandReceiver.Record($"ItemAdded({newItemUri}, {parentUri})");

        public static void ItemDuplicated(string newItemUri, string sourceItemUri) => TdsCommandReceiver.Record($"ItemDuplicated({newItemUri}, {sourceItemUri})");

        public static void ItemDeleted(string itemUri) => TdsCommandReceiver.Record($"ItemDeleted({itemUri})");

        public static void TemplateSaved(string itemUri) => TdsCommandReceiver.Record($"TemplateSaved({itemUri})");

        public static void ItemMoved(string itemUri) => TdsCommandReceiver.Record($"ItemMoved({itemUri})");
    }

    public class ProjectItemInfo
    {
        public Guid ItemId { get; set; }
        public bool ContainsItem { get; set; }
        public string ProjectName { get; set; }
        public Guid ProjectId { get; set; }
    }
}
