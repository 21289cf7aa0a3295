/*
 * A WCF client for the product information SOAP service, built on ClientBase<ProductInfoSoap> and
 * implementing the same contract interface. Each operation comes in two forms. An explicit
 * interface member passes a message-contract request straight to the Channel that ClientBase
 * creates. A public convenience method wraps raw arguments in a request and body pair, calls that
 * explicit member through an interface cast, and unwraps the body's result. The constructors only
 * forward to ClientBase to choose the endpoint from configuration, or from a binding and address
 * given in code.
 */
namespace SollaRo.SitecoreProject.VSIP.ProductInfo
    {
    using System.ComponentModel;
    using System.Diagnostics;
    using System.ServiceModel;

    [DebuggerStepThrough, System.CodeDom.Compiler.GeneratedCodeAttribute("System.ServiceModel", "4.0.0.0")]
    public class ProductInfoSoapClient : ClientBase<ProductInfoSoap>, ProductInfoSoap
        {
        /// <summary>
        /// ClientBase resolves the endpoint for the ProductInfoSoap contract from the application
        /// configuration.
        /// </summary>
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
    
        public ProductInfoSoapClient(string endpointConfigurationName, EndpointAddress remoteAddress) : 
                base(endpointConfigurationName, remoteAddress)
            {
            }
    
        /// <summary>
        /// Binding and address come from code, so no configuration section is read for the
        /// endpoint.
        /// </summary>
        public ProductInfoSoapClient(System.ServiceModel.Channels.Binding binding, EndpointAddress remoteAddress) : 
                base(binding, remoteAddress)
            {
            }
    
        /// <summary>
        /// Explicit implementation, so it is hidden from ordinary callers; the public
        /// CheckVersion(byte[]) overload is the usual entry point.
        /// </summary>
        [EditorBrowsable(EditorBrowsableState.Advanced)]
        CheckVersionResponse ProductInfoSoap.CheckVersion(CheckVersionRequest request)
            {
            return this.Channel.CheckVersion(request);
            }
    
        public ProductVersionInfo CheckVersion(byte[] productToken)
            {
            CheckVersionRequest inValue = new CheckVersionRequest();
            inValue.Body = new CheckVersionRequestBody();
            inValue.Body.productToken = productToken;
            // The interface cast is required because an explicit interface member can't be called
            // through the class type.
            CheckVersionResponse retVal = ((ProductInfoSoap)(this)).CheckVersion(inValue);
            // CheckVersionResult is declared with EmitDefaultValue=false, so when the reply omits
            // it, the caller receives null.
            return retVal.Body.CheckVersionResult;
            }
    
        [EditorBrowsable(EditorBrowsableState.Advanced)]
        ValidateLicenseResponse ProductInfoSoap.ValidateLicense(ValidateLicenseRequest request)
            {
            return this.Channel.ValidateLicense(request);
            }
    
        public string ValidateLicense(byte[] profileBytes)
            {
            ValidateLicenseRequest inValue = new ValidateLicenseRequest();
            inValue.Body = new ValidateLicenseRequestBody();
            inValue.Body.profileBytes = profileBytes;
            // Same wrap, call and unwrap sequence as CheckVersion, with the profile bytes as the
            // only body field.
            ValidateLicenseResponse retVal = ((ProductInfoSoap)(this)).ValidateLicense(inValue);
            return retVal.Body.ValidateLicenseResult;
            }
        
        [System.ComponentModel.EditorBrowsableAttribute(System.ComponentModel.EditorBrowsableState.Advanced)]
        LogMessagesResponse ProductInfoSoap.LogMessages(LogMessagesRequest request)
            {
            return base.Channel.LogMessages(request);
            }

        /// <summary>
        /// The reply from the explicit LogMessages call is discarded, so callers get no result.
        /// </summary>
        public void LogMessages(string licenseKey, ArrayOfString messages)
            {
            LogMessagesRequest inValue = new LogMessagesRequest();
            inValue.Body = new LogMessagesRequestBody();
            inValue.Body.licenseKey = licenseKey;
            inValue.Body.messages = messages;
            ((ProductInfoSoap)this).LogMessages(inValue);
            }
        }
    }
