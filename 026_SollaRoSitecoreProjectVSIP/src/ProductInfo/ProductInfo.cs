namespace SollaRo.SitecoreProject.VSIP.ProductInfo {
    using System.Runtime.Serialization;

    [System.Diagnostics.DebuggerStepThroughAttribute()]
    [System.CodeDom.Compiler.GeneratedCodeAttribute("System.Runtime.Serialization", "4.0.0.0")]
    [System.Runtime.Serialization.DataContractAttribute(Namespace="http://www.vendor.example/Services")]
    public partial class ArrayOfString : object, System.Runtime.Serialization.IExtensibleDataObject {
        
        private System.Runtime.Serialization.ExtensionDataObject extensionDataField;
        
        private string[] sField;
        
        public System.Runtime.Serialization.ExtensionDataObject ExtensionData {
            get {
                return this.extensionDataField;
            }
            set {
                this.extensionDataField = value;
            }
        }
        
        [System.Runtime.Serialization.DataMemberAttribute(EmitDefaultValue=false, Order=0)]
        public string[] s {
            get {
                return this.sField;
            }
            set {
                this.sField = value;
            }
        }
    }
}


namespace SollaRo.SitecoreProject.VSIP.ProductInfo {
    using System.Runtime.Serialization;
    
    
    [System.CodeDom.Compiler.GeneratedCodeAttribute("System.Runtime.Serialization", "4.0.0.0")]
    [System.ServiceModel.MessageContractAttribute(IsWrapped=false)]
    public partial class CheckVersionRequest {
        
        [System.ServiceModel.MessageBodyMemberAttribute(Namespace="http://www.vendor.example/Services", Order=0)]
        public SollaRo.SitecoreProject.VSIP.ProductInfo.CheckVersionRequestBody Body;
        
        public CheckVersionRequest() {
        }
        
        public CheckVersionRequest(SollaRo.SitecoreProject.VSIP.ProductInfo.CheckVersionRequestBody Body) {
            this.Body = Body;
        }
    }
    
    [System.Diagnostics.DebuggerStepThroughAttribute()]
    [System.CodeDom.Compiler.GeneratedCodeAttribute("System.Runtime.Serialization", "4.0.0.0")]
    [System.Runtime.Serialization.DataContractAttribute(Namespace="http://www.vendor.example/Services")]
    public partial class CheckVersionRequestBody {
        
        [System.Runtime.Serialization.DataMemberAttribute(EmitDefaultValue=false, Order=0)]
        public byte[] productToken;
        
        public CheckVersionRequestBody() {
        }
        
        public CheckVersionRequestBody(byte[] productToken) {
            this.productToken = productToken;
        }
    }
    
    [System.CodeDom.Compiler.GeneratedCodeAttribute("System.Runtime.Serialization", "4.0.0.0")]
    [System.ServiceModel.MessageContractAttribute(IsWrapped=false)]
    public partial class CheckVersionResponse {
        
        [System.ServiceModel.MessageBodyMemberAttribute(Namespace="http://www.vendor.example/Services", Order=0)]
        public SollaRo.SitecoreProject.VSIP.ProductInfo.CheckVersionResponseBody Body;
        
        public CheckVersionResponse() {
        }
        
        public CheckVersionResponse(SollaRo.SitecoreProject.VSIP.ProductInfo.CheckVersionResponseBody Body) {
            this.Body = Body;
        }
    }
    
    [System.Diagnostics.DebuggerStepThroughAttribute()]
    [System.CodeDom.Compiler.GeneratedCodeAttribute("System.Runtime.Serialization", "4.0.0.0")]
    [System.Runtime.Serialization.DataContractAttribute(Namespace="http://www.vendor.example/Services")]
    public partial class CheckVersionResponseBody {
        
        [System.Runtime.Serialization.DataMemberAttribute(EmitDefaultValue=false, Order=0)]
        public SollaRo.SitecoreProject.VSIP.ProductInfo.ProductVersionInfo CheckVersionResult;
        
        public CheckVersionResponseBody() {
        }
        
        public CheckVersionResponseBody(SollaRo.SitecoreProject.VSIP.ProductInfo.ProductVersionInfo CheckVersionResult) {
            this.CheckVersionResult = CheckVersionResult;
        }
    }
    
#if !VSIP2019
    [System.Diagnostics.DebuggerStepThroughAttribute()]
    [System.CodeDom.Compiler.GeneratedCodeAttribute("System.Runtime.Serialization", "4.0.0.0")]
    [System.Runtime.Serialization.DataContractAttribute(Namespace="http://www.vendor.example/Services")]
    public partial class ProductVersionInfo : object, System.Runtime.Serialization.IExtensibleDataObject {
        
        private System.Runtime.Serialization.ExtensionDataObject extensionDataField;
        
        private string currentVersionField;
        
        private string downloadUrlField;
        
        private string donwloadMessageField;
        
        public System.Runtime.Serialization.ExtensionDataObject ExtensionData {
            get {
                return this.extensionDataField;
            }
            set {
                this.extensionDataField = value;
            }
        }
        
        [System.Runtime.Serialization.DataMemberAttribute(EmitDefaultValue=false, Order=0)]
        public string CurrentVersion {
            get {
                return this.currentVersionField;
            }
            set {
                this.currentVersionField = value;
            }
        }
        
