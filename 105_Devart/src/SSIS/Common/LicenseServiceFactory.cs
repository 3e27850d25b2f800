/*
 * Collects static helpers for SSIS data-flow components, despite its name. It copies type
 * properties between output columns and external metadata columns and links the two by ID. It
 * compares and describes column metadata, and looks up columns in a schema table by name. It
 * expands "<@Name>" placeholders from package variables and reads typed variable values under a
 * read lock. It fetches custom properties and a component's helper object, maps SSIS data types to
 * CLR types, and reads pipeline buffer values, turning blobs into strings or byte arrays.
 */
using System;
using System.ComponentModel;
using System.Data;

using Microsoft.SqlServer.Dts.Pipeline;
using Microsoft.SqlServer.Dts.Pipeline.Design;
using Microsoft.SqlServer.Dts.Pipeline.Wrapper;
using Microsoft.SqlServer.Dts.Runtime;
using Microsoft.SqlServer.Dts.Runtime.Wrapper;

namespace Devart.SSIS.Common
{
  internal class LicenseServiceFactory
  {
    /// <summary>
    /// Creates a new external column from the output column's name and type settings, then points
    /// the output column at it by ID.
    /// </summary>
    public static void AddExternalMetadataColumn(IDTSExternalMetadataColumnCollection100 externalMeta, IDTSOutputColumn100 outputColumn)
    {
      IDTSExternalMetadataColumn100 externalCol = externalMeta.New();
      externalCol.Name = outputColumn.Name;
      externalCol.DataType = outputColumn.DataType;
      externalCol.Precision = outputColumn.Precision;
      externalCol.Length = outputColumn.Length;
      externalCol.Scale = outputColumn.Scale;
      externalCol.CodePage = outputColumn.CodePage;

      outputColumn.ExternalMetadataColumnID = externalCol.ID;
    }

    /// <summary>
    /// Builds an output column from an external column's name and type settings and links it back
    /// by the external column's ID.
    /// </summary>
    public static void AddOutputColumn(IDTSOutputColumnCollection100 outputsCol, IDTSExternalMetadataColumn100 externalColumn)
    {
      IDTSOutputColumn100 outputColumn = outputsCol.New();
      outputColumn.Name = externalColumn.Name;
      outputColumn.SetDataTypeProperties(externalColumn.DataType, externalColumn.Length, externalColumn.Precision, externalColumn.Scale, externalColumn.CodePage);

      outputColumn.ExternalMetadataColumnID = externalColumn.ID;
    }

    /// <summary>
    /// Only type, length, scale and code page decide the match; the name and precision read from
    /// the schema row are not compared. Note the out order: scale comes before precision.
    /// </summary>
    public static bool ColumnMatchesRow(ComponentDescriptor helper, IDTSOutputColumn100 outputCol, DataRow schemaRow)
    {
      string columnName;
      DataType type;
      int length;
      int precision;
      int scale;
      int codePage;

      helper.GetColumnMetadata(out columnName, out type, out length, out scale, out precision, out codePage, schemaRow);

      if (
        type == outputCol.DataType &&
        length == outputCol.Length &&
        scale == outputCol.Scale &&
        codePage == outputCol.CodePage)
        return true;

      return false;
    }

    /// <summary>
    /// Case-sensitive exact match on the "ColumnName" field, returning the first row index or -1. A
    /// DBNull name throws InvalidCastException on the cast.
    /// </summary>
    public static int FindColumnIndex(string name, DataTable schemaTable)
    {
      for (int i = 0; i < schemaTable.Rows.Count; i++)
      {
        string tmpName = (string)schemaTable.Rows[i]["ColumnName"];
        if (tmpName == name) return i;
      }
      return -1;
    }

    /// <summary>
    /// Same search as FindColumnIndex with the arguments in the other order.
    /// </summary>
    public static int FindColumnIndexByName(DataTable schemaTable, string name)
    {
      for (int i = 0; i < schemaTable.Rows.Count; i++)
      {
        string tmpName = (string)schemaTable.Rows[i]["ColumnName"];
        if (tmpName == name) return i;
      }
      return -1;
    }

