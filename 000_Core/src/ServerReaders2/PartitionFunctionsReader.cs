using System.Collections.Generic;
using System.Data;
using Devart.SytaTor.DbObjectModels;
using Devart.SytaTor.DbObjectModels.SqlServer;
using Devart.SytaTor.SourceControl.SqlServer;
using MetadataQueries.Base;

namespace ServerReaders2
{
  /// <summary>
  /// 021's reader of the described database's partition functions (Queries.PartitionFunction, 2005 and later): each
  /// with its range side and its parameter's data type (with the parameter's precision and scale, or its length).
  /// </summary>
  internal class PartitionFunctionsReader : DatabaseChildQuery
  {
    public PartitionFunctionsReader()
      : base("PartitionFunctions")
    {
    }

    public override string GetQuery(string database)
    {
      return Queries.PartitionFunction;
    }

    public override void Read(IDataReader reader)
    {
      var function = new SqlPartitionFunctionModel(new ObjectModelName(Context.NameConverter), GetLocation());
      function.RangeSide = reader.GetBoolean(reader.GetOrdinal("is_right_range")) ? PartitionSide.Right : PartitionSide.Left;
      string type = reader.GetString(reader.GetOrdinal("type_name"));
      var sizes = new List<int>();
      string lower = type.ToLowerInvariant();
      if (lower == "decimal" || lower == "numeric")
      {
        sizes.Add(System.Convert.ToInt32(reader.GetValue(reader.GetOrdinal("precision"))));
        sizes.Add(System.Convert.ToInt32(reader.GetValue(reader.GetOrdinal("scale"))));
      }
      else if (lower.EndsWith("char") || lower.EndsWith("binary"))
        sizes.Add(System.Convert.ToInt32(reader.GetValue(reader.GetOrdinal("type_length"))));
      function.AddReference(new DataTypeReference(type, sizes) { Location = GetLocation() });
      Read(function, reader);
    }
  }
}
