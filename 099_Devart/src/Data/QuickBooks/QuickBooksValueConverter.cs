/*
 * Adapts the generic JSON payload writer to QuickBooks. It supplies default values per column and
 * renders columns that hold a JSON object string. It nests flat field/value pairs into JSON
 * objects by their parent node paths. It also emits the ParentRef fragment for Customer and
 * Department rows.
 */
using System;
using System.Collections.Generic;
using System.Data;
using System.Linq;
using Newtonsoft.Json;
using Newtonsoft.Json.Linq;

namespace Devart.Data.QuickBooks
{
  internal partial class QuickBooksValueConverter : JsonPayloadWriter
  {
    
    /// <summary>
    /// Employee's PrimaryAddr_City and PrimaryAddr_PostalCode keep their metadata default, and
    /// Item.Description becomes a single space. Other columns with NativeType 1 get an empty
    /// string, and everything else gets null.
    /// </summary>
    protected override object GetDefaultValue(ColumnMetadata dataColumn)
    {
      if (dataColumn == null)
        return null;

      if (dataColumn.Parent.Name == "Employee")
      {
        if (dataColumn.Name == "PrimaryAddr_City" || dataColumn.Name == "PrimaryAddr_PostalCode")
          return dataColumn.DefaultValue;
      }

      else if (dataColumn.Parent.Name == "Item" && dataColumn.Name == "Description")
        return " ";
      
      // Employee columns other than the two address columns, and Item columns other than
      // Description, also reach this check.
      if (dataColumn.NativeType == 1)
        return string.Empty;
      
      return null;
    }

    protected override string RenderArray(FieldReference nameHelper, object fieldValue)
    {
      // A value that is not a string, as well as null, DBNull or "", renders as an empty JSON
      // array "[]".
      if (fieldValue is DBNull || string.IsNullOrEmpty(fieldValue as string))
        return "[]";

      JObject result = null;
      var comlexParamNameHelper = (ApiField)nameHelper.GetMetadata();
      JObject jsonObject;
      try
      {
        // Any parse failure is rethrown as a FormatException that names the column.
        jsonObject = JObject.Parse(fieldValue.ToString());
      }
      catch
      {
        throw new FormatException(string.Format("The value of the column {0} has incorrect JSON format.", comlexParamNameHelper.Name));
      }
            
      // When ArrayObject is empty, TryParse is skipped and every value is converted as DbType 16.
      // A numeric ArrayObject such as "11" converts each value as DbType 11, and any other text
      // goes to ConvertKeyValue.
      var nativeType = 16; // DbType.String
      if (string.IsNullOrEmpty(comlexParamNameHelper.ArrayObject) || int.TryParse(comlexParamNameHelper.ArrayObject, out nativeType))
      {
        result = new JObject();
        foreach (var pair in jsonObject)
          result.Add(new JProperty(pair.Key, GetJsonValue(pair.Value.Value<string>(), (DbType) nativeType, (ColumnMetadata)comlexParamNameHelper)));
      }
      else
        result = ConvertKeyValue(comlexParamNameHelper, jsonObject);
      return result.ToString();
    }

    /// <summary>
    /// Groups parameters by their parent node at depth parentCount and creates one child object per
    /// group. Parameters whose path ends at this depth become properties, named by ChildFieldName;
    /// the rest are handled by recursion. For example, paths [A] and [A,B] give {"A":{x, "B":{y}}}.
    /// </summary>
    private void ConvertParameters(JObject jNode, IEnumerable<KeyValuePair<ApiField, object>> parameters, int parentCount)
    {
      foreach (var group in parameters.GroupBy(x => x.Key.ParentNodes[parentCount]))
      {
        var jChildNode = new JObject();
        jNode.Add(group.Key, jChildNode);

        var complextKeys = group.Where(x => x.Key.ParentNodes.Length == (parentCount+1));
        var nestedParams = group.Where(x => x.Key.ParentNodes.Length > (parentCount+1));

        foreach (var param in complextKeys)
          jChildNode.Add(param.Key.ChildFieldName, param.Value is JObject ? (JToken)param.Value : new JValue(param.Value));

        // nestedParams is a lazy query, so it is enumerated once by Count() and again by the
        // recursive call.
        if (nestedParams.Count() > 0)
          ConvertParameters(jChildNode, nestedParams, parentCount + 1);
      }
    }

    private static bool IsPropertyComplexType(KeyValuePair<ApiField, object> pair)
    {
      return pair.Key.IsComplexType;
    }

    #region Inner classes

    /// <summary>
    /// Emits bare JSON property text, without braces, from the query parameter at this
    /// placeholder's position. A non-string value counts as empty.
    /// </summary>
    internal class ParentRefFormatter : JsonPayloadWriter.ComputedPlaceholder
    {
      public ParentRefFormatter(int index, ColumnMetadata dataColumn) : base (index, dataColumn)
      {}

      public override string ResolveJson(IParameterCollection query)
      {
        var value = query[this.GetPosition()].Value as string;

        // For Customer, an empty value yields "Job": false. Any other value, such as "42", yields
        // "Job": true, "ParentRef":{ "value": "42" }, with JsonConvert.ToString quoting and
        // escaping the value.
        if (this.GetMetadata().Parent.Name == "Customer")
        {
          if (string.IsNullOrEmpty(value))
            return @"""Job"": false";
          else
            return @"""Job"": true, ""ParentRef"":{ ""value"": " + JsonConvert.ToString(value) + @" }";
        }
        else if (this.GetMetadata().Parent.Name == "Department")
        {
          // For Department, an empty value sends an explicit null ParentRef. Tables other than
          // Customer and Department get an empty fragment.
          if (string.IsNullOrEmpty(value))
            return @"""ParentRef"":null";
          else
            return @" ""ParentRef"":{ ""value"": " + JsonConvert.ToString(value) + @" }";
        }
        else
          return "";
      }
    }

    #endregion
  }
}
