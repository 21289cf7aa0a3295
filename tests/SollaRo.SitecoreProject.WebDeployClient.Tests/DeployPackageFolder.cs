using System;
using System.IO;
using System.Text;
using System.Xml.Linq;

namespace SollaRo.SitecoreProject.WebDeployClient.Tests
{
    /// <summary>
    /// Writes a package folder as the BuildItemWebDeployFiles task does: LinkContent/tmpNNN with the item files and
    /// copied role files, then package.xml.
    /// </summary>
    public class DeployPackageFolder
    {
        public const string SampleFolderId = "{5A000002-1002-4000-8000-000000000002}";
        public const string HomeId = "{110D559F-DEA5-42EA-9C1C-8A5DF7E70EF9}";
        public const string TemplateTemplateId = "{AB86861A-6030-46C5-B394-E8F99E8B87DB}";
        public const string StandardTemplateId = "{1930BBEB-7805-471A-A3BE-4858AC7CF696}";
        public const string SampleItemTemplateId = "{76036F5E-CBCE-46D1-AF0A-4143F9B557AA}";

        readonly XElement _package;
        readonly XElement _items;

        public DeployPackageFolder(SiteFixture site, bool lightningDeployMode = false, string recursiveDeployAction = "Ignore")
        {
            Name = "tmp" + Guid.NewGuid().ToString("N").Substring(0, 6);
            Folder = Path.Combine(site.PackageRoot, Name);
            Directory.CreateDirectory(Folder);
            _package = new XElement("package", new XAttribute("NotifyUIBeforeClose", lightningDeployMode), new XAttribute("RecursiveDeployAction", recursiveDeployAction));
            _items = new XElement("items", new XAttribute("DatabaseName", "master"));
            _package.Add(_items);
        }

        public string Name { get; private set; }

        public string Folder { get; private set; }

        public DeployPackageFolder AddItem(string itemText, string contentType = "AlwaysUpdate", string childSync = "NoChildSynchronization")
        {
            var id = new Guid(Property(itemText, "id"));
            File.WriteAllText(Path.Combine(Folder, id.ToString("B") + "." + Property(itemText, "templatekey") + ".item"), itemText);
            _package.Add(new XElement("item", new XAttribute("id", id), new XAttribute("contentType", contentType), new XAttribute("childSync", childSync),
                new XAttribute("itemPath", Property(itemText, "path"))));
            _items.Add(new XElement("item", new XAttribute("id", id), new XAttribute("name", Property(itemText, "name")), new XAttribute("added", false)));
            return this;
        }

        public DeployPackageFolder AddDeployAlwaysField(string itemId, string fieldName, string value)
        {
            _items.Add(new XElement("file", new XAttribute("id", new Guid(itemId)), new XAttribute("type", fieldName), value));
            return this;
        }

        public DeployPackageFolder AddPostDeployAction(string typeName)
        {
            _items.Add(new XElement("PostDeployAction", new XAttribute("ScriptPath", typeName), new XAttribute("IgnoreErrors", "false")));
            return this;
        }

        /// <summary>
        /// Writes package.xml, which the task writes last.
        /// </summary>
        public void WriteManifest()
        {
            var temp = Path.Combine(Folder, "package.tmp");
            new XDocument(_package).Save(temp);
            File.Move(temp, Path.Combine(Folder, "package.xml"));
        }

        /// <summary>
        /// A serialized item with one English version; a template gets its base templates.
        /// </summary>
        public static string Item(string id, string path, string parentId, string templateId, string baseTemplates = null)
        {
            var name = path.Substring(path.LastIndexOf('/') + 1);
            var revision = Guid.NewGuid().ToString();
            var text = new StringBuilder();
            text.Append("----item----\r\nversion: 1\r\n");
            text.AppendFormat("id: {0}\r\ndatabase: master\r\npath: {1}\r\nparent: {2}\r\nname: {3}\r\n", id, path, parentId, name);
            text.AppendFormat("master: {{00000000-0000-0000-0000-000000000000}}\r\ntemplate: {0}\r\ntemplatekey: {1}\r\n\r\n", templateId, templateId == TemplateTemplateId ? "Template" : "Sample Item");
            if (baseTemplates != null)
                Field(text, "{12C33F3F-86C5-43A5-AEB4-5598CEC45116}", "__Base template", baseTemplates);
            text.AppendFormat("----version----\r\nlanguage: en\r\nversion: 1\r\nrevision: {0}\r\n\r\n", revision);
            Field(text, "{8CDC337E-A112-42FB-BBB4-4143751E123F}", "__Revision", revision);
            return text.ToString();
        }

        static void Field(StringBuilder text, string id, string name, string value)
        {
            text.AppendFormat("----field----\r\nfield: {0}\r\nname: {1}\r\nkey: {2}\r\ncontent-length: {3}\r\n\r\n{4}\r\n", id, name, name.ToLower(), value.Length, value);
        }

        static string Property(string itemText, string name)
        {
            foreach (var line in itemText.Split('\n'))
            {
                if (line.StartsWith(name + ": "))
                    return line.Substring(name.Length + 2).TrimEnd('\r');
            }
            return null;
        }
    }
}
