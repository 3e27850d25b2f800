/*
 * Wraps a parsed JObject from the service, with constant names for the JSON members it reads.
 */
using Newtonsoft.Json.Linq;
using System;
using System.Linq;

#nullable disable
namespace Devart.Data.Marketo.Types
{
  internal partial class MarketoResponse
  {
    private const string resultField = "result";
    private const string requestId = "requestId";
    private const string nextPageToken = "nextPageToken";
    private const string errors = "errors";
    private const string success = "success";

    /// <summary>
    /// Single throws InvalidOperationException unless Errors holds exactly one entry.
    /// </summary>
    public Error ErrorSingle => Enumerable.Single<Error>(this.Errors);

    public MarketoResponse(JObject obj) => this.obj = obj;
  }
}
