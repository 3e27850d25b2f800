using System.Collections.Generic;
using System.Linq;
using Newtonsoft.Json.Linq;

namespace Devart.Data.QuickBooks
{
  /// <summary>
  /// The halves of 099's QuickBooksConnection that no file holds, written from its callers: the
  /// fault check of a JSON answer (Post), the batch answer read item by item (ExecuteBatch) and the
  /// one-entity request of a single-row update (IQueryHost.ib).
  /// </summary>
  internal partial class QuickBooksConnection
  {
    public string ib(string operation, string body, bool isMinorVersion)
    {
      JToken response = Post(operation, body, isMinorVersion);
      JToken entity = response == null ? null : response[operation];
      return entity == null ? null : (string)entity["Id"];
    }

    /// <summary>
    /// Runs one query of the service's query language (its values already escaped by the select's
    /// text writer) and answers the QueryResponse.
    /// </summary>
    internal JToken Query(string text, bool isMinorVersion)
    {
      string requestUri = string.Format("{0}/company/{1}/query?query={2}{3}", _RestService, _connection.CompanyId, text, isMinorVersion ? "&minorversion=8" : "");
      JToken response = ExecuteWithRetry(() => _HTTPRequest.RequestJsonToken(requestUri, "GET", null, _Rest));
      CheckResponse(response);
      return response["QueryResponse"];
    }

    public string Delete(string operation, string body, bool isList, bool isMinorVersion)
    {
      JToken response = Post(operation, body, isMinorVersion, isList ? null : "&operation=delete");
      JToken entity = response == null ? null : response[operation];
      return entity == null ? null : (string)entity["Id"];
    }

    /// <summary>Throws the service's fault, when the answer is one.</summary>
    private static void CheckResponse(JToken response)
    {
      string type;
      FaultList faults = ReadFault(response, out type);
      if (faults != null)
        throw new QuickBooksException(faults.Count > 0 ? faults[0].Message : type, type, faults);
    }

    /// <summary>
    /// One flag an item of the batch: the entity's key and true, or the first error's message and
    /// false when the item failed.
    /// </summary>
    private static NamedFlag[] ParseBatch(JToken response, string operation, bool isVersion2)
    {
      var result = new List<NamedFlag>();
      JArray items = response == null ? null : response["BatchItemResponse"] as JArray;
      if (items == null)
        return result.ToArray();
      foreach (JObject item in items.OfType<JObject>())
      {
        string type;
        FaultList faults = ReadFault(item, out type);
        if (faults != null)
        {
          result.Add(new NamedFlag(faults.Count > 0 ? faults[0].Message : type, false));
          continue;
        }
        JProperty entity = item.Properties().FirstOrDefault(p => p.Name != "bId" && p.Value is JObject);
        result.Add(new NamedFlag(entity == null ? null : (string)entity.Value["Id"], true));
      }
      return result.ToArray();
    }

    private static FaultList ReadFault(JToken response, out string type)
    {
      type = "Unexpected";
      JObject fault = response == null ? null : response["Fault"] as JObject;
      if (fault == null)
        return null;
      if (fault["type"] != null)
        type = (string)fault["type"];
      var faults = new FaultList();
      foreach (JToken error in fault["Error"] ?? new JArray())
      {
        int code;
        int.TryParse((string)error["code"], out code);
        faults.Add(new Fault(code, (string)error["Message"], (string)error["Detail"], (string)error["element"]));
      }
      return faults;
    }
  }
}
