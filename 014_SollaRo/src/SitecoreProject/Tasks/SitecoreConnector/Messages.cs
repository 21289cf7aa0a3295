// Request and response messages and data types of the Sitecore connector web service (see TdsServiceSoap),
// built into the tasks and into the VS package, each in its own namespace.
#if VSIP2019
namespace SollaRo.SitecoreProject.VSIP.SitecoreConnector {
#else
namespace SollaRo.SitecoreProject.Tasks.SitecoreConnector {
#endif
    using System;
    using System.CodeDom.Compiler;
    using System.Diagnostics;
    using System.Runtime.Serialization;
    
    
    [System.Diagnostics.DebuggerStepThroughAttribute()]
    [System.CodeDom.Compiler.GeneratedCodeAttribute("System.ServiceModel", "4.0.0.0")]
    [System.ComponentModel.EditorBrowsableAttribute(System.ComponentModel.EditorBrowsableState.Advanced)]
    [System.ServiceModel.MessageContractAttribute(IsWrapped=false)]
    public partial class DatabaseCheckRequest {
        
        [System.ServiceModel.MessageBodyMemberAttribute(Name="DatabaseCheck", Namespace="http://melmeto.com/", Order=0)]
        public DatabaseCheckRequestBody Body;
        
        public DatabaseCheckRequest() {
        }
        
        public DatabaseCheckRequest(DatabaseCheckRequestBody Body) {
            this.Body = Body;
        }
    }
    
    [System.Diagnostics.DebuggerStepThroughAttribute()]
    [System.CodeDom.Compiler.GeneratedCodeAttribute("System.ServiceModel", "4.0.0.0")]
    [System.ComponentModel.EditorBrowsableAttribute(System.ComponentModel.EditorBrowsableState.Advanced)]
    [System.Runtime.Serialization.DataContractAttribute(Namespace="http://melmeto.com/")]
    public partial class DatabaseCheckRequestBody {
        
        [System.Runtime.Serialization.DataMemberAttribute(EmitDefaultValue=false, Order=0)]
        public string key;
                [System.Runtime.Serialization.DataMemberAttribute(EmitDefaultValue=false, Order=1)]
        public string sitecoreDatabase;
                [System.Runtime.Serialization.DataMemberAttribute(EmitDefaultValue=false, Order=2)]
        public string accessGuid;
        
        public DatabaseCheckRequestBody() {
        }
        public DatabaseCheckRequestBody(string key, string sitecoreDatabase, string accessGuid) {
            this.key = key;
            this.sitecoreDatabase = sitecoreDatabase;
            this.accessGuid = accessGuid;
        }
    }
    
    [System.Diagnostics.DebuggerStepThroughAttribute()]
    [System.CodeDom.Compiler.GeneratedCodeAttribute("System.ServiceModel", "4.0.0.0")]
    [System.ComponentModel.EditorBrowsableAttribute(System.ComponentModel.EditorBrowsableState.Advanced)]
    [System.ServiceModel.MessageContractAttribute(IsWrapped=false)]
    public partial class DatabaseCheckResponse {
        
        [System.ServiceModel.MessageBodyMemberAttribute(Name="DatabaseCheckResponse", Namespace="http://melmeto.com/", Order=0)]
        public DatabaseCheckResponseBody Body;
        
        public DatabaseCheckResponse() {
        }
        
        public DatabaseCheckResponse(DatabaseCheckResponseBody Body) {
            this.Body = Body;
        }
    }
    
    [System.Diagnostics.DebuggerStepThroughAttribute()]
    [System.CodeDom.Compiler.GeneratedCodeAttribute("System.ServiceModel", "4.0.0.0")]
    [System.ComponentModel.EditorBrowsableAttribute(System.ComponentModel.EditorBrowsableState.Advanced)]
    [System.Runtime.Serialization.DataContractAttribute(Namespace="http://melmeto.com/")]
    public partial class DatabaseCheckResponseBody {
        
        [System.Runtime.Serialization.DataMemberAttribute(Order=0)]
        public bool DatabaseCheckResult;
        
        public DatabaseCheckResponseBody() {
        }
        
        public DatabaseCheckResponseBody(bool DatabaseCheckResult) {
            this.DatabaseCheckResult = DatabaseCheckResult;
        }
    }
    
    [System.Diagnostics.DebuggerStepThroughAttribute()]
    [System.CodeDom.Compiler.GeneratedCodeAttribute("System.ServiceModel", "4.0.0.0")]
    [System.ComponentModel.EditorBrowsableAttribute(System.ComponentModel.EditorBrowsableState.Advanced)]
    [System.ServiceModel.MessageContractAttribute(IsWrapped=false)]
    public partial class GetItemRequest {
        
        [System.ServiceModel.MessageBodyMemberAttribute(Name="GetItem", Namespace="http://melmeto.com/", Order=0)]
        public GetItemRequestBody Body;
        
        public GetItemRequest() {
        }
        
        public GetItemRequest(GetItemRequestBody Body) {
            this.Body = Body;
        }
    }
    
    [System.Diagnostics.DebuggerStepThroughAttribute()]
    [System.CodeDom.Compiler.GeneratedCodeAttribute("System.ServiceModel", "4.0.0.0")]
    [System.ComponentModel.EditorBrowsableAttribute(System.ComponentModel.EditorBrowsableState.Advanced)]
    [System.Runtime.Serialization.DataContractAttribute(Namespace="http://melmeto.com/")]
    public partial class GetItemRequestBody {
        
        [System.Runtime.Serialization.DataMemberAttribute(EmitDefaultValue=false, Order=0)]
        public string key;
                [System.Runtime.Serialization.DataMemberAttribute(EmitDefaultValue=false, Order=1)]
        public string sitecoreDatabase;
                [System.Runtime.Serialization.DataMemberAttribute(EmitDefaultValue=false, Order=2)]
        public string accessGuid;
                [System.Runtime.Serialization.DataMemberAttribute(EmitDefaultValue=false, Order=3)]
        public string itemIdOrPath;
        
        public GetItemRequestBody() {
        }
        public GetItemRequestBody(string key, string sitecoreDatabase, string accessGuid, string itemIdOrPath) {
            this.key = key;
            this.sitecoreDatabase = sitecoreDatabase;
            this.accessGuid = accessGuid;
            this.itemIdOrPath = itemIdOrPath;
        }
    }
    
    [System.Diagnostics.DebuggerStepThroughAttribute()]
    [System.CodeDom.Compiler.GeneratedCodeAttribute("System.ServiceModel", "4.0.0.0")]
    [System.ComponentModel.EditorBrowsableAttribute(System.ComponentModel.EditorBrowsableState.Advanced)]
    [System.ServiceModel.MessageContractAttribute(IsWrapped=false)]
    public partial class GetItemResponse {
        
        [System.ServiceModel.MessageBodyMemberAttribute(Name="GetItemResponse", Namespace="http://melmeto.com/", Order=0)]
        public GetItemResponseBody Body;
        
        public GetItemResponse() {
        }
        
        public GetItemResponse(GetItemResponseBody Body) {
            this.Body = Body;
        }
    }
    
    [System.Diagnostics.DebuggerStepThroughAttribute()]
    [System.CodeDom.Compiler.GeneratedCodeAttribute("System.ServiceModel", "4.0.0.0")]
    [System.ComponentModel.EditorBrowsableAttribute(System.ComponentModel.EditorBrowsableState.Advanced)]
    [System.Runtime.Serialization.DataContractAttribute(Namespace="http://melmeto.com/")]
    public partial class GetItemResponseBody {
        
        [System.Runtime.Serialization.DataMemberAttribute(EmitDefaultValue=false, Order=0)]
        public byte[] GetItemResult;
        
        public GetItemResponseBody() {
        }
        
        public GetItemResponseBody(byte[] GetItemResult) {
            this.GetItemResult = GetItemResult;
        }
    }
    
    [System.Diagnostics.DebuggerStepThroughAttribute()]
    [System.CodeDom.Compiler.GeneratedCodeAttribute("System.ServiceModel", "4.0.0.0")]
    [System.ComponentModel.EditorBrowsableAttribute(System.ComponentModel.EditorBrowsableState.Advanced)]
    [System.ServiceModel.MessageContractAttribute(IsWrapped=false)]
    public partial class GetItemPathRequest {
        
        [System.ServiceModel.MessageBodyMemberAttribute(Name="GetItemPath", Namespace="http://melmeto.com/", Order=0)]
        public GetItemPathRequestBody Body;
        
        public GetItemPathRequest() {
        }
        
        public GetItemPathRequest(GetItemPathRequestBody Body) {
            this.Body = Body;
        }
    }
    
    [System.Diagnostics.DebuggerStepThroughAttribute()]
    [System.CodeDom.Compiler.GeneratedCodeAttribute("System.ServiceModel", "4.0.0.0")]
    [System.ComponentModel.EditorBrowsableAttribute(System.ComponentModel.EditorBrowsableState.Advanced)]
    [System.ServiceModel.MessageContractAttribute(IsWrapped=false)]
    public partial class GetItemPathResponse {
        
        [System.ServiceModel.MessageBodyMemberAttribute(Name="GetItemPathResponse", Namespace="http://melmeto.com/", Order=0)]
        public GetItemPathResponseBody Body;
        
        public GetItemPathResponse() {
        }
        
        public GetItemPathResponse(GetItemPathResponseBody Body) {
            this.Body = Body;
        }
    }
    
    [System.Diagnostics.DebuggerStepThroughAttribute()]
    [System.CodeDom.Compiler.GeneratedCodeAttribute("System.ServiceModel", "4.0.0.0")]
    [System.ComponentModel.EditorBrowsableAttribute(System.ComponentModel.EditorBrowsableState.Advanced)]
    [System.Runtime.Serialization.DataContractAttribute(Namespace="http://melmeto.com/")]
    public partial class GetItemPathResponseBody {
        
        [System.Runtime.Serialization.DataMemberAttribute(EmitDefaultValue=false, Order=0)]
        public string GetItemPathResult;
        
