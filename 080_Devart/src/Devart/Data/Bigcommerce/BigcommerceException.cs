/*
 * Exception derived from DbException for Bigcommerce operations; one constructor records a numeric
 * status code in StatusCode, and the others wrap an inner exception or rebuild the exception from
 * serialized data.
 */
using System;
using System.Data.Common;
using System.Runtime.Serialization;
using Devart.Common;

namespace Devart.Data.Bigcommerce
{
	[Serializable]
	internal sealed class BigcommerceException : DbException
	{
		internal int StatusCode
		{
			get;
			set;
		}

		internal BigcommerceException(string message, Exception innerException) : base(message, innerException)
		{
		}

		internal BigcommerceException(string message, int statusCode)
			: base(message)
		{
			StatusCode = statusCode;
		}

		internal BigcommerceException(SerializationInfo si, StreamingContext context) : base(si, context)
		{
		}
	}
}
