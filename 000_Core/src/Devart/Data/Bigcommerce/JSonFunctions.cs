using System;
using System.Globalization;
using Newtonsoft.Json.Linq;

namespace Devart.Data.Bigcommerce
{
  /// <summary>Reads values out of the service's JSON answers.</summary>
  internal static class JSonFunctions
  {
    /// <summary>A number, or a number written as text; a missing or null value reads as 0.</summary>
    public static int AsInteger(JToken token)
    {
      if (token == null || token.Type == JTokenType.Null || token.Type == JTokenType.Undefined)
        return 0;
      if (token.Type == JTokenType.String)
        return (int)Convert.ToDecimal((string)token, CultureInfo.InvariantCulture);
      return (int)token;
    }
  }
}
