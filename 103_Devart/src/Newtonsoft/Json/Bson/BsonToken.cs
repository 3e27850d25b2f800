/*
 * Internal enums listing BSON element types and binary subtypes, backed by sbyte and byte.
 */
using System;
using Newtonsoft.Json.Utilities;

namespace Newtonsoft.Json.Bson
{
	/// <summary>
	/// Number is 1, so String through Long count up implicitly to 18. MinKey (-1) and MaxKey (127)
	/// are explicit and fit the sbyte range.
	/// </summary>
	internal enum BsonType : sbyte
	{
		Number = 1,
		String,
		Object,
		Array,
		Binary,
		Undefined,
		Oid,
		Boolean,
		Date,
		Null,
		Regex,
		Reference,
		Code,
		Symbol,
		CodeWScope,
		Integer,
		TimeStamp,
		Long,
		MinKey = -1,
		MaxKey = 127
	}

	internal enum BinarySubtype : byte
	{
		Generic,
		Function,
		[Obsolete("This type has been deprecated in the BSON specification. Use Binary instead.")]
		BinaryOld,
		[Obsolete("This type has been deprecated in the BSON specification. Use Uuid instead.")]
		UuidOld,
		Uuid,
		Md5,
		/// <summary>
		/// 128 fits in the byte base, though it would not fit an sbyte.
		/// </summary>
		UserDefined = 128
	}
}
