using SollaRo.SitecoreProject.VSIP.Utils;
using SollaRo.SitecoreProject.WebDeployClient.Contracts;
using SollaRo.SitecoreProject.WebDeployClient.Models;
using Sitecore;
using Sitecore.Configuration;
using Sitecore.Data;
using Sitecore.Data.Items;
using Sitecore.Globalization;
using Sitecore.Links;
using Sitecore.Resources;
using Sitecore.SecurityModel;
using System;
using System.Collections.Generic;
using System.Diagnostics;
using System.Linq;
using System.Reflection;
using System.Xml.Linq;

namespace SollaRo.SitecoreProject.WebDeployClient.Services
{
    internal class SitecoreConnectionService : ISitecoreConnection
    {
        IDeploymentStatus _deploymentStatusService = null;
        IRoleSerialization _roleSerialization;

        public SitecoreConnectionService(IDeploymentStatus deploymentStatusService)
        {
            _deploymentStatusService = deploymentStatusService;
            if (InternalIsSitecoreVersionOrHigher(13, 0, 0))
            {
                _roleSerialization = new InMemoryRoleSerialization();
            }
            else
            {
                _roleSerialization = new FileSystemRoleSerialization();
            }
        }

        #region ISitecoreConnection interface

        /// <summary>
        /// Gets the child items of the specified item.
        /// </summary>
        /// <param name="databaseName">Name of the database.</param>
        /// <param name="itemPath">The item's Guid.</param>
        /// <returns>A set of child items.</returns>
        public ChildItem[] GetChildItems(string databaseName, string itemPath)
        {
            Database db = Database.GetDatabase(databaseName);
            string fixedItemPath = FixWildcardPath(itemPath);
            Item item = db.GetItem(fixedItemPath);

            if(item == null || (itemPath.StartsWith("/") && item.Paths.FullPath.ToLower() != itemPath.ToLower()))
            {
                throw new Exception(string.Format("Item '{0}' not found.", itemPath));
            }

            return item.Children.Select(i => new ChildItem
            {
                Name = i.Name,
                ID = i.ID.ToGuid(),
                Icon = Images.GetThemedImageSource(i.Appearance.Icon),
                TemplateName = i.TemplateName,
                HasChildren = i.Children.Count > 0
            }).ToArray();
        }

        /// <summary>
        /// Gets the sitecore item CRC value.
        /// </summary>
        /// <param name="databaseName">Name of the database.</param>
        /// <param name="itemIDs">The item ids.</param>
        /// <returns>A list of CRCs</returns>
        public IItemCrc[] GetItemCrcList(string databaseName, List<Guid> itemIDs)
        {
            List<IItemCrc> list = new List<IItemCrc>();
            Database db = Database.GetDatabase(databaseName);

            foreach (Guid itemId in itemIDs)
            {
                uint? itemCrc = CalculateSitecoreItemCrc(db, itemId);
                if (itemCrc != null)
                {
                    list.Add(new ItemCrc
                    {
                        ItemId = itemId,
                        RevisionCrc = itemCrc.Value
                    });
                }
            }

            return list.ToArray();
        }

        /// <summary>
        /// Deletes the item.
        /// </summary>
        /// <param name="databaseName">Name of the database.</param>
        /// <param name="itemID">The item ID.</param>
        /// <param name="recursiveDeployAction">The recursive deploy action.</param>
        public void DeleteItem(string databaseName, Guid itemID, RecursiveDeployActions recursiveDeployAction)
        {
            Item item = Database.GetDatabase(databaseName).GetItem(new ID(itemID));

            if (item == null)
            {
                return;
            }

            if (IsOkToDelete(item))
            {
                switch (recursiveDeployAction)
                {
                    case RecursiveDeployActions.Delete:
                        item.Delete();
                        break;
                    case RecursiveDeployActions.SitecoreRecycle:
                        if (Settings.RecycleBinActive)
                        {
                            item.Recycle();
                        }
                        else
                        {
                            throw new InvalidOperationException("Sitecore RecycleBin is not active.");
                        }
                        break;
                }
            }
        }