        public GetItemPathResponseBody() {
        }
        
        public GetItemPathResponseBody(string GetItemPathResult) {
            this.GetItemPathResult = GetItemPathResult;
        }
    }
    
    [System.Diagnostics.DebuggerStepThroughAttribute()]
    [System.CodeDom.Compiler.GeneratedCodeAttribute("System.ServiceModel", "4.0.0.0")]
    [System.ComponentModel.EditorBrowsableAttribute(System.ComponentModel.EditorBrowsableState.Advanced)]
    [System.ServiceModel.MessageContractAttribute(IsWrapped=false)]
    public partial class GetItemIconRequest {
        
        [System.ServiceModel.MessageBodyMemberAttribute(Name="GetItemIcon", Namespace="http://melmeto.com/", Order=0)]
        public GetItemIconRequestBody Body;
        
        public GetItemIconRequest() {
        }
        
        public GetItemIconRequest(GetItemIconRequestBody Body) {
            this.Body = Body;
        }
    }
    
    [System.Diagnostics.DebuggerStepThroughAttribute()]
    [System.CodeDom.Compiler.GeneratedCodeAttribute("System.ServiceModel", "4.0.0.0")]
    [System.ComponentModel.EditorBrowsableAttribute(System.ComponentModel.EditorBrowsableState.Advanced)]
    [System.Runtime.Serialization.DataContractAttribute(Namespace="http://melmeto.com/")]
    public partial class GetItemIconResponseBody {
        
        [System.Runtime.Serialization.DataMemberAttribute(EmitDefaultValue=false, Order=0)]
        public string GetItemIconResult;
        
        public GetItemIconResponseBody() {
        }
        
        public GetItemIconResponseBody(string GetItemIconResult) {
            this.GetItemIconResult = GetItemIconResult;
        }
    }
    
    [System.Diagnostics.DebuggerStepThroughAttribute()]
    [System.CodeDom.Compiler.GeneratedCodeAttribute("System.ServiceModel", "4.0.0.0")]
    [System.ComponentModel.EditorBrowsableAttribute(System.ComponentModel.EditorBrowsableState.Advanced)]
    [System.ServiceModel.MessageContractAttribute(IsWrapped=false)]
    public partial class GetChildrenRequest {
        
        [System.ServiceModel.MessageBodyMemberAttribute(Name="GetChildren", Namespace="http://melmeto.com/", Order=0)]
        public GetChildrenRequestBody Body;
        
        public GetChildrenRequest() {
        }
        
        public GetChildrenRequest(GetChildrenRequestBody Body) {
            this.Body = Body;
        }
    }
    
    [System.Diagnostics.DebuggerStepThroughAttribute()]
    [System.CodeDom.Compiler.GeneratedCodeAttribute("System.ServiceModel", "4.0.0.0")]
    [System.ComponentModel.EditorBrowsableAttribute(System.ComponentModel.EditorBrowsableState.Advanced)]
    [System.ServiceModel.MessageContractAttribute(IsWrapped=false)]
    public partial class GetChildrenResponse {
        
        [System.ServiceModel.MessageBodyMemberAttribute(Name="GetChildrenResponse", Namespace="http://melmeto.com/", Order=0)]
        public GetChildrenResponseBody Body;
        
        public GetChildrenResponse() {
        }
        
        public GetChildrenResponse(GetChildrenResponseBody Body) {
            this.Body = Body;
        }
    }
    
    [System.Diagnostics.DebuggerStepThroughAttribute()]
    [System.CodeDom.Compiler.GeneratedCodeAttribute("System.ServiceModel", "4.0.0.0")]
    [System.ComponentModel.EditorBrowsableAttribute(System.ComponentModel.EditorBrowsableState.Advanced)]
    [System.Runtime.Serialization.DataContractAttribute(Namespace="http://melmeto.com/")]
    public partial class GetChildrenResponseBody {
        
        [System.Runtime.Serialization.DataMemberAttribute(EmitDefaultValue=false, Order=0)]
        public ChildItem[] GetChildrenResult;
        
        public GetChildrenResponseBody() {
        }
        
        public GetChildrenResponseBody(ChildItem[] GetChildrenResult) {
            this.GetChildrenResult = GetChildrenResult;
        }
    }
    
    [System.Diagnostics.DebuggerStepThroughAttribute()]
    [System.CodeDom.Compiler.GeneratedCodeAttribute("System.ServiceModel", "4.0.0.0")]
    [System.ComponentModel.EditorBrowsableAttribute(System.ComponentModel.EditorBrowsableState.Advanced)]
    [System.ServiceModel.MessageContractAttribute(IsWrapped=false)]
    public partial class LoadItemRequest {
        
        [System.ServiceModel.MessageBodyMemberAttribute(Name="LoadItem", Namespace="http://melmeto.com/", Order=0)]
        public LoadItemRequestBody Body;
        
        public LoadItemRequest() {
        }
        
        public LoadItemRequest(LoadItemRequestBody Body) {
            this.Body = Body;
        }
    }
    
    [System.Diagnostics.DebuggerStepThroughAttribute()]
    [System.CodeDom.Compiler.GeneratedCodeAttribute("System.ServiceModel", "4.0.0.0")]
    [System.ComponentModel.EditorBrowsableAttribute(System.ComponentModel.EditorBrowsableState.Advanced)]
    [System.Runtime.Serialization.DataContractAttribute(Namespace="http://melmeto.com/")]
    public partial class LoadItemResponseBody {
        
        [System.Runtime.Serialization.DataMemberAttribute(Order=0)]
        public bool LoadItemResult;
        
        public LoadItemResponseBody() {
        }
        
        public LoadItemResponseBody(bool LoadItemResult) {
            this.LoadItemResult = LoadItemResult;
        }
    }
    
    [System.Diagnostics.DebuggerStepThroughAttribute()]
    [System.CodeDom.Compiler.GeneratedCodeAttribute("System.ServiceModel", "4.0.0.0")]
    [System.ComponentModel.EditorBrowsableAttribute(System.ComponentModel.EditorBrowsableState.Advanced)]
    [System.ServiceModel.MessageContractAttribute(IsWrapped=false)]
    public partial class DeleteItemRequest {
        
        [System.ServiceModel.MessageBodyMemberAttribute(Name="DeleteItem", Namespace="http://melmeto.com/", Order=0)]
        public DeleteItemRequestBody Body;
        
        public DeleteItemRequest() {
        }
        
        public DeleteItemRequest(DeleteItemRequestBody Body) {
            this.Body = Body;
        }
    }
    
    [System.Diagnostics.DebuggerStepThroughAttribute()]
    [System.CodeDom.Compiler.GeneratedCodeAttribute("System.ServiceModel", "4.0.0.0")]
    [System.ComponentModel.EditorBrowsableAttribute(System.ComponentModel.EditorBrowsableState.Advanced)]
    [System.ServiceModel.MessageContractAttribute(IsWrapped=false)]
    public partial class HasChildrenRequest {
        
        [System.ServiceModel.MessageBodyMemberAttribute(Name="HasChildren", Namespace="http://melmeto.com/", Order=0)]
        public HasChildrenRequestBody Body;
        
        public HasChildrenRequest() {
        }
        
        public HasChildrenRequest(HasChildrenRequestBody Body) {
            this.Body = Body;
        }
    }
    
    [System.Diagnostics.DebuggerStepThroughAttribute()]
    [System.CodeDom.Compiler.GeneratedCodeAttribute("System.ServiceModel", "4.0.0.0")]
    [System.ComponentModel.EditorBrowsableAttribute(System.ComponentModel.EditorBrowsableState.Advanced)]
    [System.ServiceModel.MessageContractAttribute(IsWrapped=false)]
    public partial class HasChildrenResponse {
        
        [System.ServiceModel.MessageBodyMemberAttribute(Name="HasChildrenResponse", Namespace="http://melmeto.com/", Order=0)]
        public HasChildrenResponseBody Body;
        
        public HasChildrenResponse() {
        }
        
        public HasChildrenResponse(HasChildrenResponseBody Body) {
            this.Body = Body;
        }
    }
    
    [System.Diagnostics.DebuggerStepThroughAttribute()]
    [System.CodeDom.Compiler.GeneratedCodeAttribute("System.ServiceModel", "4.0.0.0")]
    [System.ComponentModel.EditorBrowsableAttribute(System.ComponentModel.EditorBrowsableState.Advanced)]
    [System.Runtime.Serialization.DataContractAttribute(Namespace="http://melmeto.com/")]
    public partial class HasChildrenResponseBody {
        
        [System.Runtime.Serialization.DataMemberAttribute(Order=0)]
        public bool HasChildrenResult;
        
        public HasChildrenResponseBody() {
        }
        
        public HasChildrenResponseBody(bool HasChildrenResult) {
            this.HasChildrenResult = HasChildrenResult;
        }
    }
    
    [System.Diagnostics.DebuggerStepThroughAttribute()]
    [System.CodeDom.Compiler.GeneratedCodeAttribute("System.ServiceModel", "4.0.0.0")]
    [System.ComponentModel.EditorBrowsableAttribute(System.ComponentModel.EditorBrowsableState.Advanced)]
    [System.ServiceModel.MessageContractAttribute(IsWrapped=false)]
    public partial class ItemExistsRequest {
        
        [System.ServiceModel.MessageBodyMemberAttribute(Name="ItemExists", Namespace="http://melmeto.com/", Order=0)]
        public ItemExistsRequestBody Body;
        
        public ItemExistsRequest() {
        }
        
        public ItemExistsRequest(ItemExistsRequestBody Body) {
            this.Body = Body;
        }
    }
    
    [System.Diagnostics.DebuggerStepThroughAttribute()]
    [System.CodeDom.Compiler.GeneratedCodeAttribute("System.ServiceModel", "4.0.0.0")]
    [System.ComponentModel.EditorBrowsableAttribute(System.ComponentModel.EditorBrowsableState.Advanced)]
    [System.Runtime.Serialization.DataContractAttribute(Namespace="http://melmeto.com/")]
    public partial class ItemExistsResponseBody {
        
