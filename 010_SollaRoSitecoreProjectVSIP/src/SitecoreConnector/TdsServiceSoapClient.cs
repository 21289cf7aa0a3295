using System;

namespace SollaRo.SitecoreProject.VSIP.SitecoreConnector
{
	[System.Diagnostics.DebuggerStepThroughAttribute()]
	[System.CodeDom.Compiler.GeneratedCodeAttribute("System.ServiceModel", "4.0.0.0")]
	public class TdsServiceSoapClient : System.ServiceModel.ClientBase<TdsServiceSoap>, TdsServiceSoap {
		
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
		
		[System.ComponentModel.EditorBrowsableAttribute(System.ComponentModel.EditorBrowsableState.Advanced)]
		DatabaseCheckResponse TdsServiceSoap.DatabaseCheck(DatabaseCheckRequest request) {
			return base.Channel.DatabaseCheck(request);
		}
		
		public bool DatabaseCheck(string key, string sitecoreDatabase, string accessGuid) {
			DatabaseCheckRequest inValue = new DatabaseCheckRequest();
			inValue.Body = new DatabaseCheckRequestBody();
			inValue.Body.key = key;
			inValue.Body.sitecoreDatabase = sitecoreDatabase;
			inValue.Body.accessGuid = accessGuid;
			DatabaseCheckResponse retVal = ((TdsServiceSoap)(this)).DatabaseCheck(inValue);
			return retVal.Body.DatabaseCheckResult;
		}
		
		[System.ComponentModel.EditorBrowsableAttribute(System.ComponentModel.EditorBrowsableState.Advanced)]
		GetItemResponse TdsServiceSoap.GetItem(GetItemRequest request) {
			return base.Channel.GetItem(request);
		}
		
		public byte[] GetItem(string key, string sitecoreDatabase, string accessGuid, string itemIdOrPath) {
			GetItemRequest inValue = new GetItemRequest();
			inValue.Body = new GetItemRequestBody();
			inValue.Body.key = key;
			inValue.Body.sitecoreDatabase = sitecoreDatabase;
			inValue.Body.accessGuid = accessGuid;
			inValue.Body.itemIdOrPath = itemIdOrPath;
			GetItemResponse retVal = ((TdsServiceSoap)(this)).GetItem(inValue);
			return retVal.Body.GetItemResult;
		}
		
		[System.ComponentModel.EditorBrowsableAttribute(System.ComponentModel.EditorBrowsableState.Advanced)]
		GetItemPathResponse TdsServiceSoap.GetItemPath(GetItemPathRequest request) {
			return base.Channel.GetItemPath(request);
		}
		
		public string GetItemPath(string sitecoreDatabase, string accessGuid, System.Guid itemId) {
			GetItemPathRequest inValue = new GetItemPathRequest();
			inValue.Body = new GetItemPathRequestBody();
			inValue.Body.sitecoreDatabase = sitecoreDatabase;
			inValue.Body.accessGuid = accessGuid;
			inValue.Body.itemId = itemId;
			GetItemPathResponse retVal = ((TdsServiceSoap)(this)).GetItemPath(inValue);
			return retVal.Body.GetItemPathResult;
		}
		
		[System.ComponentModel.EditorBrowsableAttribute(System.ComponentModel.EditorBrowsableState.Advanced)]
		GetItemIconResponse TdsServiceSoap.GetItemIcon(GetItemIconRequest request) {
			return base.Channel.GetItemIcon(request);
		}
		
		public string GetItemIcon(string sitecoreDatabase, string accessGuid, string itemIdOrPath) {
			GetItemIconRequest inValue = new GetItemIconRequest();
			inValue.Body = new GetItemIconRequestBody();
			inValue.Body.sitecoreDatabase = sitecoreDatabase;
			inValue.Body.accessGuid = accessGuid;
			inValue.Body.itemIdOrPath = itemIdOrPath;
			GetItemIconResponse retVal = ((TdsServiceSoap)(this)).GetItemIcon(inValue);
			return retVal.Body.GetItemIconResult;
		}
		
