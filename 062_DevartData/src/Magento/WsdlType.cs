/*
 * Abstract data-contract base that gives every WSDL type variant a Name.
 */
using System.Runtime.Serialization;
using System.Reflection;

namespace Devart.Data.Magento
{
	[Obfuscation]
	[DataContract]
	[KnownType(typeof(WsdlEnum))]
	[KnownType(typeof(WsdlArray))]
	[KnownType(typeof(WsdlComplexType))]
	[KnownType(typeof(WsdlScalarType))]
	abstract internal class WsdlType
	{
		[DataMember]
		internal string Name { get; set; }
	}
}