        [System.Runtime.Serialization.DataMemberAttribute(Order=0)]
        public bool ItemExistsResult;
        
        public ItemExistsResponseBody() {
        }
        
        public ItemExistsResponseBody(bool ItemExistsResult) {
            this.ItemExistsResult = ItemExistsResult;
        }
    }
    
    [System.Diagnostics.DebuggerStepThroughAttribute()]
    [System.CodeDom.Compiler.GeneratedCodeAttribute("System.ServiceModel", "4.0.0.0")]
    [System.ComponentModel.EditorBrowsableAttribute(System.ComponentModel.EditorBrowsableState.Advanced)]
    [System.ServiceModel.MessageContractAttribute(IsWrapped=false)]
    public partial class ClearCacheRequest {
        
        [System.ServiceModel.MessageBodyMemberAttribute(Name="ClearCache", Namespace="http://melmeto.com/", Order=0)]
        public ClearCacheRequestBody Body;
        
        public ClearCacheRequest() {
        }
        
        public ClearCacheRequest(ClearCacheRequestBody Body) {
            this.Body = Body;
        }
    }
    
    [System.Diagnostics.DebuggerStepThroughAttribute()]
    [System.CodeDom.Compiler.GeneratedCodeAttribute("System.ServiceModel", "4.0.0.0")]
    [System.ComponentModel.EditorBrowsableAttribute(System.ComponentModel.EditorBrowsableState.Advanced)]
    [System.Runtime.Serialization.DataContractAttribute(Namespace="http://melmeto.com/")]
    public partial class ClearCacheRequestBody {
        
        [System.Runtime.Serialization.DataMemberAttribute(EmitDefaultValue=false, Order=0)]
        public string accessGuid;
        
        public ClearCacheRequestBody() {
        }
        public ClearCacheRequestBody(string accessGuid) {
            this.accessGuid = accessGuid;
        }
    }
    
    [System.Diagnostics.DebuggerStepThroughAttribute()]
    [System.CodeDom.Compiler.GeneratedCodeAttribute("System.ServiceModel", "4.0.0.0")]
    [System.ComponentModel.EditorBrowsableAttribute(System.ComponentModel.EditorBrowsableState.Advanced)]
    [System.ServiceModel.MessageContractAttribute(IsWrapped=false)]
    public partial class ClearCacheResponse {
        
        [System.ServiceModel.MessageBodyMemberAttribute(Name="ClearCacheResponse", Namespace="http://melmeto.com/", Order=0)]
        public ClearCacheResponseBody Body;
        
        public ClearCacheResponse() {
        }
        
        public ClearCacheResponse(ClearCacheResponseBody Body) {
            this.Body = Body;
        }
    }
    
    [System.Diagnostics.DebuggerStepThroughAttribute()]
    [System.CodeDom.Compiler.GeneratedCodeAttribute("System.ServiceModel", "4.0.0.0")]
    [System.ComponentModel.EditorBrowsableAttribute(System.ComponentModel.EditorBrowsableState.Advanced)]
    [System.ServiceModel.MessageContractAttribute(IsWrapped=false)]
    public partial class CheckAccessGuidRequest {
        
        [System.ServiceModel.MessageBodyMemberAttribute(Name="CheckAccessGuid", Namespace="http://melmeto.com/", Order=0)]
        public CheckAccessGuidRequestBody Body;
        
        public CheckAccessGuidRequest() {
        }
        
        public CheckAccessGuidRequest(CheckAccessGuidRequestBody Body) {
            this.Body = Body;
        }
    }
    
    [System.Diagnostics.DebuggerStepThroughAttribute()]
    [System.CodeDom.Compiler.GeneratedCodeAttribute("System.ServiceModel", "4.0.0.0")]
    [System.ComponentModel.EditorBrowsableAttribute(System.ComponentModel.EditorBrowsableState.Advanced)]
    [System.Runtime.Serialization.DataContractAttribute(Namespace="http://melmeto.com/")]
    public partial class CheckAccessGuidRequestBody {
        
        [System.Runtime.Serialization.DataMemberAttribute(EmitDefaultValue=false, Order=0)]
        public string accessGuid;
        
        public CheckAccessGuidRequestBody() {
        }
        public CheckAccessGuidRequestBody(string accessGuid) {
            this.accessGuid = accessGuid;
        }
    }
    
    [System.Diagnostics.DebuggerStepThroughAttribute()]
    [System.CodeDom.Compiler.GeneratedCodeAttribute("System.ServiceModel", "4.0.0.0")]
    [System.ComponentModel.EditorBrowsableAttribute(System.ComponentModel.EditorBrowsableState.Advanced)]
    [System.ServiceModel.MessageContractAttribute(IsWrapped=false)]
    public partial class CheckAccessGuidResponse {
        
        [System.ServiceModel.MessageBodyMemberAttribute(Name="CheckAccessGuidResponse", Namespace="http://melmeto.com/", Order=0)]
        public CheckAccessGuidResponseBody Body;
        
        public CheckAccessGuidResponse() {
        }
        
        public CheckAccessGuidResponse(CheckAccessGuidResponseBody Body) {
            this.Body = Body;
        }
    }
    
    [System.Diagnostics.DebuggerStepThroughAttribute()]
    [System.CodeDom.Compiler.GeneratedCodeAttribute("System.ServiceModel", "4.0.0.0")]
    [System.ComponentModel.EditorBrowsableAttribute(System.ComponentModel.EditorBrowsableState.Advanced)]
    [System.Runtime.Serialization.DataContractAttribute(Namespace="http://melmeto.com/")]
    public partial class CheckAccessGuidResponseBody {
        
        [System.Runtime.Serialization.DataMemberAttribute(Order=0)]
        public bool CheckAccessGuidResult;
        
        public CheckAccessGuidResponseBody() {
        }
        
        public CheckAccessGuidResponseBody(bool CheckAccessGuidResult) {
            this.CheckAccessGuidResult = CheckAccessGuidResult;
        }
    }
    
    [System.Diagnostics.DebuggerStepThroughAttribute()]
    [System.CodeDom.Compiler.GeneratedCodeAttribute("System.ServiceModel", "4.0.0.0")]
    [System.ComponentModel.EditorBrowsableAttribute(System.ComponentModel.EditorBrowsableState.Advanced)]
    [System.ServiceModel.MessageContractAttribute(IsWrapped=false)]
    public partial class GetHistoryRequest {
        
        [System.ServiceModel.MessageBodyMemberAttribute(Name="GetHistory", Namespace="http://melmeto.com/", Order=0)]
        public GetHistoryRequestBody Body;
        
        public GetHistoryRequest() {
        }
        
        public GetHistoryRequest(GetHistoryRequestBody Body) {
            this.Body = Body;
        }
    }
    
    [System.Diagnostics.DebuggerStepThroughAttribute()]
    [System.CodeDom.Compiler.GeneratedCodeAttribute("System.ServiceModel", "4.0.0.0")]
    [System.ComponentModel.EditorBrowsableAttribute(System.ComponentModel.EditorBrowsableState.Advanced)]
    [System.Runtime.Serialization.DataContractAttribute(Namespace="http://melmeto.com/")]
    public partial class GetHistoryRequestBody {
        
        [System.Runtime.Serialization.DataMemberAttribute(EmitDefaultValue=false, Order=0)]
        public string key;
                [System.Runtime.Serialization.DataMemberAttribute(EmitDefaultValue=false, Order=1)]
        public string accessGuid;
                [System.Runtime.Serialization.DataMemberAttribute(EmitDefaultValue=false, Order=2)]
        public string databaseName;
                [System.Runtime.Serialization.DataMemberAttribute(EmitDefaultValue=false, Order=3)]
        public string rootPath;
                [System.Runtime.Serialization.DataMemberAttribute(Order=4)]
        public System.DateTime startTime;
                [System.Runtime.Serialization.DataMemberAttribute(Order=5)]
        public int itemCount;
        
        public GetHistoryRequestBody() {
        }
        public GetHistoryRequestBody(string key, string accessGuid, string databaseName, string rootPath, System.DateTime startTime, int itemCount) {
            this.key = key;
            this.accessGuid = accessGuid;
            this.databaseName = databaseName;
            this.rootPath = rootPath;
            this.startTime = startTime;
            this.itemCount = itemCount;
        }
    }
    
    [System.Diagnostics.DebuggerStepThroughAttribute()]
    [System.CodeDom.Compiler.GeneratedCodeAttribute("System.ServiceModel", "4.0.0.0")]
    [System.ComponentModel.EditorBrowsableAttribute(System.ComponentModel.EditorBrowsableState.Advanced)]
    [System.ServiceModel.MessageContractAttribute(IsWrapped=false)]
    public partial class GetHistoryResponse {
        
        [System.ServiceModel.MessageBodyMemberAttribute(Name="GetHistoryResponse", Namespace="http://melmeto.com/", Order=0)]
        public GetHistoryResponseBody Body;
        
        public GetHistoryResponse() {
        }
        
        public GetHistoryResponse(GetHistoryResponseBody Body) {
            this.Body = Body;
        }
    }
    
    [System.Diagnostics.DebuggerStepThroughAttribute()]
    [System.CodeDom.Compiler.GeneratedCodeAttribute("System.ServiceModel", "4.0.0.0")]
    [System.ComponentModel.EditorBrowsableAttribute(System.ComponentModel.EditorBrowsableState.Advanced)]
    [System.Runtime.Serialization.DataContractAttribute(Namespace="http://melmeto.com/")]
    public partial class GetHistoryResponseBody {
        
        [System.Runtime.Serialization.DataMemberAttribute(EmitDefaultValue=false, Order=0)]
        public HistoryItem[] GetHistoryResult;
        
        public GetHistoryResponseBody() {
        }
        
        public GetHistoryResponseBody(HistoryItem[] GetHistoryResult) {
            this.GetHistoryResult = GetHistoryResult;
        }
    }
    
