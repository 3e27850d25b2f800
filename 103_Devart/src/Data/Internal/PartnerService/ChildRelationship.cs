namespace Devart.Data.Internal.PartnerService
{
	using System;
	using System.CodeDom.Compiler;
	using System.ComponentModel;
	using System.Diagnostics;
	using System.Xml.Serialization;
	using System.Threading;

	[Serializable]
	[DebuggerStepThrough]
	[DesignerCategory("code")]
	[GeneratedCode("System.Xml", "4.7.2102.0")]
	[XmlType(Namespace = "urn:partner.soap.sforce.com")]
	public class ChildRelationship : INotifyPropertyChanged
	{
		private bool cascadeDeleteField;

		private string childSObjectField;

		private bool deprecatedAndHiddenField;

		private string fieldField;

		private string[] junctionIdListNamesField;

		private string[] junctionReferenceToField;

		private string relationshipNameField;

		private bool restrictedDeleteField;

		private bool restrictedDeleteSpecifiedField;

		private PropertyChangedEventHandler propertyChanged;

		[XmlElement(Order = 0)]
		public bool cascadeDelete
		{
			get
			{
				return this.cascadeDeleteField;
			}
			set
			{
				this.cascadeDeleteField = value;
				this.RaisePropertyChanged("cascadeDelete");
			}
		}

		[XmlElement(Order = 1)]
		public string childSObject
		{
			get
			{
				return this.childSObjectField;
			}
			set
			{
				this.childSObjectField = value;
				this.RaisePropertyChanged("childSObject");
			}
		}

		[XmlElement(Order = 2)]
		public bool deprecatedAndHidden
		{
			get
			{
				return this.deprecatedAndHiddenField;
			}
			set
			{
				this.deprecatedAndHiddenField = value;
				this.RaisePropertyChanged("deprecatedAndHidden");
			}
		}

		[XmlElement(Order = 3)]
		public string @field
		{
			get
			{
				return this.fieldField;
			}
			set
			{
				this.fieldField = value;
				this.RaisePropertyChanged("field");
			}
		}

		[XmlElement("junctionIdListNames", IsNullable = true, Order = 4)]
		public string[] junctionIdListNames
		{
			get
			{
				return this.junctionIdListNamesField;
			}
			set
			{
				this.junctionIdListNamesField = value;
				this.RaisePropertyChanged("junctionIdListNames");
			}
		}

		[XmlElement("junctionReferenceTo", IsNullable = true, Order = 5)]
		public string[] junctionReferenceTo
		{
			get
			{
				return this.junctionReferenceToField;
			}
			set
			{
				this.junctionReferenceToField = value;
				this.RaisePropertyChanged("junctionReferenceTo");
			}
		}

		[XmlElement(Order = 6)]
		public string relationshipName
		{
			get
			{
				return this.relationshipNameField;
			}
			set
			{
				this.relationshipNameField = value;
				this.RaisePropertyChanged("relationshipName");
			}
		}

		[XmlElement(Order = 7)]
		public bool restrictedDelete
		{
			get
			{
				return this.restrictedDeleteField;
			}
			set
			{
				this.restrictedDeleteField = value;
				this.RaisePropertyChanged("restrictedDelete");
			}
		}

		[XmlIgnore]
		public bool restrictedDeleteSpecified
		{
			get
			{
				return this.restrictedDeleteSpecifiedField;
			}
			set
			{
				this.restrictedDeleteSpecifiedField = value;
				this.RaisePropertyChanged("restrictedDeleteSpecified");
			}
		}

		public event PropertyChangedEventHandler PropertyChanged
		{
			add
			{
				PropertyChangedEventHandler propertyChangedEventHandler = this.propertyChanged;
				PropertyChangedEventHandler propertyChangedEventHandler2;
				do
				{
					propertyChangedEventHandler2 = propertyChangedEventHandler;
					PropertyChangedEventHandler value2 = (PropertyChangedEventHandler)Delegate.Combine(propertyChangedEventHandler2, value);
					propertyChangedEventHandler = Interlocked.CompareExchange<PropertyChangedEventHandler>(ref this.propertyChanged, value2, propertyChangedEventHandler2);
				}
				while (propertyChangedEventHandler != propertyChangedEventHandler2);
			}
			remove
			{
				PropertyChangedEventHandler propertyChangedEventHandler = this.propertyChanged;
				PropertyChangedEventHandler propertyChangedEventHandler2;
				do
				{
					propertyChangedEventHandler2 = propertyChangedEventHandler;
					PropertyChangedEventHandler value2 = (PropertyChangedEventHandler)Delegate.Remove(propertyChangedEventHandler2, value);
					propertyChangedEventHandler = Interlocked.CompareExchange<PropertyChangedEventHandler>(ref this.propertyChanged, value2, propertyChangedEventHandler2);
				}
				while (propertyChangedEventHandler != propertyChangedEventHandler2);
			}
		}

		protected void RaisePropertyChanged(string propertyName)
		{
			PropertyChangedEventHandler propertyChangedEventHandler = this.propertyChanged;
			if (propertyChangedEventHandler != null)
			{
				propertyChangedEventHandler(this, new PropertyChangedEventArgs(propertyName));
			}
		}
	}
}
