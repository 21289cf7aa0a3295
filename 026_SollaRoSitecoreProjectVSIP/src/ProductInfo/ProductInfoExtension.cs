namespace SollaRo.SitecoreProject.VSIP.ProductInfo
{
    using System.Runtime.Serialization;

    [System.Diagnostics.DebuggerStepThroughAttribute()]
    [System.CodeDom.Compiler.GeneratedCodeAttribute("System.ServiceModel", "4.0.0.0")]
    [System.ComponentModel.EditorBrowsableAttribute(System.ComponentModel.EditorBrowsableState.Advanced)]
    [System.Runtime.Serialization.DataContractAttribute(Namespace="http://www.vendor.example/Services")]
    public partial class LogMessagesRequestBody {
        
        [System.Runtime.Serialization.DataMemberAttribute(EmitDefaultValue=false, Order=0)]
        public string licenseKey;
        
        [System.Runtime.Serialization.DataMemberAttribute(EmitDefaultValue=false, Order=1)]
        public ArrayOfString messages;
        
        public LogMessagesRequestBody() {
        }
        
        public LogMessagesRequestBody(string licenseKey, ArrayOfString messages) {
            this.licenseKey = licenseKey;
            this.messages = messages;
        }
    }
    
    [System.Diagnostics.DebuggerStepThroughAttribute()]
    [System.CodeDom.Compiler.GeneratedCodeAttribute("System.ServiceModel", "4.0.0.0")]
    [System.ComponentModel.EditorBrowsableAttribute(System.ComponentModel.EditorBrowsableState.Advanced)]
    [System.ServiceModel.MessageContractAttribute(IsWrapped=false)]
    public partial class LogMessagesRequest {
        
        [System.ServiceModel.MessageBodyMemberAttribute(Name="LogMessages", Namespace="http://www.vendor.example/Services", Order=0)]
        public SollaRo.SitecoreProject.VSIP.ProductInfo.LogMessagesRequestBody Body;
        
        public LogMessagesRequest() {
        }
        
        public LogMessagesRequest(SollaRo.SitecoreProject.VSIP.ProductInfo.LogMessagesRequestBody Body) {
            this.Body = Body;
        }
    }
}