    [System.Diagnostics.DebuggerStepThroughAttribute()]
    [System.CodeDom.Compiler.GeneratedCodeAttribute("System.ServiceModel", "4.0.0.0")]
    [System.ComponentModel.EditorBrowsableAttribute(System.ComponentModel.EditorBrowsableState.Advanced)]
    [System.ServiceModel.MessageContractAttribute(IsWrapped=false)]
    public partial class GetLatestHistoryRequest {
        
        [System.ServiceModel.MessageBodyMemberAttribute(Name="GetLatestHistory", Namespace="http://melmeto.com/", Order=0)]
        public GetLatestHistoryRequestBody Body;
        
        public GetLatestHistoryRequest() {
        }
        
        public GetLatestHistoryRequest(GetLatestHistoryRequestBody Body) {
            this.Body = Body;
        }
    }
    
    [System.Diagnostics.DebuggerStepThroughAttribute()]
    [System.CodeDom.Compiler.GeneratedCodeAttribute("System.ServiceModel", "4.0.0.0")]
    [System.ComponentModel.EditorBrowsableAttribute(System.ComponentModel.EditorBrowsableState.Advanced)]
    [System.Runtime.Serialization.DataContractAttribute(Namespace="http://melmeto.com/")]
    public partial class GetLatestHistoryRequestBody {
        
        [System.Runtime.Serialization.DataMemberAttribute(EmitDefaultValue=false, Order=0)]
        public string key;
                [System.Runtime.Serialization.DataMemberAttribute(EmitDefaultValue=false, Order=1)]
        public string accessGuid;
                [System.Runtime.Serialization.DataMemberAttribute(EmitDefaultValue=false, Order=2)]
        public string databaseName;
                [System.Runtime.Serialization.DataMemberAttribute(Order=3)]
        public System.DateTime endTime;
        
        public GetLatestHistoryRequestBody() {
        }
        public GetLatestHistoryRequestBody(string key, string accessGuid, string databaseName, System.DateTime endTime) {
            this.key = key;
            this.accessGuid = accessGuid;
            this.databaseName = databaseName;
            this.endTime = endTime;
        }
    }
    
    [System.Diagnostics.DebuggerStepThroughAttribute()]
    [System.CodeDom.Compiler.GeneratedCodeAttribute("System.ServiceModel", "4.0.0.0")]
    [System.ComponentModel.EditorBrowsableAttribute(System.ComponentModel.EditorBrowsableState.Advanced)]
    [System.ServiceModel.MessageContractAttribute(IsWrapped=false)]
    public partial class GetLatestHistoryResponse {
        
        [System.ServiceModel.MessageBodyMemberAttribute(Name="GetLatestHistoryResponse", Namespace="http://melmeto.com/", Order=0)]
        public GetLatestHistoryResponseBody Body;
        
        public GetLatestHistoryResponse() {
        }
        
        public GetLatestHistoryResponse(GetLatestHistoryResponseBody Body) {
            this.Body = Body;
        }
    }
    
    [System.Diagnostics.DebuggerStepThroughAttribute()]
    [System.CodeDom.Compiler.GeneratedCodeAttribute("System.ServiceModel", "4.0.0.0")]
    [System.ComponentModel.EditorBrowsableAttribute(System.ComponentModel.EditorBrowsableState.Advanced)]
    [System.Runtime.Serialization.DataContractAttribute(Namespace="http://melmeto.com/")]
    public partial class GetLatestHistoryResponseBody {
        
        [System.Runtime.Serialization.DataMemberAttribute(EmitDefaultValue=false, Order=0)]
        public HistoryItem[] GetLatestHistoryResult;
        
        public GetLatestHistoryResponseBody() {
        }
        
        public GetLatestHistoryResponseBody(HistoryItem[] GetLatestHistoryResult) {
            this.GetLatestHistoryResult = GetLatestHistoryResult;
        }
    }
    
    [System.Diagnostics.DebuggerStepThroughAttribute()]
    [System.CodeDom.Compiler.GeneratedCodeAttribute("System.ServiceModel", "4.0.0.0")]
    [System.ComponentModel.EditorBrowsableAttribute(System.ComponentModel.EditorBrowsableState.Advanced)]
    [System.ServiceModel.MessageContractAttribute(IsWrapped=false)]
    public partial class CheckForMissingItemsRequest {
        
        [System.ServiceModel.MessageBodyMemberAttribute(Name="CheckForMissingItems", Namespace="http://melmeto.com/", Order=0)]
        public CheckForMissingItemsRequestBody Body;
        
        public CheckForMissingItemsRequest() {
        }
        
        public CheckForMissingItemsRequest(CheckForMissingItemsRequestBody Body) {
            this.Body = Body;
        }
    }
    
    [System.Diagnostics.DebuggerStepThroughAttribute()]
    [System.CodeDom.Compiler.GeneratedCodeAttribute("System.ServiceModel", "4.0.0.0")]
    [System.ComponentModel.EditorBrowsableAttribute(System.ComponentModel.EditorBrowsableState.Advanced)]
    [System.Runtime.Serialization.DataContractAttribute(Namespace="http://melmeto.com/")]
    public partial class CheckForMissingItemsRequestBody {
        
        [System.Runtime.Serialization.DataMemberAttribute(EmitDefaultValue=false, Order=0)]
        public string key;
                [System.Runtime.Serialization.DataMemberAttribute(EmitDefaultValue=false, Order=1)]
        public string accessGuid;
                [System.Runtime.Serialization.DataMemberAttribute(EmitDefaultValue=false, Order=2)]
        public string databaseName;
                [System.Runtime.Serialization.DataMemberAttribute(EmitDefaultValue=false, Order=3)]
        public ArrayOfGuid itemsToCheck;
        
        public CheckForMissingItemsRequestBody() {
        }
        public CheckForMissingItemsRequestBody(string key, string accessGuid, string databaseName, ArrayOfGuid itemsToCheck) {
            this.key = key;
            this.accessGuid = accessGuid;
            this.databaseName = databaseName;
            this.itemsToCheck = itemsToCheck;
        }
    }
    
    [System.Diagnostics.DebuggerStepThroughAttribute()]
    [System.CodeDom.Compiler.GeneratedCodeAttribute("System.ServiceModel", "4.0.0.0")]
    [System.ComponentModel.EditorBrowsableAttribute(System.ComponentModel.EditorBrowsableState.Advanced)]
    [System.ServiceModel.MessageContractAttribute(IsWrapped=false)]
    public partial class CheckForMissingItemsResponse {
        
        [System.ServiceModel.MessageBodyMemberAttribute(Name="CheckForMissingItemsResponse", Namespace="http://melmeto.com/", Order=0)]
        public CheckForMissingItemsResponseBody Body;
        
        public CheckForMissingItemsResponse() {
        }
        
        public CheckForMissingItemsResponse(CheckForMissingItemsResponseBody Body) {
            this.Body = Body;
        }
    }
    
    [System.Diagnostics.DebuggerStepThroughAttribute()]
    [System.CodeDom.Compiler.GeneratedCodeAttribute("System.ServiceModel", "4.0.0.0")]
    [System.ComponentModel.EditorBrowsableAttribute(System.ComponentModel.EditorBrowsableState.Advanced)]
    [System.Runtime.Serialization.DataContractAttribute(Namespace="http://melmeto.com/")]
    public partial class CheckForMissingItemsResponseBody {
        
        [System.Runtime.Serialization.DataMemberAttribute(EmitDefaultValue=false, Order=0)]
        public ArrayOfGuid CheckForMissingItemsResult;
        
        public CheckForMissingItemsResponseBody() {
        }
        
        public CheckForMissingItemsResponseBody(ArrayOfGuid CheckForMissingItemsResult) {
            this.CheckForMissingItemsResult = CheckForMissingItemsResult;
        }
    }
    
    [System.Diagnostics.DebuggerStepThroughAttribute()]
    [System.CodeDom.Compiler.GeneratedCodeAttribute("System.ServiceModel", "4.0.0.0")]
    [System.ComponentModel.EditorBrowsableAttribute(System.ComponentModel.EditorBrowsableState.Advanced)]
    [System.ServiceModel.MessageContractAttribute(IsWrapped=false)]
    public partial class SetItemTemplateRequest {
        
        [System.ServiceModel.MessageBodyMemberAttribute(Name="SetItemTemplate", Namespace="http://melmeto.com/", Order=0)]
        public SetItemTemplateRequestBody Body;
        
        public SetItemTemplateRequest() {
        }
        
        public SetItemTemplateRequest(SetItemTemplateRequestBody Body) {
            this.Body = Body;
        }
    }
    
    [System.Diagnostics.DebuggerStepThroughAttribute()]
    [System.CodeDom.Compiler.GeneratedCodeAttribute("System.ServiceModel", "4.0.0.0")]
    [System.ComponentModel.EditorBrowsableAttribute(System.ComponentModel.EditorBrowsableState.Advanced)]
    [System.Runtime.Serialization.DataContractAttribute(Namespace="http://melmeto.com/")]
    public partial class SetItemTemplateRequestBody {
        
        [System.Runtime.Serialization.DataMemberAttribute(EmitDefaultValue=false, Order=0)]
        public string key;
                [System.Runtime.Serialization.DataMemberAttribute(EmitDefaultValue=false, Order=1)]
        public string accessGuid;
                [System.Runtime.Serialization.DataMemberAttribute(EmitDefaultValue=false, Order=2)]
        public string sitecoreDatabase;
                [System.Runtime.Serialization.DataMemberAttribute(EmitDefaultValue=false, Order=3)]
        public string itemIdOrPath;
                [System.Runtime.Serialization.DataMemberAttribute(EmitDefaultValue=false, Order=4)]
        public string templateIdOrPath;
        
        public SetItemTemplateRequestBody() {
        }
        public SetItemTemplateRequestBody(string key, string accessGuid, string sitecoreDatabase, string itemIdOrPath, string templateIdOrPath) {
            this.key = key;
            this.accessGuid = accessGuid;
            this.sitecoreDatabase = sitecoreDatabase;
            this.itemIdOrPath = itemIdOrPath;
            this.templateIdOrPath = templateIdOrPath;
        }
    }
    
