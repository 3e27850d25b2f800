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
	[GeneratedCode("System.Xml", "4.7.2102.0")]
	[XmlType(Namespace = "urn:fault.partner.soap.sforce.com")]
	public class InvalidIdFault : ApiFault
	{
	}
}