        [System.Runtime.Serialization.DataMemberAttribute(EmitDefaultValue=false, Order=1)]
        public string DownloadUrl {
            get {
                return this.downloadUrlField;
            }
            set {
                this.downloadUrlField = value;
            }
        }
        
        [System.Runtime.Serialization.DataMemberAttribute(EmitDefaultValue=false, Order=2)]
        public string DonwloadMessage {
            get {
                return this.donwloadMessageField;
            }
            set {
                this.donwloadMessageField = value;
            }
        }
    }
#endif
}


namespace SollaRo.SitecoreProject.VSIP.ProductInfo {
    using System.Runtime.Serialization;
    
    
    [System.CodeDom.Compiler.GeneratedCodeAttribute("System.Runtime.Serialization", "4.0.0.0")]
    [System.ServiceModel.MessageContractAttribute(IsWrapped=false)]
    public partial class ValidateLicenseRequest {
        
        [System.ServiceModel.MessageBodyMemberAttribute(Namespace="http://www.vendor.example/Services", Order=0)]
        public SollaRo.SitecoreProject.VSIP.ProductInfo.ValidateLicenseRequestBody Body;
        
        public ValidateLicenseRequest() {
        }
        
        public ValidateLicenseRequest(SollaRo.SitecoreProject.VSIP.ProductInfo.ValidateLicenseRequestBody Body) {
            this.Body = Body;
        }
    }
    
    [System.Diagnostics.DebuggerStepThroughAttribute()]
    [System.CodeDom.Compiler.GeneratedCodeAttribute("System.Runtime.Serialization", "4.0.0.0")]
    [System.Runtime.Serialization.DataContractAttribute(Namespace="http://www.vendor.example/Services")]
    public partial class ValidateLicenseRequestBody {
        
        [System.Runtime.Serialization.DataMemberAttribute(EmitDefaultValue=false, Order=0)]
        public byte[] profileBytes;
        
        public ValidateLicenseRequestBody() {
        }
        
        public ValidateLicenseRequestBody(byte[] profileBytes) {
            this.profileBytes = profileBytes;
        }
    }
    
#if !VSIP2019
    [System.CodeDom.Compiler.GeneratedCodeAttribute("System.Runtime.Serialization", "4.0.0.0")]
    [System.ServiceModel.MessageContractAttribute(IsWrapped=false)]
    public partial class ValidateLicenseResponse {
        
        [System.ServiceModel.MessageBodyMemberAttribute(Namespace="http://www.vendor.example/Services", Order=0)]
        public SollaRo.SitecoreProject.VSIP.ProductInfo.ValidateLicenseResponseBody Body;
        
        public ValidateLicenseResponse() {
        }
        
        public ValidateLicenseResponse(SollaRo.SitecoreProject.VSIP.ProductInfo.ValidateLicenseResponseBody Body) {
            this.Body = Body;
        }
    }
    
    [System.Diagnostics.DebuggerStepThroughAttribute()]
    [System.CodeDom.Compiler.GeneratedCodeAttribute("System.Runtime.Serialization", "4.0.0.0")]
    [System.Runtime.Serialization.DataContractAttribute(Namespace="http://www.vendor.example/Services")]
    public partial class ValidateLicenseResponseBody {
        
        [System.Runtime.Serialization.DataMemberAttribute(EmitDefaultValue=false, Order=0)]
        public string ValidateLicenseResult;
        
        public ValidateLicenseResponseBody() {
        }
        
        public ValidateLicenseResponseBody(string ValidateLicenseResult) {
            this.ValidateLicenseResult = ValidateLicenseResult;
        }
    }
#endif
}


#if !VSIP2019
namespace SollaRo.SitecoreProject.VSIP.ProductInfo {
    using System.Runtime.Serialization;
    
    
    [System.Diagnostics.DebuggerStepThroughAttribute()]
    [System.CodeDom.Compiler.GeneratedCodeAttribute("System.Runtime.Serialization", "4.0.0.0")]
    [System.Runtime.Serialization.DataContractAttribute(Namespace="http://www.vendor.example/Services")]
    public partial class LogMessagesResponseBody {
        
        [System.Runtime.Serialization.DataMemberAttribute(EmitDefaultValue=false, Order=0)]
        public string LogMessagesResult;
        
        public LogMessagesResponseBody() {
        }
        
        public LogMessagesResponseBody(string LogMessagesResult) {
            this.LogMessagesResult = LogMessagesResult;
        }
    }
    
    [System.CodeDom.Compiler.GeneratedCodeAttribute("System.Runtime.Serialization", "4.0.0.0")]
    [System.ServiceModel.MessageContractAttribute(IsWrapped=false)]
    public partial class LogMessagesResponse {
        
        [System.ServiceModel.MessageBodyMemberAttribute(Namespace="http://www.vendor.example/Services", Order=0)]
        public SollaRo.SitecoreProject.VSIP.ProductInfo.LogMessagesResponseBody Body;
        
        public LogMessagesResponse() {
        }
        
        public LogMessagesResponse(SollaRo.SitecoreProject.VSIP.ProductInfo.LogMessagesResponseBody Body) {
            this.Body = Body;
        }
    }
}
#endif
