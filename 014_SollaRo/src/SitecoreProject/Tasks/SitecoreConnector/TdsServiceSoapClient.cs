namespace SollaRo.SitecoreProject.Tasks.SitecoreConnector {
    using System;
    using System.ServiceModel;
    using System.Xml.Serialization;
    using System.ComponentModel;
    
    [System.CodeDom.Compiler.GeneratedCodeAttribute("System.ServiceModel", "4.0.0.0")]
    [System.Diagnostics.DebuggerStepThroughAttribute()]
    public class TdsServiceSoapClient : System.ServiceModel.ClientBase<SollaRo.SitecoreProject.Tasks.SitecoreConnector.TdsServiceSoap>, SollaRo.SitecoreProject.Tasks.SitecoreConnector.TdsServiceSoap {
        
        public TdsServiceSoapClient() {
        }
        
#if NETFRAMEWORK
        public TdsServiceSoapClient(string endpointConfigurationName) : 
                base(endpointConfigurationName) {
        }
        
        public TdsServiceSoapClient(string endpointConfigurationName, string remoteAddress) : 
                base(endpointConfigurationName, remoteAddress) {
        }
        
        public TdsServiceSoapClient(string endpointConfigurationName, System.ServiceModel.EndpointAddress remoteAddress) : 
                base(endpointConfigurationName, remoteAddress) {
        }
        
#endif
        public TdsServiceSoapClient(System.ServiceModel.Channels.Binding binding, System.ServiceModel.EndpointAddress remoteAddress) : 
                base(binding, remoteAddress) {
        }
        
        [System.ComponentModel.EditorBrowsableAttribute(EditorBrowsableState.Advanced)]
        SollaRo.SitecoreProject.Tasks.SitecoreConnector.DatabaseCheckResponse SollaRo.SitecoreProject.Tasks.SitecoreConnector.TdsServiceSoap.DatabaseCheck(SollaRo.SitecoreProject.Tasks.SitecoreConnector.DatabaseCheckRequest request) {
            return base.Channel.DatabaseCheck(request);
        }
        
        public bool DatabaseCheck(string key, string sitecoreDatabase, string accessGuid) {
            SollaRo.SitecoreProject.Tasks.SitecoreConnector.DatabaseCheckRequest inValue = new SollaRo.SitecoreProject.Tasks.SitecoreConnector.DatabaseCheckRequest();
            inValue.Body = new SollaRo.SitecoreProject.Tasks.SitecoreConnector.DatabaseCheckRequestBody();
            inValue.Body.key = key;
            inValue.Body.sitecoreDatabase = sitecoreDatabase;
            inValue.Body.accessGuid = accessGuid;
            SollaRo.SitecoreProject.Tasks.SitecoreConnector.DatabaseCheckResponse retVal = ((SollaRo.SitecoreProject.Tasks.SitecoreConnector.TdsServiceSoap)(this)).DatabaseCheck(inValue);
            return retVal.Body.DatabaseCheckResult;
        }
        
        [System.ComponentModel.EditorBrowsableAttribute(EditorBrowsableState.Advanced)]
        SollaRo.SitecoreProject.Tasks.SitecoreConnector.GetItemResponse SollaRo.SitecoreProject.Tasks.SitecoreConnector.TdsServiceSoap.GetItem(SollaRo.SitecoreProject.Tasks.SitecoreConnector.GetItemRequest request) {
            return base.Channel.GetItem(request);
        }
        
        public byte[] GetItem(string key, string sitecoreDatabase, string accessGuid, string itemIdOrPath) {
            SollaRo.SitecoreProject.Tasks.SitecoreConnector.GetItemRequest inValue = new SollaRo.SitecoreProject.Tasks.SitecoreConnector.GetItemRequest();
            inValue.Body = new SollaRo.SitecoreProject.Tasks.SitecoreConnector.GetItemRequestBody();
            inValue.Body.key = key;
            inValue.Body.sitecoreDatabase = sitecoreDatabase;
            inValue.Body.accessGuid = accessGuid;
            inValue.Body.itemIdOrPath = itemIdOrPath;
            SollaRo.SitecoreProject.Tasks.SitecoreConnector.GetItemResponse retVal = ((SollaRo.SitecoreProject.Tasks.SitecoreConnector.TdsServiceSoap)(this)).GetItem(inValue);
            return retVal.Body.GetItemResult;
        }
        
        [System.ComponentModel.EditorBrowsableAttribute(EditorBrowsableState.Advanced)]
        SollaRo.SitecoreProject.Tasks.SitecoreConnector.GetItemPathResponse SollaRo.SitecoreProject.Tasks.SitecoreConnector.TdsServiceSoap.GetItemPath(SollaRo.SitecoreProject.Tasks.SitecoreConnector.GetItemPathRequest request) {
            return base.Channel.GetItemPath(request);
        }
        
        public string GetItemPath(string sitecoreDatabase, string accessGuid, System.Guid itemId) {
            SollaRo.SitecoreProject.Tasks.SitecoreConnector.GetItemPathRequest inValue = new SollaRo.SitecoreProject.Tasks.SitecoreConnector.GetItemPathRequest();
            inValue.Body = new SollaRo.SitecoreProject.Tasks.SitecoreConnector.GetItemPathRequestBody();
            inValue.Body.sitecoreDatabase = sitecoreDatabase;
            inValue.Body.accessGuid = accessGuid;
            inValue.Body.itemId = itemId;
            SollaRo.SitecoreProject.Tasks.SitecoreConnector.GetItemPathResponse retVal = ((SollaRo.SitecoreProject.Tasks.SitecoreConnector.TdsServiceSoap)(this)).GetItemPath(inValue);
            return retVal.Body.GetItemPathResult;
        }
        
        [System.ComponentModel.EditorBrowsableAttribute(EditorBrowsableState.Advanced)]
        SollaRo.SitecoreProject.Tasks.SitecoreConnector.GetItemIconResponse SollaRo.SitecoreProject.Tasks.SitecoreConnector.TdsServiceSoap.GetItemIcon(SollaRo.SitecoreProject.Tasks.SitecoreConnector.GetItemIconRequest request) {
            return base.Channel.GetItemIcon(request);
        }
        
        public string GetItemIcon(string sitecoreDatabase, string accessGuid, string itemIdOrPath) {
            SollaRo.SitecoreProject.Tasks.SitecoreConnector.GetItemIconRequest inValue = new SollaRo.SitecoreProject.Tasks.SitecoreConnector.GetItemIconRequest();
            inValue.Body = new SollaRo.SitecoreProject.Tasks.SitecoreConnector.GetItemIconRequestBody();
            inValue.Body.sitecoreDatabase = sitecoreDatabase;
            inValue.Body.accessGuid = accessGuid;
            inValue.Body.itemIdOrPath = itemIdOrPath;
            SollaRo.SitecoreProject.Tasks.SitecoreConnector.GetItemIconResponse retVal = ((SollaRo.SitecoreProject.Tasks.SitecoreConnector.TdsServiceSoap)(this)).GetItemIcon(inValue);
            return retVal.Body.GetItemIconResult;
        }
        
        [System.ComponentModel.EditorBrowsableAttribute(EditorBrowsableState.Advanced)]
        SollaRo.SitecoreProject.Tasks.SitecoreConnector.GetChildrenResponse SollaRo.SitecoreProject.Tasks.SitecoreConnector.TdsServiceSoap.GetChildren(SollaRo.SitecoreProject.Tasks.SitecoreConnector.GetChildrenRequest request) {
            return base.Channel.GetChildren(request);
        }
        
        public SollaRo.SitecoreProject.Tasks.SitecoreConnector.ChildItem[] GetChildren(string sitecoreDatabase, string accessGuid, string itemIdOrPath) {
            SollaRo.SitecoreProject.Tasks.SitecoreConnector.GetChildrenRequest inValue = new SollaRo.SitecoreProject.Tasks.SitecoreConnector.GetChildrenRequest();
            inValue.Body = new SollaRo.SitecoreProject.Tasks.SitecoreConnector.GetChildrenRequestBody();
            inValue.Body.sitecoreDatabase = sitecoreDatabase;
            inValue.Body.accessGuid = accessGuid;
            inValue.Body.itemIdOrPath = itemIdOrPath;
            SollaRo.SitecoreProject.Tasks.SitecoreConnector.GetChildrenResponse retVal = ((SollaRo.SitecoreProject.Tasks.SitecoreConnector.TdsServiceSoap)(this)).GetChildren(inValue);
            return retVal.Body.GetChildrenResult;
        }
        
        [System.ComponentModel.EditorBrowsableAttribute(EditorBrowsableState.Advanced)]
        SollaRo.SitecoreProject.Tasks.SitecoreConnector.LoadItemResponse SollaRo.SitecoreProject.Tasks.SitecoreConnector.TdsServiceSoap.LoadItem(SollaRo.SitecoreProject.Tasks.SitecoreConnector.LoadItemRequest request) {
            return base.Channel.LoadItem(request);
        }
        
        public bool LoadItem(string key, string sitecoreDatabase, string accessGuid, string itemPath, byte[] definition) {
            SollaRo.SitecoreProject.Tasks.SitecoreConnector.LoadItemRequest inValue = new SollaRo.SitecoreProject.Tasks.SitecoreConnector.LoadItemRequest();
            inValue.Body = new SollaRo.SitecoreProject.Tasks.SitecoreConnector.LoadItemRequestBody();
            inValue.Body.key = key;
            inValue.Body.sitecoreDatabase = sitecoreDatabase;
            inValue.Body.accessGuid = accessGuid;
            inValue.Body.itemPath = itemPath;
            inValue.Body.definition = definition;
            SollaRo.SitecoreProject.Tasks.SitecoreConnector.LoadItemResponse retVal = ((SollaRo.SitecoreProject.Tasks.SitecoreConnector.TdsServiceSoap)(this)).LoadItem(inValue);
            return retVal.Body.LoadItemResult;
        }
        
        [System.ComponentModel.EditorBrowsableAttribute(EditorBrowsableState.Advanced)]
        SollaRo.SitecoreProject.Tasks.SitecoreConnector.LoadItemFieldResponse SollaRo.SitecoreProject.Tasks.SitecoreConnector.TdsServiceSoap.LoadItemField(SollaRo.SitecoreProject.Tasks.SitecoreConnector.LoadItemFieldRequest request) {
            return base.Channel.LoadItemField(request);
        }
        
        public bool LoadItemField(string key, string sitecoreDatabase, string accessGuid, string itemIdOrPath, string languageName, System.Nullable<int> version, string fieldIdOrName, string fieldValue) {
            SollaRo.SitecoreProject.Tasks.SitecoreConnector.LoadItemFieldRequest inValue = new SollaRo.SitecoreProject.Tasks.SitecoreConnector.LoadItemFieldRequest();
            inValue.Body = new SollaRo.SitecoreProject.Tasks.SitecoreConnector.LoadItemFieldRequestBody();
            inValue.Body.key = key;
            inValue.Body.sitecoreDatabase = sitecoreDatabase;
            inValue.Body.accessGuid = accessGuid;
            inValue.Body.itemIdOrPath = itemIdOrPath;
            inValue.Body.languageName = languageName;
            inValue.Body.version = version;
            inValue.Body.fieldIdOrName = fieldIdOrName;
            inValue.Body.fieldValue = fieldValue;
            SollaRo.SitecoreProject.Tasks.SitecoreConnector.LoadItemFieldResponse retVal = ((SollaRo.SitecoreProject.Tasks.SitecoreConnector.TdsServiceSoap)(this)).LoadItemField(inValue);
            return retVal.Body.LoadItemFieldResult;
        }
        
        [System.ComponentModel.EditorBrowsableAttribute(EditorBrowsableState.Advanced)]
        SollaRo.SitecoreProject.Tasks.SitecoreConnector.DeleteItemResponse SollaRo.SitecoreProject.Tasks.SitecoreConnector.TdsServiceSoap.DeleteItem(SollaRo.SitecoreProject.Tasks.SitecoreConnector.DeleteItemRequest request) {
            return base.Channel.DeleteItem(request);
        }
        
        public bool DeleteItem(string key, string sitecoreDatabase, string accessGuid, string itemPath, SollaRo.SitecoreProject.Tasks.SitecoreConnector.DeleteActions action) {
            SollaRo.SitecoreProject.Tasks.SitecoreConnector.DeleteItemRequest inValue = new SollaRo.SitecoreProject.Tasks.SitecoreConnector.DeleteItemRequest();
            inValue.Body = new SollaRo.SitecoreProject.Tasks.SitecoreConnector.DeleteItemRequestBody();
            inValue.Body.key = key;
            inValue.Body.sitecoreDatabase = sitecoreDatabase;
            inValue.Body.accessGuid = accessGuid;
            inValue.Body.itemPath = itemPath;
            inValue.Body.action = action;
            SollaRo.SitecoreProject.Tasks.SitecoreConnector.DeleteItemResponse retVal = ((SollaRo.SitecoreProject.Tasks.SitecoreConnector.TdsServiceSoap)(this)).DeleteItem(inValue);
            return retVal.Body.DeleteItemResult;
        }
        
        [System.ComponentModel.EditorBrowsableAttribute(EditorBrowsableState.Advanced)]
        SollaRo.SitecoreProject.Tasks.SitecoreConnector.HasChildrenResponse SollaRo.SitecoreProject.Tasks.SitecoreConnector.TdsServiceSoap.HasChildren(SollaRo.SitecoreProject.Tasks.SitecoreConnector.HasChildrenRequest request) {
            return base.Channel.HasChildren(request);
        }
        
        public bool HasChildren(string sitecoreDatabase, string accessGuid, string itemIdOrPath) {
            SollaRo.SitecoreProject.Tasks.SitecoreConnector.HasChildrenRequest inValue = new SollaRo.SitecoreProject.Tasks.SitecoreConnector.HasChildrenRequest();
            inValue.Body = new SollaRo.SitecoreProject.Tasks.SitecoreConnector.HasChildrenRequestBody();
            inValue.Body.sitecoreDatabase = sitecoreDatabase;
            inValue.Body.accessGuid = accessGuid;
            inValue.Body.itemIdOrPath = itemIdOrPath;
            SollaRo.SitecoreProject.Tasks.SitecoreConnector.HasChildrenResponse retVal = ((SollaRo.SitecoreProject.Tasks.SitecoreConnector.TdsServiceSoap)(this)).HasChildren(inValue);
            return retVal.Body.HasChildrenResult;
        }
        
        [System.ComponentModel.EditorBrowsableAttribute(EditorBrowsableState.Advanced)]
        SollaRo.SitecoreProject.Tasks.SitecoreConnector.ItemExistsResponse SollaRo.SitecoreProject.Tasks.SitecoreConnector.TdsServiceSoap.ItemExists(SollaRo.SitecoreProject.Tasks.SitecoreConnector.ItemExistsRequest request) {
            return base.Channel.ItemExists(request);
        }
        
        public bool ItemExists(string sitecoreDatabase, string accessGuid, string itemIdOrPath) {
            SollaRo.SitecoreProject.Tasks.SitecoreConnector.ItemExistsRequest inValue = new SollaRo.SitecoreProject.Tasks.SitecoreConnector.ItemExistsRequest();
            inValue.Body = new SollaRo.SitecoreProject.Tasks.SitecoreConnector.ItemExistsRequestBody();
            inValue.Body.sitecoreDatabase = sitecoreDatabase;
            inValue.Body.accessGuid = accessGuid;
            inValue.Body.itemIdOrPath = itemIdOrPath;
            SollaRo.SitecoreProject.Tasks.SitecoreConnector.ItemExistsResponse retVal = ((SollaRo.SitecoreProject.Tasks.SitecoreConnector.TdsServiceSoap)(this)).ItemExists(inValue);
            return retVal.Body.ItemExistsResult;
        }
        
        [System.ComponentModel.EditorBrowsableAttribute(EditorBrowsableState.Advanced)]
        SollaRo.SitecoreProject.Tasks.SitecoreConnector.ClearCacheResponse SollaRo.SitecoreProject.Tasks.SitecoreConnector.TdsServiceSoap.ClearCache(SollaRo.SitecoreProject.Tasks.SitecoreConnector.ClearCacheRequest request) {
            return base.Channel.ClearCache(request);
        }
        
        public void ClearCache(string accessGuid) {
            SollaRo.SitecoreProject.Tasks.SitecoreConnector.ClearCacheRequest inValue = new SollaRo.SitecoreProject.Tasks.SitecoreConnector.ClearCacheRequest();
            inValue.Body = new SollaRo.SitecoreProject.Tasks.SitecoreConnector.ClearCacheRequestBody();
            inValue.Body.accessGuid = accessGuid;
            SollaRo.SitecoreProject.Tasks.SitecoreConnector.ClearCacheResponse retVal = ((SollaRo.SitecoreProject.Tasks.SitecoreConnector.TdsServiceSoap)(this)).ClearCache(inValue);
        }
        
        [System.ComponentModel.EditorBrowsableAttribute(EditorBrowsableState.Advanced)]
        SollaRo.SitecoreProject.Tasks.SitecoreConnector.VersionResponse SollaRo.SitecoreProject.Tasks.SitecoreConnector.TdsServiceSoap.Version(SollaRo.SitecoreProject.Tasks.SitecoreConnector.VersionRequest request) {
            return base.Channel.Version(request);
        }
        
        public SollaRo.SitecoreProject.Tasks.SitecoreConnector.VersionInfo Version() {
            SollaRo.SitecoreProject.Tasks.SitecoreConnector.VersionRequest inValue = new SollaRo.SitecoreProject.Tasks.SitecoreConnector.VersionRequest();
            inValue.Body = new SollaRo.SitecoreProject.Tasks.SitecoreConnector.VersionRequestBody();
            SollaRo.SitecoreProject.Tasks.SitecoreConnector.VersionResponse retVal = ((SollaRo.SitecoreProject.Tasks.SitecoreConnector.TdsServiceSoap)(this)).Version(inValue);
            return retVal.Body.VersionResult;
        }
        
        [System.ComponentModel.EditorBrowsableAttribute(EditorBrowsableState.Advanced)]
        SollaRo.SitecoreProject.Tasks.SitecoreConnector.CheckAccessGuidResponse SollaRo.SitecoreProject.Tasks.SitecoreConnector.TdsServiceSoap.CheckAccessGuid(SollaRo.SitecoreProject.Tasks.SitecoreConnector.CheckAccessGuidRequest request) {
            return base.Channel.CheckAccessGuid(request);
        }
        
        public bool CheckAccessGuid(string accessGuid) {
            SollaRo.SitecoreProject.Tasks.SitecoreConnector.CheckAccessGuidRequest inValue = new SollaRo.SitecoreProject.Tasks.SitecoreConnector.CheckAccessGuidRequest();
            inValue.Body = new SollaRo.SitecoreProject.Tasks.SitecoreConnector.CheckAccessGuidRequestBody();
            inValue.Body.accessGuid = accessGuid;
            SollaRo.SitecoreProject.Tasks.SitecoreConnector.CheckAccessGuidResponse retVal = ((SollaRo.SitecoreProject.Tasks.SitecoreConnector.TdsServiceSoap)(this)).CheckAccessGuid(inValue);
            return retVal.Body.CheckAccessGuidResult;
        }
        
        [System.ComponentModel.EditorBrowsableAttribute(EditorBrowsableState.Advanced)]
        SollaRo.SitecoreProject.Tasks.SitecoreConnector.UnlockResponse SollaRo.SitecoreProject.Tasks.SitecoreConnector.TdsServiceSoap.Unlock(SollaRo.SitecoreProject.Tasks.SitecoreConnector.UnlockRequest request) {
            return base.Channel.Unlock(request);
        }
        
        public void Unlock(string key) {
            SollaRo.SitecoreProject.Tasks.SitecoreConnector.UnlockRequest inValue = new SollaRo.SitecoreProject.Tasks.SitecoreConnector.UnlockRequest();
            inValue.Body = new SollaRo.SitecoreProject.Tasks.SitecoreConnector.UnlockRequestBody();
            inValue.Body.key = key;
            SollaRo.SitecoreProject.Tasks.SitecoreConnector.UnlockResponse retVal = ((SollaRo.SitecoreProject.Tasks.SitecoreConnector.TdsServiceSoap)(this)).Unlock(inValue);
        }
        
        public void ResetKey() {
            base.Channel.ResetKey();
        }

        [System.ComponentModel.EditorBrowsableAttribute(EditorBrowsableState.Advanced)]
        SollaRo.SitecoreProject.Tasks.SitecoreConnector.GetHistoryResponse SollaRo.SitecoreProject.Tasks.SitecoreConnector.TdsServiceSoap.GetHistory(SollaRo.SitecoreProject.Tasks.SitecoreConnector.GetHistoryRequest request) {
            return base.Channel.GetHistory(request);
        }

        public SollaRo.SitecoreProject.Tasks.SitecoreConnector.HistoryItem[] GetHistory(string key, string accessGuid, string databaseName, string rootPath, System.DateTime startTime, int itemCount) {
            SollaRo.SitecoreProject.Tasks.SitecoreConnector.GetHistoryRequest inValue = new SollaRo.SitecoreProject.Tasks.SitecoreConnector.GetHistoryRequest();
            inValue.Body = new SollaRo.SitecoreProject.Tasks.SitecoreConnector.GetHistoryRequestBody();
            inValue.Body.key = key;
            inValue.Body.accessGuid = accessGuid;
            inValue.Body.databaseName = databaseName;
            inValue.Body.rootPath = rootPath;
            inValue.Body.startTime = startTime;
            inValue.Body.itemCount = itemCount;
            SollaRo.SitecoreProject.Tasks.SitecoreConnector.GetHistoryResponse retVal = ((SollaRo.SitecoreProject.Tasks.SitecoreConnector.TdsServiceSoap)(this)).GetHistory(inValue);
            return retVal.Body.GetHistoryResult;
        }
        
        [System.ComponentModel.EditorBrowsableAttribute(EditorBrowsableState.Advanced)]
        SollaRo.SitecoreProject.Tasks.SitecoreConnector.GetLatestHistoryResponse SollaRo.SitecoreProject.Tasks.SitecoreConnector.TdsServiceSoap.GetLatestHistory(SollaRo.SitecoreProject.Tasks.SitecoreConnector.GetLatestHistoryRequest request) {
            return base.Channel.GetLatestHistory(request);
        }
        
        public SollaRo.SitecoreProject.Tasks.SitecoreConnector.HistoryItem[] GetLatestHistory(string key, string accessGuid, string databaseName, System.DateTime endTime) {
            SollaRo.SitecoreProject.Tasks.SitecoreConnector.GetLatestHistoryRequest inValue = new SollaRo.SitecoreProject.Tasks.SitecoreConnector.GetLatestHistoryRequest();
            inValue.Body = new SollaRo.SitecoreProject.Tasks.SitecoreConnector.GetLatestHistoryRequestBody();
            inValue.Body.key = key;
            inValue.Body.accessGuid = accessGuid;
            inValue.Body.databaseName = databaseName;
            inValue.Body.endTime = endTime;
            SollaRo.SitecoreProject.Tasks.SitecoreConnector.GetLatestHistoryResponse retVal = ((SollaRo.SitecoreProject.Tasks.SitecoreConnector.TdsServiceSoap)(this)).GetLatestHistory(inValue);
            return retVal.Body.GetLatestHistoryResult;
        }
        
        [System.ComponentModel.EditorBrowsableAttribute(EditorBrowsableState.Advanced)]
        SollaRo.SitecoreProject.Tasks.SitecoreConnector.CheckForMissingItemsResponse SollaRo.SitecoreProject.Tasks.SitecoreConnector.TdsServiceSoap.CheckForMissingItems(SollaRo.SitecoreProject.Tasks.SitecoreConnector.CheckForMissingItemsRequest request) {
            return base.Channel.CheckForMissingItems(request);
        }
        
        public SollaRo.SitecoreProject.Tasks.SitecoreConnector.ArrayOfGuid CheckForMissingItems(string key, string accessGuid, string databaseName, SollaRo.SitecoreProject.Tasks.SitecoreConnector.ArrayOfGuid itemsToCheck) {
            SollaRo.SitecoreProject.Tasks.SitecoreConnector.CheckForMissingItemsRequest inValue = new SollaRo.SitecoreProject.Tasks.SitecoreConnector.CheckForMissingItemsRequest();
            inValue.Body = new SollaRo.SitecoreProject.Tasks.SitecoreConnector.CheckForMissingItemsRequestBody();
            inValue.Body.key = key;
            inValue.Body.accessGuid = accessGuid;
            inValue.Body.databaseName = databaseName;
            inValue.Body.itemsToCheck = itemsToCheck;
            SollaRo.SitecoreProject.Tasks.SitecoreConnector.CheckForMissingItemsResponse retVal = ((SollaRo.SitecoreProject.Tasks.SitecoreConnector.TdsServiceSoap)(this)).CheckForMissingItems(inValue);
            return retVal.Body.CheckForMissingItemsResult;
        }
        
        [System.ComponentModel.EditorBrowsableAttribute(EditorBrowsableState.Advanced)]
        SollaRo.SitecoreProject.Tasks.SitecoreConnector.SetItemTemplateResponse SollaRo.SitecoreProject.Tasks.SitecoreConnector.TdsServiceSoap.SetItemTemplate(SollaRo.SitecoreProject.Tasks.SitecoreConnector.SetItemTemplateRequest request) {
            return base.Channel.SetItemTemplate(request);
        }
        
        public void SetItemTemplate(string key, string accessGuid, string sitecoreDatabase, string itemIdOrPath, string templateIdOrPath) {
            SollaRo.SitecoreProject.Tasks.SitecoreConnector.SetItemTemplateRequest inValue = new SollaRo.SitecoreProject.Tasks.SitecoreConnector.SetItemTemplateRequest();
            inValue.Body = new SollaRo.SitecoreProject.Tasks.SitecoreConnector.SetItemTemplateRequestBody();
            inValue.Body.key = key;
            inValue.Body.accessGuid = accessGuid;
            inValue.Body.sitecoreDatabase = sitecoreDatabase;
            inValue.Body.itemIdOrPath = itemIdOrPath;
            inValue.Body.templateIdOrPath = templateIdOrPath;
            SollaRo.SitecoreProject.Tasks.SitecoreConnector.SetItemTemplateResponse retVal = ((SollaRo.SitecoreProject.Tasks.SitecoreConnector.TdsServiceSoap)(this)).SetItemTemplate(inValue);
        }
        
        [System.ComponentModel.EditorBrowsableAttribute(EditorBrowsableState.Advanced)]
        SollaRo.SitecoreProject.Tasks.SitecoreConnector.GetKnownRolesResponse SollaRo.SitecoreProject.Tasks.SitecoreConnector.TdsServiceSoap.GetKnownRoles(SollaRo.SitecoreProject.Tasks.SitecoreConnector.GetKnownRolesRequest request) {
            return base.Channel.GetKnownRoles(request);
        }
        
        public SollaRo.SitecoreProject.Tasks.SitecoreConnector.ArrayOfString GetKnownRoles(string key, string accessGuid) {
            SollaRo.SitecoreProject.Tasks.SitecoreConnector.GetKnownRolesRequest inValue = new SollaRo.SitecoreProject.Tasks.SitecoreConnector.GetKnownRolesRequest();
            inValue.Body = new SollaRo.SitecoreProject.Tasks.SitecoreConnector.GetKnownRolesRequestBody();
            inValue.Body.key = key;
            inValue.Body.accessGuid = accessGuid;
            SollaRo.SitecoreProject.Tasks.SitecoreConnector.GetKnownRolesResponse retVal = ((SollaRo.SitecoreProject.Tasks.SitecoreConnector.TdsServiceSoap)(this)).GetKnownRoles(inValue);
            return retVal.Body.GetKnownRolesResult;
        }
        
        [System.ComponentModel.EditorBrowsableAttribute(EditorBrowsableState.Advanced)]
        SollaRo.SitecoreProject.Tasks.SitecoreConnector.GetRoleResponse SollaRo.SitecoreProject.Tasks.SitecoreConnector.TdsServiceSoap.GetRole(SollaRo.SitecoreProject.Tasks.SitecoreConnector.GetRoleRequest request) {
            return base.Channel.GetRole(request);
        }
        
        public byte[] GetRole(string key, string accessGuid, string roleName) {
            SollaRo.SitecoreProject.Tasks.SitecoreConnector.GetRoleRequest inValue = new SollaRo.SitecoreProject.Tasks.SitecoreConnector.GetRoleRequest();
            inValue.Body = new SollaRo.SitecoreProject.Tasks.SitecoreConnector.GetRoleRequestBody();
            inValue.Body.key = key;
            inValue.Body.accessGuid = accessGuid;
            inValue.Body.roleName = roleName;
            SollaRo.SitecoreProject.Tasks.SitecoreConnector.GetRoleResponse retVal = ((SollaRo.SitecoreProject.Tasks.SitecoreConnector.TdsServiceSoap)(this)).GetRole(inValue);
            return retVal.Body.GetRoleResult;
        }
        
        [System.ComponentModel.EditorBrowsableAttribute(EditorBrowsableState.Advanced)]
        SollaRo.SitecoreProject.Tasks.SitecoreConnector.LoadRoleResponse SollaRo.SitecoreProject.Tasks.SitecoreConnector.TdsServiceSoap.LoadRole(SollaRo.SitecoreProject.Tasks.SitecoreConnector.LoadRoleRequest request) {
            return base.Channel.LoadRole(request);
        }
        
        public void LoadRole(string key, string accessGuid, string roleName, byte[] definition) {
            SollaRo.SitecoreProject.Tasks.SitecoreConnector.LoadRoleRequest inValue = new SollaRo.SitecoreProject.Tasks.SitecoreConnector.LoadRoleRequest();
            inValue.Body = new SollaRo.SitecoreProject.Tasks.SitecoreConnector.LoadRoleRequestBody();
            inValue.Body.key = key;
            inValue.Body.accessGuid = accessGuid;
            inValue.Body.roleName = roleName;
            inValue.Body.definition = definition;
            SollaRo.SitecoreProject.Tasks.SitecoreConnector.LoadRoleResponse retVal = ((SollaRo.SitecoreProject.Tasks.SitecoreConnector.TdsServiceSoap)(this)).LoadRole(inValue);
        }
        
        [System.ComponentModel.EditorBrowsableAttribute(EditorBrowsableState.Advanced)]
        SollaRo.SitecoreProject.Tasks.SitecoreConnector.DeleteRoleResponse SollaRo.SitecoreProject.Tasks.SitecoreConnector.TdsServiceSoap.DeleteRole(SollaRo.SitecoreProject.Tasks.SitecoreConnector.DeleteRoleRequest request) {
            return base.Channel.DeleteRole(request);
        }
        
        public void DeleteRole(string key, string accessGuid, string roleName) {
            SollaRo.SitecoreProject.Tasks.SitecoreConnector.DeleteRoleRequest inValue = new SollaRo.SitecoreProject.Tasks.SitecoreConnector.DeleteRoleRequest();
            inValue.Body = new SollaRo.SitecoreProject.Tasks.SitecoreConnector.DeleteRoleRequestBody();
            inValue.Body.key = key;
            inValue.Body.accessGuid = accessGuid;
            inValue.Body.roleName = roleName;
            SollaRo.SitecoreProject.Tasks.SitecoreConnector.DeleteRoleResponse retVal = ((SollaRo.SitecoreProject.Tasks.SitecoreConnector.TdsServiceSoap)(this)).DeleteRole(inValue);
        }
        
        [System.ComponentModel.EditorBrowsableAttribute(EditorBrowsableState.Advanced)]
        SollaRo.SitecoreProject.Tasks.SitecoreConnector.ExecutePostDeployActionsResponse SollaRo.SitecoreProject.Tasks.SitecoreConnector.TdsServiceSoap.ExecutePostDeployActions(SollaRo.SitecoreProject.Tasks.SitecoreConnector.ExecutePostDeployActionsRequest request) {
            return base.Channel.ExecutePostDeployActions(request);
        }
        
        public void ExecutePostDeployActions(string key, string accessGuid, string deployActionsXml) {
            SollaRo.SitecoreProject.Tasks.SitecoreConnector.ExecutePostDeployActionsRequest inValue = new SollaRo.SitecoreProject.Tasks.SitecoreConnector.ExecutePostDeployActionsRequest();
            inValue.Body = new SollaRo.SitecoreProject.Tasks.SitecoreConnector.ExecutePostDeployActionsRequestBody();
            inValue.Body.key = key;
            inValue.Body.accessGuid = accessGuid;
            inValue.Body.deployActionsXml = deployActionsXml;
            SollaRo.SitecoreProject.Tasks.SitecoreConnector.ExecutePostDeployActionsResponse retVal = ((SollaRo.SitecoreProject.Tasks.SitecoreConnector.TdsServiceSoap)(this)).ExecutePostDeployActions(inValue);
        }
        
        [System.ComponentModel.EditorBrowsableAttribute(EditorBrowsableState.Advanced)]
        SollaRo.SitecoreProject.Tasks.SitecoreConnector.CheckIfInstalledResponse SollaRo.SitecoreProject.Tasks.SitecoreConnector.TdsServiceSoap.CheckIfInstalled(SollaRo.SitecoreProject.Tasks.SitecoreConnector.CheckIfInstalledRequest request) {
            return base.Channel.CheckIfInstalled(request);
        }
        
        public bool CheckIfInstalled(string key, string accessGuid, SollaRo.SitecoreProject.Tasks.SitecoreConnector.PackageInfo packageInfo) {
            SollaRo.SitecoreProject.Tasks.SitecoreConnector.CheckIfInstalledRequest inValue = new SollaRo.SitecoreProject.Tasks.SitecoreConnector.CheckIfInstalledRequest();
            inValue.Body = new SollaRo.SitecoreProject.Tasks.SitecoreConnector.CheckIfInstalledRequestBody();
            inValue.Body.key = key;
            inValue.Body.accessGuid = accessGuid;
            inValue.Body.packageInfo = packageInfo;
            SollaRo.SitecoreProject.Tasks.SitecoreConnector.CheckIfInstalledResponse retVal = ((SollaRo.SitecoreProject.Tasks.SitecoreConnector.TdsServiceSoap)(this)).CheckIfInstalled(inValue);
            return retVal.Body.CheckIfInstalledResult;
        }
        
        [System.ComponentModel.EditorBrowsableAttribute(EditorBrowsableState.Advanced)]
        SollaRo.SitecoreProject.Tasks.SitecoreConnector.StartPackageInstallResponse SollaRo.SitecoreProject.Tasks.SitecoreConnector.TdsServiceSoap.StartPackageInstall(SollaRo.SitecoreProject.Tasks.SitecoreConnector.StartPackageInstallRequest request) {
            return base.Channel.StartPackageInstall(request);
        }
        
        public void StartPackageInstall(string key, string accessGuid, string packageName, byte[] packageBytes) {
            SollaRo.SitecoreProject.Tasks.SitecoreConnector.StartPackageInstallRequest inValue = new SollaRo.SitecoreProject.Tasks.SitecoreConnector.StartPackageInstallRequest();
            inValue.Body = new SollaRo.SitecoreProject.Tasks.SitecoreConnector.StartPackageInstallRequestBody();
            inValue.Body.key = key;
            inValue.Body.accessGuid = accessGuid;
            inValue.Body.packageName = packageName;
            inValue.Body.packageBytes = packageBytes;
            SollaRo.SitecoreProject.Tasks.SitecoreConnector.StartPackageInstallResponse retVal = ((SollaRo.SitecoreProject.Tasks.SitecoreConnector.TdsServiceSoap)(this)).StartPackageInstall(inValue);
        }
        
        [System.ComponentModel.EditorBrowsableAttribute(EditorBrowsableState.Advanced)]
        SollaRo.SitecoreProject.Tasks.SitecoreConnector.GetPackageInstallStatusResponse SollaRo.SitecoreProject.Tasks.SitecoreConnector.TdsServiceSoap.GetPackageInstallStatus(SollaRo.SitecoreProject.Tasks.SitecoreConnector.GetPackageInstallStatusRequest request) {
            return base.Channel.GetPackageInstallStatus(request);
        }
        
        public SollaRo.SitecoreProject.Tasks.SitecoreConnector.PackageInstallStatus GetPackageInstallStatus(string key, string accessGuid) {
            SollaRo.SitecoreProject.Tasks.SitecoreConnector.GetPackageInstallStatusRequest inValue = new SollaRo.SitecoreProject.Tasks.SitecoreConnector.GetPackageInstallStatusRequest();
            inValue.Body = new SollaRo.SitecoreProject.Tasks.SitecoreConnector.GetPackageInstallStatusRequestBody();
            inValue.Body.key = key;
            inValue.Body.accessGuid = accessGuid;
            SollaRo.SitecoreProject.Tasks.SitecoreConnector.GetPackageInstallStatusResponse retVal = ((SollaRo.SitecoreProject.Tasks.SitecoreConnector.TdsServiceSoap)(this)).GetPackageInstallStatus(inValue);
            return retVal.Body.GetPackageInstallStatusResult;
        }
        
        [System.ComponentModel.EditorBrowsableAttribute(EditorBrowsableState.Advanced)]
        SollaRo.SitecoreProject.Tasks.SitecoreConnector.GetFieldListResponse SollaRo.SitecoreProject.Tasks.SitecoreConnector.TdsServiceSoap.GetFieldList(SollaRo.SitecoreProject.Tasks.SitecoreConnector.GetFieldListRequest request) {
            return base.Channel.GetFieldList(request);
        }
        
        public SollaRo.SitecoreProject.Tasks.SitecoreConnector.SitecoreFieldList[] GetFieldList(string key, string accessGuid, string databaseName) {
            SollaRo.SitecoreProject.Tasks.SitecoreConnector.GetFieldListRequest inValue = new SollaRo.SitecoreProject.Tasks.SitecoreConnector.GetFieldListRequest();
            inValue.Body = new SollaRo.SitecoreProject.Tasks.SitecoreConnector.GetFieldListRequestBody();
            inValue.Body.key = key;
            inValue.Body.accessGuid = accessGuid;
            inValue.Body.databaseName = databaseName;
            SollaRo.SitecoreProject.Tasks.SitecoreConnector.GetFieldListResponse retVal = ((SollaRo.SitecoreProject.Tasks.SitecoreConnector.TdsServiceSoap)(this)).GetFieldList(inValue);
            return retVal.Body.GetFieldListResult;
        }
        
        [System.ComponentModel.EditorBrowsableAttribute(EditorBrowsableState.Advanced)]
        SollaRo.SitecoreProject.Tasks.SitecoreConnector.GetItemCrcListResponse SollaRo.SitecoreProject.Tasks.SitecoreConnector.TdsServiceSoap.GetItemCrcList(SollaRo.SitecoreProject.Tasks.SitecoreConnector.GetItemCrcListRequest request) {
            return base.Channel.GetItemCrcList(request);
        }
        
        public SollaRo.SitecoreProject.Tasks.SitecoreConnector.ItemCrc[] GetItemCrcList(string key, string accessGuid, string databaseName, SollaRo.SitecoreProject.Tasks.SitecoreConnector.ArrayOfGuid itemIds) {
            SollaRo.SitecoreProject.Tasks.SitecoreConnector.GetItemCrcListRequest inValue = new SollaRo.SitecoreProject.Tasks.SitecoreConnector.GetItemCrcListRequest();
            inValue.Body = new SollaRo.SitecoreProject.Tasks.SitecoreConnector.GetItemCrcListRequestBody();
            inValue.Body.key = key;
            inValue.Body.accessGuid = accessGuid;
            inValue.Body.databaseName = databaseName;
            inValue.Body.itemIds = itemIds;
            SollaRo.SitecoreProject.Tasks.SitecoreConnector.GetItemCrcListResponse retVal = ((SollaRo.SitecoreProject.Tasks.SitecoreConnector.TdsServiceSoap)(this)).GetItemCrcList(inValue);
            return retVal.Body.GetItemCrcListResult;
        }
        
        public bool IsSitecoreVersionOrHigher(int major, int minor, int build, int version) {
            return base.Channel.IsSitecoreVersionOrHigher(major, minor, build, version);
        }
        
        [System.ComponentModel.EditorBrowsableAttribute(EditorBrowsableState.Advanced)]
        SollaRo.SitecoreProject.Tasks.SitecoreConnector.GetSerializationSettingResponse SollaRo.SitecoreProject.Tasks.SitecoreConnector.TdsServiceSoap.GetSerializationSetting(SollaRo.SitecoreProject.Tasks.SitecoreConnector.GetSerializationSettingRequest request) {
            return base.Channel.GetSerializationSetting(request);
        }
        
        public string GetSerializationSetting() {
            SollaRo.SitecoreProject.Tasks.SitecoreConnector.GetSerializationSettingRequest inValue = new SollaRo.SitecoreProject.Tasks.SitecoreConnector.GetSerializationSettingRequest();
            inValue.Body = new SollaRo.SitecoreProject.Tasks.SitecoreConnector.GetSerializationSettingRequestBody();
            SollaRo.SitecoreProject.Tasks.SitecoreConnector.GetSerializationSettingResponse retVal = ((SollaRo.SitecoreProject.Tasks.SitecoreConnector.TdsServiceSoap)(this)).GetSerializationSetting(inValue);
            return retVal.Body.GetSerializationSettingResult;
        }
    }
}
