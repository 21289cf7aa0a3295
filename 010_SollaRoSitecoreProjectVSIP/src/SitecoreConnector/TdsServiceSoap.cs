// WCF client contract of the Sitecore connector web service (/_DEV/TdsService.asmx), written from the calls of TdsServiceSoapClient.
// Its messages and data types: the build tasks' SitecoreConnector/Messages.cs (built here in this namespace), the other files of this folder and those below.
namespace SollaRo.SitecoreProject.VSIP.SitecoreConnector {
    
    
    [System.CodeDom.Compiler.GeneratedCodeAttribute("System.ServiceModel", "4.0.0.0")]
    [System.ServiceModel.ServiceContractAttribute(Namespace="http://melmeto.com/", ConfigurationName="SitecoreConnector.TdsServiceSoap")]
    public interface TdsServiceSoap {
        
        [System.ServiceModel.OperationContractAttribute(Action="http://melmeto.com/DatabaseCheck", ReplyAction="*")]
        DatabaseCheckResponse DatabaseCheck(DatabaseCheckRequest request);
        
        [System.ServiceModel.OperationContractAttribute(Action="http://melmeto.com/GetItem", ReplyAction="*")]
        GetItemResponse GetItem(GetItemRequest request);
        
        [System.ServiceModel.OperationContractAttribute(Action="http://melmeto.com/GetItemPath", ReplyAction="*")]
        GetItemPathResponse GetItemPath(GetItemPathRequest request);
        
        [System.ServiceModel.OperationContractAttribute(Action="http://melmeto.com/GetItemIcon", ReplyAction="*")]
        GetItemIconResponse GetItemIcon(GetItemIconRequest request);
        
        [System.ServiceModel.OperationContractAttribute(Action="http://melmeto.com/GetChildren", ReplyAction="*")]
        GetChildrenResponse GetChildren(GetChildrenRequest request);
        
        [System.ServiceModel.OperationContractAttribute(Action="http://melmeto.com/LoadItem", ReplyAction="*")]
        LoadItemResponse LoadItem(LoadItemRequest request);
        
        [System.ServiceModel.OperationContractAttribute(Action="http://melmeto.com/LoadItemField", ReplyAction="*")]
        LoadItemFieldResponse LoadItemField(LoadItemFieldRequest request);
        
        [System.ServiceModel.OperationContractAttribute(Action="http://melmeto.com/DeleteItem", ReplyAction="*")]
        DeleteItemResponse DeleteItem(DeleteItemRequest request);
        
        [System.ServiceModel.OperationContractAttribute(Action="http://melmeto.com/HasChildren", ReplyAction="*")]
        HasChildrenResponse HasChildren(HasChildrenRequest request);
        
        [System.ServiceModel.OperationContractAttribute(Action="http://melmeto.com/ItemExists", ReplyAction="*")]
        ItemExistsResponse ItemExists(ItemExistsRequest request);
        
        [System.ServiceModel.OperationContractAttribute(Action="http://melmeto.com/ClearCache", ReplyAction="*")]
        ClearCacheResponse ClearCache(ClearCacheRequest request);
        
        [System.ServiceModel.OperationContractAttribute(Action="http://melmeto.com/Version", ReplyAction="*")]
        VersionResponse Version(VersionRequest request);
        
        [System.ServiceModel.OperationContractAttribute(Action="http://melmeto.com/CheckAccessGuid", ReplyAction="*")]
        CheckAccessGuidResponse CheckAccessGuid(CheckAccessGuidRequest request);
        
        [System.ServiceModel.OperationContractAttribute(Action="http://melmeto.com/Unlock", ReplyAction="*")]
        UnlockResponse Unlock(UnlockRequest request);
        
        [System.ServiceModel.OperationContractAttribute(Action="http://melmeto.com/GetHistory", ReplyAction="*")]
        GetHistoryResponse GetHistory(GetHistoryRequest request);
        
        [System.ServiceModel.OperationContractAttribute(Action="http://melmeto.com/GetLatestHistory", ReplyAction="*")]
        GetLatestHistoryResponse GetLatestHistory(GetLatestHistoryRequest request);
        
