/*
 * Represents a REST failure that may carry an HTTP status and a parsed XML body; only the
 * four-argument constructor attaches both, with the status going to the base class.
 */
using System;
using System.Diagnostics.CodeAnalysis;
using System.Net;
using System.Xml.Linq;

namespace Devart.Data.Rest
{
	internal sealed class ErrorResponseException : RestException
	{
		/// <summary>
		/// Stays null under the two shorter constructors until SetResponseDocument is called.
		/// </summary>
		private XDocument responseData;

		internal ErrorResponseException(string message)
			: base(message)
		{ }

		internal ErrorResponseException(string message, Exception innerException)
			: base(message, innerException)
		{ }

		internal ErrorResponseException(string message, Exception innerException, System.Net.HttpStatusCode responseStatus, XDocument responseData)
			: base(message, innerException, responseStatus)
		{
			SetResponseDocument(responseData);
		}

		public XDocument GetResponseDocument() => responseData;

		public void SetResponseDocument(XDocument value) => responseData = value;
	}
}
