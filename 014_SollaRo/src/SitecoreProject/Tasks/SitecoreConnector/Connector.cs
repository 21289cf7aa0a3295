namespace SollaRo.SitecoreProject.Tasks.SitecoreConnector {
    using System.Xml.Serialization;
    using System;
    using System.Xml.Schema;
    
    
    [System.CodeDom.Compiler.GeneratedCodeAttribute("System.ServiceModel", "4.0.0.0")]
    [System.ServiceModel.ServiceContractAttribute(Namespace="http://melmeto.com/", ConfigurationName="SitecoreConnector.TdsServiceSoap")]
    public interface TdsServiceSoap {
        
        // CODEGEN: Generating message contract since the wrapper name (DatabaseCheckRequest) of message DatabaseCheckRequest does not match the default value (DatabaseCheck)
        [System.ServiceModel.OperationContractAttribute(Action="http://melmeto.com/DatabaseCheck", ReplyAction="*")]
        SollaRo.SitecoreProject.Tasks.SitecoreConnector.DatabaseCheckResponse DatabaseCheck(SollaRo.SitecoreProject.Tasks.SitecoreConnector.DatabaseCheckRequest request);
        
        // CODEGEN: Generating message contract since the wrapper name (GetItemRequest) of message GetItemRequest does not match the default value (GetItem)
        [System.ServiceModel.OperationContractAttribute(Action="http://melmeto.com/GetItem", ReplyAction="*")]
        SollaRo.SitecoreProject.Tasks.SitecoreConnector.GetItemResponse GetItem(SollaRo.SitecoreProject.Tasks.SitecoreConnector.GetItemRequest request);
        
        // CODEGEN: Generating message contract since the wrapper name (GetItemPathRequest) of message GetItemPathRequest does not match the default value (GetItemPath)
        [System.ServiceModel.OperationContractAttribute(Action="http://melmeto.com/GetItemPath", ReplyAction="*")]
        SollaRo.SitecoreProject.Tasks.SitecoreConnector.GetItemPathResponse GetItemPath(SollaRo.SitecoreProject.Tasks.SitecoreConnector.GetItemPathRequest request);
        
        // CODEGEN: Generating message contract since the wrapper name (GetItemIconRequest) of message GetItemIconRequest does not match the default value (GetItemIcon)
        [System.ServiceModel.OperationContractAttribute(Action="http://melmeto.com/GetItemIcon", ReplyAction="*")]
        SollaRo.SitecoreProject.Tasks.SitecoreConnector.GetItemIconResponse GetItemIcon(SollaRo.SitecoreProject.Tasks.SitecoreConnector.GetItemIconRequest request);
        
        // CODEGEN: Generating message contract since the wrapper name (GetChildrenRequest) of message GetChildrenRequest does not match the default value (GetChildren)
        [System.ServiceModel.OperationContractAttribute(Action="http://melmeto.com/GetChildren", ReplyAction="*")]
        SollaRo.SitecoreProject.Tasks.SitecoreConnector.GetChildrenResponse GetChildren(SollaRo.SitecoreProject.Tasks.SitecoreConnector.GetChildrenRequest request);
        
        // CODEGEN: Generating message contract since the wrapper name (LoadItemRequest) of message LoadItemRequest does not match the default value (LoadItem)
        [System.ServiceModel.OperationContractAttribute(Action="http://melmeto.com/LoadItem", ReplyAction="*")]
        SollaRo.SitecoreProject.Tasks.SitecoreConnector.LoadItemResponse LoadItem(SollaRo.SitecoreProject.Tasks.SitecoreConnector.LoadItemRequest request);
        
        // CODEGEN: Generating message contract since the wrapper name (LoadItemFieldRequest) of message LoadItemFieldRequest does not match the default value (LoadItemField)
        [System.ServiceModel.OperationContractAttribute(Action="http://melmeto.com/LoadItemField", ReplyAction="*")]
        SollaRo.SitecoreProject.Tasks.SitecoreConnector.LoadItemFieldResponse LoadItemField(SollaRo.SitecoreProject.Tasks.SitecoreConnector.LoadItemFieldRequest request);
        
        // CODEGEN: Generating message contract since the wrapper name (DeleteItemRequest) of message DeleteItemRequest does not match the default value (DeleteItem)
        [System.ServiceModel.OperationContractAttribute(Action="http://melmeto.com/DeleteItem", ReplyAction="*")]
        SollaRo.SitecoreProject.Tasks.SitecoreConnector.DeleteItemResponse DeleteItem(SollaRo.SitecoreProject.Tasks.SitecoreConnector.DeleteItemRequest request);
        
        // CODEGEN: Generating message contract since the wrapper name (HasChildrenRequest) of message HasChildrenRequest does not match the default value (HasChildren)
        [System.ServiceModel.OperationContractAttribute(Action="http://melmeto.com/HasChildren", ReplyAction="*")]
        SollaRo.SitecoreProject.Tasks.SitecoreConnector.HasChildrenResponse HasChildren(SollaRo.SitecoreProject.Tasks.SitecoreConnector.HasChildrenRequest request);
        
        // CODEGEN: Generating message contract since the wrapper name (ItemExistsRequest) of message ItemExistsRequest does not match the default value (ItemExists)
        [System.ServiceModel.OperationContractAttribute(Action="http://melmeto.com/ItemExists", ReplyAction="*")]
        SollaRo.SitecoreProject.Tasks.SitecoreConnector.ItemExistsResponse ItemExists(SollaRo.SitecoreProject.Tasks.SitecoreConnector.ItemExistsRequest request);
        
        // CODEGEN: Generating message contract since the wrapper name (ClearCacheRequest) of message ClearCacheRequest does not match the default value (ClearCache)
        [System.ServiceModel.OperationContractAttribute(Action="http://melmeto.com/ClearCache", ReplyAction="*")]
        SollaRo.SitecoreProject.Tasks.SitecoreConnector.ClearCacheResponse ClearCache(SollaRo.SitecoreProject.Tasks.SitecoreConnector.ClearCacheRequest request);
        
        // CODEGEN: Generating message contract since the wrapper name (VersionRequest) of message VersionRequest does not match the default value (Version)
        [System.ServiceModel.OperationContractAttribute(Action="http://melmeto.com/Version", ReplyAction="*")]
        SollaRo.SitecoreProject.Tasks.SitecoreConnector.VersionResponse Version(SollaRo.SitecoreProject.Tasks.SitecoreConnector.VersionRequest request);
        
        // CODEGEN: Generating message contract since the wrapper name (CheckAccessGuidRequest) of message CheckAccessGuidRequest does not match the default value (CheckAccessGuid)
        [System.ServiceModel.OperationContractAttribute(Action="http://melmeto.com/CheckAccessGuid", ReplyAction="*")]
        SollaRo.SitecoreProject.Tasks.SitecoreConnector.CheckAccessGuidResponse CheckAccessGuid(SollaRo.SitecoreProject.Tasks.SitecoreConnector.CheckAccessGuidRequest request);
        
        // CODEGEN: Generating message contract since the wrapper name (UnlockRequest) of message UnlockRequest does not match the default value (Unlock)
        [System.ServiceModel.OperationContractAttribute(Action="http://melmeto.com/Unlock", ReplyAction="*")]
        SollaRo.SitecoreProject.Tasks.SitecoreConnector.UnlockResponse Unlock(SollaRo.SitecoreProject.Tasks.SitecoreConnector.UnlockRequest request);
        
        [System.ServiceModel.OperationContractAttribute(Action="http://melmeto.com/ResetKey", ReplyAction="*")]
        void ResetKey();

		// CODEGEN: Generating message contract since the wrapper name (GetHistoryRequest) of message GetHistoryRequest does not match the default value (GetHistory)
		[System.ServiceModel.OperationContractAttribute(Action = "http://melmeto.com/GetHistory", ReplyAction = "*")]
		SollaRo.SitecoreProject.Tasks.SitecoreConnector.GetHistoryResponse GetHistory(SollaRo.SitecoreProject.Tasks.SitecoreConnector.GetHistoryRequest request);

		// CODEGEN: Generating message contract since the wrapper name (GetLatestHistoryRequest) of message GetLatestHistoryRequest does not match the default value (GetLatestHistory)
		[System.ServiceModel.OperationContractAttribute(Action = "http://melmeto.com/GetLatestHistory", ReplyAction = "*")]
		SollaRo.SitecoreProject.Tasks.SitecoreConnector.GetLatestHistoryResponse GetLatestHistory(SollaRo.SitecoreProject.Tasks.SitecoreConnector.GetLatestHistoryRequest request);

		// CODEGEN: Generating message contract since the wrapper name (CheckForMissingItemsRequest) of message CheckForMissingItemsRequest does not match the default value (CheckForMissingItems)
		[System.ServiceModel.OperationContractAttribute(Action = "http://melmeto.com/CheckForMissingItems", ReplyAction = "*")]
		SollaRo.SitecoreProject.Tasks.SitecoreConnector.CheckForMissingItemsResponse CheckForMissingItems(SollaRo.SitecoreProject.Tasks.SitecoreConnector.CheckForMissingItemsRequest request);

		// CODEGEN: Generating message contract since the wrapper name (SetItemTemplateRequest) of message SetItemTemplateRequest does not match the default value (SetItemTemplate)
		[System.ServiceModel.OperationContractAttribute(Action="http://melmeto.com/SetItemTemplate", ReplyAction="*")]
		SollaRo.SitecoreProject.Tasks.SitecoreConnector.SetItemTemplateResponse SetItemTemplate(SollaRo.SitecoreProject.Tasks.SitecoreConnector.SetItemTemplateRequest request);
        
        // CODEGEN: Generating message contract since the wrapper name (GetKnownRolesRequest) of message GetKnownRolesRequest does not match the default value (GetKnownRoles)
        [System.ServiceModel.OperationContractAttribute(Action="http://melmeto.com/GetKnownRoles", ReplyAction="*")]
        SollaRo.SitecoreProject.Tasks.SitecoreConnector.GetKnownRolesResponse GetKnownRoles(SollaRo.SitecoreProject.Tasks.SitecoreConnector.GetKnownRolesRequest request);
        
        // CODEGEN: Generating message contract since the wrapper name (GetRoleRequest) of message GetRoleRequest does not match the default value (GetRole)
        [System.ServiceModel.OperationContractAttribute(Action="http://melmeto.com/GetRole", ReplyAction="*")]
        SollaRo.SitecoreProject.Tasks.SitecoreConnector.GetRoleResponse GetRole(SollaRo.SitecoreProject.Tasks.SitecoreConnector.GetRoleRequest request);
        
        // CODEGEN: Generating message contract since the wrapper name (LoadRoleRequest) of message LoadRoleRequest does not match the default value (LoadRole)
        [System.ServiceModel.OperationContractAttribute(Action="http://melmeto.com/LoadRole", ReplyAction="*")]
        SollaRo.SitecoreProject.Tasks.SitecoreConnector.LoadRoleResponse LoadRole(SollaRo.SitecoreProject.Tasks.SitecoreConnector.LoadRoleRequest request);
        
        // CODEGEN: Generating message contract since the wrapper name (DeleteRoleRequest) of message DeleteRoleRequest does not match the default value (DeleteRole)
        [System.ServiceModel.OperationContractAttribute(Action="http://melmeto.com/DeleteRole", ReplyAction="*")]
        SollaRo.SitecoreProject.Tasks.SitecoreConnector.DeleteRoleResponse DeleteRole(SollaRo.SitecoreProject.Tasks.SitecoreConnector.DeleteRoleRequest request);
        
        // CODEGEN: Generating message contract since the wrapper name (ExecutePostDeployActionsRequest) of message ExecutePostDeployActionsRequest does not match the default value (ExecutePostDeployActions)
        [System.ServiceModel.OperationContractAttribute(Action="http://melmeto.com/ExecutePostDeployActions", ReplyAction="*")]
        SollaRo.SitecoreProject.Tasks.SitecoreConnector.ExecutePostDeployActionsResponse ExecutePostDeployActions(SollaRo.SitecoreProject.Tasks.SitecoreConnector.ExecutePostDeployActionsRequest request);
        
        // CODEGEN: Generating message contract since the wrapper name (CheckIfInstalledRequest) of message CheckIfInstalledRequest does not match the default value (CheckIfInstalled)
        [System.ServiceModel.OperationContractAttribute(Action="http://melmeto.com/CheckIfInstalled", ReplyAction="*")]
        SollaRo.SitecoreProject.Tasks.SitecoreConnector.CheckIfInstalledResponse CheckIfInstalled(SollaRo.SitecoreProject.Tasks.SitecoreConnector.CheckIfInstalledRequest request);
        
        // CODEGEN: Generating message contract since the wrapper name (StartPackageInstallRequest) of message StartPackageInstallRequest does not match the default value (StartPackageInstall)
        [System.ServiceModel.OperationContractAttribute(Action="http://melmeto.com/StartPackageInstall", ReplyAction="*")]
        SollaRo.SitecoreProject.Tasks.SitecoreConnector.StartPackageInstallResponse StartPackageInstall(SollaRo.SitecoreProject.Tasks.SitecoreConnector.StartPackageInstallRequest request);
        
        // CODEGEN: Generating message contract since the wrapper name (GetPackageInstallStatusRequest) of message GetPackageInstallStatusRequest does not match the default value (GetPackageInstallStatus)
        [System.ServiceModel.OperationContractAttribute(Action="http://melmeto.com/GetPackageInstallStatus", ReplyAction="*")]
        SollaRo.SitecoreProject.Tasks.SitecoreConnector.GetPackageInstallStatusResponse GetPackageInstallStatus(SollaRo.SitecoreProject.Tasks.SitecoreConnector.GetPackageInstallStatusRequest request);

		// CODEGEN: Generating message contract since the wrapper name (GetFieldListRequest) of message GetFieldListRequest does not match the default value (GetFieldList)
		[System.ServiceModel.OperationContractAttribute(Action = "http://melmeto.com/GetFieldList", ReplyAction = "*")]
		SollaRo.SitecoreProject.Tasks.SitecoreConnector.GetFieldListResponse GetFieldList(SollaRo.SitecoreProject.Tasks.SitecoreConnector.GetFieldListRequest request);

		// CODEGEN: Generating message contract since the wrapper name (GetItemCrcListRequest) of message GetItemCrcListRequset does not match the default value (GetItemCrcList)
		[System.ServiceModel.OperationContractAttribute(Action = "http://melmeto.com/GetItemCrcList", ReplyAction = "*")]
		GetItemCrcListResponse GetItemCrcList(GetItemCrcListRequest request);

		[System.ServiceModel.OperationContractAttribute(Action = "http://melmeto.com/IsSitecoreVersionOrHigher", ReplyAction = "*")]
        bool IsSitecoreVersionOrHigher(int major, int minor, int build, int version);

		// CODEGEN: Generating message contract since the wrapper name (GetSerializationSettingRequest) of message GetSerializationSettingRequest does not match the default value (GetSerializationSetting)
		[System.ServiceModel.OperationContractAttribute(Action="http://melmeto.com/GetSerializationSetting", ReplyAction="*")]
		SollaRo.SitecoreProject.Tasks.SitecoreConnector.GetSerializationSettingResponse GetSerializationSetting(SollaRo.SitecoreProject.Tasks.SitecoreConnector.GetSerializationSettingRequest request);
    }

	[System.CodeDom.Compiler.GeneratedCode("System.Runtime.Serialization", "4.0.0.0")]
	[System.Runtime.Serialization.DataContractAttribute(Name = "HistoryAction", Namespace = "http://melmeto.com/")]
	public enum HistoryAction
	{

		[System.Runtime.Serialization.EnumMemberAttribute()]
		Unknown = 0,

		[System.Runtime.Serialization.EnumMemberAttribute()]
		AddedVersion = 1,

		[System.Runtime.Serialization.EnumMemberAttribute()]
		Copied = 2,

		[System.Runtime.Serialization.EnumMemberAttribute()]
		Created = 3,

		[System.Runtime.Serialization.EnumMemberAttribute()]
		Deleted = 4,

		[System.Runtime.Serialization.EnumMemberAttribute()]
		Moved = 5,

		[System.Runtime.Serialization.EnumMemberAttribute()]
		Saved = 6,

		[System.Runtime.Serialization.EnumMemberAttribute()]
		RemovedVersion = 7,
	}
}
