using System;
using System.CodeDom.Compiler;
using System.ComponentModel;
using System.Diagnostics;
using System.Runtime.Serialization;

namespace LicenseModels
{
	[LicenseProvider(typeof(ProductLicenseProvider))]
	[DataContract(Name="LicenseStatusRequest", Namespace="http://schemas.datacontract.org/2004/07/Devart.DataLayer.Models")]
	[GeneratedCode("System.Runtime.Serialization", "4.0.0.0")]
	[Serializable]
	[DebuggerStepThrough]
	internal class LicenseStatusRequest : IExtensibleDataObject, INotifyPropertyChanged
	{
		public event PropertyChangedEventHandler PropertyChanged;

		[NonSerialized]
		private ExtensionDataObject extensionDataField;

		[OptionalField]
		private string editionField;

		[OptionalField]
		private string hardwareIdField;

		[OptionalField]
		private string licenseNumberField;

		[OptionalField]
		private string productField;

		static LicenseStatusRequest()
		{
			LicenseManager.Validate(typeof(LicenseStatusRequest));
		}

		[Browsable(false)]
		public ExtensionDataObject ExtensionData
		{
			get
			{
				return extensionDataField;
			}
			set
			{
				extensionDataField = value;
			}
		}

		[DataMember]
		internal string Edition
		{
			get
			{
				return editionField;
			}
			set
			{
				if (!ReferenceEquals(editionField, value))
				{
					editionField = value;
					OnPropertyChanged("Edition");
				}
			}
		}

		[DataMember]
		internal string HardwareId
		{
			get
			{
				return hardwareIdField;
			}
			set
			{
				if (!ReferenceEquals(hardwareIdField, value))
				{
					hardwareIdField = value;
					OnPropertyChanged("HardwareId");
				}
			}
		}

		[DataMember]
		internal string LicenseNumber
		{
			get
			{
				return licenseNumberField;
			}
			set
			{
				if (!ReferenceEquals(licenseNumberField, value))
				{
					licenseNumberField = value;
					OnPropertyChanged("LicenseNumber");
				}
			}
		}

		[DataMember]
		internal string Product
		{
			get
			{
				return productField;
			}
			set
			{
				if (!ReferenceEquals(productField, value))
				{
					productField = value;
					OnPropertyChanged("Product");
				}
			}
		}

		protected void OnPropertyChanged(string propertyName)
		{
			PropertyChangedEventHandler propertyChanged = this.PropertyChanged;
			if (propertyChanged != null)
			{
				propertyChanged(this, new PropertyChangedEventArgs(propertyName));
			}
		}
	}
}