		[System.ComponentModel.EditorBrowsableAttribute(System.ComponentModel.EditorBrowsableState.Advanced)]
		GetChildrenResponse TdsServiceSoap.GetChildren(GetChildrenRequest request) {
			return base.Channel.GetChildren(request);
		}
		
		public ChildItem[] GetChildren(string sitecoreDatabase, string accessGuid, string itemIdOrPath) {
			GetChildrenRequest inValue = new GetChildrenRequest();
			inValue.Body = new GetChildrenRequestBody();
			inValue.Body.sitecoreDatabase = sitecoreDatabase;
			inValue.Body.accessGuid = accessGuid;
			inValue.Body.itemIdOrPath = itemIdOrPath;
			GetChildrenResponse retVal = ((TdsServiceSoap)(this)).GetChildren(inValue);
			return retVal.Body.GetChildrenResult;
		}
		
		[System.ComponentModel.EditorBrowsableAttribute(System.ComponentModel.EditorBrowsableState.Advanced)]
		LoadItemResponse TdsServiceSoap.LoadItem(LoadItemRequest request) {
			return base.Channel.LoadItem(request);
		}
		
		public bool LoadItem(string key, string sitecoreDatabase, string accessGuid, string itemPath, byte[] definition) {
			LoadItemRequest inValue = new LoadItemRequest();
			inValue.Body = new LoadItemRequestBody();
			inValue.Body.key = key;
			inValue.Body.sitecoreDatabase = sitecoreDatabase;
			inValue.Body.accessGuid = accessGuid;
			inValue.Body.itemPath = itemPath;
			inValue.Body.definition = definition;
			LoadItemResponse retVal = ((TdsServiceSoap)(this)).LoadItem(inValue);
			return retVal.Body.LoadItemResult;
		}
		
		[System.ComponentModel.EditorBrowsableAttribute(System.ComponentModel.EditorBrowsableState.Advanced)]
		LoadItemFieldResponse TdsServiceSoap.LoadItemField(LoadItemFieldRequest request) {
			return base.Channel.LoadItemField(request);
		}
		
		public bool LoadItemField(string key, string sitecoreDatabase, string accessGuid, string itemIdOrPath, string languageName, System.Nullable<int> version, string fieldIdOrName, string fieldValue) {
			LoadItemFieldRequest inValue = new LoadItemFieldRequest();
			inValue.Body = new LoadItemFieldRequestBody();
			inValue.Body.key = key;
			inValue.Body.sitecoreDatabase = sitecoreDatabase;
			inValue.Body.accessGuid = accessGuid;
			inValue.Body.itemIdOrPath = itemIdOrPath;
			inValue.Body.languageName = languageName;
			inValue.Body.version = version;
			inValue.Body.fieldIdOrName = fieldIdOrName;
			inValue.Body.fieldValue = fieldValue;
			LoadItemFieldResponse retVal = ((TdsServiceSoap)(this)).LoadItemField(inValue);
			return retVal.Body.LoadItemFieldResult;
		}
		
		[System.ComponentModel.EditorBrowsableAttribute(System.ComponentModel.EditorBrowsableState.Advanced)]
		DeleteItemResponse TdsServiceSoap.DeleteItem(DeleteItemRequest request) {
			return base.Channel.DeleteItem(request);
		}
		
		public bool DeleteItem(string key, string sitecoreDatabase, string accessGuid, string itemPath, DeleteActions action) {
			DeleteItemRequest inValue = new DeleteItemRequest();
			inValue.Body = new DeleteItemRequestBody();
			inValue.Body.key = key;
			inValue.Body.sitecoreDatabase = sitecoreDatabase;
			inValue.Body.accessGuid = accessGuid;
			inValue.Body.itemPath = itemPath;
			inValue.Body.action = action;
			DeleteItemResponse retVal = ((TdsServiceSoap)(this)).DeleteItem(inValue);
			return retVal.Body.DeleteItemResult;
		}
		
		[System.ComponentModel.EditorBrowsableAttribute(System.ComponentModel.EditorBrowsableState.Advanced)]
		HasChildrenResponse TdsServiceSoap.HasChildren(HasChildrenRequest request) {
			return base.Channel.HasChildren(request);
		}
		
