namespace SollaRo.SitecoreProject.VSIP.SitecoreConnector
{
    using System;
    using System.Xml.Serialization;
using System.CodeDom.Compiler;
using System.Diagnostics;
using System.ServiceModel;
using System.Runtime.Serialization;
    using System.ComponentModel;

    [GeneratedCode("System.ServiceModel", "4.0.0.0")]
    [DebuggerStepThrough()]
    [EditorBrowsableAttribute(EditorBrowsableState.Advanced)]
    [MessageContractAttribute(IsWrapped=false)]
    public class GetItemIconResponse {
        
        [MessageBodyMemberAttribute(Name="GetItemIconResponse", Namespace="http://melmeto.com/", Order=0)]
        public GetItemIconResponseBody Body;
        
        public GetItemIconResponse() {
        }
        
        public GetItemIconResponse(GetItemIconResponseBody Body) {
            this.Body = Body;
        }
    }
    
    [GeneratedCode("System.ServiceModel", "4.0.0.0")]
    [DebuggerStepThrough()]
    [EditorBrowsableAttribute(EditorBrowsableState.Advanced)]
    [MessageContractAttribute(IsWrapped=false)]
    public class LoadItemResponse {
        
        [MessageBodyMemberAttribute(Name="LoadItemResponse", Namespace="http://melmeto.com/", Order=0)]
        public LoadItemResponseBody Body;
        
        public LoadItemResponse() {
        }
        
        public LoadItemResponse(LoadItemResponseBody Body) {
            this.Body = Body;
        }
    }
    
    [GeneratedCode("System.ServiceModel", "4.0.0.0")]
    [DebuggerStepThrough()]
    [EditorBrowsableAttribute(EditorBrowsableState.Advanced)]
    [MessageContractAttribute(IsWrapped=false)]
    public class LoadItemFieldRequest {
        
        [MessageBodyMemberAttribute(Name="LoadItemField", Namespace="http://melmeto.com/", Order=0)]
        public LoadItemFieldRequestBody Body;
        
        public LoadItemFieldRequest() {
        }
        
        public LoadItemFieldRequest(LoadItemFieldRequestBody Body) {
            this.Body = Body;
        }
    }
    
    [GeneratedCode("System.ServiceModel", "4.0.0.0")]
    [DebuggerStepThrough()]
    [EditorBrowsableAttribute(EditorBrowsableState.Advanced)]
    [MessageContractAttribute(IsWrapped=false)]
    public class LoadItemFieldResponse {
        
        [MessageBodyMemberAttribute(Name="LoadItemFieldResponse", Namespace="http://melmeto.com/", Order=0)]
        public LoadItemFieldResponseBody Body;
        
        public LoadItemFieldResponse() {
        }
        
        public LoadItemFieldResponse(LoadItemFieldResponseBody Body) {
            this.Body = Body;
        }
    }
    
    [GeneratedCode("System.ServiceModel", "4.0.0.0")]
    [DebuggerStepThrough()]
    [EditorBrowsableAttribute(EditorBrowsableState.Advanced)]
    [MessageContractAttribute(IsWrapped=false)]
    public class DeleteItemResponse {
        
        [MessageBodyMemberAttribute(Name="DeleteItemResponse", Namespace="http://melmeto.com/", Order=0)]
        public DeleteItemResponseBody Body;
        
        public DeleteItemResponse() {
        }
        
        public DeleteItemResponse(DeleteItemResponseBody Body) {
            this.Body = Body;
        }
    }
    
    [GeneratedCode("System.ServiceModel", "4.0.0.0")]
    [DebuggerStepThrough()]
    [EditorBrowsableAttribute(EditorBrowsableState.Advanced)]
    [DataContract(Namespace="http://melmeto.com/")]
    public class GetItemPathRequestBody {
        
        [DataMember(EmitDefaultValue=false, Order=0)]
        public string sitecoreDatabase;
        
        [DataMember(EmitDefaultValue=false, Order=1)]
        public string accessGuid;
        
        [DataMember(Order=2)]
        public System.Guid itemId;
        
        public GetItemPathRequestBody() {
        }
        
        public GetItemPathRequestBody(string sitecoreDatabase, string accessGuid, System.Guid itemId) {
            this.sitecoreDatabase = sitecoreDatabase;
            this.accessGuid = accessGuid;
            this.itemId = itemId;
        }
    }
    
    [GeneratedCode("System.ServiceModel", "4.0.0.0")]
    [DebuggerStepThrough()]
    [EditorBrowsableAttribute(EditorBrowsableState.Advanced)]
    [DataContract(Namespace="http://melmeto.com/")]
    public class GetItemIconRequestBody {
        
