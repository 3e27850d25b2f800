/*
 * Reads paged dynamic content rows, taking _dynamicContentId from the result's value property when
 * it is an integer and null otherwise; other columns use the base lookup.
 */
using System;
using Newtonsoft.Json.Linq;

namespace Devart.Data.Marketo
{
  internal class DynamicContentReader : MarketoPagedReader
  {
    public DynamicContentReader(IMarketoClient client, PagedGetRequest request, IParameterCollection parameters, ColumnInfoCollection columns)
      : base(client, request, parameters, columns)
    {
    }

    protected override JToken GetToken(int index)
    {
      string columnName = GetColumns()[index].ApiName;
      if (string.Equals("_dynamicContentId", columnName))
      {
        JToken value = _result.SelectToken("value");
        if (value != null && value.Type == JTokenType.Integer)
          return value;
        return null;
      }
      else
        return base.GetToken(index);
    }
  }
}
