/*
 * Describes one table on top of EntityDefinition, adding a catalog, a schema, a comment and three
 * arrays of column names for key, index and unique columns. Write appends these after the base
 * data and Read takes them back in the same order, so the two methods must change together. The
 * constructor turns sorting off and starts the index and unique arrays as null.
 */
using System.IO;
using System.Linq;

namespace Devart.Data.Magento {

  internal sealed class MagentoTable : EntityDefinition {
    private string fCatalog;
    private string fSchema;
    private string fComment;
    private string[] fKeyColumns;
    private string[] fIndexColumns;
    private string[] fUniqueColumns;

    internal MagentoTable(SchemaObjectCache AConnection)
      : base(AConnection)
    {
      // Sorting is off for a new table. Write stores the null arrays as a count of -1.
      Sortable = false;
      IndexColumns = null;
      UniqueColumns = null;
    }

    // The schema's names for EntityDefinition's flags, in the order both declare them (the
    // constructors' defaults agree): Insertable, Updatable, Deletable, Searchable and Sortable are
    // IsSelectable, IsUpdatable, IsInsertable, IsDeletable and IsSortable.
    internal bool Insertable { get { return IsSelectable; } set { IsSelectable = value; } }

    internal bool Updatable { get { return IsUpdatable; } set { IsUpdatable = value; } }

    internal bool Deletable { get { return IsInsertable; } set { IsInsertable = value; } }

    internal bool Searchable { get { return IsDeletable; } set { IsDeletable = value; } }

    internal bool Sortable { get { return IsSortable; } set { IsSortable = value; } }

    internal string Catalog
    {
      get
      {
        return fCatalog;
      }
      set
      {
        fCatalog = value;
      }
    }

    internal string Schema
    {
      get
      {
        return fSchema;
      }
      set
      {
        fSchema = value;
      }
    }

    internal string Comment
    {
      get
      {
        return fComment;
      }
      set
      {
        fComment = value;
      }
    }

    internal string[] KeyColumns
    {
      get
      {
        return fKeyColumns;
      }
      set
      {
        fKeyColumns = value;
      }
    }

    internal string[] IndexColumns
    {
      get
      {
        return fIndexColumns;
      }
      set
      {
        fIndexColumns = value;
      }
    }

    internal string[] UniqueColumns
    {
      get
      {
        return fUniqueColumns;
      }
      set
      {
        fUniqueColumns = value;
      }
    }

    protected override ColumnDefinition CreateField()
    {
      // Supplies EntityColumn as the field type for this table.
      return new EntityColumn();
    }

    ///<summary>
    ///Reorders the field map so that primary key fields come first
    ///</summary>
    public void RebuildFieldMap()
    {
      System.Collections.Generic.Dictionary<string, ColumnMetadata> fields = new System.Collections.Generic.Dictionary<string, ColumnMetadata>();
      // Fields is read twice, once for primary fields and once for the rest, and each group keeps
      // its own order. For example, A, B(primary), C becomes B, A, C.
      System.Collections.Generic.ICollection<ColumnMetadata> fs = Fields;
      // Keys are rebuilt from upper-cased names. Two fields whose names differ only in case throw
      // ArgumentException here, before base.fields is cleared and while it is still intact.
      foreach (ColumnMetadata fi in fs.Where(x => x.Primary)) fields.Add(fi.Name.ToUpper(), fi);
      System.Collections.Generic.ICollection<ColumnMetadata> fs2 = Fields;
      foreach (ColumnMetadata fi in fs2.Where(x => !x.Primary)) fields.Add(fi.Name.ToUpper(), fi);
      // Clearing and refilling keeps the same dictionary object while changing the order in which
      // its entries were added.
      base.fields.Clear();
      foreach (System.Collections.Generic.KeyValuePair<string, ColumnMetadata> pair in fields)
        base.fields.Add(pair.Key, pair.Value);
    }

    public override void Write(BinaryWriter AWriter)
    {
      base.Write(AWriter);
      // Null strings are written as empty strings, so Read returns them as empty, not null.
      AWriter.Write(Catalog ?? string.Empty);
      AWriter.Write(Schema ?? string.Empty);
      AWriter.Write(Comment ?? string.Empty);
      // A count of -1 marks a null array. An empty array writes 0 and reads back as an empty
      // array.
      if (KeyColumns == null)
        AWriter.Write(-1);
      else
      {
        AWriter.Write(KeyColumns.Length);
        foreach (string st in KeyColumns) AWriter.Write(st);
      }
      if (IndexColumns == null)
      {
        AWriter.Write(-1);
      } else {
        AWriter.Write(IndexColumns.Length);
        foreach (string st in IndexColumns) AWriter.Write(st);
      }
      if (UniqueColumns == null) { 
        AWriter.Write(-1); 
        return; 
      }
      AWriter.Write(UniqueColumns.Length);
      foreach (string st in UniqueColumns) AWriter.Write(st);
    }

    public override void Read(BinaryReader AReader)
    {
      base.Read(AReader);
      Catalog = AReader.ReadString();
      Schema = AReader.ReadString();
      Comment = AReader.ReadString();
      int ln = AReader.ReadInt32();
      // A negative count leaves the property unchanged rather than setting it to null. On a newly
      // constructed table that value is null.
      if (ln >= 0)
      {
        KeyColumns = new string[ln];
        for (int i = 0; i < ln; i++)
          KeyColumns[i] = AReader.ReadString();
      }
      ln = AReader.ReadInt32();
      if (ln >= 0)
      {
        IndexColumns = new string[ln];
        for (int i = 0; i < ln; i++)
          IndexColumns[i] = AReader.ReadString();
      }
      ln = AReader.ReadInt32();
      if (ln >= 0)
      {
        UniqueColumns = new string[ln];
        for (int i = 0; i < ln; i++)
          UniqueColumns[i] = AReader.ReadString();
      }
    }
  }
}