    /// <summary>
    /// Returns true when nothing differs. Otherwise newValues lists each change, each with a
    /// trailing space. For example, a length going from 50 to 100 with everything else equal gives
    /// "new length: 100 " and false.
    /// </summary>
    public static bool DescribeMetadataChanges(IDTSExternalMetadataColumn100 externalColumn, DataType newDataType, int newLength, int newScale, int newPrecision, int newCodePage, out string newValues)
    {
      newValues = string.Empty;

      if (externalColumn.DataType != newDataType)
        newValues += string.Format("new data type: {0} ", newDataType);

      if (externalColumn.Precision != newPrecision)
        newValues += string.Format("new precision: {0} ", newPrecision);

      if (externalColumn.Length != newLength)
        newValues += string.Format("new length: {0} ", newLength);

      if (externalColumn.Scale != newScale)
        newValues += string.Format("new scale: {0} ", newScale);

      if (externalColumn.CodePage != newCodePage)
        newValues += string.Format("new code page: {0} ", newCodePage);

      if (newValues == string.Empty) return true;

      return false;
    }

    public static string ExpandDtsVariables(IDTSVariableDispenser100 variableDispenser, string valueString)
    {
      bool foundAll = false;

      while (!foundAll)
      {
        // The variable-string in config is something indicating it is a variable like: <@VariableName>
        int varPos = valueString.IndexOf("<@");

        int endPos = -1;
        string varString = string.Empty;
        string value = string.Empty;

        foundAll = true;

        if (varPos != -1)
          endPos = valueString.IndexOf(">", varPos + 2);

        if ((varPos > -1) && (endPos > -1))
        {
          // extract variable name like: <@VariableName>
          varString = valueString.Substring(varPos, endPos - varPos + 1);

          // convert to variable name like: VariableName
          string newVarName = varString.Substring(2, varString.Length - 3);

          if (variableDispenser.Contains(newVarName))
          {
            IDTSVariable100 v = GetDtsVariable(variableDispenser, newVarName);

            // get the actual value
            value = v.Value.ToString();

            // substitute the actual value in valueString
            valueString = valueString.Replace(varString, value);

            foundAll = false;
          }
        }
      }
      
      return valueString;
    }

    /// <summary>
    /// Returns default(T) for an empty name or an unknown variable. The value is turned into a
    /// string and parsed by T's type converter: for example, 42 becomes "42" and then the int 42.
    /// </summary>
    public static T GetVariableValue<T>(string vName, IDTSVariableDispenser100 variableDispenser)
    {
      if (String.IsNullOrEmpty(vName)) return default(T);
      
      T value = default(T);

      if (variableDispenser.Contains(vName))
      {
        IDTSVariable100 v = GetDtsVariable(variableDispenser, vName);
        
        value = (T) TypeDescriptor.GetConverter(typeof(T)).ConvertFrom(v.Value.ToString());
      }

      return value;
    }

    /// <summary>
    /// Same expansion as ExpandDtsVariables, reading directly from a runtime Variables collection
    /// with no lock.
    /// </summary>
    public static string ExpandPackageVariables(Microsoft.SqlServer.Dts.Runtime.Variables variables, string valueString)
    {
      bool foundAll = false;

      while (!foundAll)
      {
        // The variable-string in config is something indicating it is a variable like: <@VariableName>
        int varPos = valueString.IndexOf("<@");

        int endPos = -1;
        string varString = string.Empty;
        string value = string.Empty;

        foundAll = true;

        if (varPos != -1)
          endPos = valueString.IndexOf(">", varPos + 2);

        if ((varPos > -1) && (endPos > -1))
        {
          // extract variable name like: <@VariableName>
          varString = valueString.Substring(varPos, endPos - varPos + 1);

          // convert to variable name like: VariableName
          string newVarName = varString.Substring(2, varString.Length - 3);

          if (variables.Contains(newVarName))
          {
            Microsoft.SqlServer.Dts.Runtime.Variable v = variables[newVarName];

            // get the actual value
            value = v.Value.ToString();

            // substitute the actual value in valueString
            valueString = valueString.Replace(varString, value);

            foundAll = false;
          }
        }
      }

      return valueString;
    }