		public bool HasChildren(string sitecoreDatabase, string accessGuid, string itemIdOrPath) {
			HasChildrenRequest inValue = new HasChildrenRequest();
			inValue.Body = new HasChildrenRequestBody();
			inValue.Body.sitecoreDatabase = sitecoreDatabase;
			inValue.Body.accessGuid = accessGuid;
			inValue.Body.itemIdOrPath = itemIdOrPath;
			HasChildrenResponse retVal = ((TdsServiceSoap)(this)).HasChildren(inValue);
			return retVal.Body.HasChildrenResult;
		}
		
		[System.ComponentModel.EditorBrowsableAttribute(System.ComponentModel.EditorBrowsableState.Advanced)]
		ItemExistsResponse TdsServiceSoap.ItemExists(ItemExistsRequest request) {
			return base.Channel.ItemExists(request);
		}
		
		public bool ItemExists(string sitecoreDatabase, string accessGuid, string itemIdOrPath) {
			ItemExistsRequest inValue = new ItemExistsRequest();
			inValue.Body = new ItemExistsRequestBody();
			inValue.Body.sitecoreDatabase = sitecoreDatabase;
			inValue.Body.accessGuid = accessGuid;
			inValue.Body.itemIdOrPath = itemIdOrPath;
			ItemExistsResponse retVal = ((TdsServiceSoap)(this)).ItemExists(inValue);
			return retVal.Body.ItemExistsResult;
		}
		
		[System.ComponentModel.EditorBrowsableAttribute(System.ComponentModel.EditorBrowsableState.Advanced)]
		ClearCacheResponse TdsServiceSoap.ClearCache(ClearCacheRequest request) {
			return base.Channel.ClearCache(request);
		}
		
		public void ClearCache(string accessGuid) {
			ClearCacheRequest inValue = new ClearCacheRequest();
			inValue.Body = new ClearCacheRequestBody();
			inValue.Body.accessGuid = accessGuid;
			((TdsServiceSoap)(this)).ClearCache(inValue);
		}
		
		[System.ComponentModel.EditorBrowsableAttribute(System.ComponentModel.EditorBrowsableState.Advanced)]
		VersionResponse TdsServiceSoap.Version(VersionRequest request) {
			return base.Channel.Version(request);
		}
		
		public VersionInfo Version() {
			VersionRequest inValue = new VersionRequest();
			inValue.Body = new VersionRequestBody();
			VersionResponse retVal = ((TdsServiceSoap)(this)).Version(inValue);
			return retVal.Body.VersionResult;
		}
		
		[System.ComponentModel.EditorBrowsableAttribute(System.ComponentModel.EditorBrowsableState.Advanced)]
		CheckAccessGuidResponse TdsServiceSoap.CheckAccessGuid(CheckAccessGuidRequest request) {
			return base.Channel.CheckAccessGuid(request);
		}
		
		public bool CheckAccessGuid(string accessGuid) {
			CheckAccessGuidRequest inValue = new CheckAccessGuidRequest();
			inValue.Body = new CheckAccessGuidRequestBody();
			inValue.Body.accessGuid = accessGuid;
			CheckAccessGuidResponse retVal = ((TdsServiceSoap)(this)).CheckAccessGuid(inValue);
			return retVal.Body.CheckAccessGuidResult;
		}
		
		[System.ComponentModel.EditorBrowsableAttribute(System.ComponentModel.EditorBrowsableState.Advanced)]
		UnlockResponse TdsServiceSoap.Unlock(UnlockRequest request) {
			return base.Channel.Unlock(request);
		}
		
		public void Unlock(string key) {
			UnlockRequest inValue = new UnlockRequest();
			inValue.Body = new UnlockRequestBody();
			inValue.Body.key = key;
			((TdsServiceSoap)(this)).Unlock(inValue);
		}
		
		public void ResetKey() {
			base.Channel.ResetKey();
		}
		
		[System.ComponentModel.EditorBrowsableAttribute(System.ComponentModel.EditorBrowsableState.Advanced)]
		GetHistoryResponse TdsServiceSoap.GetHistory(GetHistoryRequest request) {
			return base.Channel.GetHistory(request);
		}
		
