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
    private bool readOnlyView;
    private bool nestedValues;
    private bool ownRequest = true;
    private string pathPrefix;
    private string responseKey = "data";
    private bool fieldsListed = true;
    private bool paged = true;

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

    internal bool bpq(string name) { return HasTable(name); }

    internal ColumnMetadata GetColumn(string name) { return (ColumnMetadata)GetTable(name); }

    /// <summary>A link from another table to this one (the reverse of that table's unique key).</summary>
    internal ForeignKeyInfo j(string name) { return AddIndex(name); }

    /// <summary>The path name of a table the loader adds itself (Users: "users"; a product detail table: its module's).</summary>
    internal void a(string name) { ApiName = name; }

    internal string c() { return ApiName; }

    /// <summary>Whether a child path leaves out this table's parent's name: no table of the loader does.</summary>
    internal bool e() { return false; }

    /// <summary>A custom module is never read with the loader's fixed layouts, whatever its name.</summary>
    internal bool bpk() { return IsCustom; }

    /// <summary>Set on the read-only Attachments and Notes tables of a module's records.</summary>
    internal void d(bool value) { readOnlyView = value; }

    /// <summary>Set on the "&lt;&gt;" tables, which hold values nested in another table's records.</summary>
    internal void j(bool value) { nestedValues = value; }

    /// <summary>Cleared on the product detail tables, whose rows come inside their module's records.</summary>
    internal void h(bool value) { ownRequest = value; }

    /// <summary>The path before the table's own (Roles and Profiles: "settings").</summary>
    internal void b(string prefix) { pathPrefix = prefix; }

    internal string d() { return pathPrefix; }

    /// <summary>The key of the answer's record list ("data" for modules, "users" for Users).</summary>
    internal void e(string key) { responseKey = key; }

    internal string h() { return responseKey; }

    /// <summary>Whether a select names its columns in the request's "fields" list.</summary>
    internal void b(bool value) { fieldsListed = value; }

    internal bool b() { return fieldsListed; }

    /// <summary>Whether a select reads the table page by page (Users: not paged).</summary>
    internal void a(bool value) { paged = value; }

    internal bool a() { return paged; }

    internal bool IsUsePaging() { return paged; }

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
      chain.Add(GetColumn(ParentColumn), parent);
      return chain;
    }

    public override void Write(BinaryWriter writer)
    {
      base.Write(writer);
      writer.Write(ApiName ?? string.Empty);
      writer.Write(ParentModule ?? string.Empty);
      writer.Write(ParentColumn ?? string.Empty);
      writer.Write(IsCustom);
      writer.Write(readOnlyView);
      writer.Write(nestedValues);
      writer.Write(ownRequest);
      writer.Write(pathPrefix ?? string.Empty);
      writer.Write(responseKey);
      writer.Write(fieldsListed);
      writer.Write(paged);
    }

    public override void Read(BinaryReader reader)
    {
      base.Read(reader);
      ApiName = reader.ReadString();
      ParentModule = reader.ReadString();
      ParentColumn = reader.ReadString();
      IsCustom = reader.ReadBoolean();
      readOnlyView = reader.ReadBoolean();
      nestedValues = reader.ReadBoolean();
      ownRequest = reader.ReadBoolean();
      pathPrefix = reader.ReadString();
      responseKey = reader.ReadString();
      fieldsListed = reader.ReadBoolean();
      paged = reader.ReadBoolean();
    }
  }
}
