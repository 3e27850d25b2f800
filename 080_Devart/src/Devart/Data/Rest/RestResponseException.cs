/*
 * REST error that also keeps a JSON error object, on top of the status code held by the base
 * class.
 */
namespace Devart.Data.Rest
{
	using System;
	using System.Net;
	using Newtonsoft.Json.Linq;

	internal sealed class RestResponseException : RestException
    {
		private JObject error;

		public RestResponseException(string message) : base(message)
		{

		}

		public RestResponseException(string message, Exception innerException) : base(message, innerException)
		{

		}

		public RestResponseException(string message, Exception innerException, HttpStatusCode statusCode, JObject error) : base(message, innerException, statusCode)
		{
			this.SetResponse(error);
		}

		/// <summary>
		/// Returns null unless the four-argument constructor or SetResponse supplied an object.
		/// </summary>
		public JObject Response()
		{
			return this.error;
		}

		public void SetResponse(JObject response)
		{
			this.error = response;
		}
	}
}
