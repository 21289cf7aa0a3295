namespace SollaRo.SitecoreProject.VSIP.ProductInfo
{
    [System.ServiceModel.MessageContractAttribute(IsWrapped = false)]
    [System.CodeDom.Compiler.GeneratedCodeAttribute("System.ServiceModel", "4.0.0.0")]
    [System.ComponentModel.EditorBrowsableAttribute(System.ComponentModel.EditorBrowsableState.Advanced)]
    [System.Diagnostics.DebuggerStepThroughAttribute()]
    public partial class ValidateLicenseResponse
    {
        [System.ServiceModel.MessageBodyMemberAttribute(Name = "ValidateLicenseResponse", Namespace = "http://www.melmeto.com/Services", Order = 0)]
        public SollaRo.SitecoreProject.VSIP.ProductInfo.ValidateLicenseResponseBody Body;

        public ValidateLicenseResponse()
        {
        }

        public ValidateLicenseResponse(SollaRo.SitecoreProject.VSIP.ProductInfo.ValidateLicenseResponseBody Body)
        {
            this.Body = Body;
        }
    }

    [System.Runtime.Serialization.DataContractAttribute(Namespace = "http://www.melmeto.com/Services")]
    [System.ComponentModel.EditorBrowsableAttribute(System.ComponentModel.EditorBrowsableState.Advanced)]
    [System.Diagnostics.DebuggerStepThroughAttribute()]
    [System.CodeDom.Compiler.GeneratedCodeAttribute("System.ServiceModel", "4.0.0.0")]
    public partial class ValidateLicenseResponseBody
    {
        [System.Runtime.Serialization.DataMemberAttribute(EmitDefaultValue = false, Order = 0)]
        public string ValidateLicenseResult;

        public ValidateLicenseResponseBody()
        {
        }

        public ValidateLicenseResponseBody(string ValidateLicenseResult)
        {
            this.ValidateLicenseResult = ValidateLicenseResult;
        }
    }

    [System.ServiceModel.MessageContractAttribute(IsWrapped = false)]
    [System.ComponentModel.EditorBrowsableAttribute(System.ComponentModel.EditorBrowsableState.Advanced)]
    [System.Diagnostics.DebuggerStepThroughAttribute()]
    [System.CodeDom.Compiler.GeneratedCodeAttribute("System.ServiceModel", "4.0.0.0")]
    public partial class ValidateMultiLicenseRequest
    {
        [System.ServiceModel.MessageBodyMemberAttribute(Name = "ValidateMultiLicense", Namespace = "http://www.melmeto.com/Services", Order = 0)]
        public SollaRo.SitecoreProject.VSIP.ProductInfo.ValidateMultiLicenseRequestBody Body;

        public ValidateMultiLicenseRequest()
        {
        }

        public ValidateMultiLicenseRequest(SollaRo.SitecoreProject.VSIP.ProductInfo.ValidateMultiLicenseRequestBody Body)
        {
            this.Body = Body;
        }
    }

    [System.CodeDom.Compiler.GeneratedCodeAttribute("System.ServiceModel", "4.0.0.0")]
    [System.Diagnostics.DebuggerStepThroughAttribute()]
    [System.Runtime.Serialization.DataContractAttribute(Namespace = "http://www.melmeto.com/Services")]
    [System.ComponentModel.EditorBrowsableAttribute(System.ComponentModel.EditorBrowsableState.Advanced)]
    public partial class ValidateMultiLicenseRequestBody
    {
        [System.Runtime.Serialization.DataMemberAttribute(EmitDefaultValue = false, Order = 0)]
        public byte[] profileBytes;

        public ValidateMultiLicenseRequestBody()
        {
        }

        public ValidateMultiLicenseRequestBody(byte[] profileBytes)
        {
            this.profileBytes = profileBytes;
        }
    }

    [System.ServiceModel.MessageContractAttribute(IsWrapped = false)]
    [System.CodeDom.Compiler.GeneratedCodeAttribute("System.ServiceModel", "4.0.0.0")]
    [System.Diagnostics.DebuggerStepThroughAttribute()]
    [System.ComponentModel.EditorBrowsableAttribute(System.ComponentModel.EditorBrowsableState.Advanced)]
    public partial class ValidateMultiLicenseResponse
    {
        [System.ServiceModel.MessageBodyMemberAttribute(Name = "ValidateMultiLicenseResponse", Namespace = "http://www.melmeto.com/Services", Order = 0)]
        public SollaRo.SitecoreProject.VSIP.ProductInfo.ValidateMultiLicenseResponseBody Body;

        public ValidateMultiLicenseResponse()
        {
        }

        public ValidateMultiLicenseResponse(SollaRo.SitecoreProject.VSIP.ProductInfo.ValidateMultiLicenseResponseBody Body)
        {
            this.Body = Body;
        }
    }

    [System.CodeDom.Compiler.GeneratedCodeAttribute("System.ServiceModel", "4.0.0.0")]
    [System.ComponentModel.EditorBrowsableAttribute(System.ComponentModel.EditorBrowsableState.Advanced)]
    [System.Runtime.Serialization.DataContractAttribute(Namespace = "http://www.melmeto.com/Services")]
    [System.Diagnostics.DebuggerStepThroughAttribute()]
    public partial class ValidateMultiLicenseResponseBody
    {
        [System.Runtime.Serialization.DataMemberAttribute(EmitDefaultValue = false, Order = 0)]
        public string ValidateMultiLicenseResult;

        public ValidateMultiLicenseResponseBody()
        {
        }

        public ValidateMultiLicenseResponseBody(string ValidateMultiLicenseResult)
        {
            this.ValidateMultiLicenseResult = ValidateMultiLicenseResult;
        }
    }

    [System.ComponentModel.EditorBrowsableAttribute(System.ComponentModel.EditorBrowsableState.Advanced)]
    [System.CodeDom.Compiler.GeneratedCodeAttribute("System.ServiceModel", "4.0.0.0")]
    [System.Diagnostics.DebuggerStepThroughAttribute()]
    [System.ServiceModel.MessageContractAttribute(IsWrapped = false)]
    public partial class LogMessagesRequest
    {
        [System.ServiceModel.MessageBodyMemberAttribute(Name = "LogMessages", Namespace = "http://www.melmeto.com/Services", Order = 0)]
        public SollaRo.SitecoreProject.VSIP.ProductInfo.LogMessagesRequestBody Body;

        public LogMessagesRequest()
        {
        }

        public LogMessagesRequest(SollaRo.SitecoreProject.VSIP.ProductInfo.LogMessagesRequestBody Body)
        {
            this.Body = Body;
        }
    }

#if !VSIP2019
    [System.CodeDom.Compiler.GeneratedCodeAttribute("System.ServiceModel", "4.0.0.0")]
    [System.ComponentModel.EditorBrowsableAttribute(System.ComponentModel.EditorBrowsableState.Advanced)]
    [System.Diagnostics.DebuggerStepThroughAttribute()]
    [System.Runtime.Serialization.DataContractAttribute(Namespace = "http://www.melmeto.com/Services")]
    public partial class LogMessagesRequestBody
    {
        [System.Runtime.Serialization.DataMemberAttribute(EmitDefaultValue = false, Order = 0)]
        public string licenseKey;

        [System.Runtime.Serialization.DataMemberAttribute(EmitDefaultValue = false, Order = 1)]
        public ArrayOfString messages;

        public LogMessagesRequestBody()
        {
        }

        public LogMessagesRequestBody(string licenseKey, ArrayOfString messages)
        {
            this.licenseKey = licenseKey;
            this.messages = messages;
        }
    }
#endif

    [System.Diagnostics.DebuggerStepThroughAttribute()]
    [System.ComponentModel.EditorBrowsableAttribute(System.ComponentModel.EditorBrowsableState.Advanced)]
    [System.ServiceModel.MessageContractAttribute(IsWrapped = false)]
    [System.CodeDom.Compiler.GeneratedCodeAttribute("System.ServiceModel", "4.0.0.0")]
    public partial class LogMessagesResponse
    {
        [System.ServiceModel.MessageBodyMemberAttribute(Name = "LogMessagesResponse", Namespace = "http://www.melmeto.com/Services", Order = 0)]
        public SollaRo.SitecoreProject.VSIP.ProductInfo.LogMessagesResponseBody Body;

        public LogMessagesResponse()
        {
        }

        public LogMessagesResponse(SollaRo.SitecoreProject.VSIP.ProductInfo.LogMessagesResponseBody Body)
        {
            this.Body = Body;
        }
    }

    [System.Runtime.Serialization.DataContractAttribute()]
    [System.ComponentModel.EditorBrowsableAttribute(System.ComponentModel.EditorBrowsableState.Advanced)]
    [System.Diagnostics.DebuggerStepThroughAttribute()]
    [System.CodeDom.Compiler.GeneratedCodeAttribute("System.ServiceModel", "4.0.0.0")]
    public partial class LogMessagesResponseBody
    {
        public LogMessagesResponseBody()
        {
        }
    }

    [System.ServiceModel.MessageContractAttribute(IsWrapped = false)]
    [System.Diagnostics.DebuggerStepThroughAttribute()]
    [System.ComponentModel.EditorBrowsableAttribute(System.ComponentModel.EditorBrowsableState.Advanced)]
    [System.CodeDom.Compiler.GeneratedCodeAttribute("System.ServiceModel", "4.0.0.0")]
    public partial class StoreProductTelemetryRequest
    {
        [System.ServiceModel.MessageBodyMemberAttribute(Name = "StoreProductTelemetry", Namespace = "http://www.melmeto.com/Services", Order = 0)]
        public SollaRo.SitecoreProject.VSIP.ProductInfo.StoreProductTelemetryRequestBody Body;

        public StoreProductTelemetryRequest()
        {
        }

        public StoreProductTelemetryRequest(SollaRo.SitecoreProject.VSIP.ProductInfo.StoreProductTelemetryRequestBody Body)
        {
            this.Body = Body;
        }
    }

    [System.CodeDom.Compiler.GeneratedCodeAttribute("System.ServiceModel", "4.0.0.0")]
    [System.Diagnostics.DebuggerStepThroughAttribute()]
    [System.ComponentModel.EditorBrowsableAttribute(System.ComponentModel.EditorBrowsableState.Advanced)]
    [System.Runtime.Serialization.DataContractAttribute(Namespace = "http://www.melmeto.com/Services")]
    public partial class StoreProductTelemetryRequestBody
    {
        [System.Runtime.Serialization.DataMemberAttribute(EmitDefaultValue = false, Order = 0)]
        public byte[] telemetryBlob;

        public StoreProductTelemetryRequestBody()
        {
        }

        public StoreProductTelemetryRequestBody(byte[] telemetryBlob)
        {
            this.telemetryBlob = telemetryBlob;
        }
    }

    [System.ServiceModel.MessageContractAttribute(IsWrapped = false)]
    [System.Diagnostics.DebuggerStepThroughAttribute()]
    [System.ComponentModel.EditorBrowsableAttribute(System.ComponentModel.EditorBrowsableState.Advanced)]
    [System.CodeDom.Compiler.GeneratedCodeAttribute("System.ServiceModel", "4.0.0.0")]
    public partial class StoreProductTelemetryResponse
    {
        [System.ServiceModel.MessageBodyMemberAttribute(Name = "StoreProductTelemetryResponse", Namespace = "http://www.melmeto.com/Services", Order = 0)]
        public SollaRo.SitecoreProject.VSIP.ProductInfo.StoreProductTelemetryResponseBody Body;

        public StoreProductTelemetryResponse()
        {
        }

        public StoreProductTelemetryResponse(SollaRo.SitecoreProject.VSIP.ProductInfo.StoreProductTelemetryResponseBody Body)
        {
            this.Body = Body;
        }
    }

    [System.Diagnostics.DebuggerStepThroughAttribute()]
    [System.CodeDom.Compiler.GeneratedCodeAttribute("System.ServiceModel", "4.0.0.0")]
    [System.ComponentModel.EditorBrowsableAttribute(System.ComponentModel.EditorBrowsableState.Advanced)]
    [System.Runtime.Serialization.DataContractAttribute()]
    public partial class StoreProductTelemetryResponseBody
    {
        public StoreProductTelemetryResponseBody()
        {
        }
    }

#if !VSIP2019
    [System.Diagnostics.DebuggerStepThroughAttribute()]
    [System.CodeDom.Compiler.GeneratedCodeAttribute("System.ServiceModel", "4.0.0.0")]
    public partial class ProductInfoSoapClient : System.ServiceModel.ClientBase<ProductInfoSoap>, ProductInfoSoap
    {
        
        public ProductInfoSoapClient()
        {
        }
        
        public ProductInfoSoapClient(string endpointConfigurationName) : 
                base(endpointConfigurationName)
        {
        }
        
        public ProductInfoSoapClient(string endpointConfigurationName, string remoteAddress) : 
                base(endpointConfigurationName, remoteAddress)
        {
        }
        
        public ProductInfoSoapClient(string endpointConfigurationName, System.ServiceModel.EndpointAddress remoteAddress) : 
                base(endpointConfigurationName, remoteAddress)
        {
        }
        
        public ProductInfoSoapClient(System.ServiceModel.Channels.Binding binding, System.ServiceModel.EndpointAddress remoteAddress) : 
                base(binding, remoteAddress)
        {
        }
        
        [System.ComponentModel.EditorBrowsableAttribute(System.ComponentModel.EditorBrowsableState.Advanced)]
        SollaRo.SitecoreProject.VSIP.ProductInfo.CheckVersionResponse SollaRo.SitecoreProject.VSIP.ProductInfo.ProductInfoSoap.CheckVersion(SollaRo.SitecoreProject.VSIP.ProductInfo.CheckVersionRequest request)
        {
            return base.Channel.CheckVersion(request);
        }
        
        public SollaRo.SitecoreProject.VSIP.ProductInfo.ProductVersionInfo CheckVersion(byte[] productToken)
        {
            SollaRo.SitecoreProject.VSIP.ProductInfo.CheckVersionRequest inValue = new SollaRo.SitecoreProject.VSIP.ProductInfo.CheckVersionRequest();
            inValue.Body = new SollaRo.SitecoreProject.VSIP.ProductInfo.CheckVersionRequestBody();
            inValue.Body.productToken = productToken;
            SollaRo.SitecoreProject.VSIP.ProductInfo.CheckVersionResponse retVal = ((SollaRo.SitecoreProject.VSIP.ProductInfo.ProductInfoSoap)(this)).CheckVersion(inValue);
            return retVal.Body.CheckVersionResult;
        }
        
        [System.ComponentModel.EditorBrowsableAttribute(System.ComponentModel.EditorBrowsableState.Advanced)]
        SollaRo.SitecoreProject.VSIP.ProductInfo.ValidateLicenseResponse SollaRo.SitecoreProject.VSIP.ProductInfo.ProductInfoSoap.ValidateLicense(SollaRo.SitecoreProject.VSIP.ProductInfo.ValidateLicenseRequest request)
        {
            return base.Channel.ValidateLicense(request);
        }
        
        public string ValidateLicense(byte[] profileBytes)
        {
            SollaRo.SitecoreProject.VSIP.ProductInfo.ValidateLicenseRequest inValue = new SollaRo.SitecoreProject.VSIP.ProductInfo.ValidateLicenseRequest();
            inValue.Body = new SollaRo.SitecoreProject.VSIP.ProductInfo.ValidateLicenseRequestBody();
            inValue.Body.profileBytes = profileBytes;
            SollaRo.SitecoreProject.VSIP.ProductInfo.ValidateLicenseResponse retVal = ((SollaRo.SitecoreProject.VSIP.ProductInfo.ProductInfoSoap)(this)).ValidateLicense(inValue);
            return retVal.Body.ValidateLicenseResult;
        }
        
        [System.ComponentModel.EditorBrowsableAttribute(System.ComponentModel.EditorBrowsableState.Advanced)]
        SollaRo.SitecoreProject.VSIP.ProductInfo.ValidateMultiLicenseResponse SollaRo.SitecoreProject.VSIP.ProductInfo.ProductInfoSoap.ValidateMultiLicense(SollaRo.SitecoreProject.VSIP.ProductInfo.ValidateMultiLicenseRequest request)
        {
            return base.Channel.ValidateMultiLicense(request);
        }
        
        public string ValidateMultiLicense(byte[] profileBytes)
        {
            SollaRo.SitecoreProject.VSIP.ProductInfo.ValidateMultiLicenseRequest inValue = new SollaRo.SitecoreProject.VSIP.ProductInfo.ValidateMultiLicenseRequest();
            inValue.Body = new SollaRo.SitecoreProject.VSIP.ProductInfo.ValidateMultiLicenseRequestBody();
            inValue.Body.profileBytes = profileBytes;
            SollaRo.SitecoreProject.VSIP.ProductInfo.ValidateMultiLicenseResponse retVal = ((SollaRo.SitecoreProject.VSIP.ProductInfo.ProductInfoSoap)(this)).ValidateMultiLicense(inValue);
            return retVal.Body.ValidateMultiLicenseResult;
        }
        
        [System.ComponentModel.EditorBrowsableAttribute(System.ComponentModel.EditorBrowsableState.Advanced)]
        SollaRo.SitecoreProject.VSIP.ProductInfo.LogMessagesResponse SollaRo.SitecoreProject.VSIP.ProductInfo.ProductInfoSoap.LogMessages(SollaRo.SitecoreProject.VSIP.ProductInfo.LogMessagesRequest request)
        {
            return base.Channel.LogMessages(request);
        }
        
        public void LogMessages(string licenseKey, SollaRo.SitecoreProject.VSIP.ProductInfo.ArrayOfString messages)
        {
            SollaRo.SitecoreProject.VSIP.ProductInfo.LogMessagesRequest inValue = new SollaRo.SitecoreProject.VSIP.ProductInfo.LogMessagesRequest();
            inValue.Body = new SollaRo.SitecoreProject.VSIP.ProductInfo.LogMessagesRequestBody();
            inValue.Body.licenseKey = licenseKey;
            inValue.Body.messages = messages;
            ((SollaRo.SitecoreProject.VSIP.ProductInfo.ProductInfoSoap)(this)).LogMessages(inValue);
        }
        
        [System.ComponentModel.EditorBrowsableAttribute(System.ComponentModel.EditorBrowsableState.Advanced)]
        SollaRo.SitecoreProject.VSIP.ProductInfo.StoreProductTelemetryResponse SollaRo.SitecoreProject.VSIP.ProductInfo.ProductInfoSoap.StoreProductTelemetry(SollaRo.SitecoreProject.VSIP.ProductInfo.StoreProductTelemetryRequest request)
        {
            return base.Channel.StoreProductTelemetry(request);
        }
        
        public void StoreProductTelemetry(byte[] telemetryBlob)
        {
            SollaRo.SitecoreProject.VSIP.ProductInfo.StoreProductTelemetryRequest inValue = new SollaRo.SitecoreProject.VSIP.ProductInfo.StoreProductTelemetryRequest();
            inValue.Body = new SollaRo.SitecoreProject.VSIP.ProductInfo.StoreProductTelemetryRequestBody();
            inValue.Body.telemetryBlob = telemetryBlob;
            ((SollaRo.SitecoreProject.VSIP.ProductInfo.ProductInfoSoap)(this)).StoreProductTelemetry(inValue);
        }
    }
#endif
}
