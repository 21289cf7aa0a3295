namespace SollaRo.SitecoreProject.VSIP.SitecoreConnector
{
    using System.CodeDom.Compiler;
    using System.ComponentModel;
    using System.Diagnostics;
    using System.Runtime.Serialization;
    using System.ServiceModel;
    
    
    [DebuggerStepThroughAttribute()]
    [GeneratedCodeAttribute("System.ServiceModel", "4.0.0.0")]
    [EditorBrowsableAttribute(EditorBrowsableState.Advanced)]
    [DataContractAttribute(Namespace="http://melmeto.com/")]
    public class HasChildrenRequestBody : object {
        [DataMemberAttribute(EmitDefaultValue=false, Order=0)]
        public string sitecoreDatabase;

        [DataMemberAttribute(EmitDefaultValue=false, Order=1)]
        public string accessGuid;

        [DataMemberAttribute(EmitDefaultValue=false, Order=2)]
        public string itemIdOrPath;

        public HasChildrenRequestBody() {
        }

        public HasChildrenRequestBody(string sitecoreDatabase, string accessGuid, string itemIdOrPath) {
            this.sitecoreDatabase = sitecoreDatabase;
            this.accessGuid = accessGuid;
            this.itemIdOrPath = itemIdOrPath;
        }
    }
    
    [DebuggerStepThroughAttribute()]
    [GeneratedCodeAttribute("System.ServiceModel", "4.0.0.0")]
    [EditorBrowsableAttribute(EditorBrowsableState.Advanced)]
    [DataContractAttribute(Namespace="http://melmeto.com/")]
    public class ItemExistsRequestBody : object {
        [DataMemberAttribute(EmitDefaultValue=false, Order=0)]
        public string sitecoreDatabase;

        [DataMemberAttribute(EmitDefaultValue=false, Order=1)]
        public string accessGuid;

        [DataMemberAttribute(EmitDefaultValue=false, Order=2)]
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
