/*
 * An exception for failed Magento HTTP calls that can carry the response's status code and the
 * parsed XML response. Only the four-argument constructor fills them; the other two leave
 * StatusCode at its default value and ResponseDocument at null.
 */
using System;
using System.Net;
using System.Xml.Linq;

namespace Devart.Data.Magento
{
  internal sealed class MagentoResponseException : Exception
  {
    public XDocument ResponseDocument { get; set; }

    /// <summary>
    /// Represents a Magento HTTP response code
    /// </summary>
    public HttpStatusCode StatusCode { get; set; }

    internal MagentoResponseException(string message)
      : base(message)
    {
    }

    internal MagentoResponseException(string message, Exception innerException)
      : base(message,innerException)
    {
    }

    /// <summary>
    /// Use this overload when a response was received, so callers can inspect both the status and
    /// the body.
    /// </summary>
    internal MagentoResponseException(string message, Exception innerException, HttpStatusCode response, XDocument document)
      : base(message, innerException)
    {
      StatusCode = response;
      ResponseDocument = document;
    }
  }
}
