/*
 * Adjusts value reading for location rows so that CountryCode is never reported as null, and an
 * empty country code reads as an empty string. For other columns, IsDBNull counts null, missing,
 * empty-string and empty-array values as null.
 */
using System;
using System.Text;
using Newtonsoft.Json.Linq;
using Devart.Common;
using System.Data.Common;

namespace Devart.Data.MailChimpV2
{
  class LocationsResultSet : MailChimpResultSet
  {
    internal LocationsResultSet(IMailChimpService nativeService, IMetadataObject mdObject, FieldInfoCollection fields, MailChimpQuery query, IParameters parameters)
      : base(nativeService, mdObject, fields, query, parameters)
    {      
    }

    public override string GetString(int i)
    {
      // Name matching ignores case, so "countrycode" is handled the same way.
      if (string.Equals(FieldsInfo[i].Name, "CountryCode", StringComparison.OrdinalIgnoreCase))
      {
        JToken value = GetToken(i);
        if (value != null && value.Type == JTokenType.String && string.IsNullOrEmpty((string)value))
          return string.Empty; 
      }
      return base.GetString(i);
    }

    public override bool IsDBNull(int i)
    {
      if (string.Equals(FieldsInfo[i].Name, "CountryCode", StringComparison.OrdinalIgnoreCase))
        return false;

      JToken value = GetToken(i);
      // For example, a value of "" or [] reports null for any column other than CountryCode.
      return value == null || value.Type == JTokenType.Null || value.Type == JTokenType.None || value.Type == JTokenType.Undefined
                           || (value.Type == JTokenType.String && string.IsNullOrEmpty((string) value))
                           ||  (value.Type == JTokenType.Array && ((JArray)value).Count == 0);
    }
  }
}
