/*
 * Maps item GUIDs to item paths by reading KnownItems.xml files found through folders listed in
 * the current user's registry. GetGuidPath answers from a static cache. On a miss it asks
 * GetNextGuidMapPath for the next existing file and loads all of that file's Id entries through
 * ParseKnownItem, repeating until the GUID appears or the folder values run out. The cache, the
 * folder counter and the lock are static, so all instances share them, and each folder value is
 * consumed at most once per process.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Xml.Linq;
using System.Xml.XPath;
using SollaRo.Controls.FieldEditor.Contracts;
using Microsoft.Win32;

namespace SollaRo.SitecoreItemMerge.DataLayer
{
    internal class GuidResolver : IGuidResolver
    {
        private const string PROJECT_FOLDER_LOCATIONS = @"Software\SollaRo\TDS";
        private const string PROJECT_FOLDER_LOCATION_VALUE = @"ProjectFolderLocation_{0}";
        /// <summary>
        /// Index of the next ProjectFolderLocation_N value to read. It only grows, so a folder
        /// already scanned is never read again.
        /// </summary>
        private static int _projectFolderLocationCount = 0;
        private static object _guidMapLock = new object();
        private static Dictionary<Guid, string> _sitecoreItemGuidMap = new Dictionary<Guid, string>();

        public string GetGuidPath(Guid guid)
        {
            string nextGuidMapPath = null;
            lock (_guidMapLock)
            {
                if (_sitecoreItemGuidMap.TryGetValue(guid, out nextGuidMapPath))
                {
                    return nextGuidMapPath;
                }

                // Files are loaded one at a time until the GUID appears, so a hit stops the scan
                // early and leaves the remaining folders for later calls.
                do
                {
                    nextGuidMapPath = GetNextGuidMapPath();
                    if (string.IsNullOrEmpty(nextGuidMapPath))
                    {
                        return null;
                    }
                    ParseKnownItem(nextGuidMapPath);
                } while (!_sitecoreItemGuidMap.TryGetValue(guid, out nextGuidMapPath));

                return nextGuidMapPath;
            }
        }
        /// <summary>
        /// Adds every Id element that has a non-empty Path attribute and a parseable GUID. A later
        /// file overwrites the path of a GUID seen before, and a file that fails to load is
        /// skipped.
        /// </summary>
        private void ParseKnownItem(string nextGuidMapPath)
        {
            try
            {
                var document = XDocument.Load(nextGuidMapPath);
                var ids = document.XPathSelectElements("//Id");
                foreach (var id in ids)
                {
                    var attribute = id.Attribute("Path");
                    var path = attribute != null ? attribute.Value : string.Empty;
                    Guid newGuid;
                    if (!string.IsNullOrEmpty(path) && !string.IsNullOrEmpty(id.Value) && Guid.TryParse(id.Value, out newGuid))
                    {
                        _sitecoreItemGuidMap[newGuid] = path;
                    }
                }
            }
            catch (Exception)
            {
                //do nothing
            }
        }
        /// <summary>
        /// Reads ProjectFolderLocation_0, _1, and so on from the key, creating the key if it is
        /// absent, and returns the first folder whose obj\KnownItems.xml exists. A missing or empty
        /// value ends the scan and that null or empty value is returned. Example: if _0 lacks the
        /// file and _1 has it, the counter goes from 0 to 2 and _1's file path is returned.
        /// </summary>
        private string GetNextGuidMapPath()
        {
            using (var projectFolderLocationsRegistryKey = Registry.CurrentUser.CreateSubKey(PROJECT_FOLDER_LOCATIONS))
            {
                string knownItemMapFolder = null;
                do
                {
                    knownItemMapFolder = projectFolderLocationsRegistryKey.GetValue(string.Format(PROJECT_FOLDER_LOCATION_VALUE, _projectFolderLocationCount), null) as string;
                    if (string.IsNullOrEmpty(knownItemMapFolder))
                    {
                        break;
                    }
                    _projectFolderLocationCount++;
                    knownItemMapFolder = Path.Combine(knownItemMapFolder, @"obj\KnownItems.xml");
                } while (!File.Exists(knownItemMapFolder));
                return knownItemMapFolder;
            }
        }
    }
}
