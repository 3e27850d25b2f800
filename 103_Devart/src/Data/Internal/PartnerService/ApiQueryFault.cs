namespace Devart.Data.Internal.PartnerService
{
	using System;
	using System.CodeDom.Compiler;
	using System.ComponentModel;
	using System.Diagnostics;
	using System.Xml.Serialization;

	[Serializable]
	[DebuggerStepThrough]
	[DesignerCategory("code")]
	[XmlInclude(typeof(MalformedQueryFault))]
	[XmlInclude(typeof(InvalidSObjectFault))]
	[XmlInclude(typeof(MalformedSearchFault))]
	[XmlInclude(typeof(InvalidFieldFault))]
	[GeneratedCode("System.Xml", "4.7.2102.0")]
	[XmlType(Namespace = "urn:fault.partner.soap.sforce.com")]
	public class ApiQueryFault : ApiFault
	{
		private int rowField;

		private int columnField;

		[XmlElement(Order = 0)]
		public int row
		{
			get
			{
				return this.rowField;
			}
			set
			{
				this.rowField = value;
				this.RaisePropertyChanged("row");
			}
		}

		[XmlElement(Order = 1)]
		public int column
		{
			get
			{
				return this.columnField;
			}
			set
			{
				this.columnField = value;
				this.RaisePropertyChanged("column");
			}
		}
	}
}
