/*
 * Moves Sitecore items and roles to and from byte arrays by way of serialization files on disk.
 * Saving deletes any old file, has Sitecore's serialization Manager dump the item or role to its
 * file path, and reads the new file back as bytes. Loading writes the given bytes to that same
 * path and has the Manager load the file into the named database. Item file paths come from
 * GetSerializedItemPath, and item lookups use FixWildcardPath, so asterisks are handled
 * differently on disk and in the database. The files stay on disk after each call.
 */
using System;
using SollaRo.SitecoreProject.Service.Services.Contracts;
using Sitecore;
using Sitecore.Data;
using Sitecore.Data.Items;
using Sitecore.Data.Serialization;
using Sitecore.Diagnostics;
using System.IO;
using Sitecore.Caching;

namespace SollaRo.SitecoreProject.Service.Services
{
    public class FileSystemSerializer : ISitecoreSerializer
    {
        public bool DeSerializeItem(string sitecoreDatabase, string itemPath, byte[] definition)
        {
            // Stays true unless the lookup below finds the item, and so records whether the item
            // existed before this load.
            bool newItem = true;
            var database = GetSitecoreDatabase(sitecoreDatabase);
            Item existingItem = null;
            Item rootItem = null;
            rootItem = database.GetItem(FixWildcardPath(itemPath));
            if (rootItem != null)
            {
                newItem = false;
            }
            // The reference keeps the raw path; asterisks are replaced only when it is turned into
            // a file path.
            var itemReference = new ItemReference(database.Name, itemPath);
            string serializedItemPath = GetSerializedItemPath(itemReference);
            var fileInfo = new FileInfo(serializedItemPath);
            // The folder is created only when both the file and its directory are missing; an
            // existing file implies an existing directory.
            if (!fileInfo.Exists && !fileInfo.Directory.Exists)
            {
                fileInfo.Directory.Create();
            }

            // Any file already at this path is overwritten, so the load below reads exactly the
            // bytes passed in.
            System.IO.File.WriteAllBytes(serializedItemPath, definition);

            // The same options, with ForceUpdate set, are used for every load in this method,
            // including the retry in the catch block.
            var loadOptions = new LoadOptions(database) { ForceUpdate = true };
            try
            {
                rootItem = Sitecore.Data.Serialization.Manager.LoadItem(serializedItemPath, loadOptions);
                if(existingItem != null)
                    existingItem.Delete();

                // For an item that did not exist before, the file is loaded once more if the new
                // item has a __Source value and once more again if it has a branch, so up to three
                // loads in all.
                if (newItem)
                {
                    var item = database.GetItem(FixWildcardPath(itemPath));
                    if (item != null && item.Fields["__Source"] != null && item.Fields["__Source"].HasValue)
                    {
                        Sitecore.Data.Serialization.Manager.LoadItem(serializedItemPath, loadOptions);
                    }

                    if (item != null && item.BranchId != Sitecore.Data.ID.Null)
                    {
                        Sitecore.Data.Serialization.Manager.LoadItem(serializedItemPath, loadOptions);
                    }
                }
            }
            catch (Exception ex)
            {
                // Only exceptions whose message contains "Failed to paste item:" are retried; any
                // other is logged as fatal and rethrown unchanged.
                if (!ex.Message.Contains("Failed to paste item:"))
                {
                    Log.Fatal("Failed to load item", ex, this);
                    throw;
                }
                else
                {
                    // All caches are cleared before the single retry; if the retry throws too,
                    // that exception reaches the caller.
                    CacheManager.ClearAllCaches();
                    rootItem = Sitecore.Data.Serialization.Manager.LoadItem(serializedItemPath, loadOptions);
                }
            }

            // The result comes from the first LoadItem call or from the retry; the extra loads for
            // new items do not change it.
            return rootItem != null;
        }
        /// <summary>
        /// The old file is deleted first, so the check after DumpItem shows that a new file was
        /// actually written.
        /// </summary>
        public byte[] SerializeItem(Item item)
        {
            var reference = new ItemReference(item);
            var path = GetSerializedItemPath(reference);

            if (System.IO.File.Exists(path))
            {
                System.IO.File.Delete(path);
            }
            Sitecore.Data.Serialization.Manager.DumpItem(path, item);
            if (!System.IO.File.Exists(path))
            {
                throw new ApplicationException("File not found. '" + path + "'");
            }
            return System.IO.File.ReadAllBytes(path);
        }

        /// <summary>
        /// Uses the same delete, dump, check and read sequence as SerializeItem, with the path
        /// taken from the role reference.
        /// </summary>
        public byte[] SerializeRole(string roleName)
        {
            var role = new Sitecore.Security.Serialization.RoleReference(roleName);

            var path = Sitecore.Data.Serialization.PathUtils.GetFilePath(role);

            if (System.IO.File.Exists(path))
            {
                System.IO.File.Delete(path);
            }
            Sitecore.Data.Serialization.Manager.DumpRole(path, role.Role);
            if (!System.IO.File.Exists(path))
            {
                throw new ApplicationException("File not found. '" + path + "'");
            }
            return System.IO.File.ReadAllBytes(path);
        }

        /// <summary>
        /// The folder is created if needed and any existing role file is overwritten before the
        /// role is loaded from it.
        /// </summary>
        public void DeserializeRole(string roleName, byte[] definition)
        {
            var path = Sitecore.Data.Serialization.PathUtils.GetFilePath(new Sitecore.Security.Serialization.RoleReference(roleName));
            string folder = System.IO.Path.GetDirectoryName(path);
            if (!System.IO.Directory.Exists(folder))
            {
                System.IO.Directory.CreateDirectory(folder);
            }

            System.IO.File.WriteAllBytes(path, definition);

            Sitecore.Data.Serialization.Manager.LoadRole(path);
        }

        private string FixWildcardPath(string path)
        {
            return path.Replace('*', '?');
        }

        /// <summary>
        /// Any exception from GetDatabase is swallowed, so a failed lookup and an unknown name both
        /// end in the same InvalidOperationException naming the id.
        /// </summary>
        private Database GetSitecoreDatabase(string sitecoreDatabase)
        {
            Database database = null;
            try
            {
                database = Database.GetDatabase(sitecoreDatabase);
            }
            catch
            {

            }

            if (database == null)
            {
                throw new InvalidOperationException(string.Format("The database configuration databases/database[@id='{0}'] could not be found.", sitecoreDatabase));
            }

            return database;
        }

        /// <summary>
        /// An item named "*" is stored under a file name containing "#asterisk" instead of an
        /// asterisk.
        /// </summary>
        private string GetSerializedItemPath(Sitecore.Data.Serialization.ItemReference itemReference)
        {
            return Sitecore.Data.Serialization.PathUtils.GetFilePath(itemReference.ToString()).Replace("*", "#asterisk");
        }
    }
}
