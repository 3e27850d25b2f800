/*
 * Internal enum of reader token kinds, running from None at 0 implicitly up to Bytes at 17.
 */
using System;

namespace Newtonsoft.Json
{
	internal enum JsonToken
	{
		None,
		StartObject,
		StartArray,
		StartConstructor,
		PropertyName,
		Comment,
		Raw,
		Integer,
		Float,
		String,
		Boolean,
		Null,
		Undefined,
		EndObject,
		EndArray,
		EndConstructor,
		Date,
		Bytes
	}
}
