// Data types of the Sitecore connector web service (see TdsServiceSoap), as exchanged by its operations.
namespace SollaRo.SitecoreProject.VSIP.SitecoreConnector
{
    using System;
    using System.CodeDom.Compiler;
    using System.Diagnostics;
    using System.Runtime.Serialization;

    [Serializable()]
    [CollectionDataContract(Name = "ArrayOfGuid", ItemName = "guid", Namespace = "http://melmeto.com/")]
    [GeneratedCode("System.Runtime.Serialization", "4.0.0.0")]
    public class ArrayOfGuid : System.Collections.Generic.List<System.Guid>
    {
    }

    [Serializable()]
    [CollectionDataContract(Name = "ArrayOfString", ItemName = "string", Namespace = "http://melmeto.com/")]
    [GeneratedCode("System.Runtime.Serialization", "4.0.0.0")]
    public class ArrayOfString : System.Collections.Generic.List<string>
    {
    }

    [DebuggerStepThrough()]
    [GeneratedCode("System.Runtime.Serialization", "4.0.0.0")]
    [DataContract(Name = "ItemCrc", Namespace = "http://melmeto.com/")]
    [Serializable()]
    public class ItemCrc
    {
        [DataMember(IsRequired = true)]
        public Guid ItemId { get; set; }

        [DataMember(IsRequired = true, Order = 1)]
        public uint RevisionCrc { get; set; }
    }

    [DebuggerStepThrough()]
    [GeneratedCode("System.Runtime.Serialization", "4.0.0.0")]
    [DataContract(Name = "SitecoreFieldList", Namespace = "http://melmeto.com/")]
    [Serializable()]
    public class SitecoreFieldList
    {
        [DataMember(EmitDefaultValue = false)]
        public string SectionName { get; set; }

        [DataMember(EmitDefaultValue = false, Order = 1)]
        public FieldAndType[] FieldsInSection { get; set; }
    }

    [DebuggerStepThrough()]
    [GeneratedCode("System.Runtime.Serialization", "4.0.0.0")]
    [DataContract(Name = "FieldAndType", Namespace = "http://melmeto.com/")]
    [Serializable()]
    public class FieldAndType
    {
        [DataMember(EmitDefaultValue = false)]
        public string FieldName { get; set; }

        [DataMember(EmitDefaultValue = false, Order = 1)]
        public string TypeName { get; set; }
    }

    [DebuggerStepThrough()]
    [GeneratedCode("System.Runtime.Serialization", "4.0.0.0")]
    [DataContract(Name = "PackageInstallStatus", Namespace = "http://melmeto.com/")]
    [Serializable()]
    public class PackageInstallStatus
    {
        [DataMember(IsRequired = true)]
        public bool Complete { get; set; }

        [DataMember(EmitDefaultValue = false, Order = 1)]
        public string Status { get; set; }
    }

    [GeneratedCode("System.Runtime.Serialization", "4.0.0.0")]
    [DataContract(Name = "DeleteActions", Namespace = "http://melmeto.com/")]
    public enum DeleteActions
    {
        [EnumMember()]
        Delete = 0,

        [EnumMember()]
        SitecoreRecycle = 1,
    }
}
