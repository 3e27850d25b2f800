/*
 * Data contracts for Magento type metadata serialized as JSON. WsdlMetadata maps type names to
 * WsdlType entries, among them complex types with a base type and named members, enumerations with
 * their values, and arrays naming an element type.
 */
using System.Collections.Generic;
using System.Runtime.Serialization;
using System.Reflection;

namespace Devart.Data.Magento
{
	[DataContract]
	[Obfuscation]
	internal sealed class WsdlMetadata
	{
		[DataMember]
		internal Dictionary<string, WsdlType> Types
		{
			get { return types; }
			set { types = value; }
		}

		Dictionary<string, WsdlType> types;
	}

	[DataContract]
	[Obfuscation]
	internal sealed class WsdlComplexType : WsdlType
	{
		[DataMember]
		internal string BaseType
		{
			get { return baseType; }
			set { baseType = value; }
		}

		[DataMember]
		internal Dictionary<string, WsdlComplexTypeMember> Members
		{
			get { return members; }
			set { members = value; }
		}

		/// <summary>
		/// Load has no DataMember attribute, so it is not serialized and is false in any
		/// deserialized instance.
		/// </summary>
		internal bool Load
		{
			get { return load; }
			set { load = value; }
		}

		string baseType;
		Dictionary<string, WsdlComplexTypeMember> members;
		bool load;
	}

	[DataContract]
	[Obfuscation]
	internal sealed class WsdlEnum : WsdlType
	{
		[DataMember]
		internal List<string> Values
		{
			get { return values; }
			set { values = value; }
		}
		List<string> values;
	}

	[DataContract]
	[Obfuscation]
	internal sealed class WsdlArray : WsdlType
	{
		[DataMember]
		internal string ElementType
		{
			get { return elementType; }
			set { elementType = value; }
		}
		string elementType;
	}
}
