/*
 * Represents a REST service failure whose error details arrive as an XML document; only the
 * four-argument constructor sets that document and passes the HTTP status code to the base
 * exception.
 */
using System;
using System.Net;
using System.Xml.Linq;

namespace Devart.Data.Rest
{
	internal sealed class XmlRestServiceException : RestServiceException
	{
		internal XmlRestServiceException(string message)
			: base(message)
		{
		}

		internal XmlRestServiceException(string message, Exception inner)
			: base(message, inner)
		{
		}

		internal XmlRestServiceException(string message, Exception inner, HttpStatusCode statusCode, XDocument error)
			: base(message, inner, statusCode)
		{
			Error = error;
		}

		/// <summary>
		/// Stays null unless the four-argument constructor or this setter assigns it.
		/// </summary>
		public XDocument Error { get; set; }
	}
}
