using System;
using System.Data;
using System.Data.Common;
using Devart.SSIS.SqlShim;
using Microsoft.SqlServer.Dts.Pipeline.Wrapper;
using Microsoft.SqlServer.Dts.Runtime.Wrapper;

namespace Devart.SSIS.Common
{
  /// <summary>
  /// Metadata helpers of the source and destination components: custom properties, package
  /// variables in statements, and the match between output columns and the source's schema table.
  /// </summary>
  internal static class BufferValueReader
  {
    public static IDTSCustomProperty100 GetCustomProperty(IDTSComponentMetaData100 metaData, string name)
    {
      return metaData.CustomPropertyCollection[name];
    }

    /// <summary>The helper of the component that the metadata's DesignObject property holds; null for another kind.</summary>
    public static ComponentHelperBase GetComponentHelper(IDTSComponentMetaData100 metaData)
    {
      foreach (IDTSCustomProperty100 property in metaData.CustomPropertyCollection)
        if (property.Name == "DesignObject" && property.Value is PipelineComponentBase)
          return ((PipelineComponentBase)property.Value).Helper;
      return null;
    }

    /// <summary>
    /// The value of the package variable that the text names (User::Query or @[User::Query]);
    /// default(T) when the text names no variable.
    /// </summary>
    public static T ResolveValue<T>(string text, IDTSVariableDispenser100 dispenser)
    {
      if (string.IsNullOrEmpty(text) || dispenser == null)
        return default(T);
      string name = text.Trim();
      if (name.StartsWith("@[") && name.EndsWith("]"))
        name = name.Substring(2, name.Length - 3);
      if (!dispenser.Contains(name))
        return default(T);
      object value = SsisHelpers.ReadVariable(dispenser, name).Value;
      return value == null ? default(T) : (T)Convert.ChangeType(value, typeof(T));
    }

    /// <summary>Replaces each &lt;@Variable&gt; token of the statement by the variable's value.</summary>
    public static string ResolveVariables(IDTSVariableDispenser100 dispenser, string text)
    {
      return dispenser == null || text == null ? text : SsisHelpers.ReplaceVariableTokens(dispenser, text);
    }

    /// <summary>Adds the external column that mirrors the output column and links the two.</summary>
    public static void CreateOneToOneMapping(IDTSExternalMetadataColumnCollection100 externalColumns, IDTSOutputColumn100 outputColumn)
    {
      IDTSExternalMetadataColumn100 external = externalColumns.New();
      external.Name = outputColumn.Name;
      external.DataType = outputColumn.DataType;
      external.Length = outputColumn.Length;
      external.Precision = outputColumn.Precision;
      external.Scale = outputColumn.Scale;
      external.CodePage = outputColumn.CodePage;
      outputColumn.ExternalMetadataColumnID = external.ID;
    }

    /// <summary>The schema table row of the column with this name, or -1.</summary>
    public static int FindColumn(DataTable schema, string name)
    {
      return SsisHelpers.FindColumnIndex(name, schema);
    }

    /// <summary>Whether the output column still has the type the provider maps the schema row to.</summary>
    public static bool IsEqualMetadata(ComponentHelperBase helper, IDTSOutputColumn100 column, DataRow schemaRow)
    {
      string name;
      DataType type;
      int length, scale, precision, codePage;
      helper.MapColumnMetadata(out name, out type, out length, out scale, out precision, out codePage, schemaRow);
      return column.DataType == type && column.Length == length && column.Precision == precision
        && column.Scale == scale && column.CodePage == codePage;
    }

    /// <summary>A new output column in the collection, of the external column's name and type and mapped to it.</summary>
    public static IDTSOutputColumn100 NewObject(IDTSOutputColumnCollection100 columns, IDTSExternalMetadataColumn100 externalColumn)
    {
      IDTSOutputColumn100 column = columns.New();
      column.Name = externalColumn.Name;
      column.SetDataTypeProperties(externalColumn.DataType, externalColumn.Length, externalColumn.Precision, externalColumn.Scale, externalColumn.CodePage);
      column.ExternalMetadataColumnID = externalColumn.ID;
      return column;
    }
  }
}
