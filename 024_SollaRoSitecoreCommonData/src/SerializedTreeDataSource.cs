/*
 * Builds an in-memory item tree from a folder of serialized item files when constructed, then
 * answers template and ID lookups by walking that tree. parseDirectory reads each item file in a
 * folder, puts the parsed item under its parent or among the roots, and recurses into a same-named
 * subfolder to load that item's children. Folders with no matching item file are parsed afterward
 * with no parent, so their items become roots. visitedDirectories is shared by the whole recursion
 * and only grows.
 */
namespace SollaRo.SitecoreCommon.Data
{
    using SollaRo.SitecoreCommon.Data.Items;
    using System;
    using System.Collections;
    using System.Collections.Generic;
    using System.IO;
    using System.Linq;

    public class SerializedTreeDataSource : SitecoreDataSource
    {
        internal const string SourceName = "Serialized Sitecore Items";

        /// <summary>
        /// Throws ArgumentException if the folder is missing; otherwise the whole tree is loaded
        /// eagerly.
        /// </summary>
        public SerializedTreeDataSource(string systemPath)
        {
            // Must exist before parseDirectory runs, because the recursion records and checks
            // folders in it.
            this.visitedDirectories = new HashSet<string>();
            this.dataPath = systemPath;

            if (!Directory.Exists(this.dataPath))
            {
                throw new ArgumentException(this.dataPath + " does not exist");
            }

            this.Items = new List<IItem>();
            this.parseDirectory(this.dataPath, null);
        }


        public string SerializedDataPath
        {
            get { return this.dataPath; }
            private set { this.dataPath = value; }
        }

        public override string Description
        {
            get
            {
                return "Serialized Sitecore Items";
            }
        }

        public override IEnumerable<TemplateItem> Templates
        {
            get
            {
                // Flattens all roots and their descendants through getChildren, keeping only
                // TemplateItem instances.
                return Items.SelectRecursive(getChildren).OfType<TemplateItem>();
            }
        }

        public override IItem GetItem(System.Guid itemID)
        {
            // Searches the roots and their Children for an item whose ID equals itemID.
            return this.Items.FindRecursive((i => i.Children), (item => item.ID == itemID) );
        }

        #region Private Methods

        private void parseDirectory(string currentDirectory, IItem parent)
        {
            DirectoryInfo di = new DirectoryInfo(currentDirectory);
            // Only files ending in the item extension are read; other files are ignored.
            FileInfo[] files = di.GetFiles("*" + Extensions.ITEM_FILE_EXTENSION);

            // parse each item file
            foreach (FileInfo fileInfo in files)
            {
                var itemFileContent = File.ReadAllText(fileInfo.FullName);
                var item = Factory.GetItem(this, itemFileContent);

                // A null parent marks a root, as on the first call or for unmatched folders.
                if (parent != null)
                {
                    // does not contain in the parent
                    if (!parent.Children.Contains(item))
                    {
                        parent.Children.Add(item);
                    }
                }
                else
                {
                    this.Items.Add(item);
                }

                // keep track of directories already parsed
                string subDirectoryName = Path.Combine(fileInfo.DirectoryName, fileInfo.Name.Replace(Extensions.ITEM_FILE_EXTENSION, ""));
                // For a file named Home plus the extension, the sibling folder Home holds its
                // children.
                if (Directory.Exists(subDirectoryName))
                {
                    parseDirectory(subDirectoryName, item);
                    // Recording the folder keeps the loop below from parsing it again as roots.
                    visitedDirectories.Add(subDirectoryName);
                }
            }

            // Parse all directories without an existing item file, adding their items at the root
            foreach (var dir in di.GetDirectories())
            {
                if (!visitedDirectories.Contains(dir.FullName))
                {
                    parseDirectory(dir.FullName, null);
                }
            }
        }

        private static IEnumerable<IItem> getChildren(IItem i)
        {
            return i.Children;
        }

        #endregion

        #region member variables

        internal HashSet<string> visitedDirectories;
        internal string dataPath;

        #endregion

    }
}
