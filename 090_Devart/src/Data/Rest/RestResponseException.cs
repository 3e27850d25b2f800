/*
 * Exception for a failed REST response. It can carry the HTTP status code, which is passed to the
 * base, and a JSON token with error details. The details are set only by the four-argument
 * constructor or through the property.
 */
using System;
using System.Net;
using Newtonsoft.Json.Linq;

namespace Devart.Data.Rest
{
  internal sealed class RestResponseException : RestException
  {
    private JToken errorDetails;

    public RestResponseException(string message)
      : base(message)
    {
    }

    public RestResponseException(string message, Exception innerException)
      : base(message, innerException)
    {
    }

    public RestResponseException(string message, Exception innerException, HttpStatusCode statusCode, JToken errorDetails)
      : base(message, innerException, statusCode)
    {
      this.ErrorDetails = errorDetails;
    }

    public JToken ErrorDetails
    {
      get { return errorDetails; }
      set { errorDetails = value; }
    }
  }
}
