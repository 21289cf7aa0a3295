/*
 * Exposes Sitecore content databases over SOAP so a remote client can list, compare, read and
 * write items, fields and versions, search, read change history and clear caches. Each web method
 * runs the shared access-GUID check, most of them inside a RazlOperationWrapper block, and passes
 * every exception through CreateSoapException, which logs it and builds the fault. Reads go
 * through MapItemProperties, which adds a CRC of per-version revision values and a last-updated
 * date, and through CreateField, which returns UTF-8 value bytes or an MD5 of blob data. Writes
 * set shared fields, then rebuild versions, then unversioned fields per language. History comes
 * from the history engine or a reflected extension assembly, chosen once by Sitecore major
 * version.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Diagnostics;
using System.IO;
using System.Linq;
using System.Reflection;
using System.Text;
using System.Xml.Linq;
using System.Web;
using System.Web.Services;
using Sitecore.Data;
using Sitecore.Data.Engines;
using Sitecore.Data.Fields;
using Sitecore.Data.Items;
using Sitecore.Configuration;
using Sitecore.Data.Managers;
using System.Security.Cryptography;
using System.Web.Services.Protocols;
using System.Xml;
using Sitecore.Globalization;
using Sitecore.Diagnostics;
using Sitecore;
using Version = Sitecore.Data.Version;
using FieldInfo = SollaRo.Razl.Service.Models.FieldInfo;
using Sitecore.Web;
using Sitecore.Search;
using Sitecore.Caching;
using Sitecore.StringExtensions;
using Sitecore.Links;
using SollaRo.SitecoreProject.VSIP.Utils;
using SollaRo.Razl.Service.Data;
using SollaRo.Razl.Service.Models;

namespace SollaRo.Razl.Service
{
    /// <summary>
    /// Summary description for RazlService
    /// </summary>
    [WebService(Namespace = "http://razl.example/")]
    [WebServiceBinding(ConformsTo = WsiProfiles.BasicProfile1_1)]
    [ToolboxItem(false)]
    public class RazlService : System.Web.Services.WebService
    {
        #region Constants
        /// <summary>
        /// Resource name of the extension assembly
        /// </summary>
        private const string ExtensionsAssemblyName = "SollaRo.Razl.Service.EmbeddedResources.SollaRo.Razl.Service.Extensions.dll";

        /// <summary>
        /// Fully qualified type name of the HistoryEngineExtensions class that contains GetLatestHistoryUsingIndex method
        /// </summary>
        private const string HistoryEngineExtensionsTypeName = "SollaRo.Razl.Service.Extensions.HistoryEngineExtensions";

        /// <summary>
        /// method name for GetLatestHistoryUsingIndex
        /// </summary>
        private const string GetLatestHistoryUsingIndexMethodName = "GetLatestHistoryUsingIndex";

        /// <summary>
        /// sc revision field id
        /// </summary>
        private static readonly ID RevisionFieldId = new ID("{8CDC337E-A112-42FB-BBB4-4143751E123F}");

        /// <summary>
        /// Indicates whether to use the User History table or the alternate method
        /// </summary>
        private static readonly bool userHistoryTable = UseHistoryEngine();

        /// <summary>
        /// The extension assembly, loaded once from the embedded resource
        /// </summary>
        private static Assembly extensionsAssembly;
        #endregion

        #region Web Methods
        /// <summary>
        /// gets the version of the Razl service
        /// </summary>
        /// <param name="accessGuid"></param>
        /// <returns></returns>
        [WebMethod]
        public VersionInfo Version(Guid accessGuid)
        {
            // Unlike most web methods below, this one runs without a RazlOperationWrapper; only
            // the request flag and the access check come before the version is read.
            try
            {
                // Marks the current request in the Sitecore context item bag under
                // "IsRazlRequest", so code running later in the same request can see that the
                // request came through this service.
                Sitecore.Context.Items.Add("IsRazlRequest", true);
                // Runs the shared access check before anything is read. Whatever it throws is
                // caught below and turned into a SOAP fault, so a client with a bad GUID gets a
                // fault rather than version data.
                Utilities.CheckAccessGuid(accessGuid);
                // Reads the file version of the executing assembly, which is the assembly holding
                // this service, not the Sitecore kernel. Its four parts fill the four numeric
                // fields of the result.
                FileVersionInfo version = FileVersionInfo.GetVersionInfo(Assembly.GetExecutingAssembly().Location);
                // AccessGuidOk compares the GUID's ToString form, which is lowercase and
                // hyphenated with no braces, to the configured text by exact string equality. A
                // configured value in upper case or wrapped in braces therefore reports false even
                // for the same GUID.
                return new VersionInfo()
                {
                    MajorVersion = version.FileMajorPart,
                    MinorVersion = version.FileMinorPart,
                    FileBuild = version.FileBuildPart,
                    FileRevision = version.FilePrivatePart,
                    AccessGuidOk = accessGuid.ToString() == ServiceConfiguration.Configuration.AccessGuid
                };
            }
            catch (Exception ex)
            {
                // Every web method rethrows through CreateSoapException, so the client always
                // receives a SoapException carrying the message chain, and the full exception is
                // written to the Sitecore error log.
                throw CreateSoapException(ex);
            }
        }

        /// <summary>
        /// Gets the Sitecore databases
        /// </summary>
        /// <param name="accessGuid"></param>
        /// <returns></returns>
        [WebMethod]
        public DatabaseInfo[] GetSitecoreDatabases(Guid accessGuid)
        {
            try
            {
                // The wrapper is created before the access check and is disposed when the block
                // ends, whether it returns or throws, so it brackets the whole operation including
                // the check.
                using (var razlOperationWrapper = new RazlOperationWrapper())
                {
                    Utilities.CheckAccessGuid(accessGuid);
                    List<DatabaseInfo> databases = new List<DatabaseInfo>();
                    // Walks every database name known to the configuration factory. Each name is
                    // resolved to a Database instance so its connection string name and icon can
                    // be read.
                    foreach (string database in Sitecore.Configuration.Factory.GetDatabaseNames())
                    {
                        var db = Sitecore.Data.Database.GetDatabase(database);
                        // A database with no connection string name is left out, so the client
                        // only sees databases backed by a connection string.
                        if (!string.IsNullOrEmpty(db.ConnectionStringName))
                        {
                            DatabaseInfo di = new DatabaseInfo();
                            di.Name = db.Name;
                            string icon = db.Icon;
                            if (!string.IsNullOrEmpty(icon))
                            {
                                // The raw icon setting is turned into a themed image source path
                                // that the client can request; a database with no icon keeps a
                                // null Icon.
                                di.Icon = Sitecore.Resources.Images.GetThemedImageSource(icon);
                            }
                            databases.Add(di);
                        }
                    }
                    return databases.ToArray();
                }
            }
            catch (Exception ex)
            {
                throw CreateSoapException(ex);
            }
        }

        /// <summary>
        /// Get the items in a specific database
        /// </summary>
        /// <param name="database"></param>
        /// <param name="parentId"></param>
        /// <returns></returns>
        [WebMethod]
        public ItemProperties[] GetSitecoreItems(Guid accessGuid, string database, Guid parentId)
        {
            try
            {
                using (var razlOperationWrapper = new RazlOperationWrapper())
                {
                    Utilities.CheckAccessGuid(accessGuid);
                    List<ItemProperties> items = new List<ItemProperties>();
                    Sitecore.Data.Database dbItem = Sitecore.Data.Database.GetDatabase(database);
                    // Guid.Empty asks for the tree root. The reply is then a one-element array
                    // holding the root item itself, not its children, which lets a client start
                    // browsing with no known ID.
                    if (parentId == Guid.Empty)
                    {
                        ItemProperties item = MapItemProperties(dbItem.GetRootItem());
                        items.Add(item);
                    }
                    else
                    {
                        // An unknown parent ID gives an empty array instead of a fault, so the
                        // client cannot tell a missing parent from a childless one.
                        Item parent = dbItem.GetItem(new ID(parentId));
                        if (parent != null)
                        {
                            // IgnoreSecurity makes the listing include children that the context
                            // user could not normally read.
                            foreach (Item child in parent.GetChildren(Sitecore.Collections.ChildListOptions.IgnoreSecurity))
                            {
                                ItemProperties item = MapItemProperties(child);
                                // MapItemProperties returns null only for a null item, so this
                                // guard keeps null entries out of the reply array.
                                if (item != null)
                                {
                                    items.Add(item);
                                }
                            }
                        }
                    }
                    return items.ToArray();
                }
            }
            catch (Exception ex)
            {
                throw CreateSoapException(ex);
            }
        }

        /// <summary>
        /// Get all items in the specified database that the specified itemId links to
        /// </summary>
        /// <param name="accessGuid"></param>
        /// <param name="database"></param>
        /// <param name="itemId"></param>
        /// <returns></returns>
        [WebMethod]
        public ItemProperties[] GetReferencedItems(Guid accessGuid, string database, Guid itemId)
        {
            try
            {
                using (var razlOperationWrapper = new RazlOperationWrapper())
                {
                    Utilities.CheckAccessGuid(accessGuid);
                    List<ItemProperties> items = new List<ItemProperties>();
                    // A missing source item gives an empty array. Links are read from the link
                    // database, not by parsing field values here.
                    Item itemSource = Sitecore.Data.Database.GetDatabase(database).GetItem(new ID(itemId));
                    if (itemSource != null)
                    {
                        // GetReferences returns the outgoing links recorded for the source item,
                        // one ItemLink per reference. Two references to the same target yield two
                        // entries, and no de-duplication is done.
                        ItemLink[] links = Sitecore.Configuration.Factory.GetLinkDatabase().GetReferences(itemSource);
                        foreach (ItemLink link in links)
                        {
                            // GetTargetItem may give null when the target cannot be resolved;
                            // MapItemProperties then returns null and the guard below skips it.
                            ItemProperties item = MapItemProperties(link.GetTargetItem());
                            if (item != null)
                            {
                                items.Add(item);
                            }
                        }
                    }
                    return items.ToArray();
                }
            }
            catch (Exception ex)
            {
                throw CreateSoapException(ex);
            }
        }

        /// <summary>
        /// Get all items in the specified database that link to the specified itemId
        /// </summary>
        /// <param name="accessGuid"></param>
        /// <param name="database"></param>
        /// <param name="itemId"></param>
        /// <returns></returns>
        [WebMethod]
        public ItemProperties[] GetReferredItems(Guid accessGuid, string database, Guid itemId)
        {
            try
            {
                using (var razlOperationWrapper = new RazlOperationWrapper())
                {
                    Utilities.CheckAccessGuid(accessGuid);
                    List<ItemProperties> items = new List<ItemProperties>();
                    Item currentItem = null;
                    currentItem = Sitecore.Data.Database.GetDatabase(database).GetItem(new ID(itemId));
                    if (currentItem != null)
                    {
                        // GetReferrers is the reverse lookup of GetReferences: each link whose
                        // target is this item, so the source item of each link is mapped.
                        ItemLink[] links = Sitecore.Configuration.Factory.GetLinkDatabase().GetReferrers(currentItem);
                        foreach (ItemLink link in links)
                        {
                            // The source item, not the target, is mapped here, because each
                            // referrer link points at the current item and its source is the item
                            // that holds the reference.
                            ItemProperties item = MapItemProperties(link.GetSourceItem());
                            if (item != null)
                            {
                                items.Add(item);
                            }
                        }
                    }
                    return items.ToArray();
                }
            }
            catch (Exception ex)
            {
                throw CreateSoapException(ex);
            }
        }

        /// <summary>
        /// moves an item from a source to new desitnation parent
        /// </summary>
        /// <param name="accessGuid"></param>
        /// <param name="database"></param>
        /// <param name="itemId"></param>
        /// <param name="newParentId"></param>
        [WebMethod]
        public void MoveItem(Guid accessGuid, string database, Guid itemId, Guid newParentId)
        {
            // Both the item and the new parent must exist in the named database; otherwise a plain
            // Exception naming the missing GUID becomes the SOAP fault message.
            try
            {
                using (var razlOperationWrapper = new RazlOperationWrapper())
                {
                    Utilities.CheckAccessGuid(accessGuid);
                    Sitecore.Data.Database db = Sitecore.Data.Database.GetDatabase(database);
                    Item item = db.GetItem(new ID(itemId));
                    if (item == null)
                    {
                        throw new Exception(string.Format("Could not find item {0}", itemId));
                    }
                    Item parent = db.GetItem(new ID(newParentId));
                    if (parent == null)
                    {
                        throw new Exception(string.Format("Could not find parent item {0}", newParentId));
                    }
                    // The item keeps its ID and is moved with its subtree under the new parent.
                    item.MoveTo(parent);
                }
            }
            catch (Exception ex)
            {
                throw CreateSoapException(ex);
            }
        }

        /// <summary>
        /// gets the server information
        /// </summary>
        /// <param name="accessGuid"></param>
        /// <returns></returns>
        [WebMethod]
        public ServerInformation GetServerInformation(Guid accessGuid)
        {
            try
            {
                using (var razlOperationWrapper = new RazlOperationWrapper())
                {
                    Utilities.CheckAccessGuid(accessGuid);
                    ServerInformation si = new ServerInformation();
                    // ServiceVersion takes the full dotted file version string of this service
                    // assembly, while Version and Info describe the Sitecore installation itself.
                    FileVersionInfo version = FileVersionInfo.GetVersionInfo(Assembly.GetExecutingAssembly().Location);
                    si.Version = Sitecore.Configuration.About.Version;
                    si.Info = Sitecore.Configuration.About.VersionInformation();
                    si.Machine = System.Environment.MachineName;
                    si.ServiceVersion = version.FileVersion;
                    List<SiteInformation> sites = new List<SiteInformation>();
                    // Sites bound to the "core" database or to no database are left out, so only
                    // content sites are reported. The "core" test comes first, so a null Database
                    // fails only the second, null-tolerant check.
                    foreach (SiteInfo sitecoreSite in Sitecore.Configuration.Factory.GetSiteInfoList().Where(x => x.Database != "core" && !x.Database.IsNullOrEmpty()))
                    {
                        SiteInformation site = new SiteInformation();
                        site.Name = sitecoreSite.Name;
                        site.Host = sitecoreSite.HostName;
                        sites.Add(site);
                    }

                    // Only the site name and host name are copied; an empty site list yields an
                    // empty array rather than null.
                    si.Sites = sites.ToArray();

                    return si;
                }
            }
            catch (Exception ex)
            {
                throw CreateSoapException(ex);
            }
        }

        /// <summary>
        /// gets item properties for an array of items
        /// </summary>
        /// <param name="database"></param>
        /// <param name="itemIds"></param>
        /// <returns></returns>
        [WebMethod]
        public ItemProperties[] GetMultipleItemProperties(Guid accessGuid, string database, Guid[] itemIds)
        {
            try
            {
                using (var razlOperationWrapper = new RazlOperationWrapper())
                {
                    Utilities.CheckAccessGuid(accessGuid);
                    Sitecore.Data.Database db = Sitecore.Data.Database.GetDatabase(database);
                    List<ItemProperties> properties = new List<ItemProperties>();
                    // IDs that match no item are dropped silently, so the reply can be shorter
                    // than the input and positions do not line up; a client must match entries by
                    // Id.
                    foreach (Guid itemId in itemIds)
                    {
                        Item item = db.GetItem(new ID(itemId));
                        if (item != null)
                        {
                            properties.Add(MapItemProperties(item));
                        }
                    }
                    return properties.ToArray();
                }
            }
            catch (Exception ex)
            {
                throw CreateSoapException(ex);
            }
        }

        /// <summary>
        /// Get the properties of a Sitecore item
        /// </summary>
        /// <param name="database"></param>
        /// <param name="itemId"></param>
        /// <returns></returns>
        [WebMethod]
        public ItemProperties GetItemProperties(Guid accessGuid, string database, Guid itemId)
        {
            try
            {
                using (var razlOperationWrapper = new RazlOperationWrapper())
                {
                    Utilities.CheckAccessGuid(accessGuid);
                    // A missing item reaches MapItemProperties as null and the method returns
                    // null, so the client gets a null reply rather than a fault.
                    return MapItemProperties(Sitecore.Data.Database.GetDatabase(database).GetItem(new ID(itemId)));
                }
            }
            catch (Exception ex)
            {
                throw CreateSoapException(ex);
            }
        }

        /// <summary>
        /// Get the details of a Sitecore item i.e. shared/versioned/unversioned field details
        /// (String only version)
        /// </summary>
        /// <param name="database"></param>
        /// <param name="itemId"></param>
        /// <returns></returns>
        [WebMethod]
        public ItemDetails GetItemDetails(Guid accessGuid, string database, Guid itemId)
        {
            // Builds three groups of field values: shared fields once, versioned fields per
            // version number and language, and unversioned fields per language.
            try
            {
                using (var razlOperationWrapper = new RazlOperationWrapper())
                {
                    Utilities.CheckAccessGuid(accessGuid);
                    ItemDetails details = new ItemDetails();
                    Sitecore.Data.Database db = Sitecore.Data.Database.GetDatabase(database);
                    Item item = db.GetItem(new ID(itemId));
                    if (item == null)
                    {
                        // A missing item yields a null reply rather than a fault.
                        return null;
                    }
                    ItemProperties properties = MapItemProperties(item);
                    details.Properties = properties;

                    // With no template the properties are still returned, with all three field
                    // arrays empty rather than null, so callers can iterate them safely.
                    if (item.Template == null)
                    {
                        details.SharedFields = new FieldInfo[0];
                        details.Unversioned = new FieldLanguageInfo[0];
                        details.VersionedFields = new FieldInfoVersioned[0];
                        return details;
                    }
                    // The template's field list decides which fields are read in all three passes
                    // below, so only fields the template defines are reported.
                    TemplateFieldItem[] templateFields = item.Template.Fields;


                    List<FieldInfo> sharedFields = new List<FieldInfo>();
                    foreach (TemplateFieldItem templateField in templateFields)
                    {
                        // Shared fields hold one value for every language and version, so reading
                        // them from the item as first loaded is enough.
                        Field field = item.Fields[templateField.ID];
                        if (field.Shared)
                        {
                            // CreateField returns null for a field with no definition, and such
                            // fields are left out of the reply.
                            FieldInfo fieldInfo = CreateField(field);
                            if (fieldInfo != null)
                            {
                                sharedFields.Add(fieldInfo);
                            }
                        }
                    }
                    details.SharedFields = sharedFields.ToArray();

                    // Maps each version number to the languages that have it. Example: English
                    // with versions 1 and 2 and German with version 1 give {1: [en, de], 2: [en]}.
                    Dictionary<Version, List<Language>> versions = new Dictionary<Version, List<Language>>();
                    foreach (Language language in item.Languages)
                    {
                        // Reloads the item in each language so its own version list can be read;
                        // the item as first loaded only shows one language.
                        Item langItem = db.GetItem(item.ID, language);
                        if (langItem != null && langItem.Versions != null)
                        {
                            foreach (Version number in langItem.Versions.GetVersionNumbers())
                            {
                                List<Language> addedLanguages;
                                if (versions.ContainsKey(number))
                                {
                                    addedLanguages = versions[number];
                                }
                                else
                                {
                                    addedLanguages = new List<Language>();
                                    versions.Add(number, addedLanguages);
                                }
                                addedLanguages.Add(language);
                            }
                        }
                    }

                    // Switches off filtering on the context site before the per-version reads, and
                    // the flag is left set after this method.
                    Sitecore.Context.Site.DisableFiltering = true;
                    // Versions are sent in ascending number order whatever order the dictionary
                    // holds them in, e.g. 1, 2, 3.
                    IEnumerable<Version> orderedVersions = versions.Keys.OrderBy(v => v.Number);
                    List<FieldInfoVersioned> versionedFields = new List<FieldInfoVersioned>();
                    foreach (Version version in orderedVersions)
                    {
                        FieldInfoVersioned fieldVersion = new FieldInfoVersioned();
                        versionedFields.Add(fieldVersion);
                        fieldVersion.Number = version.Number;

                        List<FieldLanguageInfo> langFields = new List<FieldLanguageInfo>();
                        // Languages inside a version are sorted by name so the same item always
                        // serialises in the same order, which keeps comparisons on the client
                        // stable.
                        IEnumerable<Language> orderedLanguages = versions[version].OrderBy(l => l.Name);
                        foreach (Language vLanguage in orderedLanguages)
                        {
                            // Loads the exact language and version. If that load gives null, the
                            // language is left out of this version's list.
                            Item vItem = db.GetItem(item.ID, vLanguage, version);
                            if (vItem != null)
                            {
                                FieldLanguageInfo langField = new FieldLanguageInfo();
                                langField.Name = vLanguage.Name;
                                langField.DisplayName = vLanguage.CultureInfo.DisplayName;
                                langFields.Add(langField);

                                List<FieldInfo> verFields = new List<FieldInfo>();
                                foreach (TemplateFieldItem templateField in templateFields)
                                {
                                    Field field = vItem.Fields[templateField.ID];
                                    // A field counts as versioned only when it is neither shared
                                    // nor unversioned; the other two kinds are reported in their
                                    // own passes.
                                    if (!field.Shared && !field.Unversioned)
                                    {
                                        FieldInfo fieldInfo = CreateField(field);
                                        if (fieldInfo != null)
                                        {
                                            verFields.Add(fieldInfo);
                                        }
                                    }
                                }
                                langField.Fields = verFields.ToArray();
                            }
                        }
                        fieldVersion.Languages = langFields.ToArray();
                    }
                    details.VersionedFields = versionedFields.ToArray();

                    // Unversioned values differ by language but not by version, so each language
                    // is read once, from its latest version.
                    List<FieldLanguageInfo> unversionedFields = new List<FieldLanguageInfo>();
                    foreach (Language language in item.Languages)
                    {
                        Item langItem = db.GetItem(item.ID, language);
                        if (langItem != null)
                        {
                            FieldLanguageInfo fieldSet = new FieldLanguageInfo();
                            fieldSet.Name = language.Name;
                            fieldSet.DisplayName = language.CultureInfo.DisplayName;
                            unversionedFields.Add(fieldSet);
                            List<FieldInfo> langFields = new List<FieldInfo>();
                            foreach (TemplateFieldItem templateField in templateFields)
                            {
                                // The field is read from the language item, because unversioned
                                // values are stored per language.
                                Field field = langItem.Fields[templateField.ID];
                                // Only fields that are unversioned and not shared are collected; a
                                // field flagged both ways has already gone into the shared list.
                                if (!field.Shared && field.Unversioned)
                                {
                                    FieldInfo fieldInfo = CreateField(field);
                                    if (fieldInfo != null)
                                    {
                                        langFields.Add(fieldInfo);
                                    }
                                }
                            }
                            fieldSet.Fields = langFields.ToArray();
                        }
                    }
                    details.Unversioned = unversionedFields.ToArray();

                    return details;
                }
            }
            catch (Exception ex)
            {
                throw CreateSoapException(ex);
            }
        }

        /// <summary>
        /// Gets multiple item details for an array of itemIds
        /// </summary>
        /// <param name="database"></param>
        /// <param name="itemIds"></param>
        /// <returns></returns>
        [WebMethod]
        public ItemDetailsEx[] GetMultipleItemDetails(Guid accessGuid, string database, Guid[] itemIds)
        {
            try
            {
                using (var razlOperationWrapper = new RazlOperationWrapper())
                {
                    Utilities.CheckAccessGuid(accessGuid);
                    List<ItemDetailsEx> detailsList = new List<ItemDetailsEx>();
                    foreach (Guid itemId in itemIds)
                    {
                        // One result entry is produced for every requested ID, in input order,
                        // carrying that ID, so missing items keep their position with null
                        // Properties and unset field arrays.
                        ItemDetailsEx details = new ItemDetailsEx();
                        details.ItemId = itemId;
                        // The database is looked up again for every requested ID.
                        Sitecore.Data.Database db = Sitecore.Data.Database.GetDatabase(database);
                        Item item = db.GetItem(new ID(itemId));
                        if (item == null)
                        {
                            // A missing item gets null properties and no field arrays, while its
                            // ItemId still tells the client which request it answers.
                            details.Properties = null;
                        }
                        else
                        {
                            ItemProperties properties = MapItemProperties(item);
                            details.Properties = properties;
                            // An item with no template is returned with empty field sets.
                            if (item.Template == null)
                            {
                                // The entry is added here because the continue below skips the Add
                                // at the end of the loop body.
                                details.SharedFields = new FieldInfo[0];
                                details.Unversioned = new FieldLanguageInfo[0];
                                details.VersionedFields = new FieldInfoVersioned[0];
                                detailsList.Add(details);
                                continue;
                            }
                            // Everything from here builds the same shared, versioned and
                            // unversioned groups as GetItemDetails, but for each item of the
                            // batch.
                            TemplateFieldItem[] templateFields = item.Template.Fields;

                            List<FieldInfo> sharedFields = new List<FieldInfo>();
                            foreach (TemplateFieldItem templateField in templateFields)
                            {
                                Field field = item.Fields[templateField.ID];
                                if (field.Shared)
                                {
                                    FieldInfo fieldInfo = CreateField(field);
                                    if (fieldInfo != null)
                                    {
                                        sharedFields.Add(fieldInfo);
                                    }
                                }
                            }
                            details.SharedFields = sharedFields.ToArray();

                            // Version number to languages map for this item, e.g. fr with versions
                            // 1 and 3 adds fr under keys 1 and 3.
                            Dictionary<Version, List<Sitecore.Globalization.Language>> versions = new Dictionary<Version, List<Sitecore.Globalization.Language>>();
                            foreach (Sitecore.Globalization.Language language in item.Languages)
                            {
                                Item langItem = db.GetItem(item.ID, language);
                                if (langItem != null && langItem.Versions != null)
                                {
                                    foreach (var number in langItem.Versions.GetVersionNumbers())
                                    {
                                        List<Sitecore.Globalization.Language> addedLanguages;
                                        if (versions.ContainsKey(number))
                                        {
                                            addedLanguages = versions[number];
                                        }
                                        else
                                        {
                                            addedLanguages = new List<Sitecore.Globalization.Language>();
                                            versions.Add(number, addedLanguages);
                                        }
                                        addedLanguages.Add(language);
                                    }
                                }
                            }

                            // Site filtering is switched off on the context site before each
                            // item's versioned reads.
                            Sitecore.Context.Site.DisableFiltering = true;
                            // Versions go out in ascending number order so two databases produce
                            // comparable lists.
                            IEnumerable<Sitecore.Data.Version> orderedVersions = versions.Keys.OrderBy(v => v.Number);
                            List<FieldInfoVersioned> versionedFields = new List<FieldInfoVersioned>();
                            foreach (Sitecore.Data.Version version in orderedVersions)
                            {
                                FieldInfoVersioned fieldVersion = new FieldInfoVersioned();
                                versionedFields.Add(fieldVersion);
                                fieldVersion.Number = version.Number;

                                List<FieldLanguageInfo> langFields = new List<FieldLanguageInfo>();
                                // Language names set the order inside each version, matching
                                // GetItemDetails.
                                IEnumerable<Sitecore.Globalization.Language> orderedLanguages = versions[version].OrderBy(l => l.Name);
                                foreach (Sitecore.Globalization.Language vLanguage in orderedLanguages)
                                {
                                    // A null load for a language and version pair means that pair
                                    // is left out of the list.
                                    Item vItem = db.GetItem(item.ID, vLanguage, version);
                                    if (vItem != null)
                                    {
                                        FieldLanguageInfo langField = new FieldLanguageInfo();
                                        langField.Name = vLanguage.Name;
                                        langField.DisplayName = vLanguage.CultureInfo.DisplayName;
                                        langFields.Add(langField);

                                        List<FieldInfo> verFields = new List<FieldInfo>();
                                        foreach (TemplateFieldItem templateField in templateFields)
                                        {
                                            Field field = vItem.Fields[templateField.ID];
                                            // Only fields that are neither shared nor unversioned
                                            // belong in the per-version lists.
                                            if (!field.Shared && !field.Unversioned)
                                            {
                                                FieldInfo fieldInfo = CreateField(field);
                                                if (fieldInfo != null)
                                                {
                                                    verFields.Add(fieldInfo);
                                                }
                                            }
                                        }
                                        langField.Fields = verFields.ToArray();
                                    }
                                }
                                fieldVersion.Languages = langFields.ToArray();
                            }
                            details.VersionedFields = versionedFields.ToArray();

                            // One unversioned field set per language, read from that language's
                            // latest version.
                            List<FieldLanguageInfo> unversionedFields = new List<FieldLanguageInfo>();
                            foreach (Sitecore.Globalization.Language language in item.Languages)
                            {
                                Item langItem = db.GetItem(item.ID, language);
                                if (langItem != null)
                                {
                                    FieldLanguageInfo fieldSet = new FieldLanguageInfo();
                                    fieldSet.Name = language.Name;
                                    fieldSet.DisplayName = language.CultureInfo.DisplayName;
                                    unversionedFields.Add(fieldSet);
                                    List<FieldInfo> langFields = new List<FieldInfo>();
                                    foreach (TemplateFieldItem templateField in templateFields)
                                    {
                                        Field field = langItem.Fields[templateField.ID];
                                        // Shared fields are excluded even when they are also
                                        // flagged unversioned.
                                        if (!field.Shared && field.Unversioned)
                                        {
                                            FieldInfo fieldInfo = CreateField(field);
                                            if (fieldInfo != null)
                                            {
                                                langFields.Add(fieldInfo);
                                            }
                                        }
                                    }
                                    fieldSet.Fields = langFields.ToArray();
                                }
                            }
                            details.Unversioned = unversionedFields.ToArray();
                        }
                        // Reached for missing items and items with templates; items without a
                        // template were already added before the continue.
                        detailsList.Add(details);
                    }
                    return detailsList.ToArray();
                }
            }
            catch (Exception ex)
            {
                throw CreateSoapException(ex);
            }
        }

        /// <summary>
        /// Remove/Recycle an item
        /// </summary>
        /// <param name="database"></param>
        /// <param name="itemId"></param>
        /// <param name="recycle"></param>
        [WebMethod]
        public void RemoveItem(Guid accessGuid, string database, Guid itemId, bool recycle)
        {
            try
            {
                using (var razlOperationWrapper = new RazlOperationWrapper())
                {
                    Utilities.CheckAccessGuid(accessGuid);
                    Item item = Sitecore.Data.Database.GetDatabase(database).GetItem(new ID(itemId));
                    // A missing item is a no-op rather than a fault, so repeating a removal does
                    // not fail.
                    if (item != null)
                    {
                        // recycle true sends the item to the recycle bin, where it can be
                        // restored; false deletes it outright.
                        if (recycle)
                        {
                            // The audit line is written before the action, while the item's
                            // database and path still resolve.
                            LogMessage("Recycle '{0}'", item);
                            item.Recycle();
                        }
                        else
                        {
                            LogMessage("Delete '{0}'", item);
                            item.Delete();
                        }
                    }
                }
            }
            catch (Exception ex)
            {
                throw CreateSoapException(ex);
            }
        }

        /// <summary>
        /// Set the details of a Sitecore item i.e. shared/versioned/unversioned field details, creates the item if it doesn't already exist
        /// (String only version)
        /// </summary>
        /// <param name="database"></param>
        /// <param name="itemId"></param>
        /// <param name="itemDetails"></param>
        [WebMethod]
        public void SetItemDetails(Guid accessGuid, string database, Guid itemId, ItemDetails itemDetails)
        {
            // The entry line is written before the try block and before the access check; with a
            // null item argument the path fills the {0} slot.
            if (itemDetails != null)
            {
                LogMessage("Entered SetItemDetails for {0}", null, itemDetails.Properties.Path);
            }
            try
            {
                // A null payload returns without doing anything; the Properties object must be
                // present for every later step.
                if (itemDetails == null)
                {
                    return;
                }

                using (var razlOperationWrapper = new RazlOperationWrapper())
                {
                    // Steps run in a fixed order: find or create the item, change its template,
                    // move it, write name, branch and shared fields, rebuild versions, write
                    // unversioned fields, then prune languages.
                    LogMessage("Starting update of {0}", null, itemDetails.Properties.Path);
                    Utilities.CheckAccessGuid(accessGuid);
                    ItemProperties properties = itemDetails.Properties;
                    Sitecore.Data.Database db = Sitecore.Data.Database.GetDatabase(database);
                    Item item;
                    string name = properties.Name;
                    Guid newParentId = properties.ParentId;
                    Guid newTemplateId = properties.TemplateId;
                    // The item is looked up by the itemId argument, not by the ID inside
                    // Properties.
                    item = db.GetItem(new ID(itemId));
                    // Creation needs both parent and template to exist in the target database; the
                    // item is created with the given ID so it keeps the same ID across databases,
                    // with security checks disabled.
                    if (item == null)
                    {
                        LogMessage("Item doesn't exist. Creating.", null);
                        Item parent = db.GetItem(new ID(newParentId));
                        if (parent == null)
                        {
                            throw new InvalidOperationException("Can't find parent item");
                        }
                        // Converts the loaded item to a TemplateItem; the null check right after
                        // catches a template ID that loads no item.
                        TemplateItem template = (TemplateItem)db.GetItem(new ID(newTemplateId));
                        if (template == null)
                        {
                            throw new InvalidOperationException("Can't find template for item");
                        }
                        // CreateItem is given the parent, the template's ID and the requested item
                        // ID, so the new item carries the same ID as in the payload.
                        item = ItemManager.CreateItem(name, parent, template.ID, new ID(itemId), Sitecore.SecurityModel.SecurityCheck.Disable);
                        if (item == null)
                        {
                            throw new InvalidOperationException("Could not create the specified item");
                        }
                        LogMessage("Created item '{0}'", item);
                    }

                    // The new template must already exist in the target database; only then is
                    // TemplateID changed.
                    if (item.TemplateID.Guid != newTemplateId)
                    {
                        if ((TemplateItem)db.GetItem(new ID(newTemplateId)) == null)
                        {
                            throw new InvalidOperationException(string.Format("Can't find new template for item {0} in target Sitecore.", item.Name));
                        }
                        // An EditContext starts an edit on the item and saves it when disposed, so
                        // the template change is stored at the end of this using block.
                        using (new EditContext(item, false, false))
                        {
                            item.TemplateID = new ID(newTemplateId);
                        }
                        // The item is reloaded after the template change so later steps see the
                        // field set of the new template.
                        item = db.GetItem(new ID(itemId));
                    }

                    LogMessage("Got Item {0}", item);
                    // A move happens only when the current parent differs from the payload's
                    // ParentId; an unknown new parent aborts the whole update with a fault.
                    if (item.Parent.ID.Guid != newParentId)
                    {
                        Item newParent = db.GetItem(new ID(newParentId));
                        if (newParent == null)
                        {
                            throw new InvalidOperationException(string.Format("Can't find new parent for item {0} in target Sitecore.", item.Name));
                        }
                        item.MoveTo(newParent);
                        LogMessage("Item '{0}' reparented", item);
                    }

                    LogMessage("Setting shared fields {0}", item);
                    // Name, branch and shared fields are written in one edit, before versions are
                    // removed, because shared values do not belong to any single version.
                    using (new EditContext(item, false, false))
                    {
                        // SaveAll is set so the save writes every field of the item, not only
                        // those marked as changed.
                        item.RuntimeSettings.SaveAll = true;
                        // Renaming is done only on a real difference, leaving the name untouched
                        // when it already matches.
                        if (item.Name != name)
                        {
                            item.Name = name;
                        }
                        // The branch comes straight from the payload; a Guid.Empty BranchId
                        // becomes an empty ID.
                        item.BranchId = new ID(properties.BranchId);
                        foreach (FieldInfo field in itemDetails.SharedFields)
                        {
                            // The private SetField skips unknown fields and blob fields and resets
                            // a field whose value bytes are null.
                            SetField(item, field);
                        }
                    }

                    LogMessage("Removing Versions {0}", item);
                    // RemoveAll(true) clears the versions of every language, so the versioned
                    // fields below rebuild the item's versions from the payload alone.
                    item.Versions.RemoveAll(true);
                    // Versions are processed in payload order, each passing its own number so
                    // ProcessLanguage loads or builds exactly that version per language.
                    foreach (FieldInfoVersioned version in itemDetails.VersionedFields)
                    {
                        LogMessage("Processing Version {1} for {0}", item, version.Number);
                        ProcessLanguage(item, version.Languages, version.Number);
                    }

                    LogMessage("Processing Unversioned Languages {0}", item);
                    // A null version number makes ProcessLanguage use each language's latest
                    // version, where unversioned values live.
                    ProcessLanguage(item, itemDetails.Unversioned, null);

                    // Collects every language named in any version of the payload; the sequence is
                    // lazy and re-evaluated on each use below.
                    IEnumerable<FieldLanguageInfo> versionedLanguages = itemDetails.VersionedFields.SelectMany(x => x.Languages);

                    // Pruning runs only when the payload names at least one versioned language, so
                    // a payload with no versions leaves the item's languages alone.
                    if (versionedLanguages.Any())
                    {
                        foreach (Language language in item.Languages)
                        {
                            // A language the item has but no payload version names loses its
                            // versions. Example: item in en and de, payload versions only in en,
                            // so the de versions are removed.
                            if (versionedLanguages.All(x => x.Name != language.Name))
                            {
                                // RemoveAll(false) acts on the current language of the reloaded
                                // item only, which is the language being pruned.
                                item.Database.GetItem(item.ID, language).Versions.RemoveAll(false);
                            }
                        }
                    }


                    LogMessage("Updated item '{0}'", item);
                }
            }
            catch (Exception ex)
            {
                throw CreateSoapException(ex);
            }
        }

        /// <summary>
        /// Set the details of a list of items, will create the items if they don't already exist
        /// </summary>
        /// <param name="database"></param>
        /// <param name="itemDetails"></param>
        [WebMethod]
        public void SetMultipleItemDetails(Guid accessGuid, string database, ItemDetailsEx[] itemsDetails)
        {
            // Applies to each entry the same steps as SetItemDetails, with one wrapper and one
            // access check for the whole batch; an exception stops the batch and earlier entries
            // stay written.
            try
            {
                if (itemsDetails != null)
                {
                    using (var razlOperationWrapper = new RazlOperationWrapper())
                    {
                        Utilities.CheckAccessGuid(accessGuid);
                        foreach (ItemDetailsEx itemDetails in itemsDetails)
                        {
                            if (itemDetails == null)
                            {
                                return;
                            }

                            // Unlike SetItemDetails, each entry carries its own target ID in
                            // ItemId instead of a separate argument.
                            ItemProperties properties = itemDetails.Properties;
                            Database db = Sitecore.Data.Database.GetDatabase(database);
                            Item item;
                            string name = properties.Name;
                            Guid newParentId = properties.ParentId;
                            Guid newTemplateId = properties.TemplateId;
                            // The lookup uses the entry's ItemId, so the entry's Properties.Id
                            // plays no part in finding the item.
                            item = db.GetItem(new ID(itemDetails.ItemId));
                            if (item == null)
                            {
                                LogMessage("Item doesn't exist. Creating.", null);
                                Item parent = db.GetItem(new ID(newParentId));
                                if (parent == null)
                                {
                                    throw new InvalidOperationException("Can't find parent item");
                                }
                                TemplateItem template = (TemplateItem)db.GetItem(new ID(newTemplateId));
                                if (template == null)
                                {
                                    throw new InvalidOperationException("Can't find template for item");
                                }
                                // A created item reuses the entry's ItemId so later calls with the
                                // same entry find it.
                                item = ItemManager.CreateItem(name, parent, template.ID, new ID(itemDetails.ItemId), Sitecore.SecurityModel.SecurityCheck.Disable);
                                if (item == null)
                                {
                                    throw new InvalidOperationException("Could not create the specified item");
                                }
                                LogMessage("Created item '{0}'", item);
                            }

                            // Template change happens before the move and the field writes, so
                            // shared fields of the new template exist when they are set.
                            if (item.TemplateID.Guid != newTemplateId)
                            {
                                if ((TemplateItem)db.GetItem(new ID(newTemplateId)) == null)
                                {
                                    throw new InvalidOperationException(string.Format("Can't find new template for item {0} in target Sitecore.", item.Name));
                                }
                                using (new EditContext(item, false, false))
                                {
                                    item.TemplateID = new ID(newTemplateId);
                                }
                                // The item is reloaded after the template change, so the following
                                // steps work on the item with the new template applied.
                                item = db.GetItem(new ID(itemDetails.ItemId));
                            }

                            LogMessage("Got Item {0}", item);
                            // The parent is compared by GUID; only a real difference triggers a
                            // move.
                            if (item.Parent.ID.Guid != newParentId)
                            {
                                Item newParent = db.GetItem(new ID(newParentId));
                                if (newParent == null)
                                {
                                    throw new InvalidOperationException(string.Format("Can't find new parent for item {0} in target Sitecore.", item.Name));
                                }
                                item.MoveTo(newParent);
                                LogMessage("Item '{0}' reparented", item);
                            }

                            LogMessage("Setting shared fields {0}", item);
                            // Name, branch and shared fields are saved in a single edit with
                            // SaveAll set.
                            using (new EditContext(item, false, false))
                            {
                                item.RuntimeSettings.SaveAll = true;
                                if (item.Name != name)
                                {
                                    item.Name = name;
                                }
                                item.BranchId = new ID(properties.BranchId);
                                foreach (FieldInfo field in itemDetails.SharedFields)
                                {
                                    SetField(item, field);
                                }
                            }

                            LogMessage("Removing Versions {0}", item);
                            // All versions in all languages are cleared before the payload's
                            // versions are rebuilt.
                            item.Versions.RemoveAll(true);
                            foreach (FieldInfoVersioned version in itemDetails.VersionedFields)
                            {
                                LogMessage("Processing Version {1} for {0}", item, version.Number);
                                // Each version is rebuilt per language with its own number.
                                ProcessLanguage(item, version.Languages, version.Number);
                            }

                            LogMessage("Processing Unversioned Languages {0}", item);
                            // Unversioned fields go to each language's latest version.
                            ProcessLanguage(item, itemDetails.Unversioned, null);

                            IEnumerable<FieldLanguageInfo> versionedLanguages = itemDetails.VersionedFields.SelectMany(x => x.Languages);

                            if (versionedLanguages.Any())
                            {
                                foreach (Language language in item.Languages)
                                {
                                    // Languages not named by any payload version have their
                                    // versions removed, as in SetItemDetails.
                                    if (versionedLanguages.All(x => x.Name != language.Name))
                                    {
                                        item.Database.GetItem(item.ID, language).Versions.RemoveAll(false);
                                    }
                                }
                            }

                            LogMessage("Updated item '{0}'", item);
                        }
                    }
                }
            }
            catch (Exception ex)
            {
                throw CreateSoapException(ex);
            }
        }

        /// <summary>
        /// Get the item path
        /// </summary>
        /// <param name="database"></param>
        /// <param name="itemId">The item id</param>
        /// <returns>The id path</returns>
        [WebMethod]
        public Guid[] GetItemPathIds(Guid accessGuid, string database, Guid itemId)
        {
            try
            {
                using (var razlOperationWrapper = new RazlOperationWrapper())
                {
                    Utilities.CheckAccessGuid(accessGuid);
                    List<Guid> ids = new List<Guid>();
                    Item item = Sitecore.Data.Database.GetDatabase(database).GetItem(new ID(itemId));
                    if (item == null)
                    {
                        // A missing item yields null, which differs from the empty array given for
                        // the root item.
                        return null;
                    }
                    // Collects the ancestors only: the item itself is never added, and the root
                    // gives an empty array.
                    while (item.Parent != null)
                    {
                        item = item.Parent;
                        ids.Add(item.ID.Guid);
                    }
                    // Ancestors were gathered bottom-up, so reversing puts the root first.
                    // Example: for /sitecore/content/home the reply is [sitecore ID, content ID].
                    return ids.ToArray().Reverse().ToArray();
                }
            }
            catch (Exception ex)
            {
                throw CreateSoapException(ex);
            }
        }

        /// <summary>
        /// Set an item field value for a specified language and version. This will create language versions, and fallback versions as required
        /// </summary>
        /// <param name="database"></param>
        /// <param name="itemId">The item Id</param>
        /// <param name="fieldId">The field Id</param>
        /// <param name="languageId">The language (can be null/empty for unversioned or shared fields)</param>
        /// <param name="versionNum">The version (can be null for unversioned or shared fields)</param>
        /// <param name="fieldData">The field data</param>
        [WebMethod]
        public void SetField(Guid accessGuid, string database, Guid itemId, Guid fieldId, string languageId, int? versionNum, FieldData fieldData)
        {
            try
            {
                using (var razlOperationWrapper = new RazlOperationWrapper())
                {
                    Utilities.CheckAccessGuid(accessGuid);
                    Item item = Sitecore.Data.Database.GetDatabase(database).GetItem(new ID(itemId));
                    if (item == null)
                    {
                        return;
                    }
                    int versionCount;
                    // The target item is chosen in three ways: language and version given,
                    // language only (latest version), or version only in the context language;
                    // with neither, the item as first loaded is used.
                    if (!string.IsNullOrEmpty(languageId))
                    {
                        Language language = LanguageManager.GetLanguage(languageId);
                        if (language == null)
                        {
                            throw new InvalidOperationException("Could not get language " + languageId);
                        }
                        if (versionNum != null)
                        {
                            // Version.Parse turns the plain number into a Sitecore version, e.g. 3
                            // becomes version 3 of the chosen language.
                            item = item.Database.GetItem(item.ID, language, Sitecore.Data.Version.Parse((int)versionNum));
                        }
                        else
                        {
                            item = item.Database.GetItem(item.ID, language);
                        }
                    }
                    else if (versionNum != null)
                    {
                        // With no language, the context language decides which language the
                        // version number refers to.
                        item = item.Database.GetItem(item.ID, Sitecore.Context.Language, Sitecore.Data.Version.Parse((int)versionNum));
                    }

                    // The version count is taken before the write; it is 0 when the language had
                    // no versions, which drives the version-1 removal below.
                    versionCount = item.Versions.Count;
                    using (new EditContext(item, false, false))
                    {
                        item.RuntimeSettings.SaveAll = true;
                        Field field = item.Fields[new ID(fieldId)];

                        // A null payload or null bytes resets the field, removing its own value,
                        // while an empty byte array stores an empty string.
                        if (fieldData == null || fieldData.ValueBytes == null)
                        {
                            field.Reset();
                        }
                        else
                        {
                            // Bytes are decoded as UTF-8, the same encoding GetFieldBytes uses
                            // when reading, and the true argument forces the value to be written.
                            field.SetValue(Encoding.UTF8.GetString(fieldData.ValueBytes), true);
                        }
                    }
                    // required for fallback languages
                    if (versionCount == 0 && versionNum != null && versionNum != 1 && !string.IsNullOrEmpty(languageId))
                    {
                        Language language = LanguageManager.GetLanguage(languageId);
                        // Version.First is version 1 of the same language; a null result means
                        // there is nothing to remove.
                        Item fallbackItem = item.Database.GetItem(item.ID, language, Sitecore.Data.Version.First);
                        if (fallbackItem != null)
                        {
                            using (new EditContext(fallbackItem, false, false))
                            {
                                fallbackItem.Versions.RemoveVersion();
                            }
                        }
                    }
                    // The audit line names the field by reading it back after the write, with
                    // "null" shown for a missing language or version.
                    LogMessage("Set field '{1}' on '{0}', lang:{2}, ver: {3}", item, item.Fields[new ID(fieldId)].Name, languageId ?? "null", versionNum == null ? "null" : versionNum.Value.ToString());
                }
            }
            catch (Exception ex)
            {
                throw CreateSoapException(ex);
            }
        }

        /// <summary>
        /// Set an array of item fields for a specified item, versiona and language
        /// </summary>
        /// <param name="database"></param>
        /// <param name="itemId">The item Id</param>
        /// <param name="languageId">The language (can be null/empty for unversioned or shared fields)</param>
        /// <param name="versionNum">The version (can be null for unversioned or shared fields)</param>
        /// <param name="fields">The array of field data</param>
        [WebMethod]
        public void SetFields(Guid accessGuid, string database, Guid itemId, string languageId, int? versionNum, FieldData[] fields)
        {
            try
            {
                using (var razlOperationWrapper = new RazlOperationWrapper())
                {
                    Utilities.CheckAccessGuid(accessGuid);
                    Item item = Sitecore.Data.Database.GetDatabase(database).GetItem(new ID(itemId));
                    if (item == null)
                    {
                        return;
                    }
                    int versionCount;
                    // The item is chosen exactly as in SetField; every field in the array then
                    // goes to that one language and version.
                    if (!string.IsNullOrEmpty(languageId))
                    {
                        Language language = LanguageManager.GetLanguage(languageId);
                        if (language == null)
                        {
                            throw new InvalidOperationException("Could not get language " + languageId);
                        }
                        if (versionNum != null)
                        {
                            // The Version constructor is used here where SetField uses
                            // Version.Parse; both take the plain version number.
                            item = item.Database.GetItem(item.ID, language, new Version(versionNum.Value));
                        }
                        else
                        {
                            item = item.Database.GetItem(item.ID, language);
                        }
                    }
                    else if (versionNum != null)
                    {
                        item = item.Database.GetItem(item.ID, Sitecore.Context.Language, new Version(versionNum.Value));
                    }

                    // The version count before the writes decides whether version 1 is removed
                    // afterwards.
                    versionCount = item.Versions.Count;
                    // All fields are written inside one edit, so they are saved together when the
                    // block ends.
                    using (new EditContext(item, false, false))
                    {
                        foreach (FieldData fieldData in fields)
                        {
                            item.RuntimeSettings.SaveAll = true;
                            Field field = item.Fields[new ID(fieldData.FieldID)];

                            // A null value resets the field; non-null bytes are decoded as UTF-8
                            // and written with force.
                            if (fieldData.ValueBytes == null)
                            {
                                field.Reset();
                            }
                            else
                            {
                                field.SetValue(Encoding.UTF8.GetString(fieldData.ValueBytes), true);
                            }
                        }
                    }

                    // required for fallback languages
                    if (versionCount == 0 && versionNum != null && versionNum != 1 && !string.IsNullOrEmpty(languageId))
                    {
                        Language language = LanguageManager.GetLanguage(languageId);
                        // new Version(1) addresses the same first version that SetField reaches
                        // with Version.First.
                        Item fallbackItem = item.Database.GetItem(item.ID, language, new Version(1));
                        if (fallbackItem != null)
                        {
                            using (new EditContext(fallbackItem, false, false))
                            {
                                fallbackItem.Versions.RemoveVersion();
                            }
                        }
                    }

                    // One audit line is written per field, each naming the field, language and
                    // version.
                    foreach (FieldData fieldData in fields)
                    {
                        LogMessage("Set field '{1}' on '{0}', lang:{2}, ver: {3}", item, item.Fields[new ID(fieldData.FieldID)].Name, languageId ?? "null", versionNum == null ? "null" : versionNum.Value.ToString());
                    }
                }
            }
            catch (Exception ex)
            {
                throw CreateSoapException(ex);
            }
        }

        /// <summary>
        /// Gets an item field for a specified version and language
        /// </summary>
        /// <param name="database">the database</param>
        /// <param name="itemId">The item Id</param>
        /// <param name="fieldId">The field Id</param>
        /// <param name="languageId">The language (can be null/empty for unversioned or shared fields)</param>
        /// <param name="versionNum">The version (can be null for unversioned or shared fields)</param>
        /// <returns></returns>
        [WebMethod]
        public FieldData GetField(Guid accessGuid, string database, Guid itemId, Guid fieldId, string languageId, int? versionNum)
        {
            // The result object exists before the try; an item with no matching field data still
            // returns flags and null ValueBytes.
            var fieldData = new FieldData();
            try
            {
                using (var razlOperationWrapper = new RazlOperationWrapper())
                {
                    Utilities.CheckAccessGuid(accessGuid);

                    Item item = Sitecore.Data.Database.GetDatabase(database).GetItem(new ID(itemId));
                    if (item == null)
                    {
                        // A missing item returns null rather than an empty FieldData.
                        return null;
                    }
                    // Language and version select the item as in SetField: both, language only,
                    // version only in the context language, or neither.
                    if (!string.IsNullOrEmpty(languageId))
                    {
                        Sitecore.Globalization.Language language = LanguageManager.GetLanguage(languageId);
                        if (language == null)
                        {
                            throw new InvalidOperationException("Could not get language " + languageId);
                        }
                        if (versionNum != null)
                        {
                            item = item.Database.GetItem(item.ID, language, Sitecore.Data.Version.Parse((int)versionNum));
                        }
                        else
                        {
                            item = item.Database.GetItem(item.ID, language);
                        }
                    }
                    else if (versionNum != null)
                    {
                        item = item.Database.GetItem(item.ID, Sitecore.Context.Language, Sitecore.Data.Version.Parse((int)versionNum));
                    }
                    Field field = item.Fields[new ID(fieldId)];

                    // A field is flagged as blob when it has a blob stream or its template
                    // definition says blob.
                    fieldData.Blob = field.HasBlobStream || (field.Definition != null && field.Definition.IsBlob);
                    fieldData.IsShared = field.Shared;
                    fieldData.IsUnversioned = field.Unversioned;
                    // ValueBytes is filled only when the field has a value of its own; a field
                    // with no value keeps ValueBytes null, which differs from an empty string.
                    if (field.HasValue)
                    {
                        // GetValue(false, false) reads the stored value without falling back to
                        // standard or default values.
                        var val = item.Fields[new ID(fieldId)].GetValue(false, false);
                        item.Fields[new ID(fieldId)].GetValue(true, false);
                        // The raw string is sent as UTF-8 bytes; for example "é" becomes two
                        // bytes.
                        fieldData.ValueBytes = GetFieldBytes(val);
                    }
                }
                return fieldData;
            }
            catch (Exception ex)
            {
                throw CreateSoapException(ex);
            }
        }

        /// <summary>
        /// Gets an array of item field values for a specified version and language
        /// </summary>
        /// <param name="database">the database</param>
        /// <param name="itemId">The item Id</param>
        /// <param name="languageId">The language (can be null/empty for unversioned or shared fields)</param>
        /// <param name="versionNum">The version (can be null for unversioned or shared fields)</param>
        /// <returns></returns>
        [WebMethod]
        public FieldData[] GetFields(Guid accessGuid, string database, Guid itemId, string languageId, int? versionNum)
        {
            List<FieldData> fieldValues = new List<FieldData>();
            try
            {
                using (var razlOperationWrapper = new RazlOperationWrapper())
                {
                    Utilities.CheckAccessGuid(accessGuid);

                    Item item = Sitecore.Data.Database.GetDatabase(database).GetItem(new ID(itemId));
                    if (item == null)
                    {
                        return null;
                    }
                    if (!string.IsNullOrEmpty(languageId))
                    {
                        Language language = LanguageManager.GetLanguage(languageId);
                        if (language == null)
                        {
                            throw new InvalidOperationException("Could not get language " + languageId);
                        }
                        if (versionNum != null)
                        {
                            item = item.Database.GetItem(item.ID, language, new Version(versionNum.Value));
                        }
                        else
                        {
                            item = item.Database.GetItem(item.ID, language);
                        }
                    }
                    else if (versionNum != null)
                    {
                        item = item.Database.GetItem(item.ID, Sitecore.Context.Language, new Version(versionNum.Value));
                    }
                    // ReadAll loads every field the template defines, so the loop below also sees
                    // fields with no value of their own.
                    item.Fields.ReadAll();

                    foreach (Field field in item.Fields)
                    {
                        // Fields whose names begin with two underscores are left out of the reply.
                        if (!field.Name.StartsWith("__"))
                        {
                            var fieldData = new FieldData();

                            fieldData.FieldID = field.ID.Guid;
                            fieldData.Blob = field.HasBlobStream || (field.Definition != null && field.Definition.IsBlob);
                            fieldData.IsShared = field.Shared;
                            fieldData.IsUnversioned = field.Unversioned;
                            // As in GetField, ValueBytes stays null unless the field holds its own
                            // value, read without standard or default values.
                            if (field.HasValue)
                            {
                                string val = item.Fields[field.ID].GetValue(false, false);
                                item.Fields[field.ID].GetValue(true, false);
                                fieldData.ValueBytes = GetFieldBytes(val);
                            }
                            // Every field that passed the name filter is added, whether or not it
                            // has a value, with its ID so the client can match it.
                            fieldValues.Add(fieldData);
                        }
                    }
                }
                return fieldValues.ToArray();
            }
            catch (Exception ex)
            {
                throw CreateSoapException(ex);
            }
        }

        /// <summary>
        /// Changes the template on an existing item
        /// </summary>
        /// <param name="database">The database portal string</param>
        /// <param name="itemId">The itemId of the item whos template we are changing</param>
        /// <param name="newTemplateId">The templateId or the new template</param>
        [WebMethod]
        public void ChangeTemplate(Guid accessGuid, string database, Guid itemId, Guid newTemplateId)
        {
            try
            {
                using (var razlOperationWrapper = new RazlOperationWrapper())
                {
                    Utilities.CheckAccessGuid(accessGuid);
                    Item item = Sitecore.Data.Database.GetDatabase(database).GetItem(new ID(itemId));
                    // A missing item is a silent no-op.
                    if (item == null)
                    {
                        return;
                    }
                    // Only TemplateID is changed; field values are not copied or mapped here.
                    using (new EditContext(item, false, false))
                    {
                        item.TemplateID = new ID(newTemplateId);
                    }
                    LogMessage("Changed template on item '{0}' to '{1}'", item, item.Template.FullName);
                }
            }
            catch (Exception ex)
            {
                throw CreateSoapException(ex);
            }
        }

        /// <summary>
        /// Gets the latest history
        /// </summary>
        /// <param name="accessGuid"></param>
        /// <param name="database"></param>
        /// <param name="period"></param>
        /// <param name="to"></param>
        /// <param name="from"></param>
        /// <returns></returns>
        [WebMethod]
        public string GetHistory(Guid accessGuid, string database, int period, DateTime to, DateTime? from)
        {
            string docString;
            try
            {
                // Runs the access check without a RazlOperationWrapper.
                Utilities.CheckAccessGuid(accessGuid);

                // The choice between the history table and the extension assembly is made once,
                // when the type is initialised, from the Sitecore major version.
                if (userHistoryTable)
                {
                    docString = GetLatestHistoryUsingHistoryTable(database, period, from, to);
                }
                else
                {
                    //load dynamic extensions
                    docString = null;
                    // The assembly loaded from the embedded resource is kept in a static field, so
                    // later calls reuse it instead of loading the bytes again.
                    Assembly assembly = extensionsAssembly ?? (extensionsAssembly = GetAssemblyFromEmbeddedResource(ExtensionsAssemblyName));
                    if (assembly != null)
                    {
                        // The extension type and method are found by name; if any lookup fails,
                        // docString stays null and the empty document below is returned.
                        Type type = assembly.GetType(HistoryEngineExtensionsTypeName);
                        if (type != null)
                        {
                            // The type is created through its parameterless constructor for each
                            // call, then the method is invoked with database, period, from and to,
                            // in that order.
                            object dynamicClass = Activator.CreateInstance(type);
                            MethodInfo method = type.GetMethod(GetLatestHistoryUsingIndexMethodName);
                            if (method != null)
                            {
                                // The invoked method's result is turned into the XML string
                                // through ToString.
                                docString = method.Invoke(dynamicClass, new object[] { database, period, from, to }).ToString();
                            }
                        }
                    }
                    if (docString == null)
                    {
                        // With no history source, an empty root element is returned, which
                        // serialises as <items />.
                        var doc = new XDocument(new XElement("items"));
                        docString = doc.ToString();
                    }
                }
            }
            catch (Exception ex)
            {
                throw CreateSoapException(ex);
            }
            // The return sits after the try so that both branches share one exit; faults have
            // already been rethrown.
            return docString;
        }

        /// <summary>
        /// Gets ancestor fields including their id and path
        /// </summary>
        /// <param name="accessGuid">The access guid</param>
        /// <param name="database">the database</param>
        /// <param name="id">the Id of the item</param>
        /// <param name="path">the Path of the item</param>
        /// <returns></returns>
        [WebMethod]
        public string GetAncestors(Guid accessGuid, string database, Guid id, string path)
        {
            try
            {
                using (var razlOperationWrapper = new RazlOperationWrapper())
                {
                    Utilities.CheckAccessGuid(accessGuid);

                    XDocument itemXml = new XDocument(new XElement("items"));
                    Sitecore.Data.Database db = Sitecore.Data.Database.GetDatabase(database);
                    Item item = db.GetItem(new ID(id));
                    // When the ID matches no item, the path is used to find the deepest ancestor
                    // that still exists.
                    if (item == null)
                    {
                        IEnumerable<string> parts = path.Split(new string[] { "/" }, StringSplitOptions.RemoveEmptyEntries);
                        while (item == null && parts.Any())
                        {
                            // Joins the remaining segments, e.g.
                            // ["sitecore","content","home","news"] gives
                            // "sitecore/content/home/news", which is tried with a leading slash.
                            string partialPath = parts.Aggregate((string x, string y) => x + "/" + y);
                            item = db.GetItem("/" + partialPath);
                            // Drops the last segment for the next try. Example: if
                            // /sitecore/content/home/news is missing, /sitecore/content/home is
                            // tried next, then /sitecore/content.
                            parts = parts.Take(parts.Count() - 1);
                        }
                    }
                    // Walks from the found item up to the root, so the item comes first and the
                    // root last, the reverse of GetItemPathIds.
                    while (item != null)
                    {
                        // Each element carries the item's ID and its full path at the time of the
                        // call.
                        XElement element = new XElement("item", new XAttribute("id", item.ID), new XAttribute("path", item.Paths.FullPath));
                        itemXml.Root.Add(element);
                        item = item.Parent;
                    }
                    // If nothing matches either by ID or by path, the reply is an empty <items />
                    // document.
                    return itemXml.ToString();
                }
            }
            catch (Exception ex)
            {
                throw CreateSoapException(ex);
            }
        }

        /// <summary>
        /// performs a search against the target sitecore database for the searchtext string
        /// </summary>
        /// <param name="databaseName"></param>
        /// <param name="searchText"></param>
        /// <returns></returns>
        [WebMethod]
        public ItemProperties[] SearchSitecoreDatabase(Guid accessGuid, string databaseName, string searchText)
        {
            try
            {
                using (var razlOperationWrapper = new RazlOperationWrapper())
                {
                    Utilities.CheckAccessGuid(accessGuid);
                    var database = Sitecore.Data.Database.GetDatabase(databaseName);
                    // The search uses an AND query of the text, capped at 1000 results, rooted at
                    // the database's root item.
                    var searchArgs = new Sitecore.Pipelines.Search.SearchArgs(new FullTextQuery(searchText))
                        {                        
                            Type = SearchType.AndQuery,
                            Limit = 1000,
                            Root = database.GetRootItem(),
                            Database = database
                        };

                    // Pass the language property manually without LanguageContext to avoid SC7 incompatibility
                    var prop = searchArgs.GetType().GetProperty("ContentLanguage");
                    // GetSetMethod gives the public setter of ContentLanguage, which is then given
                    // the default language; when the property does not exist, no language is set.
                    if (prop != null) prop.GetSetMethod().Invoke(searchArgs, new[] {Sitecore.Data.Managers.LanguageManager.DefaultLanguage});

                    // The database is put in the context bag under the sc_ContentDatabase key
                    // before the pipeline runs.
                    Sitecore.Context.Items["sc_ContentDatabase"] = database;

                    // Runs the "search" core pipeline with these arguments; results are read back
                    // from searchArgs.Result.
                    Sitecore.Pipelines.CorePipeline.Run("search", searchArgs);
                    var results = new List<ItemProperties>();

                    foreach (var searchResult in searchArgs.Result)
                    {
                        // When a result has subresults, the item of the last subresult is mapped
                        // instead of the result's own item.
                        if (searchResult.Subresults.Any())
                        {
                            results.Add(MapItemProperties(searchResult.Subresults.Last().GetObject<Item>()));
                        }
                        else
                        {
                            results.Add(MapItemProperties(searchResult.GetObject<Item>()));
                        }
                    }
                    // Results are reduced by Id so an item found more than once is sent once.
                    return results.ToArray().DistinctBy(ip=>ip.Id).ToArray();

                }
            }
            catch (Exception ex)
            {
                throw CreateSoapException(ex);
            }

        }

        /// <summary>
        /// Clears Sitecore caches; the call runs outside any try block and any
        /// RazlOperationWrapper, so errors reach the client as plain exceptions rather than through
        /// CreateSoapException.
        /// </summary>
        [WebMethod]
        public void CacheClear(Guid accessGuid, string database)
        {
            Utilities.CheckAccessGuid(accessGuid);
            var db = Sitecore.Configuration.Factory.GetDatabase(database);
            // ClearAllCaches clears the caches of the whole instance, not just those of the named
            // database.
            Sitecore.Caching.CacheManager.ClearAllCaches();
        }
        #endregion

        #region Private Methods
        /// <summary>
        /// When an item is given, its "database:path" text is added as the first format argument,
        /// before any other arguments; for example "Processing Version {1} for {0}" with version 2
        /// puts the version in {1}, e.g. "master:/sitecore/content/home".
        /// </summary>
        private void LogMessage(string formatString, Item item, params object[] args)
        {
            if (item != null)
            {
                // Builds the database:path text for the item, e.g.
                // "master:/sitecore/content/home".
                IEnumerable<object> newArgs = new[] { string.Format("{0}:{1}", item.Database.Name, item.Paths.FullPath) };
                // params always gives a non-null array, empty when no extra arguments are passed,
                // so Any is enough to decide whether to append them.
                if (args.Any())
                {
                    newArgs = newArgs.Concat(args);
                }
                // Written to the audit log with this service as owner, prefixed with "Razl: ".
                Sitecore.Diagnostics.Log.Audit("Razl: " + string.Format(formatString, newArgs.ToArray()), this);
            }
            else
            {
                // Without an item, the extra arguments alone fill the placeholders, so {0} is the
                // first extra argument.
                Sitecore.Diagnostics.Log.Audit("Razl: " + string.Format(formatString, args), this);
            }
        }

        /// <summary>
        /// For each language entry, loads or builds that language's item at the given version (or
        /// its latest version when versionNum is null) and writes the entry's fields in one edit.
        /// </summary>
        private void ProcessLanguage(Item item, IEnumerable<FieldLanguageInfo> versions, int? versionNum)
        {
            // A null list, e.g. a payload with no unversioned section, processes nothing.
            if (versions == null)
            {
                return;
            }
            foreach (FieldLanguageInfo version in versions)
            {
                LogMessage("Processing Language {1} for {0}", item, version.Name);

                Item langItem;
                // An unknown language name throws and ends the calling update at this point.
                Language language = LanguageManager.GetLanguage(version.Name);
                if (language == null)
                {
                    throw new InvalidOperationException("Could not get language " + version.Name);
                }
                // A given number loads that exact version; null loads the language's latest
                // version.
                if (versionNum != null)
                {
                    langItem = item.Database.GetItem(item.ID, language, Sitecore.Data.Version.Parse((int)versionNum));
                }
                else
                {
                    langItem = item.Database.GetItem(item.ID, language);
                }
                if (langItem == null)
                {
                    // When the load gives no item, one is built from the item's ID, name, template
                    // and data manager in the target language and version, so the edit below has
                    // an item to write to.
                    CoreItem.Builder ib = new CoreItem.Builder(item.ID, item.Name, item.TemplateID, item.Database.DataManager);
                    if (versionNum != null)
                    {
                        ib.SetVersion(Sitecore.Data.Version.Parse((int)versionNum));
                    }
                    ib.SetLanguage(language);
                    // The built item data is wrapped in an Item bound to the same database, so the
                    // edit below works on it like on a loaded item.
                    langItem = new Item(item.ID, ib.ItemData, item.Database);
                }
                // Counted before the write; 0 means the language had no versions before this
                // update.
                int versionsCount = langItem.Versions.Count;
                using (new EditContext(langItem, false, false))
                {
                    // SaveAll makes the save write every field of the language item, not only
                    // those changed in this edit.
                    langItem.RuntimeSettings.SaveAll = true;
                    foreach (FieldInfo field in version.Fields)
                    {
                        SetField(langItem, field);
                    }
                }
                LogMessage("Updated fields for language on item {0}", item);

                // Example: French had no versions and version 2 is written, so French version 1 is
                // then removed if it loads, leaving version 2 as the only French version.
                if (versionsCount == 0 && versionNum != null && versionNum != 1)
                {
                    Item firstVersion = item.Database.GetItem(item.ID, language, Sitecore.Data.Version.First);
                    if (firstVersion != null)
                    {
                        using (new EditContext(firstVersion, false, false))
                        {
                            firstVersion.Versions.RemoveVersion();
                        }
                    }
                }
            }
        }

        /// <summary>
        /// Writes one field of the given item from the payload; the caller must already hold an
        /// open edit on the item.
        /// </summary>
        private void SetField(Item item, FieldInfo field)
        {
            try
            {
                Field f = item.Fields[new ID(field.Id)];
                // A field ID unknown to the item is skipped, so payloads from a different template
                // do not fail.
                if (f == null)
                {
                    return;
                }
                // Blob fields are never written here; readers send only an MD5 of blob data in
                // place of the value.
                if (f.HasBlobStream || (f.Definition != null && f.Definition.IsBlob))
                {
                    return;
                }
                // Null bytes reset the field so it no longer holds its own value; non-null bytes
                // are decoded as UTF-8 and written with force.
                if (field.ValueBytes == null)
                {
                    f.Reset();
                }
                else
                {
                    f.SetValue(Encoding.UTF8.GetString(field.ValueBytes), true);
                }
            }
            catch (Exception ex)
            {
                // Any error is rethrown with the original message and the field name, and the
                // original exception is not attached.
                throw new InvalidOperationException(string.Format("Error '{0}' setting field '{1}'", ex.Message, field.Name));
            }
        }

        private Guid ParseGuid(string guid, string name)
        {
            try
            {
                return new Guid(guid);
            }
            catch
            {
                throw new InvalidOperationException("Invalid Guid " + name);
            }
        }

        private Dictionary<string, string> GetProperties(XDocument itemXml)
        {
            Dictionary<string, string> dict = new Dictionary<string, string>();
            foreach (XElement p in itemXml.Element("item").Element("properties").Elements("property"))
            {
                dict.Add(p.Attribute("name").Value, p.Value);
            }
            return dict;
        }

        private void AddProperty(XElement properties, string propertyName, object val)
        {
            properties.Add(new XElement("property", new XAttribute("name", propertyName), val));
        }

        /// <summary>
        /// Turns a field into its transfer form: name, type, ID, blob flag and value bytes, where a
        /// blob's value is replaced by a checksum of its content.
        /// </summary>
        private FieldInfo CreateField(Field field)
        {
            // A field with no definition returns null, and every caller leaves null out of its
            // list.
            if (field.Definition == null)
            {
                return null;
            }
            bool isBlob = field.HasBlobStream || (field.Definition != null && field.Definition.IsBlob);
            // The value is read raw, with no standard or default fallback, then encoded as UTF-8.
            FieldInfo fInfo = new FieldInfo { Name = field.Name, Type = field.Type, Id = field.ID.Guid, ValueBytes = GetFieldBytes(field.GetValue(false, false)), Blob = isBlob };
            // For blob fields the text value is replaced by a 16-byte MD5 of the blob, so two
            // databases can compare blob content without sending it.
            if (isBlob)
            {
                using (Stream blobStream = field.GetBlobStream())
                {
                    if (blobStream != null)
                    {
                        // The buffer is sized from the stream length, so the stream must report
                        // its Length.
                        byte[] ba = new byte[blobStream.Length];
                        // Reads are repeated until the buffer is full or the stream ends.
                        int total = 0;
                        while (total < ba.Length)
                        {
                            // Each read fills from the current offset; a read of 0 ends the loop
                            // early and leaves the rest of the buffer zeroed.
                            int read = blobStream.Read(ba, total, ba.Length - total);
                            if (read <= 0)
                            {
                                break;
                            }
                            total += read;
                        }
                        // Example: a 1,000-byte blob is reduced to the 16 bytes of its MD5 hash.
                        byte[] checkSum = new MD5CryptoServiceProvider().ComputeHash(ba);
                        fInfo.ValueBytes = checkSum;
                    }
                    else
                    {
                        // A blob field with no stream sends null, as for an empty text field.
                        fInfo.ValueBytes = null;
                    }
                }

            }
            return fInfo;
        }

        /// <summary>
        /// Null stays null, so callers can tell a missing value from an empty one; otherwise the
        /// string becomes UTF-8 bytes, the encoding every writer here decodes with.
        /// </summary>
        private byte[] GetFieldBytes(string s)
        {
            if (s == null)
            {
                return null;
            }
            return Encoding.UTF8.GetBytes(s);
        }

        private static string ByteArrayToString(byte[] arrInput)
        {
            int i;
            StringBuilder sOutput = new StringBuilder(arrInput.Length);
            for (i = 0; i < arrInput.Length; i++)
            {
                sOutput.Append(arrInput[i].ToString("X2"));
            }
            return sOutput.ToString();
        }

        /// <summary>
        /// Logs the full exception, then builds a SoapException with fault code "RazlException"
        /// that carries the messages of the whole exception chain.
        /// </summary>
        private SoapException CreateSoapException(Exception ex)
        {
            Log.Error("Razl service error", ex, "Razl");
            StringBuilder details = new StringBuilder();
            string typeName = "";
            Exception inner = ex;
            // Walks outermost to innermost: each message goes on its own line and typeName ends as
            // the innermost type. Example: InvalidOperationException wrapping IOException gives
            // two lines and "IOException".
            while (inner != null)
            {
                typeName = inner.GetType().Name;
                details.AppendLine(inner.Message);
                inner = inner.InnerException;
            }

            // The top-level message becomes the fault message; the message chain and innermost
            // type name go with it, and the original exception is kept as the inner exception.
            return new SoapException(ex.Message, new XmlQualifiedName("RazlException"), details.ToString(), typeName, null, new SoapFaultSubCode(new XmlQualifiedName(ex.Message)), ex);
        }

        /// <summary>
        /// Reads the item history engine and returns an &lt;items&gt; XML document with one element
        /// per item, holding its latest entry, newest first.
        /// </summary>
        private static string GetLatestHistoryUsingHistoryTable(string database, int period, DateTime? from, DateTime to)
        {
            DateTime end = to;
            // Without from, start begins equal to to and is reset in the first loop pass.
            DateTime? start = from ?? to;
            XDocument doc = new XDocument(new XElement("items"));
            Database db = Sitecore.Data.Database.GetDatabase(database);
            HistoryEngine historyEngine = db.Engines.HistoryEngine;
            // A history engine with no storage means no history was recorded, and the call fails
            // with a named database in the message.
            if (historyEngine.Storage == null)
            {
                throw new RazlWebServiceException(string.Format("The history engine is not setup for database {0}.", database));
            }

            Dictionary<ID, HistoryEntry> entries = null;
            int iterations = 0;
            // With no from date, the search walks backward in windows of period seconds from to,
            // until enough distinct items are found.
            if (!from.HasValue)
            {
                entries = new Dictionary<ID, HistoryEntry>();
                do
                {
                    start = end.AddSeconds(-period);
                    // Entries in the window are grouped by exact Created time, newest first;
                    // taking the first entry per item keeps each item's newest entry.
                    foreach (List<HistoryEntry> group in historyEngine.GetHistory(start.Value, end).OrderByDescending(e => e.Created).GroupBy(e => e.Created).Select(he => he.ToList()))
                    {
                        foreach (HistoryEntry entry in group)
                        {
                            if (!entries.ContainsKey(entry.ItemId))
                            {
                                entries.Add(entry.ItemId, entry);
                            }
                        }
                        // The count is checked after each whole time group, so the total can pass
                        // 50: e.g. 48 items plus a group of 5 new items gives 53.
                        if (entries.Count > 50)
                        {
                            break;
                        }
                    }
                    // Moves the window back by one period, e.g. with period 3600 each pass covers
                    // the hour before the last one.
                    end = end.AddSeconds(-period);
                    iterations++;
                }
                while ((entries.Count < 50 && iterations < 10) || (entries.Count == 0 && end > DateTime.Now.AddDays(-30)));
            }
            else
            {
                // With a from date, one query covers from to to, and each item keeps only its
                // newest entry.
                entries = historyEngine.GetHistory(start.Value, end)
                    .GroupBy(e => e.ItemId)
                    .Select(distinctEntry => distinctEntry.OrderByDescending(de => de.Created).First())
                    .ToDictionary(e => e.ItemId, e => e);
            }

            // Elements are written newest first across the whole result, whichever mode filled it.
            foreach (HistoryEntry entry in entries.Values.OrderByDescending(x => x.Created))
            {
                XElement element = new XElement("item",
                    new XAttribute("id", entry.ItemId),
                    new XAttribute("language", entry.ItemLanguage),
                    new XAttribute("action", entry.Action),
                    new XAttribute("created", entry.Created),
                    new XAttribute("userName", entry.UserName),
                    new XAttribute("version", entry.ItemVersion));
                // For an item that still exists, its CRC and current path are added; otherwise the
                // path recorded in the history entry is used.
                Item item = db.GetItem(entry.ItemId);
                if (item != null)
                {
                    element.Add(new XAttribute("itemCrc", CalculateItemCrc(item)));
                    element.Add(new XAttribute("path", item.Paths.FullPath));
                }
                else
                {
                    element.Add(new XAttribute("path", entry.ItemPath));
                }
                doc.Root.Add(element);
            }
            return doc.ToString();
        }

        /// <summary>
        /// Loads an assembly from a manifest resource of this assembly by its full resource name; a
        /// missing resource returns null.
        /// </summary>
        private Assembly GetAssemblyFromEmbeddedResource(string assemblyName)
        {
            using (Stream resourceStream = Assembly.GetExecutingAssembly().GetManifestResourceStream(assemblyName))
            {
                if (resourceStream != null)
                {
                    byte[] assemblyBytes = new byte[(int)resourceStream.Length];
                    resourceStream.Read(assemblyBytes, 0, (int)resourceStream.Length);
                    // Assembly.Load on raw bytes loads a new copy on each call, which is why
                    // GetHistory caches the result in a static field.
                    return Assembly.Load(assemblyBytes);
                }
            }
            return null;
        }

        /// <summary>
        /// Splits the Sitecore version text on dots and parses the first part: e.g. "8.2" gives 8
        /// and true, "10.1" gives 10 and false. Empty or unparsable text gives true.
        /// </summary>
        private static bool UseHistoryEngine()
        {
            string versionNumber = Sitecore.Configuration.About.GetVersionNumber(false);
            if (!string.IsNullOrEmpty(versionNumber))
            {
                string[] parts = versionNumber.Split('.');
                int majorVersion;
                if (parts.Any() && int.TryParse(parts[0], out majorVersion))
                {
                    return majorVersion < 9;
                }
            }
            return true;
        }

        /// <summary>
        /// Returns the latest Statistics.Updated across every version of every language of the
        /// item, or DateTime.MinValue when there is no item, no language or no version.
        /// </summary>
        private static DateTime GetMostRecentUpdateDate(Item item)
        {
            DateTime lastUpdate = DateTime.MinValue;
            if (item != null && item.Language != null)
            {
                foreach (Language language in item.Languages)
                {
                    // Each language is loaded separately because the item as given only exposes
                    // versions of its own language.
                    Item langItem = item.Database.GetItem(item.ID, language);
                    if (langItem != null && langItem.Versions != null)
                    {
                        foreach (Item versionItem in langItem.Versions.GetVersions())
                        {
                            if (versionItem.Statistics.Updated > lastUpdate)
                            {
                                lastUpdate = versionItem.Statistics.Updated;
                            }
                        }
                    }
                    else
                    {
                        // A language that cannot be loaded is logged at info level and skipped
                        // instead of failing the call.
                        Log.Info(string.Format("Sitecore Razl could not load the laguage {0} for item {1}({2})", language.Name, item.Paths.FullPath, item.ID), typeof(RazlService));
                    }
                }
            }
            return lastUpdate;
        }

        /// <summary>
        /// Feeds the revision value of every version into one CRC-32, in a fixed order, so items
        /// with the same revisions in two databases give the same number.
        /// </summary>
        private static uint CalculateItemCrc(Item item)
        {
            Crc32 crc = new Crc32();
            if (item != null && item.Language != null)
            {
                // Languages are sorted by name and versions by number, so the CRC does not depend
                // on the order the database returns them in.
                foreach (Language language in item.Languages.OrderBy(l => l.Name))
                {
                    Item langItem = item.Database.GetItem(item.ID, language);
                    if (langItem != null && langItem.Versions != null)
                    {
                        foreach (Item versionItem in langItem.Versions.GetVersions().OrderBy(v => v.Version.Number))
                        {
                            // Reads the field with the RevisionFieldId ID from each version; an
                            // empty value adds nothing to the CRC.
                            string revision = versionItem[RevisionFieldId];
                            if (!string.IsNullOrEmpty(revision))
                            {
                                // Revision text is added as ASCII bytes, version after version,
                                // into one running checksum.
                                crc.AddData(Encoding.ASCII.GetBytes(revision));
                            }
                        }
                    }
                    else
                    {
                        // An unreadable language adds nothing to the CRC and is logged at info
                        // level.
                        Log.Info(string.Format("Sitecore Razl could not load the laguage {0} for item {1}({2})", language.Name, item.Paths.FullPath, item.ID), typeof(RazlService));
                    }
                }
            }
            return crc.Crc32Value;
        }
        #endregion

        /// <summary>
        /// Maps a Sitecore item to its item properties
        /// </summary>
        /// <param name="item"></param>
        /// <returns></returns>
        public static ItemProperties MapItemProperties(Item item)
        {
            // Null in gives null out, which lets callers map possibly missing items and filter the
            // nulls.
            if (item == null)
            {
                return null;
            }
            ItemProperties properties = new ItemProperties();
            properties.Name = item.Name;
            properties.HasChildren = item.HasChildren;
            if (item.Appearance != null)
            {
                string icon = item.Appearance.Icon;
                if (!string.IsNullOrEmpty(icon))
                {
                    // An icon starting with "~" is kept as is; any other icon is resolved to its
                    // themed image path.
                    if (icon.StartsWith("~"))
                    {
                        properties.Icon = icon;
                    }
                    else
                    {
                        properties.Icon = Sitecore.Resources.Images.GetThemedImageSource(icon);
                    }
                }
            }
            properties.Id = item.ID.Guid;
            // The version number is the one loaded with this item, e.g. the latest version of the
            // context language.
            properties.Version = item.Version.Number;
            properties.Path = item.Paths.FullPath;
            // Parent, branch and template IDs are copied only when present; otherwise they stay
            // Guid.Empty.
            if (item.ParentID != null)
            {
                properties.ParentId = item.ParentID.Guid;
            }
            if (item.BranchId != null)
            {
                properties.BranchId = item.BranchId.Guid;
            }
            if (item.TemplateID != null)
            {
                properties.TemplateId = item.TemplateID.Guid;
            }
            properties.TemplateName = item.TemplateName;
            if (item.Template != null && item.Template.InnerItem != null)
            {
                properties.TemplatePath = item.Template.InnerItem.Paths.FullPath;
            }
            if (item.Database != null)
            {
                properties.Database = item.Database.Name;
            }
            // CRC and last-update date each walk every language and version of the item, so the
            // cost of this call grows with its version count.
            properties.ItemCrc = CalculateItemCrc(item);
            properties.LastUpdateDate = GetMostRecentUpdateDate(item);
            return properties;
        }

        /// <summary>
        /// ASP.NET creates the service through this public parameterless constructor for each
        /// request, so the class keeps no instance state between calls.
        /// </summary>
        public RazlService() {}
    }
}