    [System.Diagnostics.DebuggerStepThroughAttribute()]
    [System.CodeDom.Compiler.GeneratedCodeAttribute("System.ServiceModel", "4.0.0.0")]
    [System.ComponentModel.EditorBrowsableAttribute(System.ComponentModel.EditorBrowsableState.Advanced)]
    [System.ServiceModel.MessageContractAttribute(IsWrapped=false)]
    public partial class SetItemTemplateResponse {
        
        [System.ServiceModel.MessageBodyMemberAttribute(Name="SetItemTemplateResponse", Namespace="http://melmeto.com/", Order=0)]
        public SetItemTemplateResponseBody Body;
        
        public SetItemTemplateResponse() {
        }
        
        public SetItemTemplateResponse(SetItemTemplateResponseBody Body) {
            this.Body = Body;
        }
    }
    
    [System.Diagnostics.DebuggerStepThroughAttribute()]
    [System.CodeDom.Compiler.GeneratedCodeAttribute("System.ServiceModel", "4.0.0.0")]
    [System.ComponentModel.EditorBrowsableAttribute(System.ComponentModel.EditorBrowsableState.Advanced)]
    [System.Runtime.Serialization.DataContractAttribute()]
    public partial class SetItemTemplateResponseBody {
        
        public SetItemTemplateResponseBody() {
        }
    }
    
    [System.Diagnostics.DebuggerStepThroughAttribute()]
    [System.CodeDom.Compiler.GeneratedCodeAttribute("System.ServiceModel", "4.0.0.0")]
    [System.ComponentModel.EditorBrowsableAttribute(System.ComponentModel.EditorBrowsableState.Advanced)]
    [System.ServiceModel.MessageContractAttribute(IsWrapped=false)]
    public partial class GetKnownRolesRequest {
        
        [System.ServiceModel.MessageBodyMemberAttribute(Name="GetKnownRoles", Namespace="http://melmeto.com/", Order=0)]
        public GetKnownRolesRequestBody Body;
        
        public GetKnownRolesRequest() {
        }
        
        public GetKnownRolesRequest(GetKnownRolesRequestBody Body) {
            this.Body = Body;
        }
    }
    
    [System.Diagnostics.DebuggerStepThroughAttribute()]
    [System.CodeDom.Compiler.GeneratedCodeAttribute("System.ServiceModel", "4.0.0.0")]
    [System.ComponentModel.EditorBrowsableAttribute(System.ComponentModel.EditorBrowsableState.Advanced)]
    [System.Runtime.Serialization.DataContractAttribute(Namespace="http://melmeto.com/")]
    public partial class GetKnownRolesRequestBody {
        
        [System.Runtime.Serialization.DataMemberAttribute(EmitDefaultValue=false, Order=0)]
        public string key;
                [System.Runtime.Serialization.DataMemberAttribute(EmitDefaultValue=false, Order=1)]
        public string accessGuid;
        
        public GetKnownRolesRequestBody() {
        }
        public GetKnownRolesRequestBody(string key, string accessGuid) {
            this.key = key;
            this.accessGuid = accessGuid;
        }
    }
    
    [System.Diagnostics.DebuggerStepThroughAttribute()]
    [System.CodeDom.Compiler.GeneratedCodeAttribute("System.ServiceModel", "4.0.0.0")]
    [System.ComponentModel.EditorBrowsableAttribute(System.ComponentModel.EditorBrowsableState.Advanced)]
    [System.ServiceModel.MessageContractAttribute(IsWrapped=false)]
    public partial class GetKnownRolesResponse {
        
        [System.ServiceModel.MessageBodyMemberAttribute(Name="GetKnownRolesResponse", Namespace="http://melmeto.com/", Order=0)]
        public GetKnownRolesResponseBody Body;
        
        public GetKnownRolesResponse() {
        }
        
        public GetKnownRolesResponse(GetKnownRolesResponseBody Body) {
            this.Body = Body;
        }
    }
    
    [System.Diagnostics.DebuggerStepThroughAttribute()]
    [System.CodeDom.Compiler.GeneratedCodeAttribute("System.ServiceModel", "4.0.0.0")]
    [System.ComponentModel.EditorBrowsableAttribute(System.ComponentModel.EditorBrowsableState.Advanced)]
    [System.Runtime.Serialization.DataContractAttribute(Namespace="http://melmeto.com/")]
    public partial class GetKnownRolesResponseBody {
        
        [System.Runtime.Serialization.DataMemberAttribute(EmitDefaultValue=false, Order=0)]
        public ArrayOfString GetKnownRolesResult;
        
        public GetKnownRolesResponseBody() {
        }
        
        public GetKnownRolesResponseBody(ArrayOfString GetKnownRolesResult) {
            this.GetKnownRolesResult = GetKnownRolesResult;
        }
    }
    
    [System.Diagnostics.DebuggerStepThroughAttribute()]
    [System.CodeDom.Compiler.GeneratedCodeAttribute("System.ServiceModel", "4.0.0.0")]
    [System.ComponentModel.EditorBrowsableAttribute(System.ComponentModel.EditorBrowsableState.Advanced)]
    [System.ServiceModel.MessageContractAttribute(IsWrapped=false)]
    public partial class GetRoleRequest {
        
        [System.ServiceModel.MessageBodyMemberAttribute(Name="GetRole", Namespace="http://melmeto.com/", Order=0)]
        public GetRoleRequestBody Body;
        
        public GetRoleRequest() {
        }
        
        public GetRoleRequest(GetRoleRequestBody Body) {
            this.Body = Body;
        }
    }
    
    [System.Diagnostics.DebuggerStepThroughAttribute()]
    [System.CodeDom.Compiler.GeneratedCodeAttribute("System.ServiceModel", "4.0.0.0")]
    [System.ComponentModel.EditorBrowsableAttribute(System.ComponentModel.EditorBrowsableState.Advanced)]
    [System.Runtime.Serialization.DataContractAttribute(Namespace="http://melmeto.com/")]
    public partial class GetRoleRequestBody {
        
        [System.Runtime.Serialization.DataMemberAttribute(EmitDefaultValue=false, Order=0)]
        public string key;
                [System.Runtime.Serialization.DataMemberAttribute(EmitDefaultValue=false, Order=1)]
        public string accessGuid;
                [System.Runtime.Serialization.DataMemberAttribute(EmitDefaultValue=false, Order=2)]
        public string roleName;
        
        public GetRoleRequestBody() {
        }
        public GetRoleRequestBody(string key, string accessGuid, string roleName) {
            this.key = key;
            this.accessGuid = accessGuid;
            this.roleName = roleName;
        }
    }
    
    [System.Diagnostics.DebuggerStepThroughAttribute()]
    [System.CodeDom.Compiler.GeneratedCodeAttribute("System.ServiceModel", "4.0.0.0")]
    [System.ComponentModel.EditorBrowsableAttribute(System.ComponentModel.EditorBrowsableState.Advanced)]
    [System.ServiceModel.MessageContractAttribute(IsWrapped=false)]
    public partial class GetRoleResponse {
        
        [System.ServiceModel.MessageBodyMemberAttribute(Name="GetRoleResponse", Namespace="http://melmeto.com/", Order=0)]
        public GetRoleResponseBody Body;
        
        public GetRoleResponse() {
        }
        
        public GetRoleResponse(GetRoleResponseBody Body) {
            this.Body = Body;
        }
    }
    
    [System.Diagnostics.DebuggerStepThroughAttribute()]
    [System.CodeDom.Compiler.GeneratedCodeAttribute("System.ServiceModel", "4.0.0.0")]
    [System.ComponentModel.EditorBrowsableAttribute(System.ComponentModel.EditorBrowsableState.Advanced)]
    [System.Runtime.Serialization.DataContractAttribute(Namespace="http://melmeto.com/")]
    public partial class GetRoleResponseBody {
        
        [System.Runtime.Serialization.DataMemberAttribute(EmitDefaultValue=false, Order=0)]
        public byte[] GetRoleResult;
        
        public GetRoleResponseBody() {
        }
        
        public GetRoleResponseBody(byte[] GetRoleResult) {
            this.GetRoleResult = GetRoleResult;
        }
    }
    
    [System.Diagnostics.DebuggerStepThroughAttribute()]
    [System.CodeDom.Compiler.GeneratedCodeAttribute("System.ServiceModel", "4.0.0.0")]
    [System.ComponentModel.EditorBrowsableAttribute(System.ComponentModel.EditorBrowsableState.Advanced)]
    [System.ServiceModel.MessageContractAttribute(IsWrapped=false)]
    public partial class LoadRoleRequest {
        
        [System.ServiceModel.MessageBodyMemberAttribute(Name="LoadRole", Namespace="http://melmeto.com/", Order=0)]
        public LoadRoleRequestBody Body;
        
        public LoadRoleRequest() {
        }
        
        public LoadRoleRequest(LoadRoleRequestBody Body) {
            this.Body = Body;
        }
    }
    
    [System.Diagnostics.DebuggerStepThroughAttribute()]
    [System.CodeDom.Compiler.GeneratedCodeAttribute("System.ServiceModel", "4.0.0.0")]
    [System.ComponentModel.EditorBrowsableAttribute(System.ComponentModel.EditorBrowsableState.Advanced)]
    [System.Runtime.Serialization.DataContractAttribute(Namespace="http://melmeto.com/")]
    public partial class LoadRoleRequestBody {
        
        [System.Runtime.Serialization.DataMemberAttribute(EmitDefaultValue=false, Order=0)]
        public string key;
                [System.Runtime.Serialization.DataMemberAttribute(EmitDefaultValue=false, Order=1)]
        public string accessGuid;
                [System.Runtime.Serialization.DataMemberAttribute(EmitDefaultValue=false, Order=2)]
        public string roleName;
                [System.Runtime.Serialization.DataMemberAttribute(EmitDefaultValue=false, Order=3)]
        public byte[] definition;
        
