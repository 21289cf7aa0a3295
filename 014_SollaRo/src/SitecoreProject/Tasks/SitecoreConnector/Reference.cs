#pragma warning disable 1591

namespace SollaRo.SitecoreProject.Tasks.SitecoreConnector {
    
    
    [System.Diagnostics.DebuggerStepThroughAttribute()]
    [System.CodeDom.Compiler.GeneratedCodeAttribute("System.ServiceModel", "4.0.0.0")]
    [System.ComponentModel.EditorBrowsableAttribute(System.ComponentModel.EditorBrowsableState.Advanced)]
    [System.ServiceModel.MessageContractAttribute(IsWrapped=false)]
    public partial class UnlockResponse {
        
        [System.ServiceModel.MessageBodyMemberAttribute(Order=0, Name="UnlockResponse", Namespace="http://melmeto.com/")]
        public SollaRo.SitecoreProject.Tasks.SitecoreConnector.UnlockResponseBody Body;
        
        public UnlockResponse() {
        }
        
        public UnlockResponse(SollaRo.SitecoreProject.Tasks.SitecoreConnector.UnlockResponseBody Body) {
            this.Body = Body;
        }
    }
    
    [System.SerializableAttribute()]
    [System.Diagnostics.DebuggerStepThroughAttribute()]
    [System.CodeDom.Compiler.GeneratedCodeAttribute("System.Runtime.Serialization", "4.0.0.0")]
    [System.Runtime.Serialization.DataContractAttribute(Namespace="http://melmeto.com/", Name="VersionInfo")]
    public partial class VersionInfo : object, System.ComponentModel.INotifyPropertyChanged, System.Runtime.Serialization.IExtensibleDataObject {
        
        [System.NonSerializedAttribute()]
        private System.Runtime.Serialization.ExtensionDataObject extensionDataField;
        
        private int MajorVersionField;
        
        private int MinorVersionField;
        
        private int FileBuildField;
        
        private int FileRevisionField;
        
        private System.ComponentModel.PropertyChangedEventHandler PropertyChangedField;
        
        public VersionInfo() {
        }
        
        [System.ComponentModel.BrowsableAttribute(false)]
        public System.Runtime.Serialization.ExtensionDataObject ExtensionData {
            get {
                return this.extensionDataField;
            }
            set {
                this.extensionDataField = value;
            }
        }
        
        [System.Runtime.Serialization.DataMemberAttribute(IsRequired=true)]
        public int MajorVersion {
            get {
                return this.MajorVersionField;
            }
            set {
                if ((this.MajorVersionField.Equals(value) != true)) {
                    this.MajorVersionField = value;
                    this.RaisePropertyChanged("MajorVersion");
                }
            }
        }
        
        [System.Runtime.Serialization.DataMemberAttribute(IsRequired=true)]
        public int MinorVersion {
            get {
                return this.MinorVersionField;
            }
            set {
                if ((this.MinorVersionField.Equals(value) != true)) {
                    this.MinorVersionField = value;
                    this.RaisePropertyChanged("MinorVersion");
                }
            }
        }
        
        [System.Runtime.Serialization.DataMemberAttribute(IsRequired=true, Order=2)]
        public int FileBuild {
            get {
                return this.FileBuildField;
            }
            set {
                if ((this.FileBuildField.Equals(value) != true)) {
                    this.FileBuildField = value;
                    this.RaisePropertyChanged("FileBuild");
                }
            }
        }
        
        [System.Runtime.Serialization.DataMemberAttribute(IsRequired=true, Order=3)]
        public int FileRevision {
            get {
                return this.FileRevisionField;
            }
            set {
                if ((this.FileRevisionField.Equals(value) != true)) {
                    this.FileRevisionField = value;
                    this.RaisePropertyChanged("FileRevision");
                }
            }
        }
        
        public event System.ComponentModel.PropertyChangedEventHandler PropertyChanged {
            add {
                System.ComponentModel.PropertyChangedEventHandler handler = this.PropertyChangedField;
                System.ComponentModel.PropertyChangedEventHandler prevHandler;
                do {
                    prevHandler = handler;
                    System.ComponentModel.PropertyChangedEventHandler newHandler = ((System.ComponentModel.PropertyChangedEventHandler)(System.Delegate.Combine(prevHandler, value)));
                    handler = System.Threading.Interlocked.CompareExchange(ref this.PropertyChangedField, newHandler, prevHandler);
                } while ((object.ReferenceEquals(handler, prevHandler) != true));
            }
            remove {
                System.ComponentModel.PropertyChangedEventHandler handler = this.PropertyChangedField;
                System.ComponentModel.PropertyChangedEventHandler prevHandler;
                do {
                    prevHandler = handler;
                    System.ComponentModel.PropertyChangedEventHandler newHandler = ((System.ComponentModel.PropertyChangedEventHandler)(System.Delegate.Remove(prevHandler, value)));
                    handler = System.Threading.Interlocked.CompareExchange(ref this.PropertyChangedField, newHandler, prevHandler);
                } while ((object.ReferenceEquals(handler, prevHandler) != true));
            }
        }
        
        protected void RaisePropertyChanged(string propertyName) {
            System.ComponentModel.PropertyChangedEventHandler propertyChanged = this.PropertyChangedField;
            if ((propertyChanged != null)) {
                propertyChanged(this, new System.ComponentModel.PropertyChangedEventArgs(propertyName));
            }
        }
    }
    
    [System.Diagnostics.DebuggerStepThroughAttribute()]
    [System.CodeDom.Compiler.GeneratedCodeAttribute("System.ServiceModel", "4.0.0.0")]
    [System.ComponentModel.EditorBrowsableAttribute(System.ComponentModel.EditorBrowsableState.Advanced)]
    [System.Runtime.Serialization.DataContractAttribute(Namespace="http://melmeto.com/")]
    public partial class VersionResponseBody {
        
        [System.Runtime.Serialization.DataMemberAttribute(Order=0, EmitDefaultValue=false)]
        public SollaRo.SitecoreProject.Tasks.SitecoreConnector.VersionInfo VersionResult;
        
        public VersionResponseBody() {
        }
        
        public VersionResponseBody(SollaRo.SitecoreProject.Tasks.SitecoreConnector.VersionInfo VersionResult) {
            this.VersionResult = VersionResult;
        }
    }
}

#pragma warning restore 1591
