/*
 * An MSBuild task that parses item files from the current project and from bundled projects,
 * groups the items by their database property, and writes one protobuf resource file per database.
 * GetParsedItems yields items lazily, and GroupBy reads that whole sequence when the first group
 * is requested, so every file is parsed before any output is written. For each group, items are
 * de-duplicated by ID and split into definitions, shared fields and language fields. The result is
 * serialized into ItemsData.
 */
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Xml.Linq;
using SollaRo.SitecoreCommon.Data;
using SollaRo.SitecoreCommon.Data.Fields;
using SollaRo.SitecoreCommon.Data.Items;
using SollaRo.SitecoreProject.Tasks.Utils;
using Microsoft.Build.Evaluation;
using Microsoft.Build.Framework;
using Microsoft.Build.Utilities;
using ProtoBuf;
using Sitecore.Data.DataProviders.ReadOnly.Protobuf.Data;

namespace SollaRo.SitecoreProject.Tasks
{
    public class GenerateItemResourceFile : Task
    {
        [Required]
        public string ResourceFilePrefix { get; set; }

        [Required]
        public string ResourceFileFolder { get; set; }

        [Required]
        public string SolutionConfig { get; set; }

        [Required]
        public string Configuration { get; set; }

        [Required]
        public ITaskItem[] BundledProjects { get; set; }

        [Required]
        public ITaskItem[] CurrentProjectItems { get; set; }

        public override bool Execute()
        {
            // Created up front because File.Create below needs the folder to exist.
            if (!Directory.Exists(ResourceFileFolder))
            {
                Directory.CreateDirectory(ResourceFileFolder);
            }

            // Items are bucketed by their database property, giving one output file per distinct
            // value.
            var parsedItems = GetParsedItems().GroupBy(pi => pi.Properties["database"]);

            foreach (var group in parsedItems)
            {
                var definitions = new ItemDefinitions();
                var shared = new ItemsSharedData();
                var languageData = new ItemsLanguagesData();

                // Distinct keeps the first item seen for each ID, and items from the current
                // project are yielded before bundled ones, so the current project's copy wins.
                // Without this step, definitions.Add would throw on a repeated ID.
                foreach (var parsedItem in group.Distinct(new IItemComparer()))
                {
                    Log.LogMessage(MessageImportance.Normal, "Adding item " + group.Key + "." + parsedItem.Path + " to Item Resource File.");
                    var itemId = parsedItem.ID;

                    // Template, master and parent are parsed with Guid.Parse, so a malformed value
                    // throws FormatException and aborts the task.
                    definitions.Add(itemId, new ItemRecord()
                    {
                        ID = itemId,
                        TemplateID = System.Guid.Parse(parsedItem.Properties["template"]),
                        MasterID = System.Guid.Parse(parsedItem.Properties["master"]),
                        ParentID = System.Guid.Parse(parsedItem.Properties["parent"]),
                        Name = parsedItem.Name
                    });

                    // Shared fields have neither a language nor a version. An item gets a shared
                    // entry only if it has at least one, and ToDictionary throws if a field ID
                    // repeats.
                    var sharedFields = parsedItem.Fields.Where(f => string.IsNullOrEmpty(f.Language) && !f.Version.HasValue);
                    if(sharedFields.Any())
                    {
                        shared.Add(itemId, sharedFields.ToDictionary(f => f.ID, f => f.Value));
                    }

                    var languageFields = new ItemLanguagesData();
                    // A language field without a version is stored under version 0, so an
                    // unversioned field in "en" lands in languageFields["en"][0]. Fields that have
                    // a version but no language match neither filter and are not written.
                    foreach (Field field in parsedItem.Fields.Where(f => !string.IsNullOrEmpty(f.Language)))
                    {
                        AddField(languageFields, field.ID, field.Language, field.Version.HasValue ? field.Version.Value : 0, field.Value);
                    }

                    // Items with no language fields get no entry, so readers see a missing key
                    // rather than an empty map.
                    if (languageFields.Any())
                    {
                        languageData.Add(itemId, languageFields);
                    }
                }

                // With prefix "Site" and database "master", the name is "Site.items.master.dat".
                // File.Create replaces any existing file of that name.
                var dataFilename = this.ResourceFilePrefix + ".items." + group.Key + ".dat";
                using (var stream = File.Create(Path.Combine(ResourceFileFolder, dataFilename)))
                {
                    Serializer.Serialize(stream, new ItemsData()
                    {
                        Definitions = definitions,
                        SharedData = shared,
                        LanguageData = languageData
                    });
                }
            }

            // Returns true whenever no exception escaped.
            return true;
        }