        public LoadRoleRequestBody() {
        }
        public LoadRoleRequestBody(string key, string accessGuid, string roleName, byte[] definition) {
            this.key = key;
            this.accessGuid = accessGuid;
            this.roleName = roleName;
            this.definition = definition;
        }
    }
    
    [System.Diagnostics.DebuggerStepThroughAttribute()]
    [System.CodeDom.Compiler.GeneratedCodeAttribute("System.ServiceModel", "4.0.0.0")]
    [System.ComponentModel.EditorBrowsableAttribute(System.ComponentModel.EditorBrowsableState.Advanced)]
    [System.ServiceModel.MessageContractAttribute(IsWrapped=false)]
    public partial class LoadRoleResponse {
        
        [System.ServiceModel.MessageBodyMemberAttribute(Name="LoadRoleResponse", Namespace="http://melmeto.com/", Order=0)]
        public LoadRoleResponseBody Body;
        
        public LoadRoleResponse() {
        }
        
        public LoadRoleResponse(LoadRoleResponseBody Body) {
            this.Body = Body;
        }
    }
    
    [System.Diagnostics.DebuggerStepThroughAttribute()]
    [System.CodeDom.Compiler.GeneratedCodeAttribute("System.ServiceModel", "4.0.0.0")]
    [System.ComponentModel.EditorBrowsableAttribute(System.ComponentModel.EditorBrowsableState.Advanced)]
    [System.Runtime.Serialization.DataContractAttribute()]
    public partial class LoadRoleResponseBody {
        
        public LoadRoleResponseBody() {
        }
    }
    
    [System.Diagnostics.DebuggerStepThroughAttribute()]
    [System.CodeDom.Compiler.GeneratedCodeAttribute("System.ServiceModel", "4.0.0.0")]
    [System.ComponentModel.EditorBrowsableAttribute(System.ComponentModel.EditorBrowsableState.Advanced)]
    [System.ServiceModel.MessageContractAttribute(IsWrapped=false)]
    public partial class DeleteRoleRequest {
        
        [System.ServiceModel.MessageBodyMemberAttribute(Name="DeleteRole", Namespace="http://melmeto.com/", Order=0)]
        public DeleteRoleRequestBody Body;
        
        public DeleteRoleRequest() {
        }
        
        public DeleteRoleRequest(DeleteRoleRequestBody Body) {
            this.Body = Body;
        }
    }
    
    [System.Diagnostics.DebuggerStepThroughAttribute()]
    [System.CodeDom.Compiler.GeneratedCodeAttribute("System.ServiceModel", "4.0.0.0")]
    [System.ComponentModel.EditorBrowsableAttribute(System.ComponentModel.EditorBrowsableState.Advanced)]
    [System.Runtime.Serialization.DataContractAttribute(Namespace="http://melmeto.com/")]
    public partial class DeleteRoleRequestBody {
        
        [System.Runtime.Serialization.DataMemberAttribute(EmitDefaultValue=false, Order=0)]
        public string key;
                [System.Runtime.Serialization.DataMemberAttribute(EmitDefaultValue=false, Order=1)]
        public string accessGuid;
                [System.Runtime.Serialization.DataMemberAttribute(EmitDefaultValue=false, Order=2)]
        public string roleName;
        
        public DeleteRoleRequestBody() {
        }
        public DeleteRoleRequestBody(string key, string accessGuid, string roleName) {
            this.key = key;
            this.accessGuid = accessGuid;
            this.roleName = roleName;
        }
    }
    
    [System.Diagnostics.DebuggerStepThroughAttribute()]
    [System.CodeDom.Compiler.GeneratedCodeAttribute("System.ServiceModel", "4.0.0.0")]
    [System.ComponentModel.EditorBrowsableAttribute(System.ComponentModel.EditorBrowsableState.Advanced)]
    [System.ServiceModel.MessageContractAttribute(IsWrapped=false)]
    public partial class DeleteRoleResponse {
        
        [System.ServiceModel.MessageBodyMemberAttribute(Name="DeleteRoleResponse", Namespace="http://melmeto.com/", Order=0)]
        public DeleteRoleResponseBody Body;
        
        public DeleteRoleResponse() {
        }
        
        public DeleteRoleResponse(DeleteRoleResponseBody Body) {
            this.Body = Body;
        }
    }
    
    [System.Diagnostics.DebuggerStepThroughAttribute()]
    [System.CodeDom.Compiler.GeneratedCodeAttribute("System.ServiceModel", "4.0.0.0")]
    [System.ComponentModel.EditorBrowsableAttribute(System.ComponentModel.EditorBrowsableState.Advanced)]
    [System.Runtime.Serialization.DataContractAttribute()]
    public partial class DeleteRoleResponseBody {
        
        public DeleteRoleResponseBody() {
        }
    }
    
    [System.Diagnostics.DebuggerStepThroughAttribute()]
    [System.CodeDom.Compiler.GeneratedCodeAttribute("System.ServiceModel", "4.0.0.0")]
    [System.ComponentModel.EditorBrowsableAttribute(System.ComponentModel.EditorBrowsableState.Advanced)]
    [System.ServiceModel.MessageContractAttribute(IsWrapped=false)]
    public partial class ExecutePostDeployActionsRequest {
        
        [System.ServiceModel.MessageBodyMemberAttribute(Name="ExecutePostDeployActions", Namespace="http://melmeto.com/", Order=0)]
        public ExecutePostDeployActionsRequestBody Body;
        
        public ExecutePostDeployActionsRequest() {
        }
        
        public ExecutePostDeployActionsRequest(ExecutePostDeployActionsRequestBody Body) {
            this.Body = Body;
        }
    }
    
    [System.Diagnostics.DebuggerStepThroughAttribute()]
    [System.CodeDom.Compiler.GeneratedCodeAttribute("System.ServiceModel", "4.0.0.0")]
    [System.ComponentModel.EditorBrowsableAttribute(System.ComponentModel.EditorBrowsableState.Advanced)]
    [System.Runtime.Serialization.DataContractAttribute(Namespace="http://melmeto.com/")]
    public partial class ExecutePostDeployActionsRequestBody {
        
        [System.Runtime.Serialization.DataMemberAttribute(EmitDefaultValue=false, Order=0)]
        public string key;
                [System.Runtime.Serialization.DataMemberAttribute(EmitDefaultValue=false, Order=1)]
        public string accessGuid;
                [System.Runtime.Serialization.DataMemberAttribute(EmitDefaultValue=false, Order=2)]
        public string deployActionsXml;
        
        public ExecutePostDeployActionsRequestBody() {
        }
        public ExecutePostDeployActionsRequestBody(string key, string accessGuid, string deployActionsXml) {
            this.key = key;
            this.accessGuid = accessGuid;
            this.deployActionsXml = deployActionsXml;
        }
    }
    
    [System.Diagnostics.DebuggerStepThroughAttribute()]
    [System.CodeDom.Compiler.GeneratedCodeAttribute("System.ServiceModel", "4.0.0.0")]
    [System.ComponentModel.EditorBrowsableAttribute(System.ComponentModel.EditorBrowsableState.Advanced)]
    [System.ServiceModel.MessageContractAttribute(IsWrapped=false)]
    public partial class ExecutePostDeployActionsResponse {
        
        [System.ServiceModel.MessageBodyMemberAttribute(Name="ExecutePostDeployActionsResponse", Namespace="http://melmeto.com/", Order=0)]
        public ExecutePostDeployActionsResponseBody Body;
        
        public ExecutePostDeployActionsResponse() {
        }
        
        public ExecutePostDeployActionsResponse(ExecutePostDeployActionsResponseBody Body) {
            this.Body = Body;
        }
    }
    
    [System.Diagnostics.DebuggerStepThroughAttribute()]
    [System.CodeDom.Compiler.GeneratedCodeAttribute("System.ServiceModel", "4.0.0.0")]
    [System.ComponentModel.EditorBrowsableAttribute(System.ComponentModel.EditorBrowsableState.Advanced)]
    [System.Runtime.Serialization.DataContractAttribute()]
    public partial class ExecutePostDeployActionsResponseBody {
        
        public ExecutePostDeployActionsResponseBody() {
        }
    }
    
    [System.Diagnostics.DebuggerStepThroughAttribute()]
    [System.CodeDom.Compiler.GeneratedCodeAttribute("System.ServiceModel", "4.0.0.0")]
    [System.ComponentModel.EditorBrowsableAttribute(System.ComponentModel.EditorBrowsableState.Advanced)]
    [System.ServiceModel.MessageContractAttribute(IsWrapped=false)]
    public partial class CheckIfInstalledRequest {
        
        [System.ServiceModel.MessageBodyMemberAttribute(Name="CheckIfInstalled", Namespace="http://melmeto.com/", Order=0)]
        public CheckIfInstalledRequestBody Body;
        
        public CheckIfInstalledRequest() {
        }
        
        public CheckIfInstalledRequest(CheckIfInstalledRequestBody Body) {
            this.Body = Body;
        }
    }
    
    [System.Diagnostics.DebuggerStepThroughAttribute()]
    [System.CodeDom.Compiler.GeneratedCodeAttribute("System.ServiceModel", "4.0.0.0")]
    [System.ComponentModel.EditorBrowsableAttribute(System.ComponentModel.EditorBrowsableState.Advanced)]
    [System.Runtime.Serialization.DataContractAttribute(Namespace="http://melmeto.com/")]
    public partial class CheckIfInstalledRequestBody {
        
        [System.Runtime.Serialization.DataMemberAttribute(EmitDefaultValue=false, Order=0)]
        public string key;
                [System.Runtime.Serialization.DataMemberAttribute(EmitDefaultValue=false, Order=1)]
        public string accessGuid;
                [System.Runtime.Serialization.DataMemberAttribute(EmitDefaultValue=false, Order=2)]
        public PackageInfo packageInfo;
        
        public CheckIfInstalledRequestBody() {
        }
        public CheckIfInstalledRequestBody(string key, string accessGuid, PackageInfo packageInfo) {
            this.key = key;
            this.accessGuid = accessGuid;
            this.packageInfo = packageInfo;
        }
    }
    