        /// <summary>
        /// Loads the role.
        /// </summary>
        /// <param name="roleText">The role text.</param>
        public void LoadRole(string roleText)
        {
            _roleSerialization.LoadRole(roleText);
        }

        /// <summary>
        /// Executes the post deploy actions.
        /// </summary>
        /// <param name="deployActionsXml">The deploy actions XML.</param>
        public void ExecutePostDeployActions(string deployActionsXml)
        {
            Type loggingPostDeployActionHostType = Type.GetType("SollaRo.SitecoreProject.PackageInstallPostProcessor.BuiltIn.LoggingPostDeployActionHost, SollaRo.SitecoreProject.PackageInstallPostProcessor");

            if (loggingPostDeployActionHostType == null)
            {
                throw new InvalidOperationException("Could not create LoggingPostDeployActionHost. Please make sure the SollaRo.SitecoreProject.PackageInstallPostProcessor.dll has been deployed to the website /bin folder");
            }

            object virtualPostDeployActionHost = Activator.CreateInstance(loggingPostDeployActionHostType);
            XDocument doc = XDocument.Parse(deployActionsXml);

            using (IDisposable proxyDisabler = GetProxyDisablerClass())
            {
                foreach (XElement element in doc.Element("DeployedItems").Elements("PostDeployAction").OrderBy(e => { int order; return int.TryParse((string)e.Attribute("Order"), out order) ? order : 999; }))
                {
                    string typeName = element.Attribute("TypeName").Value;
                    string parameter = null;
                    if (element.Attribute("Parameter") != null)
                    {
                        parameter = element.Attribute("Parameter").Value;
                    }

                    _deploymentStatusService.LogInfo("Executing post deploy action '{0}' with parameter '{1}'", typeName, parameter);
                    if (!string.IsNullOrEmpty(typeName))
                    {
                        Type actionType = Type.GetType(typeName);
                        if (actionType == null)
                        {
                            throw new InvalidOperationException(string.Format("Could not create type {0}", typeName));
                        }

                        Type iPostDeployActionType = actionType.GetInterface("IPostDeployAction");
                        if (iPostDeployActionType == null)
                        {
                            throw new InvalidOperationException(string.Format("Type {0} does not implement IPostDeployAction interface", typeName));
                        }

                        MethodInfo runPostDeployAction = iPostDeployActionType.GetMethod("RunPostDeployAction");
                        object instance = Activator.CreateInstance(actionType);
                        runPostDeployAction.Invoke(instance, new object[] { doc, virtualPostDeployActionHost, parameter });
                        _deploymentStatusService.LogInfo("Post deploy action '{0}' complete", typeName);
                    }
                }
            }
        }

        #endregion


        #region Helpers

        internal static IDisposable GetProxyDisablerClass()
        {
            Assembly sitecoreAssembly = Assembly.GetAssembly(typeof(SecurityDisabler));

            if (sitecoreAssembly != null)
            {
                Type proxyDisablerClassType = sitecoreAssembly.GetType("Sitecore.Data.Proxies.ProxyDisabler");
                if (proxyDisablerClassType != null)
                {
                    return Activator.CreateInstance(proxyDisablerClassType) as IDisposable;
                }
            }

            return null;
        }

        /// <summary>
        /// Fixes the wildcard path.
        /// In WDS, * is used to represent any number of path characters.
        /// In Sitecore, ? is used instead.
        /// </summary>
        /// <param name="path">The path.</param>
        /// <returns>The updated path (the input path with the * characters replaced by ?)</returns>
        private string FixWildcardPath(string path)
        {
            return path.Replace('*', '?');
        }

