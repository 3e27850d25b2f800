using System.Collections.Generic;
using System.IO;

namespace Devart.Data.Zoho
{
  /// <summary>
  /// An API 2 table (the counterpart of API 1's ModuleInfo): the module's API name, which is its
  /// path under the API root, and for a table read through a parent record (a module's
  /// attachments) the parent module and the column that holds the parent's id.
  /// </summary>
  internal sealed class TableMetadata : EntityDefinition
  {
    private string apiName;
    private string parentModule;
    private string parentColumn;
    private bool isCustom;

    public TableMetadata(SchemaObjectCache schema)
      : base(schema)
    {
    }

    internal string ApiName
    {
      get { return apiName; }
      set { apiName = value; }
    }

    internal string ParentModule
    {
      get { return parentModule; }
      set { parentModule = value; }
    }

    internal string ParentColumn
    {
      get { return parentColumn; }
      set { parentColumn = value; }
    }

    internal bool IsCustom
    {
      get { return isCustom; }
      set { isCustom = value; }
    }

    protected override ColumnDefinition CreateField()
    {
      return new ColumnMetadata();
    }

    /// <summary>The field of that name, added when the table has none yet.</summary>
    internal ColumnMetadata f(string name)
    {
      return (ColumnMetadata)(HasTable(name) ? GetTable(name) : AddField(name));
    }

    /// <summary>The module's path under the API root (its API name).</summary>
    internal string UriPath()
    {
      return ApiName;
    }

    /// <summary>
    /// The chain of parent tables, outermost first, each under the column of its child that holds
    /// its id; empty for a module of its own.
    /// </summary>
    internal Dictionary<ColumnMetadata, TableMetadata> ParentTables()
    {
      if (string.IsNullOrEmpty(ParentModule))
        return new Dictionary<ColumnMetadata, TableMetadata>();
      TableMetadata parent = (TableMetadata)Database.GetColumn(ParentModule);
      Dictionary<ColumnMetadata, TableMetadata> chain = parent.ParentTables();
      chain.Add(GetTable(ParentColumn), parent);
      return chain;
    }

    public override void Write(BinaryWriter writer)
    {
      base.Write(writer);
      writer.Write(ApiName ?? string.Empty);
      writer.Write(ParentModule ?? string.Empty);
      writer.Write(ParentColumn ?? string.Empty);
      writer.Write(IsCustom);
    }

    public override void Read(BinaryReader reader)
    {
      base.Read(reader);
      ApiName = reader.ReadString();
      ParentModule = reader.ReadString();
      ParentColumn = reader.ReadString();
      IsCustom = reader.ReadBoolean();
    }
  }
}
