using System;
using System.CodeDom.Compiler;
using System.ComponentModel;
using System.Diagnostics;
using System.Diagnostics.CodeAnalysis;
using System.Runtime.Serialization;

namespace SollaRo.SitecoreProject.Tasks.SitecoreConnector
{
    [DebuggerStepThrough()]
    [GeneratedCode("System.Runtime.Serialization", "4.0.0.0")]
    [DataContract(Name = "ChildItem", Namespace = "http://melmeto.com/")]
    [Serializable()]
    public class ChildItem : object, IExtensibleDataObject, INotifyPropertyChanged
    {

        [NonSerialized()]
        private ExtensionDataObject extensionDataField;

        private System.Guid IDField;

        [OptionalField()]
        private string NameField;

        [OptionalField()]
        private string TemplateNameField;

        [OptionalField()]
        private string IconField;

        private bool HasChildrenField;

        [Browsable(false)]
        public ExtensionDataObject ExtensionData
        {
            get
            {
                return this.extensionDataField;
            }
            set
            {
                this.extensionDataField = value;
            }
        }

        [DataMember(IsRequired = true)]
        public System.Guid ID
        {
            get
            {
                return this.IDField;
            }
            set
            {
                if ((this.IDField.Equals(value) != true))
                {
                    this.IDField = value;
                    this.RaisePropertyChanged("ID");
                }
            }
        }

        [DataMember(EmitDefaultValue = false)]
        public string Name
        {
            get
            {
                return this.NameField;
            }
            set
            {
                if ((object.ReferenceEquals(this.NameField, value) != true))
                {
                    this.NameField = value;
                    this.RaisePropertyChanged("Name");
                }
            }
        }

        [DataMember(EmitDefaultValue = false)]
        public string TemplateName
        {
            get
            {
                return this.TemplateNameField;
            }
            set
            {
                if ((object.ReferenceEquals(this.TemplateNameField, value) != true))
                {
                    this.TemplateNameField = value;
                    this.RaisePropertyChanged("TemplateName");
                }
            }
        }

        [DataMember(EmitDefaultValue = false, Order = 3)]
        public string Icon
        {
            get
            {
                return this.IconField;
            }
            set
            {
                if ((object.ReferenceEquals(this.IconField, value) != true))
                {
                    this.IconField = value;
                    this.RaisePropertyChanged("Icon");
                }
            }
        }

        [DataMember(IsRequired = true, Order = 4)]
        public bool HasChildren
        {
            get
            {
                return this.HasChildrenField;
            }
            set
            {
                if ((this.HasChildrenField.Equals(value) != true))
                {
                    this.HasChildrenField = value;
                    this.RaisePropertyChanged("HasChildren");
                }
            }
        }

        public event PropertyChangedEventHandler PropertyChanged;

        protected void RaisePropertyChanged(string propertyName)
        {
            PropertyChangedEventHandler propertyChanged = this.PropertyChanged;
            if ((propertyChanged != null))
            {
                propertyChanged(this, new PropertyChangedEventArgs(propertyName));
            }
        }
    }


    [DebuggerStepThrough()]
    [GeneratedCode("System.Runtime.Serialization", "4.0.0.0")]
    [DataContract(Name = "HistoryItem", Namespace = "http://melmeto.com/")]
    [Serializable()]
    public class HistoryItem : object, IExtensibleDataObject, INotifyPropertyChanged
    {

        [NonSerialized()]
        private ExtensionDataObject extensionDataField;

        private System.DateTime EntryDateField;

        private System.Guid IDField;

        [OptionalField()]
        private string ItemPathField;

        private HistoryAction ActionField;

        [Browsable(false)]
        public ExtensionDataObject ExtensionData
        {
            get
            {
                return this.extensionDataField;
            }
            set
            {
                this.extensionDataField = value;
            }
        }

        [DataMember(IsRequired = true)]
        public System.DateTime EntryDate
        {
            get
            {
                return this.EntryDateField;
            }
            set
            {
                if ((this.EntryDateField.Equals(value) != true))
                {
                    this.EntryDateField = value;
                    this.RaisePropertyChanged("EntryDate");
                }
            }
        }

        [DataMember(IsRequired = true)]
        public System.Guid ID
        {
            get
            {
                return this.IDField;
            }
            set
            {
                if ((this.IDField.Equals(value) != true))
                {
                    this.IDField = value;
                    this.RaisePropertyChanged("ID");
                }
            }
        }

        [DataMember(EmitDefaultValue = false)]
        public string ItemPath
        {
            get
            {
                return this.ItemPathField;
            }
            set
            {
                if ((object.ReferenceEquals(this.ItemPathField, value) != true))
                {
                    this.ItemPathField = value;
                    this.RaisePropertyChanged("ItemPath");
                }
            }
        }

        [DataMember(IsRequired = true, Order = 3)]
        public HistoryAction Action
        {
            get
            {
                return this.ActionField;
            }
            set
            {
                if ((this.ActionField.Equals(value) != true))
                {
                    this.ActionField = value;
                    this.RaisePropertyChanged("Action");
                }
            }
        }

