using System;
using Newtonsoft.Json.Linq;

namespace Devart.Data.Marketo
{
  /// <summary>
  /// The half of 093's MarketoPagedReader that no file holds, written from its callers. A nested
  /// table's rows carry their parent's related values under the related field's API name (the
  /// name the reader reads a column by). Reading a container item's dynamic content (the
  /// ContentReadMode e branch, the read mode no other reader names; not for custom objects) has
  /// no request in any file, so it is reported as not supported.
  /// </summary>
  internal partial class MarketoPagedReader
  {
    private static string GetColumnName(MarketoFieldMetadata field)
    {
      return field.ApiName;
    }

    private JToken GetDynamicContent(MarketoObject table, int id)
    {
      throw new NotSupportedException(string.Format("Reading the dynamic content of {0} {1} is not supported.", table.Name, id));
    }
  }
}
