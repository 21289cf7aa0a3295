using System;
using System.Collections.Generic;
using System.Diagnostics;
using System.Linq;
using System.Reflection;
using System.Web.Services;
using System.Web.Services.Protocols;
using System.Xml;
using System.Xml.Linq;
using SollaRo.Padlock;
using SollaRo.SitecoreProject.Service.Packaging;
using SollaRo.SitecoreProject.Service.Services;
using SollaRo.SitecoreProject.Service.Services.Contracts;
using SollaRo.SitecoreProject.Utilities.TdsCore;
using SollaRo.SitecoreProject.VSIP.Utils;
using Sitecore;
using Sitecore.Caching;
using Sitecore.Configuration;
using Sitecore.Data;
using Sitecore.Data.Items;
using Sitecore.Data.Managers;
using Sitecore.Globalization;
using Sitecore.Links;
using Sitecore.Resources;
using Sitecore.Security.Accounts;

namespace SollaRo.SitecoreProject.Service
{
    /// <summary>
    /// The connector web service the Visual Studio package and the build tasks talk to
    /// </summary>
    [WebService(Namespace = "http://melmeto.com/")]
    [WebServiceBinding(ConformsTo = WsiProfiles.BasicProfile1_1)]
    public class TdsService : WebService
    {
        private static readonly ID RevisionFieldId = new ID("{8CDC337E-A112-42FB-BBB4-4143751E123F}");

        #region Connector

        [WebMethod]
        public VersionInfo Version()
        {
            FileVersionInfo fileVersion = FileVersionInfo.GetVersionInfo(typeof(TdsService).Assembly.Location);

            return new VersionInfo
            {
                MajorVersion = fileVersion.FileMajorPart,
                MinorVersion = fileVersion.FileMinorPart,
                FileBuild = fileVersion.FileBuildPart,
                FileRevision = fileVersion.FilePrivatePart
            };
        }

        [WebMethod]
        public bool CheckAccessGuid(string accessGuid)
        {
            return IsAccessGuidValid(accessGuid);
        }

        [WebMethod]
        public void Unlock(string key)
        {
            Padlocked(() =>
            {
                LicenseGuard.Activate(key);
                return true;
            });
        }

        [WebMethod]
        public void ResetKey()
        {
            LicenseGuard.Deactivate();
        }

        [WebMethod]
        public bool DatabaseCheck(string key, string sitecoreDatabase, string accessGuid)
        {
            return Run(key, accessGuid, () => Factory.GetDatabase(sitecoreDatabase) != null);
        }

        [WebMethod]
        public bool IsSitecoreVersionOrHigher(int major, int minor, int build, int version)
        {
            return InternalIsSitecoreVersionOrHigher(major, minor, build, version);
        }

        [WebMethod]
        public string GetSerializationSetting()
        {
            return Settings.GetSetting("Serialization.SerializationType", "default");
        }

        [WebMethod]
        public void ClearCache(string accessGuid)
        {
            Run(null, accessGuid, () =>
            {
                CacheManager.ClearAllCaches();
                return true;
            });
        }

        #endregion

        #region Items

        [WebMethod]
        public byte[] GetItem(string key, string sitecoreDatabase, string accessGuid, string itemIdOrPath)
        {
            return Run(key, accessGuid, () =>
            {
                Item item = GetSitecoreDatabase(sitecoreDatabase).GetItem(itemIdOrPath);
                if (item == null)
                {
                    throw new SoapException(string.Format("Item '{0}' not found.", itemIdOrPath), SoapException.ServerFaultCode);
                }

                return GetSerializer().SerializeItem(item);
            });
        }

        [WebMethod]
        public string GetItemPath(string sitecoreDatabase, string accessGuid, Guid itemId)
        {
            return Run(null, accessGuid, () =>
            {
                Item item = GetSitecoreDatabase(sitecoreDatabase).GetItem(new ID(itemId));
                return item == null ? null : item.Paths.FullPath;
            });
        }

