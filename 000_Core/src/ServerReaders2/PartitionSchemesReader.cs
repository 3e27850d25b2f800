using System.Data;
using Devart.SytaTor;
using Devart.SytaTor.DbObjectModels;
using Devart.SytaTor.DbObjectModels.SqlServer;
using Devart.SytaTor.SourceControl.SqlServer;
using MetadataQueries.Base;

namespace ServerReaders2
{
  /// <summary>
  /// 021's reader of the described database's partition schemes (Queries.PartitionScheme, 2005 and later): each with
  /// the partition function it applies (the reference described "Source").
  /// </summary>
  internal class PartitionSchemesReader : DatabaseChildQuery
  {
    public PartitionSchemesReader()
      : base("PartitionSchemes")
    {
    }

    public override string GetQuery(string database)
    {
      return Queries.PartitionScheme;
    }

    public override void Read(IDataReader reader)
    {
      var scheme = new SqlPartitionSchemeModel(new ObjectModelName(Context.NameConverter), GetLocation());
      string function = DataReaderHelper.GetValueOrDefault<string>(reader, "functionName", null);
      if (!string.IsNullOrEmpty(function))
        scheme.AddReference(CreateReferenceByName(function, DbObjectType.PartitionFunction, "Source"));
      Read(scheme, reader);
    }
  }
}