        [DataMember(EmitDefaultValue=false, Order=0)]
        public string sitecoreDatabase;
        
        [DataMember(EmitDefaultValue=false, Order=1)]
        public string accessGuid;
        
        [DataMember(EmitDefaultValue=false, Order=2)]
        public string itemIdOrPath;
        
        public GetItemIconRequestBody() {
        }
        
        public GetItemIconRequestBody(string sitecoreDatabase, string accessGuid, string itemIdOrPath) {
            this.sitecoreDatabase = sitecoreDatabase;
            this.accessGuid = accessGuid;
            this.itemIdOrPath = itemIdOrPath;
        }
    }
    
    [GeneratedCode("System.ServiceModel", "4.0.0.0")]
    [DebuggerStepThrough()]
    [EditorBrowsableAttribute(EditorBrowsableState.Advanced)]
    [DataContract(Namespace="http://melmeto.com/")]
    public class GetChildrenRequestBody {
        
        [DataMember(EmitDefaultValue=false, Order=0)]
        public string sitecoreDatabase;
        
        [DataMember(EmitDefaultValue=false, Order=1)]
        public string accessGuid;
        
        [DataMember(EmitDefaultValue=false, Order=2)]
        public string itemIdOrPath;
        
        public GetChildrenRequestBody() {
        }
        
        public GetChildrenRequestBody(string sitecoreDatabase, string accessGuid, string itemIdOrPath) {
            this.sitecoreDatabase = sitecoreDatabase;
            this.accessGuid = accessGuid;
            this.itemIdOrPath = itemIdOrPath;
        }
    }
    
    [GeneratedCode("System.ServiceModel", "4.0.0.0")]
    [DebuggerStepThrough()]
    [EditorBrowsableAttribute(EditorBrowsableState.Advanced)]
    [DataContract(Namespace="http://melmeto.com/")]
    public class LoadItemRequestBody {
        
        [DataMember(EmitDefaultValue=false, Order=0)]
        public string key;
        
        [DataMember(EmitDefaultValue=false, Order=1)]
        public string sitecoreDatabase;
        
        [DataMember(EmitDefaultValue=false, Order=2)]
        public string accessGuid;
        
        [DataMember(EmitDefaultValue=false, Order=3)]
        public string itemPath;
        
        [DataMember(EmitDefaultValue=false, Order=4)]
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
    
    [GeneratedCode("System.ServiceModel", "4.0.0.0")]
    [DebuggerStepThrough()]
    [EditorBrowsableAttribute(EditorBrowsableState.Advanced)]
    [DataContract(Namespace="http://melmeto.com/")]
    public class LoadItemFieldRequestBody {
        
        [DataMember(EmitDefaultValue=false, Order=0)]
        public string key;
        
        [DataMember(EmitDefaultValue=false, Order=1)]
        public string sitecoreDatabase;
        
        [DataMember(EmitDefaultValue=false, Order=2)]
        public string accessGuid;
        
        [DataMember(EmitDefaultValue=false, Order=3)]
        public string itemIdOrPath;
        
        [DataMember(EmitDefaultValue=false, Order=4)]
        public string languageName;
        
        [DataMember(Order=5)]
        public System.Nullable<int> version;
        
        [DataMember(EmitDefaultValue=false, Order=6)]
        public string fieldIdOrName;
        
        [DataMember(EmitDefaultValue=false, Order=7)]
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
    
    [GeneratedCode("System.ServiceModel", "4.0.0.0")]
    [DebuggerStepThrough()]
    [EditorBrowsableAttribute(EditorBrowsableState.Advanced)]
    [DataContract(Namespace="http://melmeto.com/")]
    public class LoadItemFieldResponseBody {
        
        [DataMember(Order=0)]
        public bool LoadItemFieldResult;
        
        public LoadItemFieldResponseBody() {
        }
        
        public LoadItemFieldResponseBody(bool LoadItemFieldResult) {
            this.LoadItemFieldResult = LoadItemFieldResult;
        }
    }
    
    [GeneratedCode("System.ServiceModel", "4.0.0.0")]
    [DebuggerStepThrough()]
    [EditorBrowsableAttribute(EditorBrowsableState.Advanced)]
    [DataContract(Namespace="http://melmeto.com/")]
    public class DeleteItemRequestBody {
        
        [DataMember(EmitDefaultValue=false, Order=0)]
        public string key;
        
        [DataMember(EmitDefaultValue=false, Order=1)]
        public string sitecoreDatabase;
        
        [DataMember(EmitDefaultValue=false, Order=2)]
        public string accessGuid;
        
        [DataMember(EmitDefaultValue=false, Order=3)]
        public string itemPath;
        
        [DataMember(Order=4)]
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
}
