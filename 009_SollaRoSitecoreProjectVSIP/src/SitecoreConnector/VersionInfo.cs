namespace SollaRo.SitecoreProject.VSIP.SitecoreConnector
{
    using Microsoft.VisualStudio.Shell;
    using System;
    using Microsoft.VisualStudio.Designer.Interfaces;
using System.CodeDom.Compiler;
using System.Diagnostics;
using System.ServiceModel;
using System.Runtime.Serialization;
    using SollaRo.SitecoreProject;
    using System.ComponentModel;
    using System.Runtime.CompilerServices;

    [Serializable]
    [GeneratedCode("System.Runtime.Serialization", "4.0.0.0")]
    [DebuggerStepThrough()]
    [DataContract(Name="VersionInfo", Namespace="http://vendor.example/")]
    public class VersionInfo : object, IExtensibleDataObject, INotifyPropertyChanged {
        
        [NonSerializedAttribute()]
        private ExtensionDataObject extensionDataField;
        
        private int MajorVersionField;
        
        private int MinorVersionField;
        
        private int FileBuildField;
        
        private int FileRevisionField;
        
        public event PropertyChangedEventHandler PropertyChanged;
        
        [Browsable(false)]
        public ExtensionDataObject ExtensionData {
            get {
                return this.extensionDataField;
            }
            set {
                this.extensionDataField = value;
            }
        }
        
        [DataMember(IsRequired=true)]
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
        
        [DataMember(IsRequired=true)]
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
        
        [DataMember(IsRequired=true, Order=2)]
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
        
        [DataMember(IsRequired=true, Order=3)]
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
        
        protected void RaisePropertyChanged(string propertyName) {
            PropertyChangedEventHandler propertyChanged = this.PropertyChanged;
            if ((propertyChanged != null)) {
                propertyChanged(this, new PropertyChangedEventArgs(propertyName));
            }
        }
    }
}