		public HistoryItem[] GetHistory(string key, string accessGuid, string databaseName, string rootPath, System.DateTime startTime, int itemCount) {
			GetHistoryRequest inValue = new GetHistoryRequest();
			inValue.Body = new GetHistoryRequestBody();
			inValue.Body.key = key;
			inValue.Body.accessGuid = accessGuid;
			inValue.Body.databaseName = databaseName;
			inValue.Body.rootPath = rootPath;
			inValue.Body.startTime = startTime;
			inValue.Body.itemCount = itemCount;
			GetHistoryResponse retVal = ((TdsServiceSoap)(this)).GetHistory(inValue);
			return retVal.Body.GetHistoryResult;
		}
		
		[System.ComponentModel.EditorBrowsableAttribute(System.ComponentModel.EditorBrowsableState.Advanced)]
		GetLatestHistoryResponse TdsServiceSoap.GetLatestHistory(GetLatestHistoryRequest request) {
			return base.Channel.GetLatestHistory(request);
		}
		
		public HistoryItem[] GetLatestHistory(string key, string accessGuid, string databaseName, System.DateTime endTime) {
			GetLatestHistoryRequest inValue = new GetLatestHistoryRequest();
			inValue.Body = new GetLatestHistoryRequestBody();
			inValue.Body.key = key;
			inValue.Body.accessGuid = accessGuid;
			inValue.Body.databaseName = databaseName;
			inValue.Body.endTime = endTime;
			GetLatestHistoryResponse retVal = ((TdsServiceSoap)(this)).GetLatestHistory(inValue);
			return retVal.Body.GetLatestHistoryResult;
		}
		
		[System.ComponentModel.EditorBrowsableAttribute(System.ComponentModel.EditorBrowsableState.Advanced)]
		CheckForMissingItemsResponse TdsServiceSoap.CheckForMissingItems(CheckForMissingItemsRequest request) {
			return base.Channel.CheckForMissingItems(request);
		}
		
		public ArrayOfGuid CheckForMissingItems(string key, string accessGuid, string databaseName, ArrayOfGuid itemsToCheck) {
			CheckForMissingItemsRequest inValue = new CheckForMissingItemsRequest();
			inValue.Body = new CheckForMissingItemsRequestBody();
			inValue.Body.key = key;
			inValue.Body.accessGuid = accessGuid;
			inValue.Body.databaseName = databaseName;
			inValue.Body.itemsToCheck = itemsToCheck;
			CheckForMissingItemsResponse retVal = ((TdsServiceSoap)(this)).CheckForMissingItems(inValue);
			return retVal.Body.CheckForMissingItemsResult;
		}
		
		[System.ComponentModel.EditorBrowsableAttribute(System.ComponentModel.EditorBrowsableState.Advanced)]
		SetItemTemplateResponse TdsServiceSoap.SetItemTemplate(SetItemTemplateRequest request) {
			return base.Channel.SetItemTemplate(request);
		}
		
		public void SetItemTemplate(string key, string accessGuid, string sitecoreDatabase, string itemIdOrPath, string templateIdOrPath) {
			SetItemTemplateRequest inValue = new SetItemTemplateRequest();
			inValue.Body = new SetItemTemplateRequestBody();
			inValue.Body.key = key;
			inValue.Body.accessGuid = accessGuid;
			inValue.Body.sitecoreDatabase = sitecoreDatabase;
			inValue.Body.itemIdOrPath = itemIdOrPath;
			inValue.Body.templateIdOrPath = templateIdOrPath;
			((TdsServiceSoap)(this)).SetItemTemplate(inValue);
		}
		
		[System.ComponentModel.EditorBrowsableAttribute(System.ComponentModel.EditorBrowsableState.Advanced)]
		GetKnownRolesResponse TdsServiceSoap.GetKnownRoles(GetKnownRolesRequest request) {
			return base.Channel.GetKnownRoles(request);
		}
		
		public ArrayOfString GetKnownRoles(string key, string accessGuid) {
			GetKnownRolesRequest inValue = new GetKnownRolesRequest();
			inValue.Body = new GetKnownRolesRequestBody();
			inValue.Body.key = key;
			inValue.Body.accessGuid = accessGuid;
			GetKnownRolesResponse retVal = ((TdsServiceSoap)(this)).GetKnownRoles(inValue);
			return retVal.Body.GetKnownRolesResult;
		}
		
