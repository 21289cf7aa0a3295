namespace SollaRo.SitecoreProject.Tasks.SitecoreConnector
{
    using System;
    using System.Collections.Generic;
    using System.Xml.Serialization;
    using System.ServiceModel;
    using System.ServiceModel.Channels;
    using System.Runtime.Serialization;
    using System.Diagnostics;




    [System.SerializableAttribute()]
    [System.Runtime.Serialization.CollectionDataContractAttribute(Name="ArrayOfString", ItemName="string", Namespace="http://melmeto.com/")]
    [System.CodeDom.Compiler.GeneratedCodeAttribute("System.Runtime.Serialization", "4.0.0.0")]
    [System.Diagnostics.DebuggerStepThroughAttribute()]
    public class ArrayOfString : System.Collections.Generic.List<string> {
    }

}
