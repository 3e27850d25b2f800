/*
 * A REST exception that can also carry the parsed JSON error body of a failed response.
 */
using System;
using Newtonsoft.Json.Linq;

namespace Devart.Data.Rest
{
  internal sealed class RestException2 : RestException
  {
    /// <summary>
    /// Only the four-argument constructor sets this field, so it stays null otherwise unless
    /// SetErrorBody is called.
    /// </summary>
    private JObject _errorResponse;

    public RestException2(string message)
      : base(message)
    { 
    }

    public RestException2(string message, Exception inner)
      : base(message, inner)
    {
    }

    public RestException2(string message, Exception inner, System.Net.HttpStatusCode statusCode, JObject errorResponse)
      : base(message, inner, statusCode)
    {
      SetErrorBody(errorResponse);
    }

    public JObject GetErrorBody()
    {
      return _errorResponse;
    }

    public void SetErrorBody(JObject value)
    {
      _errorResponse = value;
    }
  }
}