        [WebMethod]
        public string GetItemIcon(string sitecoreDatabase, string accessGuid, string itemIdOrPath)
        {
            return Run(null, accessGuid, () =>
            {
                Item item = GetSitecoreDatabase(sitecoreDatabase).GetItem(itemIdOrPath);
                return item == null ? null : Images.GetThemedImageSource(item.Appearance.Icon);
            });
        }

        [WebMethod]
        public ChildItem[] GetChildren(string sitecoreDatabase, string accessGuid, string itemIdOrPath)
        {
            return Run(null, accessGuid, () =>
            {
                Item item = GetSitecoreDatabase(sitecoreDatabase).GetItem(FixWildcardPath(itemIdOrPath));
                if (item == null || (itemIdOrPath.StartsWith("/") && item.Paths.FullPath.ToLower() != itemIdOrPath.ToLower()))
                {
                    throw new Exception(string.Format("Item '{0}' not found.", itemIdOrPath));
                }

                return item.Children.Select(i => new ChildItem
                {
                    ID = i.ID.ToGuid(),
                    Name = i.Name,
                    TemplateName = i.TemplateName,
                    Icon = Images.GetThemedImageSource(i.Appearance.Icon),
                    HasChildren = i.HasChildren
                }).ToArray();
            });
        }

        [WebMethod]
        public bool HasChildren(string sitecoreDatabase, string accessGuid, string itemIdOrPath)
        {
            return Run(null, accessGuid, () =>
            {
                Item item = GetSitecoreDatabase(sitecoreDatabase).GetItem(itemIdOrPath);
                return item != null && item.HasChildren;
            });
        }

        [WebMethod]
        public bool ItemExists(string sitecoreDatabase, string accessGuid, string itemIdOrPath)
        {
            return Run(null, accessGuid, () => GetSitecoreDatabase(sitecoreDatabase).GetItem(itemIdOrPath) != null);
        }

        [WebMethod]
        public bool LoadItem(string key, string sitecoreDatabase, string accessGuid, string itemPath, byte[] definition)
        {
            return Run(key, accessGuid, () => GetSerializer().DeSerializeItem(sitecoreDatabase, itemPath, definition));
        }

        [WebMethod]
        public bool LoadItemField(string key, string sitecoreDatabase, string accessGuid, string itemIdOrPath, string languageName, int? version, string fieldIdOrName, string fieldValue)
        {
            return Run(key, accessGuid, () =>
            {
                Database database = GetSitecoreDatabase(sitecoreDatabase);
                Item item = database.GetItem(itemIdOrPath);
                if (item == null)
                {
                    return false;
                }

                Language language = string.IsNullOrEmpty(languageName) ? LanguageManager.DefaultLanguage : LanguageManager.GetLanguage(languageName, database);
                item = database.GetItem(item.ID, language, version.HasValue ? Sitecore.Data.Version.Parse(version.Value) : Sitecore.Data.Version.Latest);
                if (item == null)
                {
                    return false;
                }

                ID fieldId;
                Sitecore.Data.Fields.Field field = ID.TryParse(fieldIdOrName, out fieldId) ? item.Fields[fieldId] : item.Fields[fieldIdOrName];
                if (field == null)
                {
                    return false;
                }

                item.Editing.BeginEdit();
                field.Value = fieldValue;
                item.Editing.EndEdit();
                return true;
            });
        }

        [WebMethod]
        public bool DeleteItem(string key, string sitecoreDatabase, string accessGuid, string itemPath, DeleteActions action)
        {
            return Run(key, accessGuid, () =>
            {
                Item item = GetSitecoreDatabase(sitecoreDatabase).GetItem(itemPath);
                if (item == null)
                {
                    return false;
                }

                return RemoveItem(item, action);
            });
        }