		[System.ComponentModel.EditorBrowsableAttribute(System.ComponentModel.EditorBrowsableState.Advanced)]
		GetRoleResponse TdsServiceSoap.GetRole(GetRoleRequest request) {
			return base.Channel.GetRole(request);
		}
		
		public byte[] GetRole(string key, string accessGuid, string roleName) {
			GetRoleRequest inValue = new GetRoleRequest();
			inValue.Body = new GetRoleRequestBody();
			inValue.Body.key = key;
			inValue.Body.accessGuid = accessGuid;
			inValue.Body.roleName = roleName;
			GetRoleResponse retVal = ((TdsServiceSoap)(this)).GetRole(inValue);
			return retVal.Body.GetRoleResult;
		}
		
		[System.ComponentModel.EditorBrowsableAttribute(System.ComponentModel.EditorBrowsableState.Advanced)]
		LoadRoleResponse TdsServiceSoap.LoadRole(LoadRoleRequest request) {
			return base.Channel.LoadRole(request);
		}
		
		public void LoadRole(string key, string accessGuid, string roleName, byte[] definition) {
			LoadRoleRequest inValue = new LoadRoleRequest();
			inValue.Body = new LoadRoleRequestBody();
			inValue.Body.key = key;
			inValue.Body.accessGuid = accessGuid;
			inValue.Body.roleName = roleName;
			inValue.Body.definition = definition;
			((TdsServiceSoap)(this)).LoadRole(inValue);
		}
		
		[System.ComponentModel.EditorBrowsableAttribute(System.ComponentModel.EditorBrowsableState.Advanced)]
		DeleteRoleResponse TdsServiceSoap.DeleteRole(DeleteRoleRequest request) {
			return base.Channel.DeleteRole(request);
		}
		
		public void DeleteRole(string key, string accessGuid, string roleName) {
			DeleteRoleRequest inValue = new DeleteRoleRequest();
			inValue.Body = new DeleteRoleRequestBody();
			inValue.Body.key = key;
			inValue.Body.accessGuid = accessGuid;
			inValue.Body.roleName = roleName;
			((TdsServiceSoap)(this)).DeleteRole(inValue);
		}
		
		[System.ComponentModel.EditorBrowsableAttribute(System.ComponentModel.EditorBrowsableState.Advanced)]
		ExecutePostDeployActionsResponse TdsServiceSoap.ExecutePostDeployActions(ExecutePostDeployActionsRequest request) {
			return base.Channel.ExecutePostDeployActions(request);
		}
		
		public void ExecutePostDeployActions(string key, string accessGuid, string deployActionsXml) {
			ExecutePostDeployActionsRequest inValue = new ExecutePostDeployActionsRequest();
			inValue.Body = new ExecutePostDeployActionsRequestBody();
			inValue.Body.key = key;
			inValue.Body.accessGuid = accessGuid;
			inValue.Body.deployActionsXml = deployActionsXml;
			((TdsServiceSoap)(this)).ExecutePostDeployActions(inValue);
		}
		
		[System.ComponentModel.EditorBrowsableAttribute(System.ComponentModel.EditorBrowsableState.Advanced)]
		CheckIfInstalledResponse TdsServiceSoap.CheckIfInstalled(CheckIfInstalledRequest request) {
			return base.Channel.CheckIfInstalled(request);
		}
		
		public bool CheckIfInstalled(string key, string accessGuid, PackageInfo packageInfo) {
			CheckIfInstalledRequest inValue = new CheckIfInstalledRequest();
			inValue.Body = new CheckIfInstalledRequestBody();
			inValue.Body.key = key;
			inValue.Body.accessGuid = accessGuid;
			inValue.Body.packageInfo = packageInfo;
			CheckIfInstalledResponse retVal = ((TdsServiceSoap)(this)).CheckIfInstalled(inValue);
			return retVal.Body.CheckIfInstalledResult;
		}
		
