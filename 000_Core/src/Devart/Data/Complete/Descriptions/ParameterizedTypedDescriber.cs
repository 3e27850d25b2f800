using System.Collections.Generic;
using System.Data;
using Devart.SytaTor;
using Devart.SytaTor.DbObjectModels;

namespace Devart.Data.Complete.Descriptions
{
  /// <summary>
  /// A describer of database objects that take a data type (a partition function's parameter): the type is read from
  /// the row's type columns.
  /// </summary>
  internal abstract class ParameterizedTypedDescriber : TypedDescriber
  {
    protected ParameterizedTypedDescriber(string typeName)
      : base(typeName)
    {
    }

    /// <summary>
    /// The data type named in a column: a user type under its schema (type_schema_name), else a system type with the
    /// sizes its name takes: precision and scale, length, or fractional seconds.
    /// </summary>
    protected IDbObjectReference GetIdentifierModel(IDataReader reader, string column)
    {
      string name = reader.GetString(reader.GetOrdinal(column));
      if (DescriberHelper.GetValueOrDefault(reader, "is_user_defined", false))
        return GetIdentifierModel(reader.GetString(reader.GetOrdinal("type_schema_name")), name, DbObjectType.UserDataType, "DataType");
      var sizes = new List<int>();
      switch (name.ToLowerInvariant())
      {
        case "decimal": case "numeric":
          sizes.Add(DescriberHelper.GetValueOrDefault(reader, "precision", 0));
          sizes.Add(DescriberHelper.GetValueOrDefault(reader, "scale", 0));
          break;
        case "char": case "varchar": case "nchar": case "nvarchar": case "binary": case "varbinary":
          sizes.Add(DescriberHelper.GetValueOrDefault(reader, "type_length", 0));
          break;
        case "time": case "datetime2": case "datetimeoffset":
          sizes.Add(DescriberHelper.GetValueOrDefault(reader, "scale", 0));
          break;
      }
      return new DataTypeReference(name, sizes) { Location = GetLocation() };
    }
  }
}
