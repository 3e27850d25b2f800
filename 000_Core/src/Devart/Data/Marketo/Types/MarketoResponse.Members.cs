using System.Collections.Generic;
using System.Linq;
using Newtonsoft.Json.Linq;

namespace Devart.Data.Marketo.Types
{
  /// <summary>
  /// The reply's members that 093's half names (written from its callers): the reply object and
  /// its success, errors, result array and next page token, under the property names there.
  /// </summary>
  internal partial class MarketoResponse
  {
    private readonly JObject obj;

    /// <summary>A reply without "success" (the sign-in's token reply) counts as a success.</summary>
    public bool Success => obj.Value<bool?>(success) ?? true;

    public string NextPageToken => obj.Value<string>(nextPageToken);

    public string RequestId => obj.Value<string>(requestId);

    public JArray Result => obj[resultField] as JArray;

    public IEnumerable<Error> Errors => (obj[errors] as JArray)?.Select(e => new Error { code = (MarketoErrorCode)(e.Value<int?>("code") ?? 0), message = e.Value<string>("message") }).ToList();

    /// <summary>The result rows as T (a missing result gives none).</summary>
    public List<T> GetResult<T>() => Result == null ? new List<T>() : Result.ToObject<List<T>>();
  }
}