    [System.Diagnostics.DebuggerStepThroughAttribute()]
    [System.CodeDom.Compiler.GeneratedCodeAttribute("System.ServiceModel", "4.0.0.0")]
    [System.ComponentModel.EditorBrowsableAttribute(System.ComponentModel.EditorBrowsableState.Advanced)]
    [System.ServiceModel.MessageContractAttribute(IsWrapped=false)]
    public partial class CheckIfInstalledResponse {
        
        [System.ServiceModel.MessageBodyMemberAttribute(Name="CheckIfInstalledResponse", Namespace="http://melmeto.com/", Order=0)]
        public CheckIfInstalledResponseBody Body;
        
        public CheckIfInstalledResponse() {
        }
        
        public CheckIfInstalledResponse(CheckIfInstalledResponseBody Body) {
            this.Body = Body;
        }
    }
    
    [System.Diagnostics.DebuggerStepThroughAttribute()]
    [System.CodeDom.Compiler.GeneratedCodeAttribute("System.ServiceModel", "4.0.0.0")]
    [System.ComponentModel.EditorBrowsableAttribute(System.ComponentModel.EditorBrowsableState.Advanced)]
    [System.ServiceModel.MessageContractAttribute(IsWrapped=false)]
    public partial class StartPackageInstallRequest {
        
        [System.ServiceModel.MessageBodyMemberAttribute(Name="StartPackageInstall", Namespace="http://melmeto.com/", Order=0)]
        public StartPackageInstallRequestBody Body;
        
        public StartPackageInstallRequest() {
        }
        
        public StartPackageInstallRequest(StartPackageInstallRequestBody Body) {
            this.Body = Body;
        }
    }
    
    [System.Diagnostics.DebuggerStepThroughAttribute()]
    [System.CodeDom.Compiler.GeneratedCodeAttribute("System.ServiceModel", "4.0.0.0")]
    [System.ComponentModel.EditorBrowsableAttribute(System.ComponentModel.EditorBrowsableState.Advanced)]
    [System.Runtime.Serialization.DataContractAttribute(Namespace="http://melmeto.com/")]
    public partial class StartPackageInstallRequestBody {
        
        [System.Runtime.Serialization.DataMemberAttribute(EmitDefaultValue=false, Order=0)]
        public string key;
                [System.Runtime.Serialization.DataMemberAttribute(EmitDefaultValue=false, Order=1)]
        public string accessGuid;
                [System.Runtime.Serialization.DataMemberAttribute(EmitDefaultValue=false, Order=2)]
        public string packageName;
                [System.Runtime.Serialization.DataMemberAttribute(EmitDefaultValue=false, Order=3)]
        public byte[] packageBytes;
        
        public StartPackageInstallRequestBody() {
        }
        public StartPackageInstallRequestBody(string key, string accessGuid, string packageName, byte[] packageBytes) {
            this.key = key;
            this.accessGuid = accessGuid;
            this.packageName = packageName;
            this.packageBytes = packageBytes;
        }
    }
    
    [System.Diagnostics.DebuggerStepThroughAttribute()]
    [System.CodeDom.Compiler.GeneratedCodeAttribute("System.ServiceModel", "4.0.0.0")]
    [System.ComponentModel.EditorBrowsableAttribute(System.ComponentModel.EditorBrowsableState.Advanced)]
    [System.ServiceModel.MessageContractAttribute(IsWrapped=false)]
    public partial class StartPackageInstallResponse {
        
        [System.ServiceModel.MessageBodyMemberAttribute(Name="StartPackageInstallResponse", Namespace="http://melmeto.com/", Order=0)]
        public StartPackageInstallResponseBody Body;
        
        public StartPackageInstallResponse() {
        }
        
        public StartPackageInstallResponse(StartPackageInstallResponseBody Body) {
            this.Body = Body;
        }
    }
    
    [System.Diagnostics.DebuggerStepThroughAttribute()]
    [System.CodeDom.Compiler.GeneratedCodeAttribute("System.ServiceModel", "4.0.0.0")]
    [System.ComponentModel.EditorBrowsableAttribute(System.ComponentModel.EditorBrowsableState.Advanced)]
    [System.Runtime.Serialization.DataContractAttribute()]
    public partial class StartPackageInstallResponseBody {
        
        public StartPackageInstallResponseBody() {
        }
    }
    
    [System.Diagnostics.DebuggerStepThroughAttribute()]
    [System.CodeDom.Compiler.GeneratedCodeAttribute("System.ServiceModel", "4.0.0.0")]
    [System.ComponentModel.EditorBrowsableAttribute(System.ComponentModel.EditorBrowsableState.Advanced)]
    [System.ServiceModel.MessageContractAttribute(IsWrapped=false)]
    public partial class GetPackageInstallStatusRequest {
        
        [System.ServiceModel.MessageBodyMemberAttribute(Name="GetPackageInstallStatus", Namespace="http://melmeto.com/", Order=0)]
        public GetPackageInstallStatusRequestBody Body;
        
        public GetPackageInstallStatusRequest() {
        }
        
        public GetPackageInstallStatusRequest(GetPackageInstallStatusRequestBody Body) {
            this.Body = Body;
        }
    }
    
    [System.Diagnostics.DebuggerStepThroughAttribute()]
    [System.CodeDom.Compiler.GeneratedCodeAttribute("System.ServiceModel", "4.0.0.0")]
    [System.ComponentModel.EditorBrowsableAttribute(System.ComponentModel.EditorBrowsableState.Advanced)]
    [System.Runtime.Serialization.DataContractAttribute(Namespace="http://melmeto.com/")]
    public partial class GetPackageInstallStatusRequestBody {
        
        [System.Runtime.Serialization.DataMemberAttribute(EmitDefaultValue=false, Order=0)]
        public string key;
                [System.Runtime.Serialization.DataMemberAttribute(EmitDefaultValue=false, Order=1)]
        public string accessGuid;
        
        public GetPackageInstallStatusRequestBody() {
        }
        public GetPackageInstallStatusRequestBody(string key, string accessGuid) {
            this.key = key;
            this.accessGuid = accessGuid;
        }
    }
    
    [System.Diagnostics.DebuggerStepThroughAttribute()]
    [System.CodeDom.Compiler.GeneratedCodeAttribute("System.ServiceModel", "4.0.0.0")]
    [System.ComponentModel.EditorBrowsableAttribute(System.ComponentModel.EditorBrowsableState.Advanced)]
    [System.ServiceModel.MessageContractAttribute(IsWrapped=false)]
    public partial class GetPackageInstallStatusResponse {
        
        [System.ServiceModel.MessageBodyMemberAttribute(Name="GetPackageInstallStatusResponse", Namespace="http://melmeto.com/", Order=0)]
        public GetPackageInstallStatusResponseBody Body;
        
        public GetPackageInstallStatusResponse() {
        }
        
        public GetPackageInstallStatusResponse(GetPackageInstallStatusResponseBody Body) {
            this.Body = Body;
        }
    }
    
    [System.Diagnostics.DebuggerStepThroughAttribute()]
    [System.CodeDom.Compiler.GeneratedCodeAttribute("System.ServiceModel", "4.0.0.0")]
    [System.ComponentModel.EditorBrowsableAttribute(System.ComponentModel.EditorBrowsableState.Advanced)]
    [System.Runtime.Serialization.DataContractAttribute(Namespace="http://melmeto.com/")]
    public partial class GetPackageInstallStatusResponseBody {
        
        [System.Runtime.Serialization.DataMemberAttribute(EmitDefaultValue=false, Order=0)]
        public PackageInstallStatus GetPackageInstallStatusResult;
        
        public GetPackageInstallStatusResponseBody() {
        }
        
        public GetPackageInstallStatusResponseBody(PackageInstallStatus GetPackageInstallStatusResult) {
            this.GetPackageInstallStatusResult = GetPackageInstallStatusResult;
        }
    }
    
    [System.Diagnostics.DebuggerStepThroughAttribute()]
    [System.CodeDom.Compiler.GeneratedCodeAttribute("System.ServiceModel", "4.0.0.0")]
    [System.ComponentModel.EditorBrowsableAttribute(System.ComponentModel.EditorBrowsableState.Advanced)]
    [System.ServiceModel.MessageContractAttribute(IsWrapped=false)]
    public partial class GetFieldListRequest {
        
        [System.ServiceModel.MessageBodyMemberAttribute(Name="GetFieldList", Namespace="http://melmeto.com/", Order=0)]
        public GetFieldListRequestBody Body;
        
        public GetFieldListRequest() {
        }
        
        public GetFieldListRequest(GetFieldListRequestBody Body) {
            this.Body = Body;
        }
    }
    
    [System.Diagnostics.DebuggerStepThroughAttribute()]
    [System.CodeDom.Compiler.GeneratedCodeAttribute("System.ServiceModel", "4.0.0.0")]
    [System.ComponentModel.EditorBrowsableAttribute(System.ComponentModel.EditorBrowsableState.Advanced)]
    [System.ServiceModel.MessageContractAttribute(IsWrapped=false)]
    public partial class GetFieldListResponse {
        
        [System.ServiceModel.MessageBodyMemberAttribute(Name="GetFieldListResponse", Namespace="http://melmeto.com/", Order=0)]
        public GetFieldListResponseBody Body;
        
        public GetFieldListResponse() {
        }
        
        public GetFieldListResponse(GetFieldListResponseBody Body) {
            this.Body = Body;
        }
    }
    
    [System.Diagnostics.DebuggerStepThroughAttribute()]
    [System.CodeDom.Compiler.GeneratedCodeAttribute("System.ServiceModel", "4.0.0.0")]
    [System.ComponentModel.EditorBrowsableAttribute(System.ComponentModel.EditorBrowsableState.Advanced)]
    [System.Runtime.Serialization.DataContractAttribute(Namespace="http://melmeto.com/")]
    public partial class GetFieldListResponseBody {
        