    /// <summary>
    /// Only one variable is locked, so the collection holds just that one at index 0. Unlock
    /// releases the read lock before the variable is returned.
    /// </summary>
    public static IDTSVariable100 GetDtsVariable(IDTSVariableDispenser100 dispenser, string variableName)
    {
      IDTSVariables100 variables = null;

      dispenser.LockForRead(variableName);

      dispenser.GetVariables(out variables);

      IDTSVariable100 retVariable = variables[0];
      variables.Unlock();

      return retVariable;
    }

    /// <summary>
    /// Returns null when the indexer throws, for example when no property has that name.
    /// </summary>
    public static IDTSCustomProperty100 GetCustomProperty(IDTSComponentMetaData100 designTimeInstance, string PropertyName)
    {
      IDTSCustomProperty100 property = null;

      try
      {
        property = designTimeInstance.CustomPropertyCollection[PropertyName];
      }

      catch (Exception)
      {
      }

      return property;
    }

    /// <summary>
    /// Returns the helper when the "DesignObject" property holds a source or lookup component.
    /// Otherwise, or on any exception, it returns null.
    /// </summary>
    public static ComponentDescriptor GetComponentHelper(IDTSComponentMetaData100 designTimeInstance)
    {
      ComponentDescriptor query = null;

      try
      {
        IDTSCustomProperty100 designObject = designTimeInstance.CustomPropertyCollection["DesignObject"];

        if (designObject.Value is Devart.SSIS.SqlShim.SourceComponent)
          query = ((Devart.SSIS.SqlShim.SourceComponent)designObject.Value).Helper;
        else
        {
          Devart.SSIS.SqlShim.LookupComponent lc = designObject.Value as Devart.SSIS.SqlShim.LookupComponent;
          if (lc != null)
            query = lc.Helper;
        }
      }
        
      catch
      {
      }

      return query;
    }

    /// <summary>
    /// For example, DT_NUMERIC and DT_DECIMAL both map to decimal. Types not listed here return
    /// null, so callers must check for it.
    /// </summary>
    public static Type ToClrType(DataType type)
    {
      switch (type)
      {
        case DataType.DT_BYTES:			        // DT_BYTES
          return typeof(Byte[]);
        case DataType.DT_WSTR:			        // DT_WSTR
        case DataType.DT_NTEXT:			        // DT_NTEXT
          return typeof(string);
        case DataType.DT_I2:				        // DT_I2
          return typeof(short);
        case DataType.DT_I4:				        // DT_I4
          return typeof(int);
        case DataType.DT_I8:				        // DT_I8
          return typeof(long);
        case DataType.DT_R8:				        // DT_R8
          return typeof(double);
        case DataType.DT_R4:				        // DT_R4
          return typeof(float);
        case DataType.DT_DECIMAL:
        case DataType.DT_NUMERIC:			      // DT_NUMERIC
          return typeof(decimal);
        case DataType.DT_DBTIME:
          return typeof(TimeSpan);
        case DataType.DT_DBDATE:
        case DataType.DT_DBTIMESTAMP:			    // DT_DBTIMESTAMP
          return typeof(DateTime);
        case DataType.DT_DBTIMESTAMPOFFSET:
          return typeof(DateTimeOffset);
        default:
          return null;
      }
    }

    /// <summary>
    /// SQL nulls become DBNull.Value. A blob is read in full: DT_NTEXT as UTF-16, DT_TEXT in the
    /// column's code page, and any other blob type as a byte array. Its length is cast to int, so
    /// it must fit in Int32.
    /// </summary>
    public static object GetColumnValue(PipelineBuffer buffer, int index)
    {
      if (buffer.IsNull(index)) return DBNull.Value;

      object value = buffer[index];

      BlobColumn blob = value as BlobColumn;
      if (blob != null)
      {
        if (blob.ColumnInfo.DataType == DataType.DT_NTEXT)
          value = System.Text.Encoding.Unicode.GetString(blob.GetBlobData(0, (int)blob.Length));
        else if (blob.ColumnInfo.DataType == DataType.DT_TEXT)
          value = System.Text.Encoding.GetEncoding(blob.ColumnInfo.CodePage).GetString(blob.GetBlobData(0, (int)blob.Length));
        else
          value = blob.GetBlobData(0, (int)blob.Length);
      }

      return value;
    }
  }
}