        [WebMethod]
        public void SetItemTemplate(string key, string accessGuid, string sitecoreDatabase, string itemIdOrPath, string templateIdOrPath)
        {
            Run(key, accessGuid, () =>
            {
                Database database = GetSitecoreDatabase(sitecoreDatabase);
                Item item = database.GetItem(itemIdOrPath);
                if (item == null)
                {
                    throw new Exception(string.Format("Item '{0}' not found.", itemIdOrPath));
                }

                Item template = database.GetItem(templateIdOrPath);
                if (template == null)
                {
                    throw new Exception(string.Format("Template '{0}' not found.", templateIdOrPath));
                }

                item.Editing.BeginEdit();
                item.TemplateID = template.ID;
                item.Editing.EndEdit();
                return true;
            });
        }

        [WebMethod]
        public ArrayOfGuid CheckForMissingItems(string key, string accessGuid, string databaseName, ArrayOfGuid itemsToCheck)
        {
            return Run(key, accessGuid, () =>
            {
                Database database = GetSitecoreDatabase(databaseName);
                ArrayOfGuid missingItems = new ArrayOfGuid();
                missingItems.AddRange(itemsToCheck.Where(id => database.GetItem(new ID(id)) == null));
                return missingItems;
            });
        }

        [WebMethod]
        public ItemCrc[] GetItemCrcList(string key, string accessGuid, string databaseName, ArrayOfGuid itemIds)
        {
            return Run(key, accessGuid, () =>
            {
                Database database = GetSitecoreDatabase(databaseName);
                List<ItemCrc> list = new List<ItemCrc>();

                foreach (Guid itemId in itemIds)
                {
                    uint? itemCrc = CalculateSitecoreItemCrc(database, itemId);
                    if (itemCrc != null)
                    {
                        list.Add(new ItemCrc { ItemId = itemId, RevisionCrc = itemCrc.Value });
                    }
                }

                return list.ToArray();
            });
        }

        [WebMethod]
        public SitecoreFieldList[] GetFieldList(string key, string accessGuid, string databaseName)
        {
            return Run(key, accessGuid, () =>
            {
                Database database = GetSitecoreDatabase(databaseName);
                Dictionary<string, HashSet<SitecoreFieldList.FieldAndType>> sections = new Dictionary<string, HashSet<SitecoreFieldList.FieldAndType>>();

                foreach (Sitecore.Data.Templates.Template template in TemplateManager.GetTemplates(database).Values)
                {
                    foreach (Sitecore.Data.Templates.TemplateSection section in template.GetSections())
                    {
                        HashSet<SitecoreFieldList.FieldAndType> fields;
                        if (!sections.TryGetValue(section.Name, out fields))
                        {
                            fields = new HashSet<SitecoreFieldList.FieldAndType>();
                            sections.Add(section.Name, fields);
                        }

                        foreach (Sitecore.Data.Templates.TemplateField field in section.GetFields())
                        {
                            fields.Add(new SitecoreFieldList.FieldAndType { FieldName = field.Name, TypeName = field.Type });
                        }
                    }
                }

                return sections.Select(s => new SitecoreFieldList { SectionName = s.Key, FieldsInSection = s.Value.ToArray() }).ToArray();
            });
        }

        #endregion

        #region History

        [WebMethod]
        public HistoryItem[] GetHistory(string key, string accessGuid, string databaseName, string rootPath, DateTime startTime, int itemCount)
        {
            // The client pages back from now: each call asks for the entries up to the oldest one it has seen, newest first.
            return Run(key, accessGuid, () => GetHistoryItems(databaseName, DateTime.MinValue, startTime)
                .Where(h => h.ItemPath != null && h.ItemPath.StartsWith(rootPath ?? string.Empty, StringComparison.OrdinalIgnoreCase))
                .Reverse()
                .Take(itemCount)
                .ToArray());
        }

