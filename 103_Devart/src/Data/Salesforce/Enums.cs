/*
 * Internal enums for Salesforce field types and loader modes, with implicit values from zero in
 * declaration order.
 */
using System;

namespace Devart.Data.Salesforce
{
	internal enum SalesforceType
	{
		Binary,
		String,
		Boolean,
		Byte,
		Int,
		Double,
		Time,
		Date,
		DateTime
	}

	internal enum SalesforceLoaderMode
	{
		Insert,
		Delete,
		Update,
		Upsert,
		HardDelete
	}
}
