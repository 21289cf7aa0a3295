namespace SollaRo.SitecoreProject.VSIP.SitecoreConnector {
    using System;
    using System.ServiceModel;
    using System.Xml.Serialization;
    using System.ComponentModel;
    
    [System.CodeDom.Compiler.GeneratedCodeAttribute("System.ServiceModel", "4.0.0.0")]
    [System.Diagnostics.DebuggerStepThroughAttribute()]
    public class TdsServiceSoapClient : System.ServiceModel.ClientBase<SollaRo.SitecoreProject.VSIP.SitecoreConnector.TdsServiceSoap>, SollaRo.SitecoreProject.VSIP.SitecoreConnector.TdsServiceSoap {
        
        public TdsServiceSoapClient() {
        }
        
        public TdsServiceSoapClient(string endpointConfigurationName) : 
                base(endpointConfigurationName) {
        }
        
        public TdsServiceSoapClient(string endpointConfigurationName, string remoteAddress) : 
                base(endpointConfigurationName, remoteAddress) {
        }
        
        public TdsServiceSoapClient(string endpointConfigurationName, System.ServiceModel.EndpointAddress remoteAddress) : 
                base(endpointConfigurationName, remoteAddress) {
        }
        
        public TdsServiceSoapClient(System.ServiceModel.Channels.Binding binding, System.ServiceModel.EndpointAddress remoteAddress) : 
                base(binding, remoteAddress) {
        }
        
        [System.ComponentModel.EditorBrowsableAttribute(EditorBrowsableState.Advanced)]
        SollaRo.SitecoreProject.VSIP.SitecoreConnector.DatabaseCheckResponse SollaRo.SitecoreProject.VSIP.SitecoreConnector.TdsServiceSoap.DatabaseCheck(SollaRo.SitecoreProject.VSIP.SitecoreConnector.DatabaseCheckRequest request) {
            return base.Channel.DatabaseCheck(request);
        }
        
        public bool DatabaseCheck(string key, string sitecoreDatabase, string accessGuid) {
            SollaRo.SitecoreProject.VSIP.SitecoreConnector.DatabaseCheckRequest inValue = new SollaRo.SitecoreProject.VSIP.SitecoreConnector.DatabaseCheckRequest();
            inValue.Body = new SollaRo.SitecoreProject.VSIP.SitecoreConnector.DatabaseCheckRequestBody();
            inValue.Body.key = key;
            inValue.Body.sitecoreDatabase = sitecoreDatabase;
            inValue.Body.accessGuid = accessGuid;
            SollaRo.SitecoreProject.VSIP.SitecoreConnector.DatabaseCheckResponse retVal = ((SollaRo.SitecoreProject.VSIP.SitecoreConnector.TdsServiceSoap)(this)).DatabaseCheck(inValue);
            return retVal.Body.DatabaseCheckResult;
        }
        
        [System.ComponentModel.EditorBrowsableAttribute(EditorBrowsableState.Advanced)]
        SollaRo.SitecoreProject.VSIP.SitecoreConnector.GetItemResponse SollaRo.SitecoreProject.VSIP.SitecoreConnector.TdsServiceSoap.GetItem(SollaRo.SitecoreProject.VSIP.SitecoreConnector.GetItemRequest request) {
            return base.Channel.GetItem(request);
        }
        
        public byte[] GetItem(string key, string sitecoreDatabase, string accessGuid, string itemIdOrPath) {
            SollaRo.SitecoreProject.VSIP.SitecoreConnector.GetItemRequest inValue = new SollaRo.SitecoreProject.VSIP.SitecoreConnector.GetItemRequest();
            inValue.Body = new SollaRo.SitecoreProject.VSIP.SitecoreConnector.GetItemRequestBody();
            inValue.Body.key = key;
            inValue.Body.sitecoreDatabase = sitecoreDatabase;
            inValue.Body.accessGuid = accessGuid;
            inValue.Body.itemIdOrPath = itemIdOrPath;
            SollaRo.SitecoreProject.VSIP.SitecoreConnector.GetItemResponse retVal = ((SollaRo.SitecoreProject.VSIP.SitecoreConnector.TdsServiceSoap)(this)).GetItem(inValue);
            return retVal.Body.GetItemResult;
        }
        
        [System.ComponentModel.EditorBrowsableAttribute(EditorBrowsableState.Advanced)]
        SollaRo.SitecoreProject.VSIP.SitecoreConnector.GetItemPathResponse SollaRo.SitecoreProject.VSIP.SitecoreConnector.TdsServiceSoap.GetItemPath(SollaRo.SitecoreProject.VSIP.SitecoreConnector.GetItemPathRequest request) {
            return base.Channel.GetItemPath(request);
        }
        
        public string GetItemPath(string sitecoreDatabase, string accessGuid, System.Guid itemId) {
            SollaRo.SitecoreProject.VSIP.SitecoreConnector.GetItemPathRequest inValue = new SollaRo.SitecoreProject.VSIP.SitecoreConnector.GetItemPathRequest();
            inValue.Body = new SollaRo.SitecoreProject.VSIP.SitecoreConnector.GetItemPathRequestBody();
            inValue.Body.sitecoreDatabase = sitecoreDatabase;
            inValue.Body.accessGuid = accessGuid;
            inValue.Body.itemId = itemId;
            SollaRo.SitecoreProject.VSIP.SitecoreConnector.GetItemPathResponse retVal = ((SollaRo.SitecoreProject.VSIP.SitecoreConnector.TdsServiceSoap)(this)).GetItemPath(inValue);
            return retVal.Body.GetItemPathResult;
        }
        
        [System.ComponentModel.EditorBrowsableAttribute(EditorBrowsableState.Advanced)]
        SollaRo.SitecoreProject.VSIP.SitecoreConnector.GetItemIconResponse SollaRo.SitecoreProject.VSIP.SitecoreConnector.TdsServiceSoap.GetItemIcon(SollaRo.SitecoreProject.VSIP.SitecoreConnector.GetItemIconRequest request) {
            return base.Channel.GetItemIcon(request);
        }
        
        public string GetItemIcon(string sitecoreDatabase, string accessGuid, string itemIdOrPath) {
            SollaRo.SitecoreProject.VSIP.SitecoreConnector.GetItemIconRequest inValue = new SollaRo.SitecoreProject.VSIP.SitecoreConnector.GetItemIconRequest();
            inValue.Body = new SollaRo.SitecoreProject.VSIP.SitecoreConnector.GetItemIconRequestBody();
            inValue.Body.sitecoreDatabase = sitecoreDatabase;
            inValue.Body.accessGuid = accessGuid;
            inValue.Body.itemIdOrPath = itemIdOrPath;
            SollaRo.SitecoreProject.VSIP.SitecoreConnector.GetItemIconResponse retVal = ((SollaRo.SitecoreProject.VSIP.SitecoreConnector.TdsServiceSoap)(this)).GetItemIcon(inValue);
            return retVal.Body.GetItemIconResult;
        }
        
        [System.ComponentModel.EditorBrowsableAttribute(EditorBrowsableState.Advanced)]
        SollaRo.SitecoreProject.VSIP.SitecoreConnector.GetChildrenResponse SollaRo.SitecoreProject.VSIP.SitecoreConnector.TdsServiceSoap.GetChildren(SollaRo.SitecoreProject.VSIP.SitecoreConnector.GetChildrenRequest request) {
            return base.Channel.GetChildren(request);
        }
        
        public SollaRo.SitecoreProject.VSIP.SitecoreConnector.ChildItem[] GetChildren(string sitecoreDatabase, string accessGuid, string itemIdOrPath) {
            SollaRo.SitecoreProject.VSIP.SitecoreConnector.GetChildrenRequest inValue = new SollaRo.SitecoreProject.VSIP.SitecoreConnector.GetChildrenRequest();
            inValue.Body = new SollaRo.SitecoreProject.VSIP.SitecoreConnector.GetChildrenRequestBody();
            inValue.Body.sitecoreDatabase = sitecoreDatabase;
            inValue.Body.accessGuid = accessGuid;
            inValue.Body.itemIdOrPath = itemIdOrPath;
            SollaRo.SitecoreProject.VSIP.SitecoreConnector.GetChildrenResponse retVal = ((SollaRo.SitecoreProject.VSIP.SitecoreConnector.TdsServiceSoap)(this)).GetChildren(inValue);
            return retVal.Body.GetChildrenResult;
        }
        
        [System.ComponentModel.EditorBrowsableAttribute(EditorBrowsableState.Advanced)]
        SollaRo.SitecoreProject.VSIP.SitecoreConnector.LoadItemResponse SollaRo.SitecoreProject.VSIP.SitecoreConnector.TdsServiceSoap.LoadItem(SollaRo.SitecoreProject.VSIP.SitecoreConnector.LoadItemRequest request) {
            return base.Channel.LoadItem(request);
        }
        
        public bool LoadItem(string key, string sitecoreDatabase, string accessGuid, string itemPath, byte[] definition) {
            SollaRo.SitecoreProject.VSIP.SitecoreConnector.LoadItemRequest inValue = new SollaRo.SitecoreProject.VSIP.SitecoreConnector.LoadItemRequest();
            inValue.Body = new SollaRo.SitecoreProject.VSIP.SitecoreConnector.LoadItemRequestBody();
            inValue.Body.key = key;
            inValue.Body.sitecoreDatabase = sitecoreDatabase;
            inValue.Body.accessGuid = accessGuid;
            inValue.Body.itemPath = itemPath;
            inValue.Body.definition = definition;
            SollaRo.SitecoreProject.VSIP.SitecoreConnector.LoadItemResponse retVal = ((SollaRo.SitecoreProject.VSIP.SitecoreConnector.TdsServiceSoap)(this)).LoadItem(inValue);
            return retVal.Body.LoadItemResult;
        }
        
        [System.ComponentModel.EditorBrowsableAttribute(EditorBrowsableState.Advanced)]
        SollaRo.SitecoreProject.VSIP.SitecoreConnector.LoadItemFieldResponse SollaRo.SitecoreProject.VSIP.SitecoreConnector.TdsServiceSoap.LoadItemField(SollaRo.SitecoreProject.VSIP.SitecoreConnector.LoadItemFieldRequest request) {
            return base.Channel.LoadItemField(request);
        }
        
        public bool LoadItemField(string key, string sitecoreDatabase, string accessGuid, string itemIdOrPath, string languageName, System.Nullable<int> version, string fieldIdOrName, string fieldValue) {
            SollaRo.SitecoreProject.VSIP.SitecoreConnector.LoadItemFieldRequest inValue = new SollaRo.SitecoreProject.VSIP.SitecoreConnector.LoadItemFieldRequest();
            inValue.Body = new SollaRo.SitecoreProject.VSIP.SitecoreConnector.LoadItemFieldRequestBody();
            inValue.Body.key = key;
            inValue.Body.sitecoreDatabase = sitecoreDatabase;
            inValue.Body.accessGuid = accessGuid;
            inValue.Body.itemIdOrPath = itemIdOrPath;
            inValue.Body.languageName = languageName;
            inValue.Body.version = version;
            inValue.Body.fieldIdOrName = fieldIdOrName;
            inValue.Body.fieldValue = fieldValue;
            SollaRo.SitecoreProject.VSIP.SitecoreConnector.LoadItemFieldResponse retVal = ((SollaRo.SitecoreProject.VSIP.SitecoreConnector.TdsServiceSoap)(this)).LoadItemField(inValue);
            return retVal.Body.LoadItemFieldResult;
        }
        
        [System.ComponentModel.EditorBrowsableAttribute(EditorBrowsableState.Advanced)]
        SollaRo.SitecoreProject.VSIP.SitecoreConnector.DeleteItemResponse SollaRo.SitecoreProject.VSIP.SitecoreConnector.TdsServiceSoap.DeleteItem(SollaRo.SitecoreProject.VSIP.SitecoreConnector.DeleteItemRequest request) {
            return base.Channel.DeleteItem(request);
        }
        
        public bool DeleteItem(string key, string sitecoreDatabase, string accessGuid, string itemPath, SollaRo.SitecoreProject.VSIP.SitecoreConnector.DeleteActions action) {
            SollaRo.SitecoreProject.VSIP.SitecoreConnector.DeleteItemRequest inValue = new SollaRo.SitecoreProject.VSIP.SitecoreConnector.DeleteItemRequest();
            inValue.Body = new SollaRo.SitecoreProject.VSIP.SitecoreConnector.DeleteItemRequestBody();
            inValue.Body.key = key;
            inValue.Body.sitecoreDatabase = sitecoreDatabase;
            inValue.Body.accessGuid = accessGuid;
            inValue.Body.itemPath = itemPath;
            inValue.Body.action = action;
            SollaRo.SitecoreProject.VSIP.SitecoreConnector.DeleteItemResponse retVal = ((SollaRo.SitecoreProject.VSIP.SitecoreConnector.TdsServiceSoap)(this)).DeleteItem(inValue);
            return retVal.Body.DeleteItemResult;
        }
        
        [System.ComponentModel.EditorBrowsableAttribute(EditorBrowsableState.Advanced)]
        SollaRo.SitecoreProject.VSIP.SitecoreConnector.HasChildrenResponse SollaRo.SitecoreProject.VSIP.SitecoreConnector.TdsServiceSoap.HasChildren(SollaRo.SitecoreProject.VSIP.SitecoreConnector.HasChildrenRequest request) {
            return base.Channel.HasChildren(request);
        }
        
        public bool HasChildren(string sitecoreDatabase, string accessGuid, string itemIdOrPath) {
            SollaRo.SitecoreProject.VSIP.SitecoreConnector.HasChildrenRequest inValue = new SollaRo.SitecoreProject.VSIP.SitecoreConnector.HasChildrenRequest();
            inValue.Body = new SollaRo.SitecoreProject.VSIP.SitecoreConnector.HasChildrenRequestBody();
            inValue.Body.sitecoreDatabase = sitecoreDatabase;
            inValue.Body.accessGuid = accessGuid;
            inValue.Body.itemIdOrPath = itemIdOrPath;
            SollaRo.SitecoreProject.VSIP.SitecoreConnector.HasChildrenResponse retVal = ((SollaRo.SitecoreProject.VSIP.SitecoreConnector.TdsServiceSoap)(this)).HasChildren(inValue);
            return retVal.Body.HasChildrenResult;
        }
        
        [System.ComponentModel.EditorBrowsableAttribute(EditorBrowsableState.Advanced)]
        SollaRo.SitecoreProject.VSIP.SitecoreConnector.ItemExistsResponse SollaRo.SitecoreProject.VSIP.SitecoreConnector.TdsServiceSoap.ItemExists(SollaRo.SitecoreProject.VSIP.SitecoreConnector.ItemExistsRequest request) {
            return base.Channel.ItemExists(request);
        }
        
        public bool ItemExists(string sitecoreDatabase, string accessGuid, string itemIdOrPath) {
            SollaRo.SitecoreProject.VSIP.SitecoreConnector.ItemExistsRequest inValue = new SollaRo.SitecoreProject.VSIP.SitecoreConnector.ItemExistsRequest();
            inValue.Body = new SollaRo.SitecoreProject.VSIP.SitecoreConnector.ItemExistsRequestBody();
            inValue.Body.sitecoreDatabase = sitecoreDatabase;
            inValue.Body.accessGuid = accessGuid;
            inValue.Body.itemIdOrPath = itemIdOrPath;
            SollaRo.SitecoreProject.VSIP.SitecoreConnector.ItemExistsResponse retVal = ((SollaRo.SitecoreProject.VSIP.SitecoreConnector.TdsServiceSoap)(this)).ItemExists(inValue);
            return retVal.Body.ItemExistsResult;
        }
        
        [System.ComponentModel.EditorBrowsableAttribute(EditorBrowsableState.Advanced)]
        SollaRo.SitecoreProject.VSIP.SitecoreConnector.ClearCacheResponse SollaRo.SitecoreProject.VSIP.SitecoreConnector.TdsServiceSoap.ClearCache(SollaRo.SitecoreProject.VSIP.SitecoreConnector.ClearCacheRequest request) {
            return base.Channel.ClearCache(request);
        }
        
        public void ClearCache(string accessGuid) {
            SollaRo.SitecoreProject.VSIP.SitecoreConnector.ClearCacheRequest inValue = new SollaRo.SitecoreProject.VSIP.SitecoreConnector.ClearCacheRequest();
            inValue.Body = new SollaRo.SitecoreProject.VSIP.SitecoreConnector.ClearCacheRequestBody();
            inValue.Body.accessGuid = accessGuid;
            SollaRo.SitecoreProject.VSIP.SitecoreConnector.ClearCacheResponse retVal = ((SollaRo.SitecoreProject.VSIP.SitecoreConnector.TdsServiceSoap)(this)).ClearCache(inValue);
        }
        
        [System.ComponentModel.EditorBrowsableAttribute(EditorBrowsableState.Advanced)]
        SollaRo.SitecoreProject.VSIP.SitecoreConnector.VersionResponse SollaRo.SitecoreProject.VSIP.SitecoreConnector.TdsServiceSoap.Version(SollaRo.SitecoreProject.VSIP.SitecoreConnector.VersionRequest request) {
            return base.Channel.Version(request);
        }
        
        public SollaRo.SitecoreProject.VSIP.SitecoreConnector.VersionInfo Version() {
            SollaRo.SitecoreProject.VSIP.SitecoreConnector.VersionRequest inValue = new SollaRo.SitecoreProject.VSIP.SitecoreConnector.VersionRequest();
            inValue.Body = new SollaRo.SitecoreProject.VSIP.SitecoreConnector.VersionRequestBody();
            SollaRo.SitecoreProject.VSIP.SitecoreConnector.VersionResponse retVal = ((SollaRo.SitecoreProject.VSIP.SitecoreConnector.TdsServiceSoap)(this)).Version(inValue);
            return retVal.Body.VersionResult;
        }
        
        [System.ComponentModel.EditorBrowsableAttribute(EditorBrowsableState.Advanced)]
        SollaRo.SitecoreProject.VSIP.SitecoreConnector.CheckAccessGuidResponse SollaRo.SitecoreProject.VSIP.SitecoreConnector.TdsServiceSoap.CheckAccessGuid(SollaRo.SitecoreProject.VSIP.SitecoreConnector.CheckAccessGuidRequest request) {
            return base.Channel.CheckAccessGuid(request);
        }
        
        public bool CheckAccessGuid(string accessGuid) {
            SollaRo.SitecoreProject.VSIP.SitecoreConnector.CheckAccessGuidRequest inValue = new SollaRo.SitecoreProject.VSIP.SitecoreConnector.CheckAccessGuidRequest();
            inValue.Body = new SollaRo.SitecoreProject.VSIP.SitecoreConnector.CheckAccessGuidRequestBody();
            inValue.Body.accessGuid = accessGuid;
            SollaRo.SitecoreProject.VSIP.SitecoreConnector.CheckAccessGuidResponse retVal = ((SollaRo.SitecoreProject.VSIP.SitecoreConnector.TdsServiceSoap)(this)).CheckAccessGuid(inValue);
            return retVal.Body.CheckAccessGuidResult;
        }
        
        [System.ComponentModel.EditorBrowsableAttribute(EditorBrowsableState.Advanced)]
        SollaRo.SitecoreProject.VSIP.SitecoreConnector.UnlockResponse SollaRo.SitecoreProject.VSIP.SitecoreConnector.TdsServiceSoap.Unlock(SollaRo.SitecoreProject.VSIP.SitecoreConnector.UnlockRequest request) {
            return base.Channel.Unlock(request);
        }
        
        public void Unlock(string key) {
            SollaRo.SitecoreProject.VSIP.SitecoreConnector.UnlockRequest inValue = new SollaRo.SitecoreProject.VSIP.SitecoreConnector.UnlockRequest();
            inValue.Body = new SollaRo.SitecoreProject.VSIP.SitecoreConnector.UnlockRequestBody();
            inValue.Body.key = key;
            SollaRo.SitecoreProject.VSIP.SitecoreConnector.UnlockResponse retVal = ((SollaRo.SitecoreProject.VSIP.SitecoreConnector.TdsServiceSoap)(this)).Unlock(inValue);
        }
        
        public void ResetKey() {
            base.Channel.ResetKey();
        }

        [System.ComponentModel.EditorBrowsableAttribute(EditorBrowsableState.Advanced)]
        SollaRo.SitecoreProject.VSIP.SitecoreConnector.GetHistoryResponse SollaRo.SitecoreProject.VSIP.SitecoreConnector.TdsServiceSoap.GetHistory(SollaRo.SitecoreProject.VSIP.SitecoreConnector.GetHistoryRequest request) {
            return base.Channel.GetHistory(request);
        }

        public SollaRo.SitecoreProject.VSIP.SitecoreConnector.HistoryItem[] GetHistory(string key, string accessGuid, string databaseName, string rootPath, System.DateTime startTime, int itemCount) {
            SollaRo.SitecoreProject.VSIP.SitecoreConnector.GetHistoryRequest inValue = new SollaRo.SitecoreProject.VSIP.SitecoreConnector.GetHistoryRequest();
            inValue.Body = new SollaRo.SitecoreProject.VSIP.SitecoreConnector.GetHistoryRequestBody();
            inValue.Body.key = key;
            inValue.Body.accessGuid = accessGuid;
            inValue.Body.databaseName = databaseName;
            inValue.Body.rootPath = rootPath;
            inValue.Body.startTime = startTime;
            inValue.Body.itemCount = itemCount;
            SollaRo.SitecoreProject.VSIP.SitecoreConnector.GetHistoryResponse retVal = ((SollaRo.SitecoreProject.VSIP.SitecoreConnector.TdsServiceSoap)(this)).GetHistory(inValue);
            return retVal.Body.GetHistoryResult;
        }
        
        [System.ComponentModel.EditorBrowsableAttribute(EditorBrowsableState.Advanced)]
        SollaRo.SitecoreProject.VSIP.SitecoreConnector.GetLatestHistoryResponse SollaRo.SitecoreProject.VSIP.SitecoreConnector.TdsServiceSoap.GetLatestHistory(SollaRo.SitecoreProject.VSIP.SitecoreConnector.GetLatestHistoryRequest request) {
            return base.Channel.GetLatestHistory(request);
        }
        
        public SollaRo.SitecoreProject.VSIP.SitecoreConnector.HistoryItem[] GetLatestHistory(string key, string accessGuid, string databaseName, System.DateTime endTime) {
            SollaRo.SitecoreProject.VSIP.SitecoreConnector.GetLatestHistoryRequest inValue = new SollaRo.SitecoreProject.VSIP.SitecoreConnector.GetLatestHistoryRequest();
            inValue.Body = new SollaRo.SitecoreProject.VSIP.SitecoreConnector.GetLatestHistoryRequestBody();
            inValue.Body.key = key;
            inValue.Body.accessGuid = accessGuid;
            inValue.Body.databaseName = databaseName;
            inValue.Body.endTime = endTime;
            SollaRo.SitecoreProject.VSIP.SitecoreConnector.GetLatestHistoryResponse retVal = ((SollaRo.SitecoreProject.VSIP.SitecoreConnector.TdsServiceSoap)(this)).GetLatestHistory(inValue);
            return retVal.Body.GetLatestHistoryResult;
        }
        
        [System.ComponentModel.EditorBrowsableAttribute(EditorBrowsableState.Advanced)]
        SollaRo.SitecoreProject.VSIP.SitecoreConnector.CheckForMissingItemsResponse SollaRo.SitecoreProject.VSIP.SitecoreConnector.TdsServiceSoap.CheckForMissingItems(SollaRo.SitecoreProject.VSIP.SitecoreConnector.CheckForMissingItemsRequest request) {
            return base.Channel.CheckForMissingItems(request);
        }
        
        public SollaRo.SitecoreProject.VSIP.SitecoreConnector.ArrayOfGuid CheckForMissingItems(string key, string accessGuid, string databaseName, SollaRo.SitecoreProject.VSIP.SitecoreConnector.ArrayOfGuid itemsToCheck) {
            SollaRo.SitecoreProject.VSIP.SitecoreConnector.CheckForMissingItemsRequest inValue = new SollaRo.SitecoreProject.VSIP.SitecoreConnector.CheckForMissingItemsRequest();
            inValue.Body = new SollaRo.SitecoreProject.VSIP.SitecoreConnector.CheckForMissingItemsRequestBody();
            inValue.Body.key = key;
            inValue.Body.accessGuid = accessGuid;
            inValue.Body.databaseName = databaseName;
            inValue.Body.itemsToCheck = itemsToCheck;
            SollaRo.SitecoreProject.VSIP.SitecoreConnector.CheckForMissingItemsResponse retVal = ((SollaRo.SitecoreProject.VSIP.SitecoreConnector.TdsServiceSoap)(this)).CheckForMissingItems(inValue);
            return retVal.Body.CheckForMissingItemsResult;
        }
        
        [System.ComponentModel.EditorBrowsableAttribute(EditorBrowsableState.Advanced)]
        SollaRo.SitecoreProject.VSIP.SitecoreConnector.SetItemTemplateResponse SollaRo.SitecoreProject.VSIP.SitecoreConnector.TdsServiceSoap.SetItemTemplate(SollaRo.SitecoreProject.VSIP.SitecoreConnector.SetItemTemplateRequest request) {
            return base.Channel.SetItemTemplate(request);
        }
        
        public void SetItemTemplate(string key, string accessGuid, string sitecoreDatabase, string itemIdOrPath, string templateIdOrPath) {
            SollaRo.SitecoreProject.VSIP.SitecoreConnector.SetItemTemplateRequest inValue = new SollaRo.SitecoreProject.VSIP.SitecoreConnector.SetItemTemplateRequest();
            inValue.Body = new SollaRo.SitecoreProject.VSIP.SitecoreConnector.SetItemTemplateRequestBody();
            inValue.Body.key = key;
            inValue.Body.accessGuid = accessGuid;
            inValue.Body.sitecoreDatabase = sitecoreDatabase;
            inValue.Body.itemIdOrPath = itemIdOrPath;
            inValue.Body.templateIdOrPath = templateIdOrPath;
            SollaRo.SitecoreProject.VSIP.SitecoreConnector.SetItemTemplateResponse retVal = ((SollaRo.SitecoreProject.VSIP.SitecoreConnector.TdsServiceSoap)(this)).SetItemTemplate(inValue);
        }
        
        [System.ComponentModel.EditorBrowsableAttribute(EditorBrowsableState.Advanced)]
        SollaRo.SitecoreProject.VSIP.SitecoreConnector.GetKnownRolesResponse SollaRo.SitecoreProject.VSIP.SitecoreConnector.TdsServiceSoap.GetKnownRoles(SollaRo.SitecoreProject.VSIP.SitecoreConnector.GetKnownRolesRequest request) {
            return base.Channel.GetKnownRoles(request);
        }
        
        public SollaRo.SitecoreProject.VSIP.SitecoreConnector.ArrayOfString GetKnownRoles(string key, string accessGuid) {
            SollaRo.SitecoreProject.VSIP.SitecoreConnector.GetKnownRolesRequest inValue = new SollaRo.SitecoreProject.VSIP.SitecoreConnector.GetKnownRolesRequest();
            inValue.Body = new SollaRo.SitecoreProject.VSIP.SitecoreConnector.GetKnownRolesRequestBody();
            inValue.Body.key = key;
            inValue.Body.accessGuid = accessGuid;
            SollaRo.SitecoreProject.VSIP.SitecoreConnector.GetKnownRolesResponse retVal = ((SollaRo.SitecoreProject.VSIP.SitecoreConnector.TdsServiceSoap)(this)).GetKnownRoles(inValue);
            return retVal.Body.GetKnownRolesResult;
        }
        
        [System.ComponentModel.EditorBrowsableAttribute(EditorBrowsableState.Advanced)]
        SollaRo.SitecoreProject.VSIP.SitecoreConnector.GetRoleResponse SollaRo.SitecoreProject.VSIP.SitecoreConnector.TdsServiceSoap.GetRole(SollaRo.SitecoreProject.VSIP.SitecoreConnector.GetRoleRequest request) {
            return base.Channel.GetRole(request);
        }
        
        public byte[] GetRole(string key, string accessGuid, string roleName) {
            SollaRo.SitecoreProject.VSIP.SitecoreConnector.GetRoleRequest inValue = new SollaRo.SitecoreProject.VSIP.SitecoreConnector.GetRoleRequest();
            inValue.Body = new SollaRo.SitecoreProject.VSIP.SitecoreConnector.GetRoleRequestBody();
            inValue.Body.key = key;
            inValue.Body.accessGuid = accessGuid;
            inValue.Body.roleName = roleName;
            SollaRo.SitecoreProject.VSIP.SitecoreConnector.GetRoleResponse retVal = ((SollaRo.SitecoreProject.VSIP.SitecoreConnector.TdsServiceSoap)(this)).GetRole(inValue);
            return retVal.Body.GetRoleResult;
        }
        
        [System.ComponentModel.EditorBrowsableAttribute(EditorBrowsableState.Advanced)]
        SollaRo.SitecoreProject.VSIP.SitecoreConnector.LoadRoleResponse SollaRo.SitecoreProject.VSIP.SitecoreConnector.TdsServiceSoap.LoadRole(SollaRo.SitecoreProject.VSIP.SitecoreConnector.LoadRoleRequest request) {
            return base.Channel.LoadRole(request);
        }
        
        public void LoadRole(string key, string accessGuid, string roleName, byte[] definition) {
            SollaRo.SitecoreProject.VSIP.SitecoreConnector.LoadRoleRequest inValue = new SollaRo.SitecoreProject.VSIP.SitecoreConnector.LoadRoleRequest();
            inValue.Body = new SollaRo.SitecoreProject.VSIP.SitecoreConnector.LoadRoleRequestBody();
            inValue.Body.key = key;
            inValue.Body.accessGuid = accessGuid;
            inValue.Body.roleName = roleName;
            inValue.Body.definition = definition;
            SollaRo.SitecoreProject.VSIP.SitecoreConnector.LoadRoleResponse retVal = ((SollaRo.SitecoreProject.VSIP.SitecoreConnector.TdsServiceSoap)(this)).LoadRole(inValue);
        }
        
        [System.ComponentModel.EditorBrowsableAttribute(EditorBrowsableState.Advanced)]
        SollaRo.SitecoreProject.VSIP.SitecoreConnector.DeleteRoleResponse SollaRo.SitecoreProject.VSIP.SitecoreConnector.TdsServiceSoap.DeleteRole(SollaRo.SitecoreProject.VSIP.SitecoreConnector.DeleteRoleRequest request) {
            return base.Channel.DeleteRole(request);
        }
        
        public void DeleteRole(string key, string accessGuid, string roleName) {
            SollaRo.SitecoreProject.VSIP.SitecoreConnector.DeleteRoleRequest inValue = new SollaRo.SitecoreProject.VSIP.SitecoreConnector.DeleteRoleRequest();
            inValue.Body = new SollaRo.SitecoreProject.VSIP.SitecoreConnector.DeleteRoleRequestBody();
            inValue.Body.key = key;
            inValue.Body.accessGuid = accessGuid;
            inValue.Body.roleName = roleName;
            SollaRo.SitecoreProject.VSIP.SitecoreConnector.DeleteRoleResponse retVal = ((SollaRo.SitecoreProject.VSIP.SitecoreConnector.TdsServiceSoap)(this)).DeleteRole(inValue);
        }
        
        [System.ComponentModel.EditorBrowsableAttribute(EditorBrowsableState.Advanced)]
        SollaRo.SitecoreProject.VSIP.SitecoreConnector.ExecutePostDeployActionsResponse SollaRo.SitecoreProject.VSIP.SitecoreConnector.TdsServiceSoap.ExecutePostDeployActions(SollaRo.SitecoreProject.VSIP.SitecoreConnector.ExecutePostDeployActionsRequest request) {
            return base.Channel.ExecutePostDeployActions(request);
        }
        
        public void ExecutePostDeployActions(string key, string accessGuid, string deployActionsXml) {
            SollaRo.SitecoreProject.VSIP.SitecoreConnector.ExecutePostDeployActionsRequest inValue = new SollaRo.SitecoreProject.VSIP.SitecoreConnector.ExecutePostDeployActionsRequest();
            inValue.Body = new SollaRo.SitecoreProject.VSIP.SitecoreConnector.ExecutePostDeployActionsRequestBody();
            inValue.Body.key = key;
            inValue.Body.accessGuid = accessGuid;
            inValue.Body.deployActionsXml = deployActionsXml;
            SollaRo.SitecoreProject.VSIP.SitecoreConnector.ExecutePostDeployActionsResponse retVal = ((SollaRo.SitecoreProject.VSIP.SitecoreConnector.TdsServiceSoap)(this)).ExecutePostDeployActions(inValue);
        }
        
        [System.ComponentModel.EditorBrowsableAttribute(EditorBrowsableState.Advanced)]
        SollaRo.SitecoreProject.VSIP.SitecoreConnector.CheckIfInstalledResponse SollaRo.SitecoreProject.VSIP.SitecoreConnector.TdsServiceSoap.CheckIfInstalled(SollaRo.SitecoreProject.VSIP.SitecoreConnector.CheckIfInstalledRequest request) {
            return base.Channel.CheckIfInstalled(request);
        }
        
        public bool CheckIfInstalled(string key, string accessGuid, SollaRo.SitecoreProject.VSIP.SitecoreConnector.PackageInfo packageInfo) {
            SollaRo.SitecoreProject.VSIP.SitecoreConnector.CheckIfInstalledRequest inValue = new SollaRo.SitecoreProject.VSIP.SitecoreConnector.CheckIfInstalledRequest();
            inValue.Body = new SollaRo.SitecoreProject.VSIP.SitecoreConnector.CheckIfInstalledRequestBody();
            inValue.Body.key = key;
            inValue.Body.accessGuid = accessGuid;
            inValue.Body.packageInfo = packageInfo;
            SollaRo.SitecoreProject.VSIP.SitecoreConnector.CheckIfInstalledResponse retVal = ((SollaRo.SitecoreProject.VSIP.SitecoreConnector.TdsServiceSoap)(this)).CheckIfInstalled(inValue);
            return retVal.Body.CheckIfInstalledResult;
        }
        
        [System.ComponentModel.EditorBrowsableAttribute(EditorBrowsableState.Advanced)]
        SollaRo.SitecoreProject.VSIP.SitecoreConnector.StartPackageInstallResponse SollaRo.SitecoreProject.VSIP.SitecoreConnector.TdsServiceSoap.StartPackageInstall(SollaRo.SitecoreProject.VSIP.SitecoreConnector.StartPackageInstallRequest request) {
            return base.Channel.StartPackageInstall(request);
        }
        
        public void StartPackageInstall(string key, string accessGuid, string packageName, byte[] packageBytes) {
            SollaRo.SitecoreProject.VSIP.SitecoreConnector.StartPackageInstallRequest inValue = new SollaRo.SitecoreProject.VSIP.SitecoreConnector.StartPackageInstallRequest();
            inValue.Body = new SollaRo.SitecoreProject.VSIP.SitecoreConnector.StartPackageInstallRequestBody();
            inValue.Body.key = key;
            inValue.Body.accessGuid = accessGuid;
            inValue.Body.packageName = packageName;
            inValue.Body.packageBytes = packageBytes;
            SollaRo.SitecoreProject.VSIP.SitecoreConnector.StartPackageInstallResponse retVal = ((SollaRo.SitecoreProject.VSIP.SitecoreConnector.TdsServiceSoap)(this)).StartPackageInstall(inValue);
        }
        
        [System.ComponentModel.EditorBrowsableAttribute(EditorBrowsableState.Advanced)]
        SollaRo.SitecoreProject.VSIP.SitecoreConnector.GetPackageInstallStatusResponse SollaRo.SitecoreProject.VSIP.SitecoreConnector.TdsServiceSoap.GetPackageInstallStatus(SollaRo.SitecoreProject.VSIP.SitecoreConnector.GetPackageInstallStatusRequest request) {
            return base.Channel.GetPackageInstallStatus(request);
        }
        
        public SollaRo.SitecoreProject.VSIP.SitecoreConnector.PackageInstallStatus GetPackageInstallStatus(string key, string accessGuid) {
            SollaRo.SitecoreProject.VSIP.SitecoreConnector.GetPackageInstallStatusRequest inValue = new SollaRo.SitecoreProject.VSIP.SitecoreConnector.GetPackageInstallStatusRequest();
            inValue.Body = new SollaRo.SitecoreProject.VSIP.SitecoreConnector.GetPackageInstallStatusRequestBody();
            inValue.Body.key = key;
            inValue.Body.accessGuid = accessGuid;
            SollaRo.SitecoreProject.VSIP.SitecoreConnector.GetPackageInstallStatusResponse retVal = ((SollaRo.SitecoreProject.VSIP.SitecoreConnector.TdsServiceSoap)(this)).GetPackageInstallStatus(inValue);
            return retVal.Body.GetPackageInstallStatusResult;
        }
        
        [System.ComponentModel.EditorBrowsableAttribute(EditorBrowsableState.Advanced)]
        SollaRo.SitecoreProject.VSIP.SitecoreConnector.GetFieldListResponse SollaRo.SitecoreProject.VSIP.SitecoreConnector.TdsServiceSoap.GetFieldList(SollaRo.SitecoreProject.VSIP.SitecoreConnector.GetFieldListRequest request) {
            return base.Channel.GetFieldList(request);
        }
        
        public SollaRo.SitecoreProject.VSIP.SitecoreConnector.SitecoreFieldList[] GetFieldList(string key, string accessGuid, string databaseName) {
            SollaRo.SitecoreProject.VSIP.SitecoreConnector.GetFieldListRequest inValue = new SollaRo.SitecoreProject.VSIP.SitecoreConnector.GetFieldListRequest();
            inValue.Body = new SollaRo.SitecoreProject.VSIP.SitecoreConnector.GetFieldListRequestBody();
            inValue.Body.key = key;
            inValue.Body.accessGuid = accessGuid;
            inValue.Body.databaseName = databaseName;
            SollaRo.SitecoreProject.VSIP.SitecoreConnector.GetFieldListResponse retVal = ((SollaRo.SitecoreProject.VSIP.SitecoreConnector.TdsServiceSoap)(this)).GetFieldList(inValue);
            return retVal.Body.GetFieldListResult;
        }
        
        [System.ComponentModel.EditorBrowsableAttribute(EditorBrowsableState.Advanced)]
        SollaRo.SitecoreProject.VSIP.SitecoreConnector.GetItemCrcListResponse SollaRo.SitecoreProject.VSIP.SitecoreConnector.TdsServiceSoap.GetItemCrcList(SollaRo.SitecoreProject.VSIP.SitecoreConnector.GetItemCrcListRequest request) {
            return base.Channel.GetItemCrcList(request);
        }
        
        public SollaRo.SitecoreProject.VSIP.SitecoreConnector.ItemCrc[] GetItemCrcList(string key, string accessGuid, string databaseName, SollaRo.SitecoreProject.VSIP.SitecoreConnector.ArrayOfGuid itemIds) {
            SollaRo.SitecoreProject.VSIP.SitecoreConnector.GetItemCrcListRequest inValue = new SollaRo.SitecoreProject.VSIP.SitecoreConnector.GetItemCrcListRequest();
            inValue.Body = new SollaRo.SitecoreProject.VSIP.SitecoreConnector.GetItemCrcListRequestBody();
            inValue.Body.key = key;
            inValue.Body.accessGuid = accessGuid;
            inValue.Body.databaseName = databaseName;
            inValue.Body.itemIds = itemIds;
            SollaRo.SitecoreProject.VSIP.SitecoreConnector.GetItemCrcListResponse retVal = ((SollaRo.SitecoreProject.VSIP.SitecoreConnector.TdsServiceSoap)(this)).GetItemCrcList(inValue);
            return retVal.Body.GetItemCrcListResult;
        }
        
        public bool IsSitecoreVersionOrHigher(int major, int minor, int build, int version) {
            return base.Channel.IsSitecoreVersionOrHigher(major, minor, build, version);
        }
        
        [System.ComponentModel.EditorBrowsableAttribute(EditorBrowsableState.Advanced)]
        SollaRo.SitecoreProject.VSIP.SitecoreConnector.GetSerializationSettingResponse SollaRo.SitecoreProject.VSIP.SitecoreConnector.TdsServiceSoap.GetSerializationSetting(SollaRo.SitecoreProject.VSIP.SitecoreConnector.GetSerializationSettingRequest request) {
            return base.Channel.GetSerializationSetting(request);
        }
        
        public string GetSerializationSetting() {
            SollaRo.SitecoreProject.VSIP.SitecoreConnector.GetSerializationSettingRequest inValue = new SollaRo.SitecoreProject.VSIP.SitecoreConnector.GetSerializationSettingRequest();
            inValue.Body = new SollaRo.SitecoreProject.VSIP.SitecoreConnector.GetSerializationSettingRequestBody();
            SollaRo.SitecoreProject.VSIP.SitecoreConnector.GetSerializationSettingResponse retVal = ((SollaRo.SitecoreProject.VSIP.SitecoreConnector.TdsServiceSoap)(this)).GetSerializationSetting(inValue);
            return retVal.Body.GetSerializationSettingResult;
        }
    }
}
