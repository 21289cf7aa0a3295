using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Xml.Linq;
using SollaRo.SitecoreCommon.Data;
using SollaRo.SitecoreCommon.Data.Items;
using SollaRo.SitecoreProject.WebDeployClient.Contracts;
using SollaRo.SitecoreProject.WebDeployClient.Models;

namespace SollaRo.SitecoreProject.WebDeployClient.Io
{
  /// <summary>
  /// A web deploy package folder as the BuildItemWebDeployFiles build task writes it: the item files
  /// ({id}.template.item), copied raw item and role files ({guid}.item) and package.xml, which is written last.
  /// </summary>
  internal class DeployPackage
  {
    public const string MANIFEST_FILE = "package.xml";
    private const string ROLE_HEADER = "----role----";

    public DeployPackage(string folder)
    {
      Folder = folder;
      Items = new Dictionary<Guid, ISitecoreDeployInfo>();
      ChildSynchronization = new Dictionary<Guid, ChildItemSynchronizationOptions>();
      Roles = new List<string>();
      PostDeployActions = new List<XElement>();
    }

    public string Folder { get; private set; }
    public string Name { get { return Path.GetFileName(Folder); } }
    public bool IsComplete { get { return File.Exists(Path.Combine(Folder, MANIFEST_FILE)); } }

    public DeploySettingsModel Settings { get; private set; }
    public RecursiveDeployActions RecursiveDeployAction { get; private set; }
    public Dictionary<Guid, ISitecoreDeployInfo> Items { get; private set; }
    public Dictionary<Guid, ChildItemSynchronizationOptions> ChildSynchronization { get; private set; }
    public List<string> Roles { get; private set; }
    public List<XElement> PostDeployActions { get; private set; }

    /// <summary>
    /// The package folders below the root, oldest first.
    /// </summary>
    public static List<DeployPackage> Find(string rootFolder)
    {
      if (!Directory.Exists(rootFolder))
        return new List<DeployPackage>();

      return new DirectoryInfo(rootFolder).GetDirectories()
        .OrderBy(d => d.CreationTimeUtc)
        .ThenBy(d => d.Name)
        .Select(d => new DeployPackage(d.FullName))
        .ToList();
    }

    public void Load()
    {
      var manifest = XDocument.Load(Path.Combine(Folder, MANIFEST_FILE)).Root;

      // The task writes its LightningDeployMode into NotifyUIBeforeClose.
      bool lightningMode;
      bool.TryParse((string)manifest.Attribute("NotifyUIBeforeClose"), out lightningMode);
      Settings = new DeploySettingsModel { IsLightningMode = lightningMode };

      RecursiveDeployActions recursiveDeployAction;
      if (!Enum.TryParse((string)manifest.Attribute("RecursiveDeployAction"), out recursiveDeployAction))
        recursiveDeployAction = RecursiveDeployActions.Ignore;
      RecursiveDeployAction = recursiveDeployAction;

      var entries = new Dictionary<Guid, XElement>();
      foreach (var element in manifest.Elements("item"))
      {
        Guid id;
        if (Guid.TryParse((string)element.Attribute("id"), out id) && !entries.ContainsKey(id))
          entries.Add(id, element);
      }

      var deployAlwaysFields = manifest.Elements("items").Elements("file").Where(f => f.Attribute("type") != null).ToList();

      foreach (var file in Directory.GetFiles(Folder, "*.item").OrderBy(f => f, StringComparer.Ordinal))
      {
        var text = File.ReadAllText(file);
        if (text.StartsWith(ROLE_HEADER))
        {
          Roles.Add(text);
          continue;
        }

        IItem parsedItem = Factory.GetItem(text);
        XElement entry;
        entries.TryGetValue(parsedItem.ID, out entry);

        ItemDeploymentOptions itemDeployment;
        if (entry == null || !Enum.TryParse((string)entry.Attribute("contentType"), out itemDeployment))
          itemDeployment = ItemDeploymentOptions.AlwaysUpdate;

        ChildItemSynchronizationOptions childSync;
        if (entry == null || !Enum.TryParse((string)entry.Attribute("childSync"), out childSync))
          childSync = ChildItemSynchronizationOptions.NoChildSynchronization;

        var fields = new Dictionary<NameAndLanguage, string>();
        foreach (var field in deployAlwaysFields.Where(f => (Guid?)f.Attribute("id") == parsedItem.ID))
        {
          fields.Add(new NameAndLanguage { Name = (string)field.Attribute("type"), Language = (string)field.Attribute("language") }, field.Value);
        }

        Items[parsedItem.ID] = new SitecoreDeployInfo
        {
          ParsedItem = parsedItem,
          ItemId = parsedItem.ID,
          ItemFilePath = file,
          ParentId = parsedItem.Properties.GetGuidProperty("parent"),
          TemplateId = parsedItem.Properties["template"],
          ItemPath = parsedItem.Path,
          DatabaseName = parsedItem.Properties["database"],
          ItemDeployment = itemDeployment,
          DeployAlwaysFields = fields
        };
        ChildSynchronization[parsedItem.ID] = childSync;
      }

      foreach (var item in Items.Values)
      {
        ISitecoreDeployInfo parent;
        if (Items.TryGetValue(item.ParentId, out parent))
        {
          item.Parent = parent;
          parent.Children[item.ItemPath] = item;
        }
      }

      PostDeployActions.AddRange(manifest.Descendants("PostDeployAction"));
    }
  }
}
