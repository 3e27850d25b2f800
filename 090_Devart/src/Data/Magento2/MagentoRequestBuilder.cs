/*
 * Builds JSON request payloads for Magento with Magento-specific literal formatting. It applies
 * fixed date patterns, validates JSON object and array properties by parsing them, writes
 * int-backed booleans as 0 or 1, and translates list strings of enum names into a JSON array of
 * enum values. It also carries request settings that MagentoPagedReader reads: the resource name,
 * filters, complete-set and paged flags, and the names of the page and limit parameters. The
 * nested CustomAttributesBuilder is a deferred placeholder that builds the custom_attributes array
 * only once parameter values are known.
 */
using System;
using System.Collections.Generic;
using System.Data;
using System.Data.Common;
using Devart.Data.Expressions;
using Devart.Data.Magento;
using Newtonsoft.Json;
using Newtonsoft.Json.Linq;

namespace Devart.Data.Magento2
{
  internal sealed class MagentoRequestBuilder : JsonPayloadWriter
  {
    private ParameterBase filters;
    private bool completeSet;
    private bool paged;
    private string pageParameter;
    private string limitParameter;
    private string resourceName;
    
    /// <summary>
    /// Defaults are ':page' and ':limit' as paging parameter names, an empty filter set and paging
    /// on; complete-set stays false until SetCompleteSet is called.
    /// </summary>
    internal MagentoRequestBuilder(string resourceName)
      : base()
    {
      this.SetPageParameter(":page");
      this.SetLimitParameter(":limit");
      this.SetFilters(new ParameterBase());
      this.SetResourceName(resourceName);
      this.SetPaged(true);
    }

    public ParameterBase GetFilters()
    {
      return this.filters;
    }

    private void SetFilters(ParameterBase value)
    {
      this.filters = value;
    }

    /// <summary>
    /// When true, MagentoPagedReader disables paging, wraps a bare object response as one row, and
    /// maps missing-entity errors to an empty result.
    /// </summary>
    public bool IsCompleteSet()
    {
      return this.completeSet;
    }

    public void SetCompleteSet(bool value)
    {
      this.completeSet = value;
    }

    public bool IsPaged()
    {
      return this.paged;
    }

    public void SetPaged(bool value)
    {
      this.paged = value;
    }

    public string GetPageParameter()
    {
      return this.pageParameter;
    }

    public void SetPageParameter(string value)
    {
      this.pageParameter = value;
    }

    public string GetLimitParameter()
    {
      return this.limitParameter;
    }

    public void SetLimitParameter(string value)
    {
      this.limitParameter = value;
    }

    public string GetResourceName()
    {
      return this.resourceName;
    }

    public void SetResourceName(string value)
    {
      this.resourceName = value;
    }

    /// <summary>
    /// These patterns replace the base writer's formats for DateTime, Date and Time literals.
    /// </summary>
    public override string GetDateTimeFormat()
    {
      return @"yyyy-MM-dd HH:mm:ss";
    }

    public override string GetDateFormat()
    {
      return @"yyyy-MM-dd";
    }

    public override string GetTimeFormat()
    {
      return @"HH:mm:ss";
    }

    /// <summary>
    /// Per-column handling comes before the base conversion. Native type 9 must be a JSON object
    /// and 10 a JSON array, each normalized by parsing, and invalid text raises MagentoException
    /// naming the property and its table.
    /// </summary>
    protected override string ToJsonLiteral(object value, DbType dbType, ColumnMetadata column)
    {
      if (column != null && value != null)
      {
        if (column.NativeType == 9)
        {
          if (value is JObject)
            return value.ToString();
          try
          {
            // Parsing and re-serializing rejects malformed input and yields Json.NET's default
            // indented text rather than the raw string.
            return JObject.Parse(value.ToString()).ToString();
          }
          catch (JsonReaderException)
          {
            throw new MagentoException(string.Format("The value for property '{0}' of table '{1}' is not valid. The value must have a valid JSON object format.", column.Name, column.Parent.Name), (Exception) null);
          }
        }
        if (column.NativeType == 10)
        {
          if (value is JArray)
            return value.ToString();
          try
          {
            return JArray.Parse(value.ToString()).ToString();
          }
          catch (JsonReaderException)
          {
            throw new MagentoException(string.Format("The value for property '{0}' of table '{1}' is not valid. The value must have a valid JSON array format.", column.Name, column.Parent.Name), (Exception) null);
          }
        }
        // Booleans stored as integers are coerced first and then written as the text 1 or 0.
        if (dbType == DbType.Boolean && ((ApiField) column).IntBackendType)
        {
          var boolean = (bool) this.CoerceValue(value, dbType, column);
          if (!boolean)
            return "0";
          else
            return "1";
        }
        // A string for a native type 2 column with enum values is treated as a list: outer
        // brackets are trimmed, items split on commas outside braces, whitespace outside braces
        // dropped, and brace contents kept verbatim without the braces.
        if (column.NativeType == 2 && !string.IsNullOrEmpty(value as string) && column.EnumValues != null)
        {
          string str1 = (string) value;
          char[] chArray1 = new char[1];
          chArray1[0] = '[';
          string str2 = str1.TrimStart(chArray1);
          char[] chArray2 = new char[1];
          chArray2[0] = ']';
          string str3 = str2.TrimEnd(chArray2);
          JArray jarray = new JArray();
          List<string> list = new List<string>();
          string str4 = string.Empty;
          bool flag = false;
          // Example: '[Red, {Dark Blue,Navy}]' becomes the items 'Red' and 'Dark Blue,Navy'. A
          // trailing comma adds nothing, but an empty item between two commas is kept.
          foreach (char ch in str3)
          {
            if (ch == ',' && !flag)
            {
              list.Add(str4);
              str4 = string.Empty;
            }
            else if (ch == '{' && !flag)
              flag = true;
            else if (ch == '}' && flag)
              flag = false;
            else
            {
              if (!flag)
              {
                switch (ch)
                {
                  case ' ':
                  case '\r':
                  case '\n':
                  case '\t':
                    continue;
                }
              }
              str4 += ch;
            }
          }
          if (!string.IsNullOrEmpty(str4))
            list.Add(str4);
          // Each item that exactly matches an enum name, case-sensitive, is replaced by that
          // enum's value; the first match wins and unmatched items pass through unchanged.
          foreach (string item in list)
          {
            string str5 = item;
            for (int index = 0; index < column.EnumValues.Length; ++index)
            {
              if (column.EnumValues[index].Name == str5)
              {
                str5 = column.EnumValues[index].Value;
                break;
              }
            }
            jarray.Add((JToken) str5);
          }
          return jarray.ToString();
        }
      }
      return base.ToJsonLiteral(value, dbType, column);
    }
    