        [WebMethod]
        public HistoryItem[] GetLatestHistory(string key, string accessGuid, string databaseName, DateTime endTime)
        {
            return Run(key, accessGuid, () => GetHistoryItems(databaseName, endTime, DateTime.Now).ToArray());
        }

        #endregion

        #region Roles

        [WebMethod]
        public string[] GetKnownRoles(string key, string accessGuid)
        {
            return Run(key, accessGuid, () => Role.GetAll().Select(r => r.Name).ToArray());
        }

        [WebMethod]
        public byte[] GetRole(string key, string accessGuid, string roleName)
        {
            return Run(key, accessGuid, () => GetSerializer().SerializeRole(roleName));
        }

        [WebMethod]
        public void LoadRole(string key, string accessGuid, string roleName, byte[] definition)
        {
            Run(key, accessGuid, () =>
            {
                GetSerializer().DeserializeRole(roleName, definition);
                return true;
            });
        }

        [WebMethod]
        public void DeleteRole(string key, string accessGuid, string roleName)
        {
            Run(key, accessGuid, () =>
            {
                Role.Delete(roleName);
                return true;
            });
        }

        #endregion

        #region Deployment

        [WebMethod]
        public void ExecutePostDeployActions(string key, string accessGuid, string deployActionsXml)
        {
            Run(key, accessGuid, () =>
            {
                XDocument doc = XDocument.Parse(deployActionsXml);
                XElement root = doc.Root;
                ISitecoreSerializer serializer = GetSerializer();

                foreach (XElement role in root.Elements("RoleSerialized"))
                {
                    serializer.DeserializeRole(role.Attribute("Role").Value, Convert.FromBase64String(role.Value));
                }

                Dictionary<Guid, Database> itemDatabases = new Dictionary<Guid, Database>();
                XDocument deployedItems = new XDocument(new XElement("DeployedItems"));
                foreach (XElement publishItem in root.Elements("PublishItem"))
                {
                    Guid itemId = new Guid(publishItem.Attribute("ItemId").Value);
                    Database database = GetSitecoreDatabase(publishItem.Attribute("DataBase").Value);
                    itemDatabases[itemId] = database;
                    deployedItems.Root.Add(new XElement("DeployedItem", new XAttribute("Id", itemId), new XAttribute("Database", publishItem.Attribute("DataBase").Value),
                        new XAttribute("ItemIneligible", publishItem.Attribute("DeleteOnTarget").Value)));

                    if ((string)publishItem.Attribute("DeleteOnTarget") == "true")
                    {
                        Item item = database.GetItem(new ID(itemId));
                        DeleteActions action;
                        if (item != null && Enum.TryParse((string)root.Attribute("RecursiveDeployAction"), out action))
                        {
                            RemoveItem(item, action);
                        }
                    }
                }

                foreach (XElement sortOrder in root.Elements("PublishItemSortOrder"))
                {
                    SetDeployedField(itemDatabases, sortOrder.Attribute("ItemId").Value, "__Sortorder", null, sortOrder.Attribute("SortOrder").Value);
                }

                foreach (XElement field in root.Elements("PublishItemField"))
                {
                    SetDeployedField(itemDatabases, field.Attribute("ItemId").Value, field.Attribute("FieldName").Value, (string)field.Attribute("FieldLanguage"), field.Value);
                }

                foreach (XElement action in root.Elements("PostDeployAction"))
                {
                    string typeName = action.Attribute("ScriptPath").Value;
                    try
                    {
                        RunPostDeployAction(typeName, deployedItems);
                    }
                    catch (Exception ex)
                    {
                        if ((string)action.Attribute("IgnoreErrors") != "true")
                        {
                            throw;
                        }

                        LogUtil.Error(string.Format("Post deploy action '{0}' failed", typeName), ex, this);
                    }
                }

                return true;
            });
        }

