using System.CodeDom.Compiler;
using System.ComponentModel;
using System.Diagnostics;
using System.ServiceModel;

namespace SollaRo.SitecoreProject.VSIP.ProductInfo {

    [DebuggerStepThroughAttribute()]
    [GeneratedCodeAttribute("System.ServiceModel", "3.0.0.0")]
    public class ProductInfoSoapClient : ClientBase<ProductInfoSoap>, SollaRo.SitecoreProject.VSIP.ProductInfo.ProductInfoSoap {
        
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
        
        [EditorBrowsableAttribute(EditorBrowsableState.Advanced)]
        SollaRo.SitecoreProject.VSIP.ProductInfo.CheckVersionResponse SollaRo.SitecoreProject.VSIP.ProductInfo.ProductInfoSoap.CheckVersion(SollaRo.SitecoreProject.VSIP.ProductInfo.CheckVersionRequest request) {
            return base.Channel.CheckVersion(request);
        }
        
        public SollaRo.SitecoreProject.VSIP.ProductInfo.ProductVersionInfo CheckVersion(byte[] productToken) {
            SollaRo.SitecoreProject.VSIP.ProductInfo.CheckVersionRequest inValue = new SollaRo.SitecoreProject.VSIP.ProductInfo.CheckVersionRequest();
            inValue.Body = new SollaRo.SitecoreProject.VSIP.ProductInfo.CheckVersionRequestBody();
            inValue.Body.productToken = productToken;
            SollaRo.SitecoreProject.VSIP.ProductInfo.CheckVersionResponse retVal = ((SollaRo.SitecoreProject.VSIP.ProductInfo.ProductInfoSoap)(this)).CheckVersion(inValue);
            return retVal.Body.CheckVersionResult;
        }
    }
}
