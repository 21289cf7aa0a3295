using SollaRo.SitecoreProject.VSIP.SitecoreConnector;
namespace SollaRo.SitecoreProject.VSIP.SitecoreConnector {
    using System.Runtime.Serialization;
    using System;
    
    
    [System.Diagnostics.DebuggerStepThroughAttribute()]
    [System.CodeDom.Compiler.GeneratedCodeAttribute("System.ServiceModel", "4.0.0.0")]
    [System.Runtime.Serialization.DataContractAttribute(Namespace="http://melmeto.com/")]
    [System.ComponentModel.EditorBrowsableAttribute(System.ComponentModel.EditorBrowsableState.Advanced)]
    public class DeleteItemResponseBody {
        
        [System.Runtime.Serialization.DataMemberAttribute(Order=0)]
        public bool DeleteItemResult;
        
        public DeleteItemResponseBody() {
        }
        
        public DeleteItemResponseBody(bool DeleteItemResult) {
            this.DeleteItemResult = DeleteItemResult;
        }
    }
}

#if !VSIP2019
namespace SollaRo.SitecoreProject.VSIP.SitecoreConnector {
    using System.Runtime.Serialization;
    using System;
    
    
    [System.Diagnostics.DebuggerStepThroughAttribute()]
    [System.CodeDom.Compiler.GeneratedCodeAttribute("System.ServiceModel", "4.0.0.0")]
    [System.Runtime.Serialization.DataContractAttribute(Namespace="http://melmeto.com/")]
    [System.ComponentModel.EditorBrowsableAttribute(System.ComponentModel.EditorBrowsableState.Advanced)]
    public class ItemExistsRequestBody {
        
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
}
#endif

namespace SollaRo.SitecoreProject.VSIP.SitecoreConnector {
    [System.CodeDom.Compiler.GeneratedCodeAttribute("System.ServiceModel", "4.0.0.0")]
    [System.Diagnostics.DebuggerStepThroughAttribute()]
    [System.ComponentModel.EditorBrowsableAttribute(System.ComponentModel.EditorBrowsableState.Advanced)]
    [System.ServiceModel.MessageContractAttribute(IsWrapped=false)]
    public class ItemExistsResponse {
        
        [System.ServiceModel.MessageBodyMemberAttribute(Name="ItemExistsResponse", Namespace="http://melmeto.com/", Order=0)]
        public SollaRo.SitecoreProject.VSIP.SitecoreConnector.ItemExistsResponseBody Body;
        
        public ItemExistsResponse() {
        }
        
        public ItemExistsResponse(SollaRo.SitecoreProject.VSIP.SitecoreConnector.ItemExistsResponseBody Body) {
            this.Body = Body;
        }
    }
}

namespace SollaRo.SitecoreProject.VSIP.SitecoreConnector {
    using System.Runtime.Serialization;
    using System;
    
    
    [System.Diagnostics.DebuggerStepThroughAttribute()]
    [System.CodeDom.Compiler.GeneratedCodeAttribute("System.ServiceModel", "4.0.0.0")]
    [System.Runtime.Serialization.DataContractAttribute()]
    [System.ComponentModel.EditorBrowsableAttribute(System.ComponentModel.EditorBrowsableState.Advanced)]
    public class ClearCacheResponseBody {
        
        public ClearCacheResponseBody() {
        }
    }
}

namespace SollaRo.SitecoreProject.VSIP.SitecoreConnector {
    using System.Runtime.Serialization;
    using System;
    
    
    [System.Diagnostics.DebuggerStepThroughAttribute()]
    [System.CodeDom.Compiler.GeneratedCodeAttribute("System.ServiceModel", "4.0.0.0")]
    [System.Runtime.Serialization.DataContractAttribute(Namespace="http://melmeto.com/")]
    [System.ComponentModel.EditorBrowsableAttribute(System.ComponentModel.EditorBrowsableState.Advanced)]
    public class VersionResponseBody {
        
        [System.Runtime.Serialization.DataMemberAttribute(EmitDefaultValue=false, Order=0)]
        public SollaRo.SitecoreProject.VSIP.SitecoreConnector.VersionInfo VersionResult;
        
        public VersionResponseBody() {
        }
        
        public VersionResponseBody(SollaRo.SitecoreProject.VSIP.SitecoreConnector.VersionInfo VersionResult) {
            this.VersionResult = VersionResult;
        }
    }
}

namespace SollaRo.SitecoreProject.VSIP.SitecoreConnector {
    [System.CodeDom.Compiler.GeneratedCodeAttribute("System.ServiceModel", "3.0.0.0")]
    [System.Diagnostics.DebuggerStepThroughAttribute()]
    [System.ServiceModel.MessageContractAttribute(IsWrapped=false)]
    public class UnlockRequest {
        
        [System.ServiceModel.MessageBodyMemberAttribute(Name="Unlock", Namespace="http://melmeto.com/", Order=0)]
        public SollaRo.SitecoreProject.VSIP.SitecoreConnector.UnlockRequestBody Body;
        
        public UnlockRequest() {
        }
        