        [WebMethod]
        public bool CheckIfInstalled(string key, string accessGuid, PackageInfo packageInfo)
        {
            return Run(key, accessGuid, () => PackageInstaller.ContainsPackage(packageInfo));
        }

        [WebMethod]
        public void StartPackageInstall(string key, string accessGuid, string packageName, byte[] packageBytes)
        {
            Run(key, accessGuid, () =>
            {
                PackageInstaller.StartInstall(Server, packageName, packageBytes);
                return true;
            });
        }

        [WebMethod]
        public PackageInstallStatus GetPackageInstallStatus(string key, string accessGuid)
        {
            return Run(key, accessGuid, () => PackageInstaller.GetStatus());
        }

        #endregion

        #region Helpers

        /// <summary>
        /// Checks the access guid and, while a connector key is registered, the caller's key, then runs the
        /// function in the connector's Sitecore context. A connector key failure reaches the client as a fault
        /// whose detail holds the connector's Code.
        /// </summary>
        private static T Run<T>(string key, string accessGuid, Func<T> func)
        {
            if (!IsAccessGuidValid(accessGuid))
            {
                throw new UnauthorizedAccessException("Invalid Access Guid. The access guid does not match the one of the Sitecore connector.");
            }

            return Padlocked(() =>
            {
                if (key != null && LicenseGuard.ActiveLicense != null)
                {
                    LicenseGuard.CheckRevocation(key);
                }

                return TDSExecutionContext.Wrap(func);
            });
        }

        private static T Padlocked<T>(Func<T> func)
        {
            try
            {
                return func();
            }
            catch (PadlockException ex)
            {
                XmlDocument doc = new XmlDocument();
                XmlNode detail = doc.CreateElement(SoapException.DetailElementName.Name, SoapException.DetailElementName.Namespace);
                XmlNode code = doc.CreateElement("Code");
                code.InnerText = ex.Code;
                detail.AppendChild(code);

                throw new SoapException(ex.Message ?? "The Sitecore connector is locked.", SoapException.ClientFaultCode, string.Empty, detail, ex);
            }
        }

        private static bool IsAccessGuidValid(string accessGuid)
        {
            ServiceConfiguration configuration = ServiceConfiguration.Configuration;
            Guid expected;
            Guid given;

            return configuration != null
                && Guid.TryParse(configuration.AccessGuid, out expected)
                && Guid.TryParse(accessGuid, out given)
                && expected == given;
        }

        private static Database GetSitecoreDatabase(string sitecoreDatabase)
        {
            Database database = Factory.GetDatabase(sitecoreDatabase);
            if (database == null)
            {
                throw new InvalidOperationException(string.Format("The database configuration databases/database[@id='{0}'] could not be found.", sitecoreDatabase));
            }

            return database;
        }

        private static ISitecoreSerializer GetSerializer()
        {
            if (InternalIsSitecoreVersionOrHigher(13, 0, 0, 0))
            {
                return new InMemorySerialization(Settings.GetSetting("Serialization.SerializationType", "default"));
            }

            return new FileSystemSerializer();
        }

        private static IEnumerable<HistoryItem> GetHistoryItems(string databaseName, DateTime from, DateTime to)
        {
            return GetSitecoreDatabase(databaseName).Engines.HistoryEngine.GetHistory(from, to)
                .OrderBy(e => e.Created)
                .Select(e =>
                {
                    HistoryAction action;
                    return new HistoryItem
                    {
                        EntryDate = e.Created,
                        ID = e.ItemId.ToGuid(),
                        ItemPath = e.ItemPath,
                        Action = Enum.TryParse(e.Action.ToString(), out action) ? action : HistoryAction.Unknown
                    };
                });
        }

        private static bool RemoveItem(Item item, DeleteActions action)
        {
            if (!IsOkToDelete(item))
            {
                return false;
            }

            switch (action)
            {
                case DeleteActions.Delete:
                    item.Delete();
                    break;
                case DeleteActions.SitecoreRecycle:
                    if (!Settings.RecycleBinActive)
                    {
                        throw new InvalidOperationException("Sitecore RecycleBin is not active.");
                    }

                    item.Recycle();
                    break;
            }

            return true;
        }

