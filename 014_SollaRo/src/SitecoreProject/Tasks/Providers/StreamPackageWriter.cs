/*
 * Serializes parsed items as nested text records into a caller-supplied StreamWriter, which this
 * class never flushes or closes. Each item gets one block holding a header line, then one record
 * per shared field, then one record per language or versioned field. Every record ends with a
 * one-letter deploy option taken from the item's option string unless the always-deploy dictionary
 * overrides it. Items are written at most once per writer instance, and file folders are rejected.
 */
using System;
using System.IO;
using System.Collections.Generic;
using System.Linq;
using Microsoft.Build.Framework;
using Microsoft.Build.Utilities;

namespace SollaRo.SitecoreProject.Tasks.Providers
{
    internal class StreamPackageWriter : PackageWriting.PackageWriterBase
    {
        internal StreamWriter Output;
        internal TaskLoggingHelper TaskLog;
        /// <summary>
        /// Persists across calls so a repeated ID is silently skipped, even when the later call
        /// passes different options.
        /// </summary>
        internal HashSet<Guid> WrittenItemIds = new HashSet<Guid>();
        
        public StreamPackageWriter(StreamWriter stream, TaskLoggingHelper log) {
            this.Output = stream;
            this.TaskLog = log;
        }
        
        public void WriteItemToPackage(SitecoreCommon.Data.Items.IItem parsedItem, string pathToItem, string deploymentOptionString, Dictionary<NameAndLanguage, string> deployAlwaysFieldDictionary) {
            if(WrittenItemIds.Contains(parsedItem.ID)) {
                return;
            }
            // The ID is recorded before the option switch, so an item dropped by "Always With
            // Matching Name" still counts as written and later calls for it produce nothing
            // either.
            WrittenItemIds.Add(parsedItem.ID);

            // "When Creating New Item" maps to 'O'; "Ignore", null and any unknown string map to
            // 'A'; "Always With Matching Name" writes no block at all.
            char deploymentOption = 'A';
            switch(deploymentOptionString) {
                case "Ignore":
                    deploymentOption = 'A';
                    break;
                case "When Creating New Item":
                    deploymentOption = 'O';
                    break;
                case "Always With Matching Name":
                    return;
                default:
                    deploymentOption = 'A';
                    break;
            }
            // A "__Standard Values" entry with null language forces 'A' on the item header only;
            // the field records below do their own lookups.
            Boolean frameworkOption = deployAlwaysFieldDictionary.ContainsKey(new NameAndLanguage{Name = "__Standard Values", Language = null});

            Output.WriteLine("9001 {");
            Output.WriteLine("  0 {0}:{1}:{2}:{3}:{4}:{5}", parsedItem.ID, parsedItem.Name, parsedItem.Properties["template"], parsedItem.TemplateName, parsedItem.Properties["parent"], frameworkOption ? 'A' : deploymentOption);
            // The two filters are exact complements, so each field lands in exactly one group: no
            // language and no version goes to the 9002 records, anything else to 9003.
            var fields = parsedItem.Fields.Where(f => string.IsNullOrEmpty(f.Language) && !f.Version.HasValue);
            var versionFields = parsedItem.Fields.Where(f => !string.IsNullOrEmpty(f.Language) || f.Version.HasValue);
            foreach(var field in fields) {
                // Shared fields are looked up by name with a null language; a hit forces 'A',
                // otherwise the item's option applies.
                Boolean versionOption = deployAlwaysFieldDictionary.ContainsKey(new NameAndLanguage{Name = field.Name, Language = null});
                Output.WriteLine("  9002 {");
                Output.WriteLine("    0 {0}:{1}:{2}:{3}", parsedItem.ID, field.ID, ProcessStringValue(field.Value), versionOption ? 'A' : deploymentOption);
            }
            
            foreach(var field in versionFields) {
                // Lookup includes the field's language, so an override for one language does not
                // apply to the same field in another.
                Boolean versionOption = deployAlwaysFieldDictionary.ContainsKey(new NameAndLanguage{Name = field.Name, Language = field.Language});
                Output.WriteLine("  9003 {");
                Output.WriteLine("    0 {0}:{1}:{2}:{3}:{4}:{5}", parsedItem.ID, field.ID, field.Language, field.Version, ProcessStringValue(field.Value), versionOption ? 'A' : deploymentOption);
            }
            
            Output.WriteLine("}");
            Output.WriteLine();
            TaskLog.LogMessage(MessageImportance.Normal, string.Format("Included {0} to package", pathToItem));
        }

        /// <summary>
        /// Backslashes are doubled before newlines become backslash-n, so the output can be read
        /// back unambiguously. For example, C:\temp becomes 'C:\\temp', while two lines a and b
        /// become "a\nb" in double quotes.
        /// </summary>
        private object ProcessStringValue(string possiblyMultilineValue)
        {
            // escape the escape characters and replace newlines with escaped newlines
            string replacedValue = possiblyMultilineValue.Replace(@"\", @"\\").Replace("\n", @"\n");
            if(replacedValue.Contains(@"\n")) {
                return string.Format(@"""{0}""", replacedValue);
            } else {
                return string.Format(@"'{0}'", replacedValue);
            }
        }

        /// <summary>
        /// Always throws NotSupportedException, so callers must not route file folders to this
        /// writer.
        /// </summary>
        public void WriteFilesToPackage(string pathToFolder) {
            throw new NotSupportedException();
        }
        
    }
}
