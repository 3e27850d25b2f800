/*
 * Scalar variant of WsdlType: it adds a MagentoNativeType value alongside the inherited Name.
 */
using System;
using System.Runtime.Serialization;
using System.Reflection;

namespace Devart.Data.Magento
{
	[Obfuscation]
	[DataContract]
	sealed internal class WsdlScalarType : WsdlType
	{
		[DataMember]
		internal MagentoNativeType Type { get; set; }
	}
}
