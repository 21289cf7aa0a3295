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

    [System.Diagnostics.DebuggerStepThroughAttribute()]
    [System.CodeDom.Compiler.GeneratedCodeAttribute("System.ServiceModel", "4.0.0.0")]
    [System.ComponentModel.EditorBrowsableAttribute(System.ComponentModel.EditorBrowsableState.Advanced)]
    [System.Runtime.Serialization.DataContractAttribute(Namespace="http://melmeto.com/")]
    public partial class GetItemPathRequestBody {
        
        [System.Runtime.Serialization.DataMemberAttribute(EmitDefaultValue=false, Order=0)]
        public string sitecoreDatabase;
        
        [System.Runtime.Serialization.DataMemberAttribute(EmitDefaultValue=false, Order=1)]
        public string accessGuid;
        
        [System.Runtime.Serialization.DataMemberAttribute(Order=2)]
        public System.Guid itemId;
        
        public GetItemPathRequestBody() {
        }
        
        public GetItemPathRequestBody(string sitecoreDatabase, string accessGuid, System.Guid itemId) {
            this.sitecoreDatabase = sitecoreDatabase;
            this.accessGuid = accessGuid;
            this.itemId = itemId;
        }
    }
    
    [System.Diagnostics.DebuggerStepThroughAttribute()]
    [System.CodeDom.Compiler.GeneratedCodeAttribute("System.ServiceModel", "4.0.0.0")]
    [System.ComponentModel.EditorBrowsableAttribute(System.ComponentModel.EditorBrowsableState.Advanced)]
    [System.Runtime.Serialization.DataContractAttribute(Namespace="http://melmeto.com/")]
    public partial class GetItemIconRequestBody {
        
        [System.Runtime.Serialization.DataMemberAttribute(EmitDefaultValue=false, Order=0)]
        public string sitecoreDatabase;
        
        [System.Runtime.Serialization.DataMemberAttribute(EmitDefaultValue=false, Order=1)]
        public string accessGuid;
        
        [System.Runtime.Serialization.DataMemberAttribute(EmitDefaultValue=false, Order=2)]
        public string itemIdOrPath;
        
        public GetItemIconRequestBody() {
        }
        
        public GetItemIconRequestBody(string sitecoreDatabase, string accessGuid, string itemIdOrPath) {
            this.sitecoreDatabase = sitecoreDatabase;
            this.accessGuid = accessGuid;
            this.itemIdOrPath = itemIdOrPath;
        }
    }
    
    [System.Diagnostics.DebuggerStepThroughAttribute()]
    [System.CodeDom.Compiler.GeneratedCodeAttribute("System.ServiceModel", "4.0.0.0")]
    [System.ComponentModel.EditorBrowsableAttribute(System.ComponentModel.EditorBrowsableState.Advanced)]
    [System.ServiceModel.MessageContractAttribute(IsWrapped=false)]
    public partial class GetItemIconResponse {
        
        [System.ServiceModel.MessageBodyMemberAttribute(Name="GetItemIconResponse", Namespace="http://melmeto.com/", Order=0)]
        public SollaRo.SitecoreProject.Tasks.SitecoreConnector.GetItemIconResponseBody Body;
        
        public GetItemIconResponse() {
        }
        
        public GetItemIconResponse(SollaRo.SitecoreProject.Tasks.SitecoreConnector.GetItemIconResponseBody Body) {
            this.Body = Body;
        }
    }
    
    [System.Diagnostics.DebuggerStepThroughAttribute()]
    [System.CodeDom.Compiler.GeneratedCodeAttribute("System.ServiceModel", "4.0.0.0")]
    [System.ComponentModel.EditorBrowsableAttribute(System.ComponentModel.EditorBrowsableState.Advanced)]
    [System.Runtime.Serialization.DataContractAttribute(Namespace="http://melmeto.com/")]
    public partial class GetChildrenRequestBody {
        
        [System.Runtime.Serialization.DataMemberAttribute(EmitDefaultValue=false, Order=0)]
        public string sitecoreDatabase;
        
        [System.Runtime.Serialization.DataMemberAttribute(EmitDefaultValue=false, Order=1)]
        public string accessGuid;
        
        [System.Runtime.Serialization.DataMemberAttribute(EmitDefaultValue=false, Order=2)]
        public string itemIdOrPath;
        
        public GetChildrenRequestBody() {
        }
        
        public GetChildrenRequestBody(string sitecoreDatabase, string accessGuid, string itemIdOrPath) {
            this.sitecoreDatabase = sitecoreDatabase;
            this.accessGuid = accessGuid;
            this.itemIdOrPath = itemIdOrPath;
        }
    }
    
    [System.Diagnostics.DebuggerStepThroughAttribute()]
    [System.CodeDom.Compiler.GeneratedCodeAttribute("System.ServiceModel", "4.0.0.0")]
    [System.ComponentModel.EditorBrowsableAttribute(System.ComponentModel.EditorBrowsableState.Advanced)]
    [System.Runtime.Serialization.DataContractAttribute(Namespace="http://melmeto.com/")]
    public partial class LoadItemRequestBody {
        
        [System.Runtime.Serialization.DataMemberAttribute(EmitDefaultValue=false, Order=0)]
        public string key;
        
        [System.Runtime.Serialization.DataMemberAttribute(EmitDefaultValue=false, Order=1)]
        public string sitecoreDatabase;
        
        [System.Runtime.Serialization.DataMemberAttribute(EmitDefaultValue=false, Order=2)]
        public string accessGuid;
        
        [System.Runtime.Serialization.DataMemberAttribute(EmitDefaultValue=false, Order=3)]
        public string itemPath;
        
        [System.Runtime.Serialization.DataMemberAttribute(EmitDefaultValue=false, Order=4)]
        public byte[] definition;
        
        public LoadItemRequestBody() {
        }
        
        public LoadItemRequestBody(string key, string sitecoreDatabase, string accessGuid, string itemPath, byte[] definition) {
            this.key = key;
            this.sitecoreDatabase = sitecoreDatabase;
            this.accessGuid = accessGuid;
            this.itemPath = itemPath;
            this.definition = definition;
        }
    }
    
    [System.Diagnostics.DebuggerStepThroughAttribute()]
    [System.CodeDom.Compiler.GeneratedCodeAttribute("System.ServiceModel", "4.0.0.0")]
    [System.ComponentModel.EditorBrowsableAttribute(System.ComponentModel.EditorBrowsableState.Advanced)]
    [System.ServiceModel.MessageContractAttribute(IsWrapped=false)]
    public partial class LoadItemResponse {
        
        [System.ServiceModel.MessageBodyMemberAttribute(Name="LoadItemResponse", Namespace="http://melmeto.com/", Order=0)]
        public SollaRo.SitecoreProject.Tasks.SitecoreConnector.LoadItemResponseBody Body;
        
        public LoadItemResponse() {
        }
        
        public LoadItemResponse(SollaRo.SitecoreProject.Tasks.SitecoreConnector.LoadItemResponseBody Body) {
            this.Body = Body;
        }
    }
    
    [System.Diagnostics.DebuggerStepThroughAttribute()]
    [System.CodeDom.Compiler.GeneratedCodeAttribute("System.ServiceModel", "4.0.0.0")]
    [System.ComponentModel.EditorBrowsableAttribute(System.ComponentModel.EditorBrowsableState.Advanced)]
    [System.ServiceModel.MessageContractAttribute(IsWrapped=false)]
    public partial class LoadItemFieldRequest {
        
        [System.ServiceModel.MessageBodyMemberAttribute(Name="LoadItemField", Namespace="http://melmeto.com/", Order=0)]
        public SollaRo.SitecoreProject.Tasks.SitecoreConnector.LoadItemFieldRequestBody Body;
        
        public LoadItemFieldRequest() {
        }
        
        public LoadItemFieldRequest(SollaRo.SitecoreProject.Tasks.SitecoreConnector.LoadItemFieldRequestBody Body) {
            this.Body = Body;
        }
    }
    
    [System.Diagnostics.DebuggerStepThroughAttribute()]
    [System.CodeDom.Compiler.GeneratedCodeAttribute("System.ServiceModel", "4.0.0.0")]
    [System.ComponentModel.EditorBrowsableAttribute(System.ComponentModel.EditorBrowsableState.Advanced)]
    [System.Runtime.Serialization.DataContractAttribute(Namespace="http://melmeto.com/")]
    public partial class LoadItemFieldRequestBody {
        
        [System.Runtime.Serialization.DataMemberAttribute(EmitDefaultValue=false, Order=0)]
        public string key;
        
        [System.Runtime.Serialization.DataMemberAttribute(EmitDefaultValue=false, Order=1)]
        public string sitecoreDatabase;
        
        [System.Runtime.Serialization.DataMemberAttribute(EmitDefaultValue=false, Order=2)]
        public string accessGuid;
        
        [System.Runtime.Serialization.DataMemberAttribute(EmitDefaultValue=false, Order=3)]
        public string itemIdOrPath;
        
        [System.Runtime.Serialization.DataMemberAttribute(EmitDefaultValue=false, Order=4)]
        public string languageName;
        
        [System.Runtime.Serialization.DataMemberAttribute(EmitDefaultValue=false, Order=5)]
        public System.Nullable<int> version;
        
        [System.Runtime.Serialization.DataMemberAttribute(EmitDefaultValue=false, Order=6)]
        public string fieldIdOrName;
        
        [System.Runtime.Serialization.DataMemberAttribute(EmitDefaultValue=false, Order=7)]
        public string fieldValue;
        
        public LoadItemFieldRequestBody() {
        }
        
        public LoadItemFieldRequestBody(string key, string sitecoreDatabase, string accessGuid, string itemIdOrPath, string languageName, System.Nullable<int> version, string fieldIdOrName, string fieldValue) {
            this.key = key;
            this.sitecoreDatabase = sitecoreDatabase;
            this.accessGuid = accessGuid;
            this.itemIdOrPath = itemIdOrPath;
            this.languageName = languageName;
            this.version = version;
            this.fieldIdOrName = fieldIdOrName;
            this.fieldValue = fieldValue;
        }
    }
    
    [System.Diagnostics.DebuggerStepThroughAttribute()]
    [System.CodeDom.Compiler.GeneratedCodeAttribute("System.ServiceModel", "4.0.0.0")]
    [System.ComponentModel.EditorBrowsableAttribute(System.ComponentModel.EditorBrowsableState.Advanced)]
    [System.ServiceModel.MessageContractAttribute(IsWrapped=false)]
    public partial class LoadItemFieldResponse {
        
        [System.ServiceModel.MessageBodyMemberAttribute(Name="LoadItemFieldResponse", Namespace="http://melmeto.com/", Order=0)]
        public SollaRo.SitecoreProject.Tasks.SitecoreConnector.LoadItemFieldResponseBody Body;
        
        public LoadItemFieldResponse() {
        }
        
        public LoadItemFieldResponse(SollaRo.SitecoreProject.Tasks.SitecoreConnector.LoadItemFieldResponseBody Body) {
            this.Body = Body;
        }
    }
    
    [System.Diagnostics.DebuggerStepThroughAttribute()]
    [System.CodeDom.Compiler.GeneratedCodeAttribute("System.ServiceModel", "4.0.0.0")]
    [System.ComponentModel.EditorBrowsableAttribute(System.ComponentModel.EditorBrowsableState.Advanced)]
    [System.Runtime.Serialization.DataContractAttribute(Namespace="http://melmeto.com/")]
    public partial class LoadItemFieldResponseBody {
        
        [System.Runtime.Serialization.DataMemberAttribute(Order=0)]
        public bool LoadItemFieldResult;
        
        public LoadItemFieldResponseBody() {
        }
        
        public LoadItemFieldResponseBody(bool LoadItemFieldResult) {
            this.LoadItemFieldResult = LoadItemFieldResult;
        }
    }
    
    [System.Diagnostics.DebuggerStepThroughAttribute()]
    [System.CodeDom.Compiler.GeneratedCodeAttribute("System.ServiceModel", "4.0.0.0")]
    [System.ComponentModel.EditorBrowsableAttribute(System.ComponentModel.EditorBrowsableState.Advanced)]
    [System.Runtime.Serialization.DataContractAttribute(Namespace="http://melmeto.com/")]
    public partial class DeleteItemRequestBody {
        
        [System.Runtime.Serialization.DataMemberAttribute(EmitDefaultValue=false, Order=0)]
        public string key;
        
        [System.Runtime.Serialization.DataMemberAttribute(EmitDefaultValue=false, Order=1)]
        public string sitecoreDatabase;
        
        [System.Runtime.Serialization.DataMemberAttribute(EmitDefaultValue=false, Order=2)]
        public string accessGuid;
        
        [System.Runtime.Serialization.DataMemberAttribute(EmitDefaultValue=false, Order=3)]
        public string itemPath;
        
        [System.Runtime.Serialization.DataMemberAttribute(Order=4)]
        public DeleteActions action;
        
        public DeleteItemRequestBody() {
        }
        
        public DeleteItemRequestBody(string key, string sitecoreDatabase, string accessGuid, string itemPath, DeleteActions action) {
            this.key = key;
            this.sitecoreDatabase = sitecoreDatabase;
            this.accessGuid = accessGuid;
            this.itemPath = itemPath;
            this.action = action;
        }
    }
    
    [System.Diagnostics.DebuggerStepThroughAttribute()]
    [System.CodeDom.Compiler.GeneratedCodeAttribute("System.ServiceModel", "4.0.0.0")]
    [System.ComponentModel.EditorBrowsableAttribute(System.ComponentModel.EditorBrowsableState.Advanced)]
    [System.ServiceModel.MessageContractAttribute(IsWrapped=false)]
    public partial class DeleteItemResponse {
        
        [System.ServiceModel.MessageBodyMemberAttribute(Name="DeleteItemResponse", Namespace="http://melmeto.com/", Order=0)]
        public SollaRo.SitecoreProject.Tasks.SitecoreConnector.DeleteItemResponseBody Body;
        
        public DeleteItemResponse() {
        }
        
        public DeleteItemResponse(SollaRo.SitecoreProject.Tasks.SitecoreConnector.DeleteItemResponseBody Body) {
            this.Body = Body;
        }
    }
    
    [System.Diagnostics.DebuggerStepThroughAttribute()]
    [System.CodeDom.Compiler.GeneratedCodeAttribute("System.ServiceModel", "4.0.0.0")]
    [System.ComponentModel.EditorBrowsableAttribute(System.ComponentModel.EditorBrowsableState.Advanced)]
    [System.Runtime.Serialization.DataContractAttribute(Namespace="http://melmeto.com/")]
    public partial class DeleteItemResponseBody {
        
        [System.Runtime.Serialization.DataMemberAttribute(Order=0)]
        public bool DeleteItemResult;
        
        public DeleteItemResponseBody() {
        }
        
        public DeleteItemResponseBody(bool DeleteItemResult) {
            this.DeleteItemResult = DeleteItemResult;
        }
    }
    
    [System.Diagnostics.DebuggerStepThroughAttribute()]
    [System.CodeDom.Compiler.GeneratedCodeAttribute("System.ServiceModel", "4.0.0.0")]
    [System.ComponentModel.EditorBrowsableAttribute(System.ComponentModel.EditorBrowsableState.Advanced)]
    [System.Runtime.Serialization.DataContractAttribute(Namespace="http://melmeto.com/")]
    public partial class HasChildrenRequestBody {
        
        [System.Runtime.Serialization.DataMemberAttribute(EmitDefaultValue=false, Order=0)]
        public string sitecoreDatabase;
        
        [System.Runtime.Serialization.DataMemberAttribute(EmitDefaultValue=false, Order=1)]
        public string accessGuid;
        
        [System.Runtime.Serialization.DataMemberAttribute(EmitDefaultValue=false, Order=2)]
        public string itemIdOrPath;
        
        public HasChildrenRequestBody() {
        }
        
        public HasChildrenRequestBody(string sitecoreDatabase, string accessGuid, string itemIdOrPath) {
            this.sitecoreDatabase = sitecoreDatabase;
            this.accessGuid = accessGuid;
            this.itemIdOrPath = itemIdOrPath;
        }
    }
    
    [System.Diagnostics.DebuggerStepThroughAttribute()]
    [System.CodeDom.Compiler.GeneratedCodeAttribute("System.ServiceModel", "4.0.0.0")]
    [System.ComponentModel.EditorBrowsableAttribute(System.ComponentModel.EditorBrowsableState.Advanced)]
    [System.Runtime.Serialization.DataContractAttribute(Namespace="http://melmeto.com/")]
    public partial class ItemExistsRequestBody {
        
        [System.Runtime.Serialization.DataMemberAttribute(EmitDefaultValue=false, Order=0)]
        public string sitecoreDatabase;
        
        [System.Runtime.Serialization.DataMemberAttribute(EmitDefaultValue=false, Order=1)]
        public string accessGuid;
        
        [System.Runtime.Serialization.DataMemberAttribute(EmitDefaultValue=false, Order=2)]
        public string itemIdOrPath;
        
        public ItemExistsRequestBody() {
        }
        
        public ItemExistsRequestBody(string sitecoreDatabase, string accessGuid, string itemIdOrPath) {
            this.sitecoreDatabase = sitecoreDatabase;
            this.accessGuid = accessGuid;
            this.itemIdOrPath = itemIdOrPath;
        }
    }
    
    [System.Diagnostics.DebuggerStepThroughAttribute()]
    [System.CodeDom.Compiler.GeneratedCodeAttribute("System.ServiceModel", "4.0.0.0")]
    [System.ComponentModel.EditorBrowsableAttribute(System.ComponentModel.EditorBrowsableState.Advanced)]
    [System.ServiceModel.MessageContractAttribute(IsWrapped=false)]
    public partial class ItemExistsResponse {
        
        [System.ServiceModel.MessageBodyMemberAttribute(Name="ItemExistsResponse", Namespace="http://melmeto.com/", Order=0)]
        public SollaRo.SitecoreProject.Tasks.SitecoreConnector.ItemExistsResponseBody Body;
        
        public ItemExistsResponse() {
        }
        
        public ItemExistsResponse(SollaRo.SitecoreProject.Tasks.SitecoreConnector.ItemExistsResponseBody Body) {
            this.Body = Body;
        }
    }
    
    [System.Diagnostics.DebuggerStepThroughAttribute()]
    [System.CodeDom.Compiler.GeneratedCodeAttribute("System.ServiceModel", "4.0.0.0")]
    [System.ComponentModel.EditorBrowsableAttribute(System.ComponentModel.EditorBrowsableState.Advanced)]
    [System.Runtime.Serialization.DataContractAttribute(Namespace="http://melmeto.com/")]
    public partial class ClearCacheResponseBody {
        
        public ClearCacheResponseBody() {
        }
            }
    
    [System.Diagnostics.DebuggerStepThroughAttribute()]
    [System.CodeDom.Compiler.GeneratedCodeAttribute("System.ServiceModel", "4.0.0.0")]
    [System.ComponentModel.EditorBrowsableAttribute(System.ComponentModel.EditorBrowsableState.Advanced)]
    [System.ServiceModel.MessageContractAttribute(IsWrapped=false)]
    public partial class UnlockRequest {
        
        [System.ServiceModel.MessageBodyMemberAttribute(Name="Unlock", Namespace="http://melmeto.com/", Order=0)]
        public SollaRo.SitecoreProject.Tasks.SitecoreConnector.UnlockRequestBody Body;
        
        public UnlockRequest() {
        }
        
        public UnlockRequest(SollaRo.SitecoreProject.Tasks.SitecoreConnector.UnlockRequestBody Body) {
            this.Body = Body;
        }
    }
    
    [System.Diagnostics.DebuggerStepThroughAttribute()]
    [System.CodeDom.Compiler.GeneratedCodeAttribute("System.ServiceModel", "4.0.0.0")]
    [System.ComponentModel.EditorBrowsableAttribute(System.ComponentModel.EditorBrowsableState.Advanced)]
    [System.Runtime.Serialization.DataContractAttribute(Namespace="http://melmeto.com/")]
    public partial class UnlockRequestBody {
        
        [System.Runtime.Serialization.DataMemberAttribute(EmitDefaultValue=false, Order=0)]
        public string key;
        
        public UnlockRequestBody() {
        }
        
        public UnlockRequestBody(string key) {
            this.key = key;
        }
    }
}