        /// <summary>
        /// Builds the language, then version, then field chain on demand, creating each level the
        /// first time it is seen. Adding the same field ID twice for one language and version
        /// throws ArgumentException from Dictionary.Add.
        /// </summary>
        private void AddField(ItemLanguagesData fields, System.Guid fieldId, string language, int version, string value)
        {
            if (!fields.TryGetValue(language, out var versionData))
            {
                versionData = new VersionsData();
                fields.Add(language, versionData);
            }

            if (!versionData.TryGetValue(version, out var fieldData))
            {
                fieldData = new FieldsData();
                versionData.Add(version, fieldData);
            }

            fieldData.Add(fieldId, value);
        }

        /// <summary>
        /// Yields every file in CurrentProjectItems first, then every SitecoreItem of each bundled
        /// project, with paths resolved against the folder of the bundled project file.
        /// </summary>
        private IEnumerable<IItem> GetParsedItems()
        {
            foreach (ITaskItem currentProjectItem in CurrentProjectItems)
            {
                yield return Factory.GetItem(File.ReadAllText(currentProjectItem.ItemSpec));
            }

            // SolutionConfig is XML text, parsed once and used to find each bundled project and
            // its configuration.
            XDocument parsedSolutionConfig = XDocument.Parse(SolutionConfig);

            foreach (var bundledProjectReference in BundledProjects)
            {
                var bundledTDSProject = ProjectUtils.FindBundledProject(parsedSolutionConfig, bundledProjectReference, out var projectConfiguration, Log);
                // Splits "Debug|AnyCPU" into ["Debug", "AnyCPU"]. A string with fewer than two
                // parts makes the index below throw.
                var projectConfigurationParts = projectConfiguration.Split(new[] { '|' }, System.StringSplitOptions.RemoveEmptyEntries);
                // The current values are saved so the project can be put back after its items are
                // read.
                var originalConfiguration = bundledTDSProject.GetPropertyValue("Configuration");
                var originalPlatform = bundledTDSProject.GetPropertyValue("Platform");

                bundledTDSProject.SetGlobalProperty("Configuration", projectConfigurationParts[0]);
                bundledTDSProject.SetGlobalProperty("Platform", projectConfigurationParts[1]);
                // Reevaluation applies the new global properties, so GetItems sees the items
                // chosen under the bundled configuration.
                bundledTDSProject.ReevaluateIfNecessary();

                var bundledProjectItems = bundledTDSProject.GetItems("SitecoreItem");

                foreach (var bundledProjectItem in bundledProjectItems)
                {
                    var fileName = Path.Combine(Path.GetDirectoryName(bundledProjectReference.ItemSpec), bundledProjectItem.EvaluatedInclude);
                    yield return Factory.GetItem(File.ReadAllText(fileName));
                }

                // The iterator resumes here only after the caller has consumed all of this
                // project's items.
                bundledTDSProject.SetGlobalProperty("Configuration", originalConfiguration);
                bundledTDSProject.SetGlobalProperty("Platform", originalPlatform);
                bundledTDSProject.ReevaluateIfNecessary();
            }
        }

        /// <summary>
        /// Treats two items as equal when their IDs match, so Distinct drops repeats whatever their
        /// path or content.
        /// </summary>
        private class IItemComparer : IEqualityComparer<IItem>
        {
            public bool Equals(IItem x, IItem y)
            {
                return x.ID == y.ID;
            }

            public int GetHashCode(IItem obj)
            {
                return obj.ID.GetHashCode();
            }
        }
    }
}