        private static bool IsOkToDelete(Item item)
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

            return true;
        }

        private static bool IsStandardValuesItem(Item item, ItemLink[] links)
        {
            if (links.Length != 1)
            {
                return false;
            }

            Item standardValuesItem = ((TemplateItem)item).StandardValues;
            if (standardValuesItem == null)
            {
                return false;
            }

            return links[0].SourceItemID == standardValuesItem.ID || links[0].TargetItemID == standardValuesItem.ID;
        }

        private static uint? CalculateSitecoreItemCrc(Database db, Guid itemId)
        {
            Item item = db.GetItem(new ID(itemId));
            if (item == null)
            {
                return null;
            }

            Crc32 crc32 = new Crc32();
            crc32.AddData(System.Text.Encoding.ASCII.GetBytes(item.Paths.FullPath));

            foreach (Language lang in item.Languages.OrderBy(l => l.Name))
            {
                Item langItem = item.Database.GetItem(item.ID, lang);
                if (langItem != null && langItem.Versions != null)
                {
                    foreach (Item version in langItem.Versions.GetVersions().OrderBy(v => v.Version.Number))
                    {
                        string revisionFieldContents = version[RevisionFieldId];
                        if (!string.IsNullOrEmpty(revisionFieldContents))
                        {
                            crc32.AddData(System.Text.Encoding.ASCII.GetBytes(revisionFieldContents));
                        }
                    }
                }
            }

            return crc32.Crc32Value;
        }

        private static void SetDeployedField(Dictionary<Guid, Database> itemDatabases, string itemId, string fieldName, string languageName, string value)
        {
            Guid id = new Guid(itemId);
            Database database;
            if (!itemDatabases.TryGetValue(id, out database))
            {
                return;
            }

            Item item = string.IsNullOrEmpty(languageName) ? database.GetItem(new ID(id)) : database.GetItem(new ID(id), LanguageManager.GetLanguage(languageName, database));
            if (item == null || item.Fields[fieldName] == null)
            {
                return;
            }

            item.Editing.BeginEdit();
            item[fieldName] = value;
            item.Editing.EndEdit();
        }

        /// <summary>
        /// Runs a post deploy action (a class implementing IPostDeployAction) with the logging host of the post processor.
        /// </summary>
        private void RunPostDeployAction(string typeName, XDocument doc)
        {
            Type loggingPostDeployActionHostType = Type.GetType("SollaRo.SitecoreProject.PackageInstallPostProcessor.BuiltIn.LoggingPostDeployActionHost, SollaRo.SitecoreProject.PackageInstallPostProcessor");
            if (loggingPostDeployActionHostType == null)
            {
                throw new InvalidOperationException("Could not create LoggingPostDeployActionHost. Please make sure the SollaRo.SitecoreProject.PackageInstallPostProcessor.dll has been deployed to the website /bin folder");
            }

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

            LogUtil.Info(string.Format("Executing post deploy action '{0}'", typeName), this);
            iPostDeployActionType.GetMethod("RunPostDeployAction").Invoke(Activator.CreateInstance(actionType), new object[] { doc, Activator.CreateInstance(loggingPostDeployActionHostType), null });
            LogUtil.Info(string.Format("Post deploy action '{0}' complete", typeName), this);
        }

        private static bool InternalIsSitecoreVersionOrHigher(int major, int minor, int build, int version)
        {
            FileVersionInfo versionInfo = FileVersionInfo.GetVersionInfo(typeof(Item).Assembly.Location);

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
            return versionInfo.FilePrivatePart >= version;
        }

        private static string FixWildcardPath(string path)
        {
            return path.Replace('*', '?');
        }

        #endregion
    }
}