        private static readonly ID RevisionFieldId = new ID("{8CDC337E-A112-42FB-BBB4-4143751E123F}");
        /// <summary>
        /// Calculates the CRC of a Sitecore item.
        /// Item CRC = item path & all languages & versions & the Revision field.
        /// </summary>
        /// <param name="db">The database.</param>
        /// <param name="itemId">The item identifier.</param>
        /// <returns>The item CRC value</returns>
        private uint? CalculateSitecoreItemCrc(Database db, Guid itemId)
        {
            Item item = db.GetItem(new ID(itemId));
            if (item == null)
            {
                return null;
            }

            Crc32 crc32 = new Crc32();

            //Item Path
            byte[] pathBytes = System.Text.Encoding.ASCII.GetBytes(item.Paths.FullPath);
            crc32.AddData(pathBytes);

            //get all item languages
            foreach (Language lang in item.Languages.OrderBy(l => l.Name))
            {
                Item langItem = item.Database.GetItem(item.ID, lang);
                if (langItem != null)
                {
                    //Item versions
                    if (langItem.Versions != null)
                    {
                        foreach (Item version in langItem.Versions.GetVersions().OrderBy(v => v.Version.Number))
                        {   //get the __Revision field
                            string revisionFieldContents = version[RevisionFieldId];
                            if (!string.IsNullOrEmpty(revisionFieldContents))
                            {
                                byte[] revisionBytes = System.Text.Encoding.ASCII.GetBytes(revisionFieldContents);
                                crc32.AddData(revisionBytes);
                            }
                        }
                    }
                }
            }

            return crc32.Crc32Value;
        }

        /// <summary>
        /// Determines if item is ok to delete
        /// </summary>
        /// <param name="item">The Sitecore item.</param>
        /// <returns><c>true</c> if ok to delete, otherwise <c>false</c></returns>
        private static bool IsOkToDelete(Item item)
        {
            //NOTE: This function exists in the VSIP. This is the same code
            //under the covers.
            //The function is not automatically included because it requires an Item object
            //This library does not wrap the Sitecore API. If it did, the functions
            //could simply be shared, or this function could simply be moved to the shared
            //library.

            if (item != null)
            {
                if (item.TemplateID == TemplateIDs.Template)
                {
                    ItemLink[] links = Globals.LinkDatabase.GetReferrers(item);

                    // Standard Values Items are auto-generated when an instance of the template is created - delete them
                    if (links.Length > 0 && !IsStandardValuesItem(item, links))
                    {
                        throw new InvalidOperationException(string.Format("The \"{0}\" template is in use.\n\nDelete all the items that are based on this template.", item.DisplayName));
                    }
                }

                foreach (Item child in item.Children)
                {
                    if (!IsOkToDelete(child))
                    {
                        return false;
                    }
                }
            }

            return true;
        }

        /// <summary>
        /// Determines whether [is standard values item].
        /// </summary>
        /// <param name="item">The item.</param>
        /// <param name="links">Links to item.</param>
        /// <returns>
        ///   <c>true</c> if [is standard values item]; otherwise, <c>false</c>.
        /// </returns>
        private static bool IsStandardValuesItem(Item item, ItemLink[] links)
        {
            if (links.Length != 1)
            {
                return false;
            }

            ItemLink link = links[0];

            Item standardValuesItem = ((TemplateItem)item).StandardValues;
            if (standardValuesItem == null)
            {
                return false;
            }

            return link.SourceItemID == standardValuesItem.ID || link.TargetItemID == standardValuesItem.ID;
        }

        /// <summary>
        /// Internals is sitecore version or higher.
        /// </summary>
        /// <param name="major">The major.</param>
        /// <param name="minor">The minor.</param>
        /// <param name="build">The build.</param>
        /// <param name="version">The version.</param>
        /// <returns><c>true</c> if [is sitecore version or higher] [the specified major]; otherwise, <c>false</c>.</returns>
        private static bool InternalIsSitecoreVersionOrHigher(int major, int minor, int build, int version = 0)
        {
            Assembly sitecoreAssembly = Assembly.GetAssembly(typeof(Item));
            FileVersionInfo versionInfo = FileVersionInfo.GetVersionInfo(sitecoreAssembly.Location);

            if (versionInfo.FileMajorPart != major)
            {
                return versionInfo.FileMajorPart > major;
            }
            if (versionInfo.FileMinorPart != minor)
            {
                return versionInfo.FileMinorPart > minor;
            }
            if (versionInfo.FileBuildPart != build)
            {
                return versionInfo.FileBuildPart > build;
            }
            return versionInfo.FilePrivatePart == version || versionInfo.FilePrivatePart > version;
        }
        #endregion
    }
}
