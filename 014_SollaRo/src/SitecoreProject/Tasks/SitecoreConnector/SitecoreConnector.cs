namespace SollaRo.SitecoreProject.Tasks.SitecoreConnector
{
    using System.Runtime.Serialization;

    [System.ComponentModel.EditorBrowsableAttribute(System.ComponentModel.EditorBrowsableState.Advanced)]
    [System.CodeDom.Compiler.GeneratedCodeAttribute("System.ServiceModel", "4.0.0.0")]
    [System.Diagnostics.DebuggerStepThroughAttribute()]
    [DataContract(Namespace="http://melmeto.com/")]
    public class GetFieldListRequestBody
    {
        [DataMember(EmitDefaultValue=false, Order=0)]
        public string key;
        
        [DataMember(EmitDefaultValue=false, Order=1)]
        public string accessGuid;
        
        [DataMember(EmitDefaultValue=false, Order=2)]
        public string databaseName;
        
        public GetFieldListRequestBody() {
        }

        public GetFieldListRequestBody(string key, string accessGuid, string databaseName) {
            this.key = key;
            this.accessGuid = accessGuid;
            this.databaseName = databaseName;
        }
    }

    [System.ComponentModel.EditorBrowsableAttribute(System.ComponentModel.EditorBrowsableState.Advanced)]
    [System.CodeDom.Compiler.GeneratedCodeAttribute("System.ServiceModel", "4.0.0.0")]
    [System.Diagnostics.DebuggerStepThroughAttribute()]
    [DataContract(Namespace="http://melmeto.com/")]
    public class CheckIfInstalledResponseBody
    {
        [DataMember(Order=0)]
        public bool CheckIfInstalledResult;
        
        public CheckIfInstalledResponseBody() {
        }
        
        public CheckIfInstalledResponseBody(bool CheckIfInstalledResult) {
            this.CheckIfInstalledResult = CheckIfInstalledResult;
        }
    }
}
