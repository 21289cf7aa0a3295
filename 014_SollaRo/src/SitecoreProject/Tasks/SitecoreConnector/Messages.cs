namespace SollaRo.SitecoreProject.Tasks.SitecoreConnector {
    
    
    [System.Diagnostics.DebuggerStepThroughAttribute()]
    [System.CodeDom.Compiler.GeneratedCodeAttribute("System.ServiceModel", "4.0.0.0")]
    [System.ComponentModel.EditorBrowsableAttribute(System.ComponentModel.EditorBrowsableState.Advanced)]
    [System.ServiceModel.MessageContractAttribute(IsWrapped=false)]
    public partial class DatabaseCheckRequest {
        
        [System.ServiceModel.MessageBodyMemberAttribute(Name="DatabaseCheck", Namespace="http://melmeto.com/", Order=0)]
        public SollaRo.SitecoreProject.Tasks.SitecoreConnector.DatabaseCheckRequestBody Body;
        
        public DatabaseCheckRequest() {
        }
        
        public DatabaseCheckRequest(SollaRo.SitecoreProject.Tasks.SitecoreConnector.DatabaseCheckRequestBody Body) {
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
        public SollaRo.SitecoreProject.Tasks.SitecoreConnector.DatabaseCheckResponseBody Body;
        
        public DatabaseCheckResponse() {
        }
        
        public DatabaseCheckResponse(SollaRo.SitecoreProject.Tasks.SitecoreConnector.DatabaseCheckResponseBody Body) {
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
        public SollaRo.SitecoreProject.Tasks.SitecoreConnector.GetItemRequestBody Body;
        
        public GetItemRequest() {
        }
        
        public GetItemRequest(SollaRo.SitecoreProject.Tasks.SitecoreConnector.GetItemRequestBody Body) {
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
        public SollaRo.SitecoreProject.Tasks.SitecoreConnector.GetItemResponseBody Body;
        
        public GetItemResponse() {
        }
        
        public GetItemResponse(SollaRo.SitecoreProject.Tasks.SitecoreConnector.GetItemResponseBody Body) {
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
        public SollaRo.SitecoreProject.Tasks.SitecoreConnector.GetItemPathRequestBody Body;
        
        public GetItemPathRequest() {
        }
        
        public GetItemPathRequest(SollaRo.SitecoreProject.Tasks.SitecoreConnector.GetItemPathRequestBody Body) {
            this.Body = Body;
        }
    }
    
    [System.Diagnostics.DebuggerStepThroughAttribute()]
    [System.CodeDom.Compiler.GeneratedCodeAttribute("System.ServiceModel", "4.0.0.0")]
    [System.ComponentModel.EditorBrowsableAttribute(System.ComponentModel.EditorBrowsableState.Advanced)]
    [System.Runtime.Serialization.DataContractAttribute(Namespace="http://melmeto.com/")]
    public partial class GetItemPathRequestBody {
        
        [System.Runtime.Serialization.DataMemberAttribute(EmitDefaultValue=false, Order=0)]
        public string sitecoreDatabase;
        
        [System.Runtime.Serialization.DataMemberAttribute(EmitDefaultValue=false, Order=1)]
        public string accessGuid;
        
        [System.Runtime.Serialization.DataMemberAttribute(Order=2)]
        public System.Guid itemId;
        
        public GetItemPathRequestBody() {
        }
        
        public GetItemPathRequestBody(string sitecoreDatabase, string accessGuid, System.Guid itemId) {
            this.sitecoreDatabase = sitecoreDatabase;
            this.accessGuid = accessGuid;
            this.itemId = itemId;
        }
    }
    
    [System.Diagnostics.DebuggerStepThroughAttribute()]
    [System.CodeDom.Compiler.GeneratedCodeAttribute("System.ServiceModel", "4.0.0.0")]
    [System.ComponentModel.EditorBrowsableAttribute(System.ComponentModel.EditorBrowsableState.Advanced)]
    [System.ServiceModel.MessageContractAttribute(IsWrapped=false)]
    public partial class GetItemPathResponse {
        
        [System.ServiceModel.MessageBodyMemberAttribute(Name="GetItemPathResponse", Namespace="http://melmeto.com/", Order=0)]
        public SollaRo.SitecoreProject.Tasks.SitecoreConnector.GetItemPathResponseBody Body;
        
        public GetItemPathResponse() {
        }
        
        public GetItemPathResponse(SollaRo.SitecoreProject.Tasks.SitecoreConnector.GetItemPathResponseBody Body) {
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
        public SollaRo.SitecoreProject.Tasks.SitecoreConnector.GetItemIconRequestBody Body;
        
        public GetItemIconRequest() {
        }
        
        public GetItemIconRequest(SollaRo.SitecoreProject.Tasks.SitecoreConnector.GetItemIconRequestBody Body) {
            this.Body = Body;
        }
    }
    
    [System.Diagnostics.DebuggerStepThroughAttribute()]
    [System.CodeDom.Compiler.GeneratedCodeAttribute("System.ServiceModel", "4.0.0.0")]
    [System.ComponentModel.EditorBrowsableAttribute(System.ComponentModel.EditorBrowsableState.Advanced)]
    [System.Runtime.Serialization.DataContractAttribute(Namespace="http://melmeto.com/")]
    public partial class GetItemIconRequestBody {
        
        [System.Runtime.Serialization.DataMemberAttribute(EmitDefaultValue=false, Order=0)]
        public string sitecoreDatabase;
        
        [System.Runtime.Serialization.DataMemberAttribute(EmitDefaultValue=false, Order=1)]
        public string accessGuid;
        
        [System.Runtime.Serialization.DataMemberAttribute(EmitDefaultValue=false, Order=2)]
        public string itemIdOrPath;
        
        public GetItemIconRequestBody() {
        }
        
        public GetItemIconRequestBody(string sitecoreDatabase, string accessGuid, string itemIdOrPath) {
            this.sitecoreDatabase = sitecoreDatabase;
            this.accessGuid = accessGuid;
            this.itemIdOrPath = itemIdOrPath;
        }
    }
    
    [System.Diagnostics.DebuggerStepThroughAttribute()]
    [System.CodeDom.Compiler.GeneratedCodeAttribute("System.ServiceModel", "4.0.0.0")]
    [System.ComponentModel.EditorBrowsableAttribute(System.ComponentModel.EditorBrowsableState.Advanced)]
    [System.ServiceModel.MessageContractAttribute(IsWrapped=false)]
    public partial class GetItemIconResponse {
        
        [System.ServiceModel.MessageBodyMemberAttribute(Name="GetItemIconResponse", Namespace="http://melmeto.com/", Order=0)]
        public SollaRo.SitecoreProject.Tasks.SitecoreConnector.GetItemIconResponseBody Body;
        
        public GetItemIconResponse() {
        }
        
        public GetItemIconResponse(SollaRo.SitecoreProject.Tasks.SitecoreConnector.GetItemIconResponseBody Body) {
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
        public SollaRo.SitecoreProject.Tasks.SitecoreConnector.GetChildrenRequestBody Body;
        
        public GetChildrenRequest() {
        }
        
        public GetChildrenRequest(SollaRo.SitecoreProject.Tasks.SitecoreConnector.GetChildrenRequestBody Body) {
            this.Body = Body;
        }
    }
    
    [System.Diagnostics.DebuggerStepThroughAttribute()]
    [System.CodeDom.Compiler.GeneratedCodeAttribute("System.ServiceModel", "4.0.0.0")]
    [System.ComponentModel.EditorBrowsableAttribute(System.ComponentModel.EditorBrowsableState.Advanced)]
    [System.Runtime.Serialization.DataContractAttribute(Namespace="http://melmeto.com/")]
    public partial class GetChildrenRequestBody {
        
        [System.Runtime.Serialization.DataMemberAttribute(EmitDefaultValue=false, Order=0)]
        public string sitecoreDatabase;
        
        [System.Runtime.Serialization.DataMemberAttribute(EmitDefaultValue=false, Order=1)]
        public string accessGuid;
        
        [System.Runtime.Serialization.DataMemberAttribute(EmitDefaultValue=false, Order=2)]
        public string itemIdOrPath;
        
        public GetChildrenRequestBody() {
        }
        
        public GetChildrenRequestBody(string sitecoreDatabase, string accessGuid, string itemIdOrPath) {
            this.sitecoreDatabase = sitecoreDatabase;
            this.accessGuid = accessGuid;
            this.itemIdOrPath = itemIdOrPath;
        }
    }
    
    [System.Diagnostics.DebuggerStepThroughAttribute()]
    [System.CodeDom.Compiler.GeneratedCodeAttribute("System.ServiceModel", "4.0.0.0")]
    [System.ComponentModel.EditorBrowsableAttribute(System.ComponentModel.EditorBrowsableState.Advanced)]
    [System.ServiceModel.MessageContractAttribute(IsWrapped=false)]
    public partial class GetChildrenResponse {
        
        [System.ServiceModel.MessageBodyMemberAttribute(Name="GetChildrenResponse", Namespace="http://melmeto.com/", Order=0)]
        public SollaRo.SitecoreProject.Tasks.SitecoreConnector.GetChildrenResponseBody Body;
        
        public GetChildrenResponse() {
        }
        
        public GetChildrenResponse(SollaRo.SitecoreProject.Tasks.SitecoreConnector.GetChildrenResponseBody Body) {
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
        public SollaRo.SitecoreProject.Tasks.SitecoreConnector.LoadItemRequestBody Body;
        
        public LoadItemRequest() {
        }
        
        public LoadItemRequest(SollaRo.SitecoreProject.Tasks.SitecoreConnector.LoadItemRequestBody Body) {
            this.Body = Body;
        }
    }
    
    [System.Diagnostics.DebuggerStepThroughAttribute()]
    [System.CodeDom.Compiler.GeneratedCodeAttribute("System.ServiceModel", "4.0.0.0")]
    [System.ComponentModel.EditorBrowsableAttribute(System.ComponentModel.EditorBrowsableState.Advanced)]
    [System.Runtime.Serialization.DataContractAttribute(Namespace="http://melmeto.com/")]
    public partial class LoadItemRequestBody {
        
        [System.Runtime.Serialization.DataMemberAttribute(EmitDefaultValue=false, Order=0)]
        public string key;
        
        [System.Runtime.Serialization.DataMemberAttribute(EmitDefaultValue=false, Order=1)]
        public string sitecoreDatabase;
        
        [System.Runtime.Serialization.DataMemberAttribute(EmitDefaultValue=false, Order=2)]
        public string accessGuid;
        
        [System.Runtime.Serialization.DataMemberAttribute(EmitDefaultValue=false, Order=3)]
        public string itemPath;
        
        [System.Runtime.Serialization.DataMemberAttribute(EmitDefaultValue=false, Order=4)]
        public byte[] definition;
        
        public LoadItemRequestBody() {
        }
        
        public LoadItemRequestBody(string key, string sitecoreDatabase, string accessGuid, string itemPath, byte[] definition) {
            this.key = key;
            this.sitecoreDatabase = sitecoreDatabase;
            this.accessGuid = accessGuid;
            this.itemPath = itemPath;
            this.definition = definition;
        }
    }
    
    [System.Diagnostics.DebuggerStepThroughAttribute()]
    [System.CodeDom.Compiler.GeneratedCodeAttribute("System.ServiceModel", "4.0.0.0")]
    [System.ComponentModel.EditorBrowsableAttribute(System.ComponentModel.EditorBrowsableState.Advanced)]
    [System.ServiceModel.MessageContractAttribute(IsWrapped=false)]
    public partial class LoadItemResponse {
        
        [System.ServiceModel.MessageBodyMemberAttribute(Name="LoadItemResponse", Namespace="http://melmeto.com/", Order=0)]
        public SollaRo.SitecoreProject.Tasks.SitecoreConnector.LoadItemResponseBody Body;
        
        public LoadItemResponse() {
        }
        
        public LoadItemResponse(SollaRo.SitecoreProject.Tasks.SitecoreConnector.LoadItemResponseBody Body) {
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
    public partial class LoadItemFieldRequest {
        
        [System.ServiceModel.MessageBodyMemberAttribute(Name="LoadItemField", Namespace="http://melmeto.com/", Order=0)]
        public SollaRo.SitecoreProject.Tasks.SitecoreConnector.LoadItemFieldRequestBody Body;
        
        public LoadItemFieldRequest() {
        }
        
        public LoadItemFieldRequest(SollaRo.SitecoreProject.Tasks.SitecoreConnector.LoadItemFieldRequestBody Body) {
            this.Body = Body;
        }
    }
    
    [System.Diagnostics.DebuggerStepThroughAttribute()]
    [System.CodeDom.Compiler.GeneratedCodeAttribute("System.ServiceModel", "4.0.0.0")]
    [System.ComponentModel.EditorBrowsableAttribute(System.ComponentModel.EditorBrowsableState.Advanced)]
    [System.Runtime.Serialization.DataContractAttribute(Namespace="http://melmeto.com/")]
    public partial class LoadItemFieldRequestBody {
        
        [System.Runtime.Serialization.DataMemberAttribute(EmitDefaultValue=false, Order=0)]
        public string key;
        
        [System.Runtime.Serialization.DataMemberAttribute(EmitDefaultValue=false, Order=1)]
        public string sitecoreDatabase;
        
        [System.Runtime.Serialization.DataMemberAttribute(EmitDefaultValue=false, Order=2)]
        public string accessGuid;
        
        [System.Runtime.Serialization.DataMemberAttribute(EmitDefaultValue=false, Order=3)]
        public string itemIdOrPath;
        
        [System.Runtime.Serialization.DataMemberAttribute(EmitDefaultValue=false, Order=4)]
        public string languageName;
        
        [System.Runtime.Serialization.DataMemberAttribute(EmitDefaultValue=false, Order=5)]
        public System.Nullable<int> version;
        
        [System.Runtime.Serialization.DataMemberAttribute(EmitDefaultValue=false, Order=6)]
        public string fieldIdOrName;
        
        [System.Runtime.Serialization.DataMemberAttribute(EmitDefaultValue=false, Order=7)]
        public string fieldValue;
        
        public LoadItemFieldRequestBody() {
        }
        
        public LoadItemFieldRequestBody(string key, string sitecoreDatabase, string accessGuid, string itemIdOrPath, string languageName, System.Nullable<int> version, string fieldIdOrName, string fieldValue) {
            this.key = key;
            this.sitecoreDatabase = sitecoreDatabase;
            this.accessGuid = accessGuid;
            this.itemIdOrPath = itemIdOrPath;
            this.languageName = languageName;
            this.version = version;
            this.fieldIdOrName = fieldIdOrName;
            this.fieldValue = fieldValue;
        }
    }
    
    [System.Diagnostics.DebuggerStepThroughAttribute()]
    [System.CodeDom.Compiler.GeneratedCodeAttribute("System.ServiceModel", "4.0.0.0")]
    [System.ComponentModel.EditorBrowsableAttribute(System.ComponentModel.EditorBrowsableState.Advanced)]
    [System.ServiceModel.MessageContractAttribute(IsWrapped=false)]
    public partial class LoadItemFieldResponse {
        
        [System.ServiceModel.MessageBodyMemberAttribute(Name="LoadItemFieldResponse", Namespace="http://melmeto.com/", Order=0)]
        public SollaRo.SitecoreProject.Tasks.SitecoreConnector.LoadItemFieldResponseBody Body;
        
        public LoadItemFieldResponse() {
        }
        
        public LoadItemFieldResponse(SollaRo.SitecoreProject.Tasks.SitecoreConnector.LoadItemFieldResponseBody Body) {
            this.Body = Body;
        }
    }
    
    [System.Diagnostics.DebuggerStepThroughAttribute()]
    [System.CodeDom.Compiler.GeneratedCodeAttribute("System.ServiceModel", "4.0.0.0")]
    [System.ComponentModel.EditorBrowsableAttribute(System.ComponentModel.EditorBrowsableState.Advanced)]
    [System.Runtime.Serialization.DataContractAttribute(Namespace="http://melmeto.com/")]
    public partial class LoadItemFieldResponseBody {
        
        [System.Runtime.Serialization.DataMemberAttribute(Order=0)]
        public bool LoadItemFieldResult;
        
        public LoadItemFieldResponseBody() {
        }
        
        public LoadItemFieldResponseBody(bool LoadItemFieldResult) {
            this.LoadItemFieldResult = LoadItemFieldResult;
        }
    }
    
    [System.Diagnostics.DebuggerStepThroughAttribute()]
    [System.CodeDom.Compiler.GeneratedCodeAttribute("System.ServiceModel", "4.0.0.0")]
    [System.ComponentModel.EditorBrowsableAttribute(System.ComponentModel.EditorBrowsableState.Advanced)]
    [System.ServiceModel.MessageContractAttribute(IsWrapped=false)]
    public partial class DeleteItemRequest {
        
        [System.ServiceModel.MessageBodyMemberAttribute(Name="DeleteItem", Namespace="http://melmeto.com/", Order=0)]
        public SollaRo.SitecoreProject.Tasks.SitecoreConnector.DeleteItemRequestBody Body;
        
        public DeleteItemRequest() {
        }
        
        public DeleteItemRequest(SollaRo.SitecoreProject.Tasks.SitecoreConnector.DeleteItemRequestBody Body) {
            this.Body = Body;
        }
    }
    
    [System.Diagnostics.DebuggerStepThroughAttribute()]
    [System.CodeDom.Compiler.GeneratedCodeAttribute("System.ServiceModel", "4.0.0.0")]
    [System.ComponentModel.EditorBrowsableAttribute(System.ComponentModel.EditorBrowsableState.Advanced)]
    [System.Runtime.Serialization.DataContractAttribute(Namespace="http://melmeto.com/")]
    public partial class DeleteItemRequestBody {
        
        [System.Runtime.Serialization.DataMemberAttribute(EmitDefaultValue=false, Order=0)]
        public string key;
        
        [System.Runtime.Serialization.DataMemberAttribute(EmitDefaultValue=false, Order=1)]
        public string sitecoreDatabase;
        
        [System.Runtime.Serialization.DataMemberAttribute(EmitDefaultValue=false, Order=2)]
        public string accessGuid;
        
        [System.Runtime.Serialization.DataMemberAttribute(EmitDefaultValue=false, Order=3)]
        public string itemPath;
        
        [System.Runtime.Serialization.DataMemberAttribute(Order=4)]
        public DeleteActions action;
        
        public DeleteItemRequestBody() {
        }
        
        public DeleteItemRequestBody(string key, string sitecoreDatabase, string accessGuid, string itemPath, DeleteActions action) {
            this.key = key;
            this.sitecoreDatabase = sitecoreDatabase;
            this.accessGuid = accessGuid;
            this.itemPath = itemPath;
            this.action = action;
        }
    }
    
    [System.Diagnostics.DebuggerStepThroughAttribute()]
    [System.CodeDom.Compiler.GeneratedCodeAttribute("System.ServiceModel", "4.0.0.0")]
    [System.ComponentModel.EditorBrowsableAttribute(System.ComponentModel.EditorBrowsableState.Advanced)]
    [System.ServiceModel.MessageContractAttribute(IsWrapped=false)]
    public partial class DeleteItemResponse {
        
        [System.ServiceModel.MessageBodyMemberAttribute(Name="DeleteItemResponse", Namespace="http://melmeto.com/", Order=0)]
        public SollaRo.SitecoreProject.Tasks.SitecoreConnector.DeleteItemResponseBody Body;
        
        public DeleteItemResponse() {
        }
        
        public DeleteItemResponse(SollaRo.SitecoreProject.Tasks.SitecoreConnector.DeleteItemResponseBody Body) {
            this.Body = Body;
        }
    }
    
    [System.Diagnostics.DebuggerStepThroughAttribute()]
    [System.CodeDom.Compiler.GeneratedCodeAttribute("System.ServiceModel", "4.0.0.0")]
    [System.ComponentModel.EditorBrowsableAttribute(System.ComponentModel.EditorBrowsableState.Advanced)]
    [System.Runtime.Serialization.DataContractAttribute(Namespace="http://melmeto.com/")]
    public partial class DeleteItemResponseBody {
        
        [System.Runtime.Serialization.DataMemberAttribute(Order=0)]
        public bool DeleteItemResult;
        
        public DeleteItemResponseBody() {
        }
        
        public DeleteItemResponseBody(bool DeleteItemResult) {
            this.DeleteItemResult = DeleteItemResult;
        }
    }
    
    [System.Diagnostics.DebuggerStepThroughAttribute()]
    [System.CodeDom.Compiler.GeneratedCodeAttribute("System.ServiceModel", "4.0.0.0")]
    [System.ComponentModel.EditorBrowsableAttribute(System.ComponentModel.EditorBrowsableState.Advanced)]
    [System.ServiceModel.MessageContractAttribute(IsWrapped=false)]
    public partial class HasChildrenRequest {
        
        [System.ServiceModel.MessageBodyMemberAttribute(Name="HasChildren", Namespace="http://melmeto.com/", Order=0)]
        public SollaRo.SitecoreProject.Tasks.SitecoreConnector.HasChildrenRequestBody Body;
        
        public HasChildrenRequest() {
        }
        
        public HasChildrenRequest(SollaRo.SitecoreProject.Tasks.SitecoreConnector.HasChildrenRequestBody Body) {
            this.Body = Body;
        }
    }
    
    [System.Diagnostics.DebuggerStepThroughAttribute()]
    [System.CodeDom.Compiler.GeneratedCodeAttribute("System.ServiceModel", "4.0.0.0")]
    [System.ComponentModel.EditorBrowsableAttribute(System.ComponentModel.EditorBrowsableState.Advanced)]
    [System.Runtime.Serialization.DataContractAttribute(Namespace="http://melmeto.com/")]
    public partial class HasChildrenRequestBody {
        
        [System.Runtime.Serialization.DataMemberAttribute(EmitDefaultValue=false, Order=0)]
        public string sitecoreDatabase;
        
        [System.Runtime.Serialization.DataMemberAttribute(EmitDefaultValue=false, Order=1)]
        public string accessGuid;
        
        [System.Runtime.Serialization.DataMemberAttribute(EmitDefaultValue=false, Order=2)]
        public string itemIdOrPath;
        
        public HasChildrenRequestBody() {
        }
        
        public HasChildrenRequestBody(string sitecoreDatabase, string accessGuid, string itemIdOrPath) {
            this.sitecoreDatabase = sitecoreDatabase;
            this.accessGuid = accessGuid;
            this.itemIdOrPath = itemIdOrPath;
        }
    }
    
    [System.Diagnostics.DebuggerStepThroughAttribute()]
    [System.CodeDom.Compiler.GeneratedCodeAttribute("System.ServiceModel", "4.0.0.0")]
    [System.ComponentModel.EditorBrowsableAttribute(System.ComponentModel.EditorBrowsableState.Advanced)]
    [System.ServiceModel.MessageContractAttribute(IsWrapped=false)]
    public partial class HasChildrenResponse {
        
        [System.ServiceModel.MessageBodyMemberAttribute(Name="HasChildrenResponse", Namespace="http://melmeto.com/", Order=0)]
        public SollaRo.SitecoreProject.Tasks.SitecoreConnector.HasChildrenResponseBody Body;
        
        public HasChildrenResponse() {
        }
        
        public HasChildrenResponse(SollaRo.SitecoreProject.Tasks.SitecoreConnector.HasChildrenResponseBody Body) {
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
        public SollaRo.SitecoreProject.Tasks.SitecoreConnector.ItemExistsRequestBody Body;
        
        public ItemExistsRequest() {
        }
        
        public ItemExistsRequest(SollaRo.SitecoreProject.Tasks.SitecoreConnector.ItemExistsRequestBody Body) {
            this.Body = Body;
        }
    }
    
    [System.Diagnostics.DebuggerStepThroughAttribute()]
    [System.CodeDom.Compiler.GeneratedCodeAttribute("System.ServiceModel", "4.0.0.0")]
    [System.ComponentModel.EditorBrowsableAttribute(System.ComponentModel.EditorBrowsableState.Advanced)]
    [System.Runtime.Serialization.DataContractAttribute(Namespace="http://melmeto.com/")]
    public partial class ItemExistsRequestBody {
        
        [System.Runtime.Serialization.DataMemberAttribute(EmitDefaultValue=false, Order=0)]
        public string sitecoreDatabase;
        
        [System.Runtime.Serialization.DataMemberAttribute(EmitDefaultValue=false, Order=1)]
        public string accessGuid;
        
        [System.Runtime.Serialization.DataMemberAttribute(EmitDefaultValue=false, Order=2)]
        public string itemIdOrPath;
        
        public ItemExistsRequestBody() {
        }
        
        public ItemExistsRequestBody(string sitecoreDatabase, string accessGuid, string itemIdOrPath) {
            this.sitecoreDatabase = sitecoreDatabase;
            this.accessGuid = accessGuid;
            this.itemIdOrPath = itemIdOrPath;
        }
    }
    
    [System.Diagnostics.DebuggerStepThroughAttribute()]
    [System.CodeDom.Compiler.GeneratedCodeAttribute("System.ServiceModel", "4.0.0.0")]
    [System.ComponentModel.EditorBrowsableAttribute(System.ComponentModel.EditorBrowsableState.Advanced)]
    [System.ServiceModel.MessageContractAttribute(IsWrapped=false)]
    public partial class ItemExistsResponse {
        
        [System.ServiceModel.MessageBodyMemberAttribute(Name="ItemExistsResponse", Namespace="http://melmeto.com/", Order=0)]
        public SollaRo.SitecoreProject.Tasks.SitecoreConnector.ItemExistsResponseBody Body;
        
        public ItemExistsResponse() {
        }
        
        public ItemExistsResponse(SollaRo.SitecoreProject.Tasks.SitecoreConnector.ItemExistsResponseBody Body) {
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
        public SollaRo.SitecoreProject.Tasks.SitecoreConnector.ClearCacheRequestBody Body;
        
        public ClearCacheRequest() {
        }
        
        public ClearCacheRequest(SollaRo.SitecoreProject.Tasks.SitecoreConnector.ClearCacheRequestBody Body) {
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
        public SollaRo.SitecoreProject.Tasks.SitecoreConnector.ClearCacheResponseBody Body;
        
        public ClearCacheResponse() {
        }
        
        public ClearCacheResponse(SollaRo.SitecoreProject.Tasks.SitecoreConnector.ClearCacheResponseBody Body) {
            this.Body = Body;
        }
    }
    
    [System.Diagnostics.DebuggerStepThroughAttribute()]
    [System.CodeDom.Compiler.GeneratedCodeAttribute("System.ServiceModel", "4.0.0.0")]
    [System.ComponentModel.EditorBrowsableAttribute(System.ComponentModel.EditorBrowsableState.Advanced)]
    [System.Runtime.Serialization.DataContractAttribute(Namespace="http://melmeto.com/")]
    public partial class ClearCacheResponseBody {
        
        public ClearCacheResponseBody() {
        }
            }
    
    [System.Diagnostics.DebuggerStepThroughAttribute()]
    [System.CodeDom.Compiler.GeneratedCodeAttribute("System.ServiceModel", "4.0.0.0")]
    [System.ComponentModel.EditorBrowsableAttribute(System.ComponentModel.EditorBrowsableState.Advanced)]
    [System.ServiceModel.MessageContractAttribute(IsWrapped=false)]
    public partial class CheckAccessGuidRequest {
        
        [System.ServiceModel.MessageBodyMemberAttribute(Name="CheckAccessGuid", Namespace="http://melmeto.com/", Order=0)]
        public SollaRo.SitecoreProject.Tasks.SitecoreConnector.CheckAccessGuidRequestBody Body;
        
        public CheckAccessGuidRequest() {
        }
        
        public CheckAccessGuidRequest(SollaRo.SitecoreProject.Tasks.SitecoreConnector.CheckAccessGuidRequestBody Body) {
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
        public SollaRo.SitecoreProject.Tasks.SitecoreConnector.CheckAccessGuidResponseBody Body;
        
        public CheckAccessGuidResponse() {
        }
        
        public CheckAccessGuidResponse(SollaRo.SitecoreProject.Tasks.SitecoreConnector.CheckAccessGuidResponseBody Body) {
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
    public partial class UnlockRequest {
        
        [System.ServiceModel.MessageBodyMemberAttribute(Name="Unlock", Namespace="http://melmeto.com/", Order=0)]
        public SollaRo.SitecoreProject.Tasks.SitecoreConnector.UnlockRequestBody Body;
        
        public UnlockRequest() {
        }
        
        public UnlockRequest(SollaRo.SitecoreProject.Tasks.SitecoreConnector.UnlockRequestBody Body) {
            this.Body = Body;
        }
    }
    
    [System.Diagnostics.DebuggerStepThroughAttribute()]
    [System.CodeDom.Compiler.GeneratedCodeAttribute("System.ServiceModel", "4.0.0.0")]
    [System.ComponentModel.EditorBrowsableAttribute(System.ComponentModel.EditorBrowsableState.Advanced)]
    [System.Runtime.Serialization.DataContractAttribute(Namespace="http://melmeto.com/")]
    public partial class UnlockRequestBody {
        
        [System.Runtime.Serialization.DataMemberAttribute(EmitDefaultValue=false, Order=0)]
        public string key;
        
        public UnlockRequestBody() {
        }
        
        public UnlockRequestBody(string key) {
            this.key = key;
        }
    }
    
    [System.Diagnostics.DebuggerStepThroughAttribute()]
    [System.CodeDom.Compiler.GeneratedCodeAttribute("System.ServiceModel", "4.0.0.0")]
    [System.ComponentModel.EditorBrowsableAttribute(System.ComponentModel.EditorBrowsableState.Advanced)]
    [System.ServiceModel.MessageContractAttribute(IsWrapped=false)]
    public partial class GetHistoryRequest {
        
        [System.ServiceModel.MessageBodyMemberAttribute(Name="GetHistory", Namespace="http://melmeto.com/", Order=0)]
        public SollaRo.SitecoreProject.Tasks.SitecoreConnector.GetHistoryRequestBody Body;
        
        public GetHistoryRequest() {
        }
        
        public GetHistoryRequest(SollaRo.SitecoreProject.Tasks.SitecoreConnector.GetHistoryRequestBody Body) {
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
        public SollaRo.SitecoreProject.Tasks.SitecoreConnector.GetHistoryResponseBody Body;
        
        public GetHistoryResponse() {
        }
        
        public GetHistoryResponse(SollaRo.SitecoreProject.Tasks.SitecoreConnector.GetHistoryResponseBody Body) {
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
        public SollaRo.SitecoreProject.Tasks.SitecoreConnector.GetLatestHistoryRequestBody Body;
        
        public GetLatestHistoryRequest() {
        }
        
        public GetLatestHistoryRequest(SollaRo.SitecoreProject.Tasks.SitecoreConnector.GetLatestHistoryRequestBody Body) {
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
        public SollaRo.SitecoreProject.Tasks.SitecoreConnector.GetLatestHistoryResponseBody Body;
        
        public GetLatestHistoryResponse() {
        }
        
        public GetLatestHistoryResponse(SollaRo.SitecoreProject.Tasks.SitecoreConnector.GetLatestHistoryResponseBody Body) {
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
        public SollaRo.SitecoreProject.Tasks.SitecoreConnector.CheckForMissingItemsRequestBody Body;
        
        public CheckForMissingItemsRequest() {
        }
        
        public CheckForMissingItemsRequest(SollaRo.SitecoreProject.Tasks.SitecoreConnector.CheckForMissingItemsRequestBody Body) {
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
        public SollaRo.SitecoreProject.Tasks.SitecoreConnector.CheckForMissingItemsResponseBody Body;
        
        public CheckForMissingItemsResponse() {
        }
        
        public CheckForMissingItemsResponse(SollaRo.SitecoreProject.Tasks.SitecoreConnector.CheckForMissingItemsResponseBody Body) {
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
        public SollaRo.SitecoreProject.Tasks.SitecoreConnector.SetItemTemplateRequestBody Body;
        
        public SetItemTemplateRequest() {
        }
        
        public SetItemTemplateRequest(SollaRo.SitecoreProject.Tasks.SitecoreConnector.SetItemTemplateRequestBody Body) {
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
        public SollaRo.SitecoreProject.Tasks.SitecoreConnector.SetItemTemplateResponseBody Body;
        
        public SetItemTemplateResponse() {
        }
        
        public SetItemTemplateResponse(SollaRo.SitecoreProject.Tasks.SitecoreConnector.SetItemTemplateResponseBody Body) {
            this.Body = Body;
        }
    }
    
    [System.Diagnostics.DebuggerStepThroughAttribute()]
    [System.CodeDom.Compiler.GeneratedCodeAttribute("System.ServiceModel", "4.0.0.0")]
    [System.ComponentModel.EditorBrowsableAttribute(System.ComponentModel.EditorBrowsableState.Advanced)]
    [System.Runtime.Serialization.DataContractAttribute(Namespace="http://melmeto.com/")]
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
        public SollaRo.SitecoreProject.Tasks.SitecoreConnector.GetKnownRolesRequestBody Body;
        
        public GetKnownRolesRequest() {
        }
        
        public GetKnownRolesRequest(SollaRo.SitecoreProject.Tasks.SitecoreConnector.GetKnownRolesRequestBody Body) {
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
        public SollaRo.SitecoreProject.Tasks.SitecoreConnector.GetKnownRolesResponseBody Body;
        
        public GetKnownRolesResponse() {
        }
        
        public GetKnownRolesResponse(SollaRo.SitecoreProject.Tasks.SitecoreConnector.GetKnownRolesResponseBody Body) {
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
        public SollaRo.SitecoreProject.Tasks.SitecoreConnector.GetRoleRequestBody Body;
        
        public GetRoleRequest() {
        }
        
        public GetRoleRequest(SollaRo.SitecoreProject.Tasks.SitecoreConnector.GetRoleRequestBody Body) {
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
        public SollaRo.SitecoreProject.Tasks.SitecoreConnector.GetRoleResponseBody Body;
        
        public GetRoleResponse() {
        }
        
        public GetRoleResponse(SollaRo.SitecoreProject.Tasks.SitecoreConnector.GetRoleResponseBody Body) {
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
        public SollaRo.SitecoreProject.Tasks.SitecoreConnector.LoadRoleRequestBody Body;
        
        public LoadRoleRequest() {
        }
        
        public LoadRoleRequest(SollaRo.SitecoreProject.Tasks.SitecoreConnector.LoadRoleRequestBody Body) {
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
        public SollaRo.SitecoreProject.Tasks.SitecoreConnector.LoadRoleResponseBody Body;
        
        public LoadRoleResponse() {
        }
        
        public LoadRoleResponse(SollaRo.SitecoreProject.Tasks.SitecoreConnector.LoadRoleResponseBody Body) {
            this.Body = Body;
        }
    }
    
    [System.Diagnostics.DebuggerStepThroughAttribute()]
    [System.CodeDom.Compiler.GeneratedCodeAttribute("System.ServiceModel", "4.0.0.0")]
    [System.ComponentModel.EditorBrowsableAttribute(System.ComponentModel.EditorBrowsableState.Advanced)]
    [System.Runtime.Serialization.DataContractAttribute(Namespace="http://melmeto.com/")]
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
        public SollaRo.SitecoreProject.Tasks.SitecoreConnector.DeleteRoleRequestBody Body;
        
        public DeleteRoleRequest() {
        }
        
        public DeleteRoleRequest(SollaRo.SitecoreProject.Tasks.SitecoreConnector.DeleteRoleRequestBody Body) {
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
        public SollaRo.SitecoreProject.Tasks.SitecoreConnector.DeleteRoleResponseBody Body;
        
        public DeleteRoleResponse() {
        }
        
        public DeleteRoleResponse(SollaRo.SitecoreProject.Tasks.SitecoreConnector.DeleteRoleResponseBody Body) {
            this.Body = Body;
        }
    }
    
    [System.Diagnostics.DebuggerStepThroughAttribute()]
    [System.CodeDom.Compiler.GeneratedCodeAttribute("System.ServiceModel", "4.0.0.0")]
    [System.ComponentModel.EditorBrowsableAttribute(System.ComponentModel.EditorBrowsableState.Advanced)]
    [System.Runtime.Serialization.DataContractAttribute(Namespace="http://melmeto.com/")]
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
        public SollaRo.SitecoreProject.Tasks.SitecoreConnector.ExecutePostDeployActionsRequestBody Body;
        
        public ExecutePostDeployActionsRequest() {
        }
        
        public ExecutePostDeployActionsRequest(SollaRo.SitecoreProject.Tasks.SitecoreConnector.ExecutePostDeployActionsRequestBody Body) {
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
        public SollaRo.SitecoreProject.Tasks.SitecoreConnector.ExecutePostDeployActionsResponseBody Body;
        
        public ExecutePostDeployActionsResponse() {
        }
        
        public ExecutePostDeployActionsResponse(SollaRo.SitecoreProject.Tasks.SitecoreConnector.ExecutePostDeployActionsResponseBody Body) {
            this.Body = Body;
        }
    }
    
    [System.Diagnostics.DebuggerStepThroughAttribute()]
    [System.CodeDom.Compiler.GeneratedCodeAttribute("System.ServiceModel", "4.0.0.0")]
    [System.ComponentModel.EditorBrowsableAttribute(System.ComponentModel.EditorBrowsableState.Advanced)]
    [System.Runtime.Serialization.DataContractAttribute(Namespace="http://melmeto.com/")]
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
        public SollaRo.SitecoreProject.Tasks.SitecoreConnector.CheckIfInstalledRequestBody Body;
        
        public CheckIfInstalledRequest() {
        }
        
        public CheckIfInstalledRequest(SollaRo.SitecoreProject.Tasks.SitecoreConnector.CheckIfInstalledRequestBody Body) {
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
        public SollaRo.SitecoreProject.Tasks.SitecoreConnector.CheckIfInstalledResponseBody Body;
        
        public CheckIfInstalledResponse() {
        }
        
        public CheckIfInstalledResponse(SollaRo.SitecoreProject.Tasks.SitecoreConnector.CheckIfInstalledResponseBody Body) {
            this.Body = Body;
        }
    }
    
    [System.Diagnostics.DebuggerStepThroughAttribute()]
    [System.CodeDom.Compiler.GeneratedCodeAttribute("System.ServiceModel", "4.0.0.0")]
    [System.ComponentModel.EditorBrowsableAttribute(System.ComponentModel.EditorBrowsableState.Advanced)]
    [System.ServiceModel.MessageContractAttribute(IsWrapped=false)]
    public partial class StartPackageInstallRequest {
        
        [System.ServiceModel.MessageBodyMemberAttribute(Name="StartPackageInstall", Namespace="http://melmeto.com/", Order=0)]
        public SollaRo.SitecoreProject.Tasks.SitecoreConnector.StartPackageInstallRequestBody Body;
        
        public StartPackageInstallRequest() {
        }
        
        public StartPackageInstallRequest(SollaRo.SitecoreProject.Tasks.SitecoreConnector.StartPackageInstallRequestBody Body) {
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
        public SollaRo.SitecoreProject.Tasks.SitecoreConnector.StartPackageInstallResponseBody Body;
        
        public StartPackageInstallResponse() {
        }
        
        public StartPackageInstallResponse(SollaRo.SitecoreProject.Tasks.SitecoreConnector.StartPackageInstallResponseBody Body) {
            this.Body = Body;
        }
    }
    
    [System.Diagnostics.DebuggerStepThroughAttribute()]
    [System.CodeDom.Compiler.GeneratedCodeAttribute("System.ServiceModel", "4.0.0.0")]
    [System.ComponentModel.EditorBrowsableAttribute(System.ComponentModel.EditorBrowsableState.Advanced)]
    [System.Runtime.Serialization.DataContractAttribute(Namespace="http://melmeto.com/")]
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
        public SollaRo.SitecoreProject.Tasks.SitecoreConnector.GetPackageInstallStatusRequestBody Body;
        
        public GetPackageInstallStatusRequest() {
        }
        
        public GetPackageInstallStatusRequest(SollaRo.SitecoreProject.Tasks.SitecoreConnector.GetPackageInstallStatusRequestBody Body) {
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
        public SollaRo.SitecoreProject.Tasks.SitecoreConnector.GetPackageInstallStatusResponseBody Body;
        
        public GetPackageInstallStatusResponse() {
        }
        
        public GetPackageInstallStatusResponse(SollaRo.SitecoreProject.Tasks.SitecoreConnector.GetPackageInstallStatusResponseBody Body) {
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
        public SollaRo.SitecoreProject.Tasks.SitecoreConnector.GetFieldListRequestBody Body;
        
        public GetFieldListRequest() {
        }
        
        public GetFieldListRequest(SollaRo.SitecoreProject.Tasks.SitecoreConnector.GetFieldListRequestBody Body) {
            this.Body = Body;
        }
    }
    
    [System.Diagnostics.DebuggerStepThroughAttribute()]
    [System.CodeDom.Compiler.GeneratedCodeAttribute("System.ServiceModel", "4.0.0.0")]
    [System.ComponentModel.EditorBrowsableAttribute(System.ComponentModel.EditorBrowsableState.Advanced)]
    [System.ServiceModel.MessageContractAttribute(IsWrapped=false)]
    public partial class GetFieldListResponse {
        
        [System.ServiceModel.MessageBodyMemberAttribute(Name="GetFieldListResponse", Namespace="http://melmeto.com/", Order=0)]
        public SollaRo.SitecoreProject.Tasks.SitecoreConnector.GetFieldListResponseBody Body;
        
        public GetFieldListResponse() {
        }
        
        public GetFieldListResponse(SollaRo.SitecoreProject.Tasks.SitecoreConnector.GetFieldListResponseBody Body) {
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
        public SollaRo.SitecoreProject.Tasks.SitecoreConnector.GetItemCrcListRequestBody Body;
        
        public GetItemCrcListRequest() {
        }
        
        public GetItemCrcListRequest(SollaRo.SitecoreProject.Tasks.SitecoreConnector.GetItemCrcListRequestBody Body) {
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
        public SollaRo.SitecoreProject.Tasks.SitecoreConnector.GetItemCrcListResponseBody Body;
        
        public GetItemCrcListResponse() {
        }
        
        public GetItemCrcListResponse(SollaRo.SitecoreProject.Tasks.SitecoreConnector.GetItemCrcListResponseBody Body) {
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
        public SollaRo.SitecoreProject.Tasks.SitecoreConnector.GetSerializationSettingRequestBody Body;
        
        public GetSerializationSettingRequest() {
        }
        
        public GetSerializationSettingRequest(SollaRo.SitecoreProject.Tasks.SitecoreConnector.GetSerializationSettingRequestBody Body) {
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
        public SollaRo.SitecoreProject.Tasks.SitecoreConnector.GetSerializationSettingResponseBody Body;
        
        public GetSerializationSettingResponse() {
        }
        
        public GetSerializationSettingResponse(SollaRo.SitecoreProject.Tasks.SitecoreConnector.GetSerializationSettingResponseBody Body) {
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
    
}