        public UnlockRequest(SollaRo.SitecoreProject.VSIP.SitecoreConnector.UnlockRequestBody Body) {
            this.Body = Body;
        }
    }
}

namespace SollaRo.SitecoreProject.VSIP.SitecoreConnector {
    using System.Runtime.Serialization;
    using System;
    
    
    [System.Diagnostics.DebuggerStepThroughAttribute()]
    [System.CodeDom.Compiler.GeneratedCodeAttribute("System.ServiceModel", "3.0.0.0")]
    [System.Runtime.Serialization.DataContractAttribute(Namespace="http://melmeto.com/")]
    public class UnlockRequestBody {
        
        [System.Runtime.Serialization.DataMemberAttribute(EmitDefaultValue=false, Order=0)]
        public string key;
        
        public UnlockRequestBody() {
        }
        
        public UnlockRequestBody(string key) {
            this.key = key;
        }
    }
}

namespace SollaRo.SitecoreProject.VSIP.SitecoreConnector {
    using System.Runtime.Serialization;
    using System;
    
    
    [System.Diagnostics.DebuggerStepThroughAttribute()]
    [System.CodeDom.Compiler.GeneratedCodeAttribute("System.ServiceModel", "3.0.0.0")]
    [System.Runtime.Serialization.DataContractAttribute()]
    public class UnlockResponseBody {
        
        public UnlockResponseBody() {
        }
    }
}

#if !VSIP2019
namespace SollaRo.SitecoreProject.VSIP.SitecoreConnector {
    [System.Diagnostics.DebuggerStepThroughAttribute()]
    [System.CodeDom.Compiler.GeneratedCodeAttribute("System.ServiceModel", "4.0.0.0")]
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
        
        [System.ComponentModel.EditorBrowsableAttribute(System.ComponentModel.EditorBrowsableState.Advanced)]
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
        
        [System.ComponentModel.EditorBrowsableAttribute(System.ComponentModel.EditorBrowsableState.Advanced)]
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
        
        [System.ComponentModel.EditorBrowsableAttribute(System.ComponentModel.EditorBrowsableState.Advanced)]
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
        
        [System.ComponentModel.EditorBrowsableAttribute(System.ComponentModel.EditorBrowsableState.Advanced)]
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
        
        [System.ComponentModel.EditorBrowsableAttribute(System.ComponentModel.EditorBrowsableState.Advanced)]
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
        
        [System.ComponentModel.EditorBrowsableAttribute(System.ComponentModel.EditorBrowsableState.Advanced)]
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
        
        [System.ComponentModel.EditorBrowsableAttribute(System.ComponentModel.EditorBrowsableState.Advanced)]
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
        
        [System.ComponentModel.EditorBrowsableAttribute(System.ComponentModel.EditorBrowsableState.Advanced)]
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
        
        [System.ComponentModel.EditorBrowsableAttribute(System.ComponentModel.EditorBrowsableState.Advanced)]
        SollaRo.SitecoreProject.VSIP.SitecoreConnector.ClearCacheResponse SollaRo.SitecoreProject.VSIP.SitecoreConnector.TdsServiceSoap.ClearCache(SollaRo.SitecoreProject.VSIP.SitecoreConnector.ClearCacheRequest request) {
            return base.Channel.ClearCache(request);
        }
        
        public void ClearCache(string accessGuid) {
            SollaRo.SitecoreProject.VSIP.SitecoreConnector.ClearCacheRequest inValue = new SollaRo.SitecoreProject.VSIP.SitecoreConnector.ClearCacheRequest();
            inValue.Body = new SollaRo.SitecoreProject.VSIP.SitecoreConnector.ClearCacheRequestBody();
            inValue.Body.accessGuid = accessGuid;
            SollaRo.SitecoreProject.VSIP.SitecoreConnector.ClearCacheResponse retVal = ((SollaRo.SitecoreProject.VSIP.SitecoreConnector.TdsServiceSoap)(this)).ClearCache(inValue);
        }
        
        [System.ComponentModel.EditorBrowsableAttribute(System.ComponentModel.EditorBrowsableState.Advanced)]
        SollaRo.SitecoreProject.VSIP.SitecoreConnector.VersionResponse SollaRo.SitecoreProject.VSIP.SitecoreConnector.TdsServiceSoap.Version(SollaRo.SitecoreProject.VSIP.SitecoreConnector.VersionRequest request) {
            return base.Channel.Version(request);
        }
        
        public SollaRo.SitecoreProject.VSIP.SitecoreConnector.VersionInfo Version() {
            SollaRo.SitecoreProject.VSIP.SitecoreConnector.VersionRequest inValue = new SollaRo.SitecoreProject.VSIP.SitecoreConnector.VersionRequest();
            inValue.Body = new SollaRo.SitecoreProject.VSIP.SitecoreConnector.VersionRequestBody();
            SollaRo.SitecoreProject.VSIP.SitecoreConnector.VersionResponse retVal = ((SollaRo.SitecoreProject.VSIP.SitecoreConnector.TdsServiceSoap)(this)).Version(inValue);
            return retVal.Body.VersionResult;
        }
        
        [System.ComponentModel.EditorBrowsableAttribute(System.ComponentModel.EditorBrowsableState.Advanced)]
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
        
        [System.ComponentModel.EditorBrowsableAttribute(System.ComponentModel.EditorBrowsableState.Advanced)]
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
    }
}
#endif
