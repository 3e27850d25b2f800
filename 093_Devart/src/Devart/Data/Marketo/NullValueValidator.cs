/*
 * Rejects nulls for non-nullable Marketo fields in an INSERT or UPDATE. Construction pairs each
 * target column with its field metadata by position. ValidateNotNull then resolves each value,
 * either a constant or a parameter looked up by name in the supplied collection, and throws
 * MarketoException on null or DBNull. The static Validate methods do both steps in one call.
 */
using System;
using System.Collections.Generic;
using Devart.Data.Expressions;

namespace Devart.Data.Marketo
{
  internal class NullValueValidator
  {
    private List<SqlNode> vals;
    private MarketoFieldMetadata[] dataFieldInfos;
    private MarketoObject dataSchemaObject;

    public NullValueValidator(MarketoObject dataObject, SqlUpdate native)
    {
      Init(dataObject, native.Columns, native.Values);
    }

    public NullValueValidator(MarketoObject dataObject, SqlInsert native)
    {
      Init(dataObject, native.Columns, native.Values);
    }

    private void Init(MarketoObject dataObject, List<SqlColumn> fields, List<SqlNode> values)
    {
      dataFieldInfos = new MarketoFieldMetadata[fields.Count];
      // The values list is kept as given, so vals[i] must line up with fields[i].
      vals = values;
      dataSchemaObject = dataObject;
      for (int i = 0; i < fields.Count; ++i)
        dataFieldInfos[i] = dataObject.FindField(fields[i].Name);
    }

    public void ValidateNotNull(IParameterCollection parameters)
    {
      for (var i = 0; i < dataFieldInfos.Length; i++)
      {
        SqlNodeType sqlNodeType = vals[i].Type;
        int index;
        object value;
        if (sqlNodeType == SqlNodeType.Constant)
        {
          var constant = (SqlConstant)vals[i];
          value = constant.Value;
        }
        else if (sqlNodeType == SqlNodeType.Parameter)
        {
          index = parameters.IndexOf(((SqlParameter)vals[i]).Name);
          value = parameters[index].Value;
        }
        else
          continue;

        if (value == null || value == DBNull.Value)
          if (dataFieldInfos[i].IsNullable == false)
            throw new MarketoException(string.Format(Strings.MarketoValueCantBeNull, dataFieldInfos[i].Name));
      }
    }

    public static void Validate(MarketoObject dataObject, SqlUpdate native, IParameterCollection parameters)
    {
      var data = new NullValueValidator(dataObject, native);
      data.ValidateNotNull(parameters);
    }

    public static void Validate(MarketoObject dataObject, SqlInsert native, IParameterCollection parameters)
    {
      var data = new NullValueValidator(dataObject, native);
      data.ValidateNotNull(parameters);
    }
  }
}
