/*
 * Exception type for JSON errors, with the standard constructors plus a factory that runs the
 * message through JsonPosition.FormatMessage together with a location and a path.
 */
using System;
using System.Diagnostics.CodeAnalysis;
using System.Runtime.Serialization;

namespace Newtonsoft.Json
{
	[Serializable]
	internal class JsonException : Exception
	{
		public JsonException()
		{
		}

		public JsonException(string message) : base(message)
		{
		}

		public JsonException(string message, Exception innerException) : base(message, innerException)
		{
		}

		/// <summary>
		/// Rebuilds a serialized instance, which the Serializable attribute permits.
		/// </summary>
		public JsonException(SerializationInfo info, StreamingContext context) : base(info, context)
		{
		}

		internal static JsonException CreateWithMessage(JsonLocation location, string path, string message)
		{
			message = JsonPosition.FormatMessage(location, path, message);
			return new JsonException(message);
		}
	}
}
