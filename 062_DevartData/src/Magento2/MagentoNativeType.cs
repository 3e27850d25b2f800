/*
 * Enumerates native Magento value kinds, numbered from zero, spanning scalar, date, binary and
 * JSON types.
 */
using System;

namespace Devart.Data.Magento2
{
	enum MagentoNativeType
	{
		Boolean = 0,
		Enum,
		MultiEnum,
		String,
		Integer,
		DateTime,
		Date,
		Decimal,
		Binary,
		JsonObject,
		JsonArray
	}
}