        public event PropertyChangedEventHandler PropertyChanged;

        protected void RaisePropertyChanged(string propertyName)
        {
            PropertyChangedEventHandler propertyChanged = this.PropertyChanged;
            if ((propertyChanged != null))
            {
                propertyChanged(this, new PropertyChangedEventArgs(propertyName));
            }
        }
    }


    [DebuggerStepThrough()]
    [GeneratedCode("System.Runtime.Serialization", "4.0.0.0")]
    [DataContract(Name = "PackageInfo", Namespace = "http://melmeto.com/")]
    [Serializable()]
    public class PackageInfo : object, IExtensibleDataObject, INotifyPropertyChanged
    {

        [NonSerialized()]
        private ExtensionDataObject extensionDataField;

        [OptionalField()]
        private string PackageNameField;

        [OptionalField()]
        private string PackagePublisherField;

        [OptionalField()]
        private string PackageAuthorField;

        [OptionalField()]
        private string PackageIdField;

        [OptionalField()]
        private string PackageVersionField;

        [OptionalField()]
        private string PackageRevisionField;

        [Browsable(false)]
        public ExtensionDataObject ExtensionData
        {
            get
            {
                return this.extensionDataField;
            }
            set
            {
                this.extensionDataField = value;
            }
        }

        [DataMember(EmitDefaultValue = false)]
        public string PackageName
        {
            get
            {
                return this.PackageNameField;
            }
            set
            {
                if ((object.ReferenceEquals(this.PackageNameField, value) != true))
                {
                    this.PackageNameField = value;
                    this.RaisePropertyChanged("PackageName");
                }
            }
        }

        [DataMember(EmitDefaultValue = false)]
        public string PackagePublisher
        {
            get
            {
                return this.PackagePublisherField;
            }
            set
            {
                if ((object.ReferenceEquals(this.PackagePublisherField, value) != true))
                {
                    this.PackagePublisherField = value;
                    this.RaisePropertyChanged("PackagePublisher");
                }
            }
        }

        [DataMember(EmitDefaultValue = false, Order = 2)]
        public string PackageAuthor
        {
            get
            {
                return this.PackageAuthorField;
            }
            set
            {
                if ((object.ReferenceEquals(this.PackageAuthorField, value) != true))
                {
                    this.PackageAuthorField = value;
                    this.RaisePropertyChanged("PackageAuthor");
                }
            }
        }

        [DataMember(EmitDefaultValue = false, Order = 3)]
        public string PackageId
        {
            get
            {
                return this.PackageIdField;
            }
            set
            {
                if ((object.ReferenceEquals(this.PackageIdField, value) != true))
                {
                    this.PackageIdField = value;
                    this.RaisePropertyChanged("PackageId");
                }
            }
        }

        [DataMember(EmitDefaultValue = false, Order = 4)]
        public string PackageVersion
        {
            get
            {
                return this.PackageVersionField;
            }
            set
            {
                if ((object.ReferenceEquals(this.PackageVersionField, value) != true))
                {
                    this.PackageVersionField = value;
                    this.RaisePropertyChanged("PackageVersion");
                }
            }
        }

        [DataMember(EmitDefaultValue = false, Order = 5)]
        public string PackageRevision
        {
            get
            {
                return this.PackageRevisionField;
            }
            set
            {
                if ((object.ReferenceEquals(this.PackageRevisionField, value) != true))
                {
                    this.PackageRevisionField = value;
                    this.RaisePropertyChanged("PackageRevision");
                }
            }
        }

        public event PropertyChangedEventHandler PropertyChanged;

        protected void RaisePropertyChanged(string propertyName)
        {
            PropertyChangedEventHandler propertyChanged = this.PropertyChanged;
            if ((propertyChanged != null))
            {
                propertyChanged(this, new PropertyChangedEventArgs(propertyName));
            }
        }
    }

    [DebuggerStepThrough()]
    [GeneratedCode("System.Runtime.Serialization", "4.0.0.0")]
    [DataContract(Name = "PackageInstallStatus", Namespace = "http://melmeto.com/")]
    [Serializable()]
    public class PackageInstallStatus
    {
        [DataMember(IsRequired = true)]
        public bool Complete { get; set; }

        [DataMember(EmitDefaultValue = false)]
        public string Status { get; set; }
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
    [DataContract(Name = "ItemCrc", Namespace = "http://melmeto.com/")]
    [Serializable()]
    public class ItemCrc
    {
        [DataMember(IsRequired = true)]
        public System.Guid ItemId { get; set; }

        [DataMember(IsRequired = true, Order = 1)]
        public uint RevisionCrc { get; set; }
    }

    [Serializable()]
    [CollectionDataContract(Name = "ArrayOfGuid", ItemName = "guid", Namespace = "http://melmeto.com/")]
    [GeneratedCode("System.Runtime.Serialization", "4.0.0.0")]
    public class ArrayOfGuid : System.Collections.Generic.List<System.Guid>
    {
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
