/*
 * Data contract pairing a member's name with its type, both held as plain strings.
 */
using System;
using System.Runtime.Serialization;
using System.Reflection;

namespace Devart.Data.Magento
{
	[Obfuscation]
	[DataContract]
	sealed internal class WsdlComplexTypeMember
	{
		[DataMember]
		internal string Name { get; set; }

		[DataMember]
		internal string Type { get; set; }
	}
}
