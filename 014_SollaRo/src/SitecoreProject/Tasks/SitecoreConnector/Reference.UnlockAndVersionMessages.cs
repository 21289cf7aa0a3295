namespace SollaRo.SitecoreProject.Tasks.SitecoreConnector {
    using System.Diagnostics;
    using System.ComponentModel;
    using System;
    using System.Xml.Serialization;
    using System.ServiceModel;

    [System.CodeDom.Compiler.GeneratedCodeAttribute("System.ServiceModel", "4.0.0.0")]
    [System.Diagnostics.DebuggerStepThroughAttribute()]
    [System.ComponentModel.EditorBrowsableAttribute(System.ComponentModel.EditorBrowsableState.Advanced)]
    [System.Runtime.Serialization.DataContractAttribute()]
    public partial class UnlockResponseBody {
        
        public UnlockResponseBody() {
        }
    }

    [System.CodeDom.Compiler.GeneratedCodeAttribute("System.ServiceModel", "4.0.0.0")]
    [System.ComponentModel.EditorBrowsableAttribute(System.ComponentModel.EditorBrowsableState.Advanced)]
    [System.ServiceModel.MessageContractAttribute(IsWrapped=false)]
    [System.Diagnostics.DebuggerStepThroughAttribute()]
    public partial class VersionRequest {

        [System.ServiceModel.MessageBodyMemberAttribute(Order=0, Name="Version", Namespace="http://melmeto.com/")]
        public SollaRo.SitecoreProject.Tasks.SitecoreConnector.VersionRequestBody Body;

        public VersionRequest() {
        }

        public VersionRequest(SollaRo.SitecoreProject.Tasks.SitecoreConnector.VersionRequestBody Body) {
            this.Body = Body;
        }
    }

    [System.CodeDom.Compiler.GeneratedCodeAttribute("System.ServiceModel", "4.0.0.0")]
    [System.Diagnostics.DebuggerStepThroughAttribute()]
    [System.ComponentModel.EditorBrowsableAttribute(System.ComponentModel.EditorBrowsableState.Advanced)]
    [System.Runtime.Serialization.DataContractAttribute()]
    public partial class VersionRequestBody {
        
        public VersionRequestBody() {
        }
    }

    [System.CodeDom.Compiler.GeneratedCodeAttribute("System.ServiceModel", "4.0.0.0")]
    [System.ComponentModel.EditorBrowsableAttribute(System.ComponentModel.EditorBrowsableState.Advanced)]
    [System.Diagnostics.DebuggerStepThroughAttribute()]
    [System.ServiceModel.MessageContractAttribute(IsWrapped=false)]
    public partial class VersionResponse {

        [System.ServiceModel.MessageBodyMemberAttribute(Namespace="http://melmeto.com/", Order=0, Name="VersionResponse")]
        public SollaRo.SitecoreProject.Tasks.SitecoreConnector.VersionResponseBody Body;

        public VersionResponse() {
        }

        public VersionResponse(SollaRo.SitecoreProject.Tasks.SitecoreConnector.VersionResponseBody Body) {
            this.Body = Body;
        }
    }
}
