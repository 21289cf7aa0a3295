using System;
using System.Runtime.Serialization;

namespace SollaRo.SitecoreProject.VSIP.ProductInfo
{
	[DataContract(Namespace = "http://www.melmeto.com/Services", Name = "ProductVersionInfo")]
	[System.CodeDom.Compiler.GeneratedCodeAttribute("System.Runtime.Serialization", "4.0.0.0")]
	[System.Diagnostics.DebuggerStepThroughAttribute()]
	[Serializable()]
	public class ProductVersionInfo : object, System.Runtime.Serialization.IExtensibleDataObject, System.ComponentModel.INotifyPropertyChanged
	{
		
		[System.NonSerializedAttribute()]
		private System.Runtime.Serialization.ExtensionDataObject extensionDataField;
		
		[System.Runtime.Serialization.OptionalFieldAttribute()]
		private string VersionNumberField;
		
		private bool NewerVersionField;
		
		[global::System.ComponentModel.BrowsableAttribute(false)]
		public System.Runtime.Serialization.ExtensionDataObject ExtensionData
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
		
		[System.Runtime.Serialization.DataMemberAttribute(EmitDefaultValue=false)]
		public string VersionNumber
		{
			get
			{
				return this.VersionNumberField;
			}
			set
			{
				if ((object.ReferenceEquals(this.VersionNumberField, value) != true))
				{
					this.VersionNumberField = value;
					this.RaisePropertyChanged("VersionNumber");
				}
			}
		}
		
		[System.Runtime.Serialization.DataMemberAttribute(IsRequired=true)]
		public bool NewerVersion
		{
			get
			{
				return this.NewerVersionField;
			}
			set
			{
				if ((this.NewerVersionField.Equals(value) != true))
				{
					this.NewerVersionField = value;
					this.RaisePropertyChanged("NewerVersion");
				}
			}
		}

		public event System.ComponentModel.PropertyChangedEventHandler PropertyChanged;

		protected void RaisePropertyChanged(string propertyName)
		{
			System.ComponentModel.PropertyChangedEventHandler propertyChanged = this.PropertyChanged;
			if ((propertyChanged != null))
			{
				propertyChanged(this, new System.ComponentModel.PropertyChangedEventArgs(propertyName));
			}
		}
	}
}
