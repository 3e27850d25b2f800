/*
 * Describes one foreign key from a parent table to a referenced table: the column names, the
 * cascade flags and an optional list of key columns. It also builds a constraint name from these
 * parts. Write and Read handle the same fields in the same order. The referenced table is stored
 * only by name, and Read looks it up through ParentTable, so ParentTable must be set before Read
 * is called.
 */
using System.Diagnostics;
using System.IO;

namespace Devart.Data
{
  [DebuggerDisplay("{Name}: {Object.Name}.{Field.Name} - {RelatedObject}.{RelatedField}")]
  internal sealed partial class ForeignKeyInfo : IKey, ISerializable
  {
    private string suffix;
    private ISchemaProvider parentTable;
    private ColumnMetadata referencedTable;
    private string parentColumn;
    private string referencedColumn;
    private bool cascadeUpdate;
    private bool cascadeDelete;
    private string[] keyColumns;

    public string Suffix
    {
      get { return suffix; }
      set { suffix = value; }
    }

    public ISchemaProvider ParentTable
    {
      get { return parentTable; }
      set { parentTable = value; }
    }

    public ColumnMetadata ReferencedTable
    {
      get { return referencedTable; }
      set { referencedTable = value; }
    }

    public string ParentColumn
    {
      get { return parentColumn; }
      set { parentColumn = value; }
    }

    public string ReferencedColumn
    {
      get { return referencedColumn; }
      set { referencedColumn = value; }
    }

    public bool CascadeUpdate
    {
      get { return cascadeUpdate; }
      set { cascadeUpdate = value; }
    }

    public bool CascadeDelete
    {
      get { return cascadeDelete; }
      set { cascadeDelete = value; }
    }

    public string[] KeyColumns
    {
      get { return keyColumns; }
      set { keyColumns = value; }
    }

    public string BuildConstraintName
    {
      get
      {
        // Example: parent Orders, referenced Customers and columns CustomerId and Id give
        // "FK_Orders_Customers_CustomerId_Id"; a Suffix of "2" then adds "_2".
        string name = string.Concat(new string[]
        {
          "FK_", ParentTable.Name, "_", ReferencedTable.Name, "_", ParentColumn, "_", ReferencedColumn
        });
        if (!string.IsNullOrEmpty(Suffix))
          name = string.Concat(name, "_", Suffix);
        return name;
      }
    }

    public void Read(BinaryReader reader)
    {
      Suffix = reader.ReadString();
      ReferencedTable = ParentTable.GetTable(reader.ReadString());
      ParentColumn = reader.ReadString();
      ReferencedColumn = reader.ReadString();
      CascadeUpdate = reader.ReadBoolean();
      CascadeDelete = reader.ReadBoolean();
      // A count of zero or less leaves KeyColumns untouched. Write emits 0 for both a null and an
      // empty array, so Read cannot tell those two apart.
      int count = reader.ReadInt32();
      if (count > 0)
      {
        KeyColumns = new string[count];
        for (int i = 0; i < KeyColumns.Length; i++)
          KeyColumns[i] = reader.ReadString();
      }
    }

    public void Write(BinaryWriter writer)
    {
      // A null Suffix is written as an empty string and comes back empty; BuildConstraintName
      // treats null and empty the same way. The remaining strings are written as they are, and
      // BinaryWriter rejects a null string.
      writer.Write(Suffix ?? string.Empty);
      writer.Write(ReferencedTable.Name);
      writer.Write(ParentColumn);
      writer.Write(ReferencedColumn);
      writer.Write(CascadeUpdate);
      writer.Write(CascadeDelete);
      if (KeyColumns != null && KeyColumns.Length > 0)
      {
        writer.Write(KeyColumns.Length);
        foreach (string column in KeyColumns)
          writer.Write(column);
        return;
      }
      writer.Write(0);
    }
  }
}
