namespace Devart.Data
{
  /// <summary>
  /// IKey's names for ForeignKeyInfo's members: the key belongs to ParentTable, its field is
  /// ReferencedTable (a field of ParentTable, looked up there by name when read), and it points at
  /// the object ParentColumn, field ReferencedColumn.
  /// </summary>
  internal sealed partial class ForeignKeyInfo
  {
    string IKey.Name
    {
      get { return this.Suffix; }
    }

    ISchemaProvider IKey.Object
    {
      get { return this.ParentTable; }
    }

    ColumnMetadata IKey.Field
    {
      get { return this.ReferencedTable; }
    }

    string IKey.RelatedObject
    {
      get { return this.ParentColumn; }
    }

    string IKey.RelatedField
    {
      get { return this.ReferencedColumn; }
    }

    string IKey.ForeignKeyName
    {
      get { return this.BuildConstraintName; }
    }

    bool IKey.Polymorphic
    {
      get { return this.CascadeUpdate; }
    }

    string[] IKey.ReferenceTo
    {
      get { return this.KeyColumns; }
    }
  }
}
