/*
 * Describes a foreign key from a column of a table to a related table and column, both named by
 * string. It also carries enforcement and deferral flags and an optional list of column names.
 * DefaultName builds a name from these parts. LoadFrom and SaveTo exchange them in one binary
 * order: the local column is stored by name and resolved through the owning table on load.
 */
using System;
using System.IO;

namespace Devart.Data
{
  using System.Diagnostics;

  [DebuggerDisplay("{Name}: {Object.Name}.{Field.Name} - {RelatedObject}.{RelatedField}")]
  internal sealed class ForeignKeyConstraint : ConstraintBase, ISerializableRecord
  {
    public string Suffix
    {
      get { return suffix; }
      set { suffix = value; }
    }

    public SchemaObject Table
    {
      get { return table; }
      set { table = value; }
    }

    public ColumnInfo Column
    {
      get { return column; }
      set { column = value; }
    }

    public string RelatedTable
    {
      get { return this.relatedTable; }
      set { this.relatedTable = value; }
    }

    public string RelatedColumn
    {
      get { return this.relatedColumn; }
      set { this.relatedColumn = value; }
    }

    public bool IsEnforced
    {
      get { return this.isEnforced; }
      set { this.isEnforced = value; }
    }

    public bool IsDeferred
    {
      get { return this.isDeferred; }
      set { this.isDeferred = value; }
    }

    public string[] ColumnNames
    {
      get { return this.columnNames; }
      set { this.columnNames = value; }
    }

    public string DefaultName
    {
      get
      {
        // Table Orders, column CustomerId, related Customers.Id and suffix 2 give
        // FK_Orders_CustomerId_Customers_Id_2. A null or empty suffix adds nothing. Table and
        // Column must be set.
        string result = "FK_" + Table.Name + "_" + Column.Name + "_" + RelatedTable + "_" + RelatedColumn;

        if (!string.IsNullOrEmpty(Suffix))

        {
          result = result + "_" + Suffix;
        }

        return result;
      }
    }

    /// <summary>
    /// Table must be assigned before loading, because the saved column name is resolved through it.
    /// </summary>
    public void LoadFrom(BinaryReader br)
    {
      Suffix = br.ReadString();

      Column = Table.bpb(br.ReadString());

      RelatedTable = br.ReadString();

      RelatedColumn = br.ReadString();

      IsEnforced = br.ReadBoolean();

      IsDeferred = br.ReadBoolean();

      // A count of 0 leaves ColumnNames as it was, which is null on a new instance.
      int c = br.ReadInt32();

      if (c > 0)
      {
        ColumnNames = new string[c];

        for (int i = 0; i < ColumnNames.Length; i++)

          ColumnNames[i] = br.ReadString();
      }
    }

    public void SaveTo(BinaryWriter bw)
    {
      bw.Write(Suffix);

      // Only the column name is stored, and LoadFrom reconnects it to a column object through
      // Table.
      bw.Write(Column.Name);

      bw.Write(RelatedTable);

      bw.Write(RelatedColumn);

      bw.Write(IsEnforced);

      bw.Write(IsDeferred);

      // Null and empty lists are both written as a count of 0.
      if (ColumnNames != null && ColumnNames.Length > 0)

      {
        bw.Write(ColumnNames.Length);

        foreach (string s in ColumnNames)
          bw.Write(s);
      }
      else
        bw.Write(0);
    }

    private string suffix;
    private SchemaObject table;
    private ColumnInfo column;
    private string relatedTable;
    private string relatedColumn;
    private bool isEnforced;
    private bool isDeferred;
    private string[] columnNames;
  }
}
