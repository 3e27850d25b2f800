/*
 * Exception for a failed REST response that can carry the parsed XML body along with the HTTP
 * status code. Only the third constructor sets the document, so the first two leave it null until
 * SetResponseDocument is called.
 */
using System;
using System.Data.Common;
using System.Data.SqlTypes;
using System.Net;
using System.Xml.Linq;
using System.Xml.Serialization;

using Devart.Data.MailChimp;
using Devart.Common;
using System.Security.Principal;

namespace  Devart.Data.Rest
{
  internal sealed class RestResponseException : RestException
  {
    private XDocument responseDocument;

    internal RestResponseException(string message) : base(message)
    {
    }

    internal RestResponseException(string message, Exception innerException) : base(message, innerException)
    {
    }

    internal RestResponseException(string message, Exception innerException, HttpStatusCode code,
      XDocument responseDocument) : base(message, innerException, code)
    {
      SetResponseDocument(responseDocument);
    }

    public XDocument GetResponseDocument()
    {
      return responseDocument;
    }

    public void SetResponseDocument(XDocument value)
    {
      responseDocument = value;
    }
  }
}