        [System.ServiceModel.OperationContractAttribute(Action="http://melmeto.com/CheckForMissingItems", ReplyAction="*")]
        CheckForMissingItemsResponse CheckForMissingItems(CheckForMissingItemsRequest request);
        
        [System.ServiceModel.OperationContractAttribute(Action="http://melmeto.com/SetItemTemplate", ReplyAction="*")]
        SetItemTemplateResponse SetItemTemplate(SetItemTemplateRequest request);
        
        [System.ServiceModel.OperationContractAttribute(Action="http://melmeto.com/GetKnownRoles", ReplyAction="*")]
        GetKnownRolesResponse GetKnownRoles(GetKnownRolesRequest request);
        
        [System.ServiceModel.OperationContractAttribute(Action="http://melmeto.com/GetRole", ReplyAction="*")]
        GetRoleResponse GetRole(GetRoleRequest request);
        
        [System.ServiceModel.OperationContractAttribute(Action="http://melmeto.com/LoadRole", ReplyAction="*")]
        LoadRoleResponse LoadRole(LoadRoleRequest request);
        
        [System.ServiceModel.OperationContractAttribute(Action="http://melmeto.com/DeleteRole", ReplyAction="*")]
        DeleteRoleResponse DeleteRole(DeleteRoleRequest request);
        
        [System.ServiceModel.OperationContractAttribute(Action="http://melmeto.com/ExecutePostDeployActions", ReplyAction="*")]
        ExecutePostDeployActionsResponse ExecutePostDeployActions(ExecutePostDeployActionsRequest request);
        
        [System.ServiceModel.OperationContractAttribute(Action="http://melmeto.com/CheckIfInstalled", ReplyAction="*")]
        CheckIfInstalledResponse CheckIfInstalled(CheckIfInstalledRequest request);
        
        [System.ServiceModel.OperationContractAttribute(Action="http://melmeto.com/StartPackageInstall", ReplyAction="*")]
        StartPackageInstallResponse StartPackageInstall(StartPackageInstallRequest request);
        
        [System.ServiceModel.OperationContractAttribute(Action="http://melmeto.com/GetPackageInstallStatus", ReplyAction="*")]
        GetPackageInstallStatusResponse GetPackageInstallStatus(GetPackageInstallStatusRequest request);
        
        [System.ServiceModel.OperationContractAttribute(Action="http://melmeto.com/GetFieldList", ReplyAction="*")]
        GetFieldListResponse GetFieldList(GetFieldListRequest request);
        
        [System.ServiceModel.OperationContractAttribute(Action="http://melmeto.com/GetItemCrcList", ReplyAction="*")]
        GetItemCrcListResponse GetItemCrcList(GetItemCrcListRequest request);
        
        [System.ServiceModel.OperationContractAttribute(Action="http://melmeto.com/GetSerializationSetting", ReplyAction="*")]
        GetSerializationSettingResponse GetSerializationSetting(GetSerializationSettingRequest request);
        
        [System.ServiceModel.OperationContractAttribute(Action="http://melmeto.com/ResetKey", ReplyAction="*")]
        void ResetKey();
        
        [System.ServiceModel.OperationContractAttribute(Action="http://melmeto.com/IsSitecoreVersionOrHigher", ReplyAction="*")]
        bool IsSitecoreVersionOrHigher(int major, int minor, int build, int version);
    }
    
    [System.Diagnostics.DebuggerStepThroughAttribute()]
    [System.CodeDom.Compiler.GeneratedCodeAttribute("System.ServiceModel", "4.0.0.0")]
    [System.ComponentModel.EditorBrowsableAttribute(System.ComponentModel.EditorBrowsableState.Advanced)]
    [System.ServiceModel.MessageContractAttribute(IsWrapped=false)]
    public partial class VersionRequest {
        
        [System.ServiceModel.MessageBodyMemberAttribute(Name="Version", Namespace="http://melmeto.com/", Order=0)]
        public VersionRequestBody Body;
        
        public VersionRequest() {
        }
        
        public VersionRequest(VersionRequestBody Body) {
            this.Body = Body;
        }
    }
    