		[System.ComponentModel.EditorBrowsableAttribute(System.ComponentModel.EditorBrowsableState.Advanced)]
		StartPackageInstallResponse TdsServiceSoap.StartPackageInstall(StartPackageInstallRequest request) {
			return base.Channel.StartPackageInstall(request);
		}
		
		public void StartPackageInstall(string key, string accessGuid, string packageName, byte[] packageBytes) {
			StartPackageInstallRequest inValue = new StartPackageInstallRequest();
			inValue.Body = new StartPackageInstallRequestBody();
			inValue.Body.key = key;
			inValue.Body.accessGuid = accessGuid;
			inValue.Body.packageName = packageName;
			inValue.Body.packageBytes = packageBytes;
			((TdsServiceSoap)(this)).StartPackageInstall(inValue);
		}
		
		[System.ComponentModel.EditorBrowsableAttribute(System.ComponentModel.EditorBrowsableState.Advanced)]
		GetPackageInstallStatusResponse TdsServiceSoap.GetPackageInstallStatus(GetPackageInstallStatusRequest request) {
			return base.Channel.GetPackageInstallStatus(request);
		}
		
		public PackageInstallStatus GetPackageInstallStatus(string key, string accessGuid) {
			GetPackageInstallStatusRequest inValue = new GetPackageInstallStatusRequest();
			inValue.Body = new GetPackageInstallStatusRequestBody();
			inValue.Body.key = key;
			inValue.Body.accessGuid = accessGuid;
			GetPackageInstallStatusResponse retVal = ((TdsServiceSoap)(this)).GetPackageInstallStatus(inValue);
			return retVal.Body.GetPackageInstallStatusResult;
		}
		
		[System.ComponentModel.EditorBrowsableAttribute(System.ComponentModel.EditorBrowsableState.Advanced)]
		GetFieldListResponse TdsServiceSoap.GetFieldList(GetFieldListRequest request) {
			return base.Channel.GetFieldList(request);
		}
		
		public SitecoreFieldList[] GetFieldList(string key, string accessGuid, string databaseName) {
			GetFieldListRequest inValue = new GetFieldListRequest();
			inValue.Body = new GetFieldListRequestBody();
			inValue.Body.key = key;
			inValue.Body.accessGuid = accessGuid;
			inValue.Body.databaseName = databaseName;
			GetFieldListResponse retVal = ((TdsServiceSoap)(this)).GetFieldList(inValue);
			return retVal.Body.GetFieldListResult;
		}
		
		[System.ComponentModel.EditorBrowsableAttribute(System.ComponentModel.EditorBrowsableState.Advanced)]
		GetItemCrcListResponse TdsServiceSoap.GetItemCrcList(GetItemCrcListRequest request) {
			return base.Channel.GetItemCrcList(request);
		}
		
		public ItemCrc[] GetItemCrcList(string key, string accessGuid, string databaseName, ArrayOfGuid itemIds) {
			GetItemCrcListRequest inValue = new GetItemCrcListRequest();
			inValue.Body = new GetItemCrcListRequestBody();
			inValue.Body.key = key;
			inValue.Body.accessGuid = accessGuid;
			inValue.Body.databaseName = databaseName;
			inValue.Body.itemIds = itemIds;
			GetItemCrcListResponse retVal = ((TdsServiceSoap)(this)).GetItemCrcList(inValue);
			return retVal.Body.GetItemCrcListResult;
		}
		
		public bool IsSitecoreVersionOrHigher(int major, int minor, int build, int version) {
			return base.Channel.IsSitecoreVersionOrHigher(major, minor, build, version);
		}
		
		[System.ComponentModel.EditorBrowsableAttribute(System.ComponentModel.EditorBrowsableState.Advanced)]
		GetSerializationSettingResponse TdsServiceSoap.GetSerializationSetting(GetSerializationSettingRequest request) {
			return base.Channel.GetSerializationSetting(request);
		}
		
		public string GetSerializationSetting() {
			GetSerializationSettingRequest inValue = new GetSerializationSettingRequest();
			inValue.Body = new GetSerializationSettingRequestBody();
			GetSerializationSettingResponse retVal = ((TdsServiceSoap)(this)).GetSerializationSetting(inValue);
			return retVal.Body.GetSerializationSettingResult;
		}
	}

}
