/*
 * A RestException that can also carry the parsed XML body of a failed response along with the
 * status code. Only the four-argument constructor sets ResponseDocument; the other constructors
 * leave it null, and it stays settable afterwards.
 */
using System;
using System.Net;
using System.Xml.Linq;

namespace Devart.Data.Rest
{
  internal sealed class RestException2 : RestException
  {
    private XDocument responseDocument;

    internal RestException2(string message)
      : base(message)
    {
    }

    internal RestException2(string message, Exception innerException)
      : base(message, innerException)
    {
    }

    internal RestException2(string message, Exception innerException, HttpStatusCode statusCode, XDocument responseDocument)
      : base(message, innerException, statusCode)
    {
      ResponseDocument = responseDocument;
    }

    public XDocument ResponseDocument
    {
      get { return responseDocument; }
      set { responseDocument = value; }
    }
  }
}
