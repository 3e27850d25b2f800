/*
 * Abstract base for REST errors that can carry an HTTP status code alongside the message and inner
 * exception.
 */
namespace Devart.Data.Rest
{
	using System;
	using System.Net;

internal abstract class RestException : Exception
    {
		/// <summary>
		/// Stays at default(HttpStatusCode), numeric 0, unless the three-argument constructor or
		/// SetStatusCode sets it.
		/// </summary>
		private HttpStatusCode statusCode;

		internal RestException(string message) : base(message)
		{

		}

		internal RestException(string message, Exception innerException) : base(message, innerException)
		{

		}

		internal RestException(string message, Exception innerException, HttpStatusCode statusCode) : base(message, innerException)
		{
			this.SetStatusCode(statusCode);
		}

		public HttpStatusCode StatusCode()
		{
			return this.statusCode;
		} 
     
		public void SetStatusCode(HttpStatusCode statusCode)
		{
			this.statusCode = statusCode;
		}
	}
}
