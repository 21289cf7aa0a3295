namespace SollaRo.SitecoreProject.VSIP.ProductInfo {
    using System.Runtime.Serialization;
    using System.ServiceModel;
    
    
    [System.Diagnostics.DebuggerStepThroughAttribute()]
    [System.CodeDom.Compiler.GeneratedCodeAttribute("System.ServiceModel", "4.0.0.0")]
    [System.ComponentModel.EditorBrowsableAttribute(System.ComponentModel.EditorBrowsableState.Advanced)]
    [System.Runtime.Serialization.DataContractAttribute(Namespace="http://www.melmeto.com/Services")]
    public class LogMessagesRequestBody {
        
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
    public class ProductInfoSoapClient : System.ServiceModel.ClientBase<ProductInfoSoap>, ProductInfoSoap {
        
        public ProductInfoSoapClient() {
        }
        
        public ProductInfoSoapClient(string endpointConfigurationName) : 
                base(endpointConfigurationName) {
        }
        
        public ProductInfoSoapClient(string endpointConfigurationName, string remoteAddress) : 
                base(endpointConfigurationName, remoteAddress) {
        }
        
        public ProductInfoSoapClient(string endpointConfigurationName, System.ServiceModel.EndpointAddress remoteAddress) : 
                base(endpointConfigurationName, remoteAddress) {
        }
        
        public ProductInfoSoapClient(System.ServiceModel.Channels.Binding binding, System.ServiceModel.EndpointAddress remoteAddress) : 
                base(binding, remoteAddress) {
        }
        
        [System.ComponentModel.EditorBrowsableAttribute(System.ComponentModel.EditorBrowsableState.Advanced)]
        CheckVersionResponse ProductInfoSoap.CheckVersion(CheckVersionRequest request) {
            return base.Channel.CheckVersion(request);
        }
        
        public ProductVersionInfo CheckVersion(byte[] productToken) {
            CheckVersionRequest inValue = new CheckVersionRequest();
            inValue.Body = new CheckVersionRequestBody();
            inValue.Body.productToken = productToken;
            CheckVersionResponse retVal = ((ProductInfoSoap)(this)).CheckVersion(inValue);
            return retVal.Body.CheckVersionResult;
        }
        
        [System.ComponentModel.EditorBrowsableAttribute(System.ComponentModel.EditorBrowsableState.Advanced)]
        ValidateLicenseResponse ProductInfoSoap.ValidateLicense(ValidateLicenseRequest request) {
            return base.Channel.ValidateLicense(request);
        }
        
        public string ValidateLicense(byte[] profileBytes) {
            ValidateLicenseRequest inValue = new ValidateLicenseRequest();
            inValue.Body = new ValidateLicenseRequestBody();
            inValue.Body.profileBytes = profileBytes;
            ValidateLicenseResponse retVal = ((ProductInfoSoap)(this)).ValidateLicense(inValue);
            return retVal.Body.ValidateLicenseResult;
        }
        
        [System.ComponentModel.EditorBrowsableAttribute(System.ComponentModel.EditorBrowsableState.Advanced)]
        ValidateMultiLicenseResponse ProductInfoSoap.ValidateMultiLicense(ValidateMultiLicenseRequest request) {
            return base.Channel.ValidateMultiLicense(request);
        }
        
        public string ValidateMultiLicense(byte[] profileBytes) {
            ValidateMultiLicenseRequest inValue = new ValidateMultiLicenseRequest();
            inValue.Body = new ValidateMultiLicenseRequestBody();
            inValue.Body.profileBytes = profileBytes;
            ValidateMultiLicenseResponse retVal = ((ProductInfoSoap)(this)).ValidateMultiLicense(inValue);
            return retVal.Body.ValidateMultiLicenseResult;
        }
        
        [System.ComponentModel.EditorBrowsableAttribute(System.ComponentModel.EditorBrowsableState.Advanced)]
        LogMessagesResponse ProductInfoSoap.LogMessages(LogMessagesRequest request) {
            return base.Channel.LogMessages(request);
        }

        public void LogMessages(string licenseKey, ArrayOfString messages) {
            LogMessagesRequest inValue = new LogMessagesRequest();
            inValue.Body = new LogMessagesRequestBody();
            inValue.Body.licenseKey = licenseKey;
            inValue.Body.messages = messages;
            ((ProductInfoSoap)(this)).LogMessages(inValue);
        }
        
        [System.ComponentModel.EditorBrowsableAttribute(System.ComponentModel.EditorBrowsableState.Advanced)]
        StoreProductTelemetryResponse ProductInfoSoap.StoreProductTelemetry(StoreProductTelemetryRequest request) {
            return base.Channel.StoreProductTelemetry(request);
        }
        
        public void StoreProductTelemetry(byte[] telemetryBlob) {
            StoreProductTelemetryRequest inValue = new StoreProductTelemetryRequest();
            inValue.Body = new StoreProductTelemetryRequestBody();
            inValue.Body.telemetryBlob = telemetryBlob;
            ((ProductInfoSoap)(this)).StoreProductTelemetry(inValue);
        }
    }
}
