/*
 * Writes each item as T-SQL INSERT statements into the temporary tables #Items, #SharedFields and
 * #UnsharedFields, then a GO batch separator, through the StreamWriter it is given. The caller
 * owns the stream and must keep it open across calls. One instance writes an item at most once,
 * keyed by its ID. Each row carries a one-letter deploy flag, A or O, which comes from the item's
 * deployment option and can be forced to A by the deploy-always dictionary.
 */
using System;
using System.IO;
using SollaRo.SitecoreCommon.Data.Items;
using SollaRo.SitecoreProject.Tasks.Contracts;
using Microsoft.Build.Utilities;
using Microsoft.Build.Framework;
using System.Collections.Generic;
using System.Linq;
using SollaRo.SitecoreCommon.Data.Fields;
using SollaRo.SitecoreCommon.Data;

namespace SollaRo.SitecoreProject.Tasks.Providers
{
    class WriteItemSQLToScript : IPackageFolderBuilder
    {
        StreamWriter _stream;
        TaskLoggingHelper _log;

        /// <summary>
        /// IDs already written by this instance; this stops the same item from producing duplicate
        /// rows.
        /// </summary>
        private HashSet<Guid> generatedIDs = new HashSet<Guid>();

        public WriteItemSQLToScript(StreamWriter stream, TaskLoggingHelper log)
        {
            _stream = stream;
            _log = log;
        }
        public void WriteItemToPackage(IItem parsedItem, string pathToItem, string deploymentOptionString, Dictionary<NameAndLanguage, string> deployAlwaysFieldDictionary)
        {
            if (generatedIDs.Contains(parsedItem.ID))
            {
                return;
            }

            // The ID is recorded before the option is read, so a NeverDeploy item is remembered
            // too, and a later call for that ID writes nothing whatever its option.
            generatedIDs.Add(parsedItem.ID);

            char deploymentOption = 'A';
            // DeployOnce gives O. AlwaysUpdate, null and any unknown string give A. NeverDeploy
            // writes nothing.
            switch (deploymentOptionString)
            {
                case "AlwaysUpdate":
                    deploymentOption = 'A';
                    break;
                case "DeployOnce":
                    deploymentOption = 'O';
                    break;
                case "NeverDeploy":
                    return;
                default:
                    deploymentOption = 'A';
                    break;
            }

            // An entry named !ITEM_TEMPLATE! with null language forces only the item row to A;
            // field rows are not affected by it.
            var deployAlwaysTemplates = deployAlwaysFieldDictionary.ContainsKey(new NameAndLanguage() { Name = "!ITEM_TEMPLATE!", Language = null });

            _stream.WriteLine("INSERT INTO #Items (ID, Name, TemplateID, MasterID, ParentID, Created, Updated, Deploy)");
            // {0:B} writes the GUID with braces and hyphens, and quotes in the name are doubled,
            // so Bob's Page becomes Bob''s Page.
            _stream.WriteLine("VALUES ('{0:B}', '{1}', '{2}', '{3}', '{4}', GETUTCDATE(), GETUTCDATE(), '{5}');",
                                parsedItem.ID,
                                EscapeSqlString(parsedItem.Name),
                                parsedItem.Properties["template"],
                                parsedItem.Properties["master"],
                                parsedItem.Properties["parent"],
                                (deployAlwaysTemplates ? 'A' : deploymentOption));
            // A field is shared only when it has neither a language nor a version, so the two
            // filters split the fields with no overlap.
            var sharedFields = parsedItem.Fields.Where(f => String.IsNullOrEmpty(f.Language) && !f.Version.HasValue);
            var unsharedFields = parsedItem.Fields.Where(f => !String.IsNullOrEmpty(f.Language) || f.Version.HasValue);

            foreach (var field in sharedFields)
            {
                // Shared fields are looked up with a null language, so only language-neutral
                // entries force them to A.
                var fieldDeployAlways = deployAlwaysFieldDictionary.ContainsKey(new NameAndLanguage() { Name = field.Name, Language = null });

                _stream.WriteLine("INSERT INTO #SharedFields (ItemId, FieldId, Value, Created, Updated, Deploy)");
                _stream.WriteLine("VALUES ('{0:B}', '{1:B}', {2}, GETUTCDATE(), GETUTCDATE(), '{3}');",
                                    parsedItem.ID,
                                    field.ID,
                                    FormatSqlValueString(field.Value),
                                    (fieldDeployAlways ? 'A' : deploymentOption));
              
            }

            foreach (var field in unsharedFields)
            {
                // The lookup uses the field's own language, so an entry forces the field to A only
                // for that language.
                var fieldDeployAlways = deployAlwaysFieldDictionary.ContainsKey(new NameAndLanguage() { Name = field.Name, Language = field.Language });

                _stream.WriteLine("INSERT INTO #UnsharedFields (ItemId, FieldId, Language, Version, Value, Created, Updated, Deploy)");
                // A field that has a language but no version gets '' as its Version, because a
                // null Nullable formats as empty text.
                _stream.WriteLine("VALUES ('{0:B}', '{1:B}', '{2}', '{3}', {4}, GETUTCDATE(), GETUTCDATE(), '{5}');",
                                    parsedItem.ID,
                                    field.ID,
                                    EscapeSqlString(field.Language),
                                    field.Version,
                                    FormatSqlValueString(field.Value),
                                    (fieldDeployAlways ? 'A' : deploymentOption));
            }

            // GO makes sqlcmd and similar tools run each item's statements as a separate batch.
            _stream.WriteLine("Go -- Execute Batch.");
            _stream.WriteLine();
            _log.LogMessage(MessageImportance.Normal, string.Format("Added item '{0}' to Deploy Script.", pathToItem));
        }

        private static string EscapeSqlString(string value)
        {
            // Null is returned as null, and string.Format writes it as empty text.
            return value == null ? null : value.Replace("'", "''");
        }

        private object FormatSqlValueString(string valueString)
        {
            // Each "$(" is split across two concatenated literals, so the sequence is never inside
            // one literal, where sqlcmd would read it as a variable. For example, a$(b) becomes
            // concat(cast(N'a$' as nvarchar(max)),cast(N'(b)' as nvarchar(max))).
            var formattedValueString = valueString.Replace("'", "''").Replace("$(", "$' as nvarchar(max)),cast(N'(");
            
            if (formattedValueString.Contains("$' as nvarchar(max)),cast(N'("))
            {
                return string.Format("concat(cast(N'{0}' as nvarchar(max)))", formattedValueString);
            }

            // Without "$(" the value stays a single literal, so it's becomes N'it''s'.
            return string.Format("N'{0}'", formattedValueString);
        }

        public void WriteFilesToPackage(string pathToFolder)
        {
            throw new NotImplementedException();
        }
    }
}