    [System.Diagnostics.DebuggerStepThroughAttribute()]
    [System.CodeDom.Compiler.GeneratedCodeAttribute("System.ServiceModel", "4.0.0.0")]
    [System.ComponentModel.EditorBrowsableAttribute(System.ComponentModel.EditorBrowsableState.Advanced)]
    [System.Runtime.Serialization.DataContractAttribute(Namespace="http://melmeto.com/")]
    public partial class VersionRequestBody {
        

        public VersionRequestBody() {
        }
    }
    
    [System.Diagnostics.DebuggerStepThroughAttribute()]
    [System.CodeDom.Compiler.GeneratedCodeAttribute("System.ServiceModel", "4.0.0.0")]
    [System.ComponentModel.EditorBrowsableAttribute(System.ComponentModel.EditorBrowsableState.Advanced)]
    [System.ServiceModel.MessageContractAttribute(IsWrapped=false)]
    public partial class VersionResponse {
        
        [System.ServiceModel.MessageBodyMemberAttribute(Name="VersionResponse", Namespace="http://melmeto.com/", Order=0)]
        public VersionResponseBody Body;
        
        public VersionResponse() {
        }
        
        public VersionResponse(VersionResponseBody Body) {
            this.Body = Body;
        }
    }
    
    [System.Diagnostics.DebuggerStepThroughAttribute()]
    [System.CodeDom.Compiler.GeneratedCodeAttribute("System.ServiceModel", "4.0.0.0")]
    [System.ComponentModel.EditorBrowsableAttribute(System.ComponentModel.EditorBrowsableState.Advanced)]
    [System.ServiceModel.MessageContractAttribute(IsWrapped=false)]
    public partial class UnlockResponse {
        
        [System.ServiceModel.MessageBodyMemberAttribute(Name="UnlockResponse", Namespace="http://melmeto.com/", Order=0)]
        public UnlockResponseBody Body;
        
        public UnlockResponse() {
        }
        
        public UnlockResponse(UnlockResponseBody Body) {
            this.Body = Body;
        }
    }
    
    [System.Diagnostics.DebuggerStepThroughAttribute()]
    [System.CodeDom.Compiler.GeneratedCodeAttribute("System.ServiceModel", "4.0.0.0")]
    [System.ComponentModel.EditorBrowsableAttribute(System.ComponentModel.EditorBrowsableState.Advanced)]
    [System.Runtime.Serialization.DataContractAttribute(Namespace="http://melmeto.com/")]
    public partial class CheckIfInstalledResponseBody {
        
        [System.Runtime.Serialization.DataMemberAttribute(Order=0)]
        public bool CheckIfInstalledResult;
        
        public CheckIfInstalledResponseBody() {
        }
        
        public CheckIfInstalledResponseBody(bool CheckIfInstalledResult) {
            this.CheckIfInstalledResult = CheckIfInstalledResult;
        }
    }
    
    [System.Diagnostics.DebuggerStepThroughAttribute()]
    [System.CodeDom.Compiler.GeneratedCodeAttribute("System.ServiceModel", "4.0.0.0")]
    [System.ComponentModel.EditorBrowsableAttribute(System.ComponentModel.EditorBrowsableState.Advanced)]
    [System.Runtime.Serialization.DataContractAttribute(Namespace="http://melmeto.com/")]
    public partial class GetFieldListRequestBody {
        
        [System.Runtime.Serialization.DataMemberAttribute(EmitDefaultValue=false, Order=0)]
        public string key;
                [System.Runtime.Serialization.DataMemberAttribute(EmitDefaultValue=false, Order=1)]
        public string accessGuid;
                [System.Runtime.Serialization.DataMemberAttribute(EmitDefaultValue=false, Order=2)]
        public string databaseName;
        
        public GetFieldListRequestBody() {
        }
        public GetFieldListRequestBody(string key, string accessGuid, string databaseName) {
            this.key = key;
            this.accessGuid = accessGuid;
            this.databaseName = databaseName;
        }
    }
    
    [System.SerializableAttribute()]
    [System.Runtime.Serialization.CollectionDataContractAttribute(Name="ArrayOfString", ItemName="string", Namespace="http://melmeto.com/")]
    [System.CodeDom.Compiler.GeneratedCodeAttribute("System.Runtime.Serialization", "4.0.0.0")]
    public class ArrayOfString : System.Collections.Generic.List<string>
    {
    }
}