    /// <summary>
    /// A throwaway builder with an empty resource name gives this static helper access to the
    /// instance formatting rules.
    /// </summary>
    private static string FormatAttributeValue(object value, DbType dbType, ColumnMetadata column)
    {
      MagentoRequestBuilder builder = new MagentoRequestBuilder("");
      return builder.ToJsonLiteral(value, dbType, column);
    }

    /// <summary>
    /// JSON array and object properties default to an empty array or object instead of the base
    /// default.
    /// </summary>
    protected override object GetDefaultValue(ColumnMetadata column)
    {
      if (column != null)
      {
        if (column.NativeType == 10)
          return new JArray();
        if (column.NativeType == 9)
          return new JObject();
      }
      return base.GetDefaultValue(column);
    }

    /// <summary>
    /// Collects attribute nodes with their fields while the payload is built, and emits them as the
    /// custom_attributes array at resolve time; index -1 is passed to the placeholder base.
    /// </summary>
    internal class CustomAttributesBuilder : JsonPayloadWriter.DeferredPlaceholder
    {
      internal const string CustomAttributesKey = "custom_attributes";
      
      private bool includeNulls;
      private Dictionary<SqlNode, ApiField> attributes;

      public CustomAttributesBuilder(bool includeNulls)
        : base(-1)
      {
        base.QuotedName = "custom_attributes";
        this.includeNulls = includeNulls;
        this.SetAttributes(new Dictionary<SqlNode, ApiField>());
      }

      public Dictionary<SqlNode, ApiField> GetAttributes()
      {
        return this.attributes;
      }

      private void SetAttributes(Dictionary<SqlNode, ApiField> value)
      {
        this.attributes = value;
      }

      public override string ResolveDeferred(IParameterCollection parameters)
      {
        JArray jarray = new JArray();
        foreach (KeyValuePair<SqlNode, ApiField> keyValuePair in this.GetAttributes())
        {
          // Parameter nodes get their value from the supplied parameter collection by parameter
          // name; any other node must be a SqlConstant or the cast throws.
          object obj = keyValuePair.Key is SqlParameter ? parameters.fm(parameters.fr(((SqlParameter)keyValuePair.Key).Name)).br3() : ((SqlConstant)keyValuePair.Key).Value;
          // DBNull values are always skipped, and null values are skipped only when includeNulls
          // is off, so the null branch below runs only for null with includeNulls set.
          if (this.includeNulls || obj != null)
          {
            if (obj != DBNull.Value)
            {
              JObject item;
              if (obj == null || obj == DBNull.Value)
              {
                // An explicit null is sent as an empty string value, except for fields whose bqb()
                // is String or JsonObject and for int-backed fields, which are left out.
                if (keyValuePair.Value.bqb() == MagentoNativeType.String || keyValuePair.Value.bqb() == MagentoNativeType.JsonObject || keyValuePair.Value.IntBackendType)
                  continue;
                item = new JObject();
                item.Add("attribute_code", (JToken) keyValuePair.Value.ApiName);
                item.Add("value", (JToken) new JValue(string.Empty));
              }
              else
                item = JObject.Parse("{ " + string.Format("\"attribute_code\": \"{0}\", \"value\": {1}", keyValuePair.Value.ApiName, MagentoRequestBuilder.FormatAttributeValue(obj, keyValuePair.Value.bqa(), (ColumnMetadata) keyValuePair.Value)) + " }");
              jarray.Add((JToken) item);
            }
          }
        }
        // With no attributes to send, null is returned instead of an empty array.
        if (jarray.Count == 0)
          return (string) null;
        return jarray.ToString();
      }
    }
  }
}
