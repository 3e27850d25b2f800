namespace Devart.Data.Zoho
{
  /// <summary>
  /// An API 2 column, as TableMetadata creates it for its fields: the field's API name, the path of
  /// the JSON objects that hold a nested value (APIPath), the table an array value's items belong to
  /// (ArrayObject) and the filter operation the service runs on it. The flags are set and read under
  /// the names the Zoho callers use; each stands on the ColumnDefinition property that ColumnMetadata
  /// reads for the same meaning (see ColumnDefinition.Metadata.cs).
  /// </summary>
  internal sealed class ColumnMetadata : ColumnDefinition
  {
    private bool isPicklist;
    private bool isMultiPicklist;

    public string ApiName { get; set; }

    public string[] APIPath { get; set; }

    public string ArrayObject { get; set; }

    public FilterOperations SupportedFilterOperation { get; set; }

    /// <summary>Set for a column read from a request of its own, not from the module's record.</summary>
    internal bool IsExtra { get; private set; }

    /// <summary>A nested value: only a non-empty path counts.</summary>
    internal bool IsComplexType
    {
      get { return APIPath != null && APIPath.Length > 0; }
    }

    /// <summary>A column that the record request's "fields" list may name.</summary>
    internal bool CanBeInFields
    {
      get { return !IsExtra; }
    }

    internal EntityDefinition Owner
    {
      get { return (EntityDefinition)Table; }
    }

    internal string bps() { return Name; }

    internal System.Data.DbType bqg() { return DbType; }

    internal ZohoNativeType bqh() { return (ZohoNativeType)Ordinal; }

    internal string bqi() { return DefaultValue; }

    internal bool bp0() { return IsForeignKey; }

    internal bool bpy() { return IsPrimaryKey; }

    internal new bool IsSortable() { return ((Devart.Data.ColumnMetadata)this).Sortable; }

    internal new bool IsFilterable() { return ((Devart.Data.ColumnMetadata)this).Filterable; }

    internal bool IsPicklist() { return isPicklist; }

    internal bool IsMultiPicklist() { return isMultiPicklist; }

    internal void c(bool value) { IsExtra = value; }

    internal void d(int nativeType) { Ordinal = nativeType; }

    // ColumnMetadata.Nullable
    internal void f(bool value) { IsIndexed = value; }

    internal void g(bool value) { IsPrimaryKey = value; }

    // ColumnMetadata.Sortable
    internal void j(bool value) { IsNullable = value; }

    // ColumnMetadata.Filterable
    internal void k(bool value) { IsSearchable = value; }

    // ColumnMetadata.Createable
    internal void m(bool value) { base.IsFilterable = value; }

    // ColumnMetadata.Updateable
    internal void n(bool value) { IsUpdatable = value; }

    internal void s(bool value) { isPicklist = value; }

    internal void t(bool value) { isMultiPicklist = value; }

    public override void Write(System.IO.BinaryWriter writer)
    {
      base.Write(writer);
      writer.Write(ApiName ?? string.Empty);
      writer.Write(ArrayObject ?? string.Empty);
      writer.Write((int)SupportedFilterOperation);
      writer.Write(IsExtra);
      writer.Write(isPicklist);
      writer.Write(isMultiPicklist);
      writer.Write(APIPath == null ? 0 : APIPath.Length);
      foreach (string name in APIPath ?? new string[0])
        writer.Write(name);
    }

    public override void Read(System.IO.BinaryReader reader)
    {
      base.Read(reader);
      ApiName = reader.ReadString();
      ArrayObject = reader.ReadString();
      SupportedFilterOperation = (FilterOperations)reader.ReadInt32();
      IsExtra = reader.ReadBoolean();
      isPicklist = reader.ReadBoolean();
      isMultiPicklist = reader.ReadBoolean();
      int count = reader.ReadInt32();
      APIPath = count == 0 ? null : new string[count];
      for (int i = 0; i < count; i++)
        APIPath[i] = reader.ReadString();
    }
  }
}