        [System.Runtime.Serialization.DataMemberAttribute(EmitDefaultValue=false, Order=0)]
        public SitecoreFieldList[] GetFieldListResult;
        
        public GetFieldListResponseBody() {
        }
        
        public GetFieldListResponseBody(SitecoreFieldList[] GetFieldListResult) {
            this.GetFieldListResult = GetFieldListResult;
        }
    }
    
    [System.Diagnostics.DebuggerStepThroughAttribute()]
    [System.CodeDom.Compiler.GeneratedCodeAttribute("System.ServiceModel", "4.0.0.0")]
    [System.ComponentModel.EditorBrowsableAttribute(System.ComponentModel.EditorBrowsableState.Advanced)]
    [System.ServiceModel.MessageContractAttribute(IsWrapped=false)]
    public partial class GetItemCrcListRequest {
        
        [System.ServiceModel.MessageBodyMemberAttribute(Name="GetItemCrcList", Namespace="http://melmeto.com/", Order=0)]
        public GetItemCrcListRequestBody Body;
        
        public GetItemCrcListRequest() {
        }
        
        public GetItemCrcListRequest(GetItemCrcListRequestBody Body) {
            this.Body = Body;
        }
    }
    
    [System.Diagnostics.DebuggerStepThroughAttribute()]
    [System.CodeDom.Compiler.GeneratedCodeAttribute("System.ServiceModel", "4.0.0.0")]
    [System.ComponentModel.EditorBrowsableAttribute(System.ComponentModel.EditorBrowsableState.Advanced)]
    [System.Runtime.Serialization.DataContractAttribute(Namespace="http://melmeto.com/")]
    public partial class GetItemCrcListRequestBody {
        
        [System.Runtime.Serialization.DataMemberAttribute(EmitDefaultValue=false, Order=0)]
        public string key;
                [System.Runtime.Serialization.DataMemberAttribute(EmitDefaultValue=false, Order=1)]
        public string accessGuid;
                [System.Runtime.Serialization.DataMemberAttribute(EmitDefaultValue=false, Order=2)]
        public string databaseName;
                [System.Runtime.Serialization.DataMemberAttribute(EmitDefaultValue=false, Order=3)]
        public ArrayOfGuid itemIds;
        
        public GetItemCrcListRequestBody() {
        }
        public GetItemCrcListRequestBody(string key, string accessGuid, string databaseName, ArrayOfGuid itemIds) {
            this.key = key;
            this.accessGuid = accessGuid;
            this.databaseName = databaseName;
            this.itemIds = itemIds;
        }
    }
    
    [System.Diagnostics.DebuggerStepThroughAttribute()]
    [System.CodeDom.Compiler.GeneratedCodeAttribute("System.ServiceModel", "4.0.0.0")]
    [System.ComponentModel.EditorBrowsableAttribute(System.ComponentModel.EditorBrowsableState.Advanced)]
    [System.ServiceModel.MessageContractAttribute(IsWrapped=false)]
    public partial class GetItemCrcListResponse {
        
        [System.ServiceModel.MessageBodyMemberAttribute(Name="GetItemCrcListResponse", Namespace="http://melmeto.com/", Order=0)]
        public GetItemCrcListResponseBody Body;
        
        public GetItemCrcListResponse() {
        }
        
        public GetItemCrcListResponse(GetItemCrcListResponseBody Body) {
            this.Body = Body;
        }
    }
    
    [System.Diagnostics.DebuggerStepThroughAttribute()]
    [System.CodeDom.Compiler.GeneratedCodeAttribute("System.ServiceModel", "4.0.0.0")]
    [System.ComponentModel.EditorBrowsableAttribute(System.ComponentModel.EditorBrowsableState.Advanced)]
    [System.Runtime.Serialization.DataContractAttribute(Namespace="http://melmeto.com/")]
    public partial class GetItemCrcListResponseBody {
        
        [System.Runtime.Serialization.DataMemberAttribute(EmitDefaultValue=false, Order=0)]
        public ItemCrc[] GetItemCrcListResult;
        
        public GetItemCrcListResponseBody() {
        }
        
        public GetItemCrcListResponseBody(ItemCrc[] GetItemCrcListResult) {
            this.GetItemCrcListResult = GetItemCrcListResult;
        }
    }
    
    [System.Diagnostics.DebuggerStepThroughAttribute()]
    [System.CodeDom.Compiler.GeneratedCodeAttribute("System.ServiceModel", "4.0.0.0")]
    [System.ComponentModel.EditorBrowsableAttribute(System.ComponentModel.EditorBrowsableState.Advanced)]
    [System.ServiceModel.MessageContractAttribute(IsWrapped=false)]
    public partial class GetSerializationSettingRequest {
        
        [System.ServiceModel.MessageBodyMemberAttribute(Name="GetSerializationSetting", Namespace="http://melmeto.com/", Order=0)]
        public GetSerializationSettingRequestBody Body;
        
        public GetSerializationSettingRequest() {
        }
        
        public GetSerializationSettingRequest(GetSerializationSettingRequestBody Body) {
            this.Body = Body;
        }
    }
    
    [System.Diagnostics.DebuggerStepThroughAttribute()]
    [System.CodeDom.Compiler.GeneratedCodeAttribute("System.ServiceModel", "4.0.0.0")]
    [System.ComponentModel.EditorBrowsableAttribute(System.ComponentModel.EditorBrowsableState.Advanced)]
    [System.Runtime.Serialization.DataContractAttribute(Namespace="http://melmeto.com/")]
    public partial class GetSerializationSettingRequestBody {
        

        public GetSerializationSettingRequestBody() {
        }
    }
    
    [System.Diagnostics.DebuggerStepThroughAttribute()]
    [System.CodeDom.Compiler.GeneratedCodeAttribute("System.ServiceModel", "4.0.0.0")]
    [System.ComponentModel.EditorBrowsableAttribute(System.ComponentModel.EditorBrowsableState.Advanced)]
    [System.ServiceModel.MessageContractAttribute(IsWrapped=false)]
    public partial class GetSerializationSettingResponse {
        
        [System.ServiceModel.MessageBodyMemberAttribute(Name="GetSerializationSettingResponse", Namespace="http://melmeto.com/", Order=0)]
        public GetSerializationSettingResponseBody Body;
        
        public GetSerializationSettingResponse() {
        }
        
        public GetSerializationSettingResponse(GetSerializationSettingResponseBody Body) {
            this.Body = Body;
        }
    }
    
    [System.Diagnostics.DebuggerStepThroughAttribute()]
    [System.CodeDom.Compiler.GeneratedCodeAttribute("System.ServiceModel", "4.0.0.0")]
    [System.ComponentModel.EditorBrowsableAttribute(System.ComponentModel.EditorBrowsableState.Advanced)]
    [System.Runtime.Serialization.DataContractAttribute(Namespace="http://melmeto.com/")]
    public partial class GetSerializationSettingResponseBody {
        
        [System.Runtime.Serialization.DataMemberAttribute(EmitDefaultValue=false, Order=0)]
        public string GetSerializationSettingResult;
        
        public GetSerializationSettingResponseBody() {
        }
        
        public GetSerializationSettingResponseBody(string GetSerializationSettingResult) {
            this.GetSerializationSettingResult = GetSerializationSettingResult;
        }
    }
    
    [Serializable()]
    [CollectionDataContract(Name = "ArrayOfGuid", ItemName = "guid", Namespace = "http://melmeto.com/")]
    [GeneratedCode("System.Runtime.Serialization", "4.0.0.0")]
    public class ArrayOfGuid : System.Collections.Generic.List<System.Guid>
    {
    }

    [DebuggerStepThrough()]
    [GeneratedCode("System.Runtime.Serialization", "4.0.0.0")]
    [DataContract(Name = "ItemCrc", Namespace = "http://melmeto.com/")]
    [Serializable()]
    public class ItemCrc
    {
        [DataMember(IsRequired = true)]
        public Guid ItemId { get; set; }

        [DataMember(IsRequired = true, Order = 1)]
        public uint RevisionCrc { get; set; }
    }

    [DebuggerStepThrough()]
    [GeneratedCode("System.Runtime.Serialization", "4.0.0.0")]
    [DataContract(Name = "SitecoreFieldList", Namespace = "http://melmeto.com/")]
    [Serializable()]
    public class SitecoreFieldList
    {
        [DataMember(EmitDefaultValue = false)]
        public string SectionName { get; set; }

        [DataMember(EmitDefaultValue = false, Order = 1)]
        public FieldAndType[] FieldsInSection { get; set; }
    }

    [DebuggerStepThrough()]
    [GeneratedCode("System.Runtime.Serialization", "4.0.0.0")]
    [DataContract(Name = "FieldAndType", Namespace = "http://melmeto.com/")]
    [Serializable()]
    public class FieldAndType
    {
        [DataMember(EmitDefaultValue = false)]
        public string FieldName { get; set; }

        [DataMember(EmitDefaultValue = false, Order = 1)]
        public string TypeName { get; set; }
    }

    [DebuggerStepThrough()]
    [GeneratedCode("System.Runtime.Serialization", "4.0.0.0")]
    [DataContract(Name = "PackageInstallStatus", Namespace = "http://melmeto.com/")]
    [Serializable()]
    public class PackageInstallStatus
    {
        [DataMember(IsRequired = true)]
        public bool Complete { get; set; }

        [DataMember(EmitDefaultValue = false, Order = 1)]
        public string Status { get; set; }
    }

    [GeneratedCode("System.Runtime.Serialization", "4.0.0.0")]
    [DataContract(Name = "DeleteActions", Namespace = "http://melmeto.com/")]
    public enum DeleteActions
    {
        [EnumMember()]
        Delete = 0,

        [EnumMember()]
        SitecoreRecycle = 1,
    }

    [System.CodeDom.Compiler.GeneratedCodeAttribute("System.ServiceModel", "4.0.0.0")]
    public interface TdsServiceSoapChannel : TdsServiceSoap, System.ServiceModel.IClientChannel {
    }
}
