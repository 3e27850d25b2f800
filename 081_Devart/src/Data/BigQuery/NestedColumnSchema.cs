/*
 * Describes a nested or repeated column with optional field names, field ordinals and a group of
 * sub-columns, and stores it in a binary layout. After the base column data, Write appends the
 * repeated flag and then three counted sections, each written as -1 when null. Read consumes the
 * same layout in the same order, so the two methods must change together.
 */
using System;
using System.IO;

namespace Devart.Data.BigQuery
{
  internal sealed class NestedColumnSchema : ColumnDefinition
  {
    private string[] fieldNames;
    private int[] fieldOrdinals;
    private bool isRepeated;
    private EntityDefinition subColumns;

    public NestedColumnSchema()
    {
    }

    internal string[] FieldNames
    {
      get { return fieldNames; }
      set { fieldNames = value; }
    }

    internal int[] FieldOrdinals
    {
      get { return fieldOrdinals; }
      set { fieldOrdinals = value; }
    }

    internal bool HasFieldNames
    {
      get
      {
        if (FieldNames != null)
          return FieldNames.Length > 0;

        return false;
      }
    }

    internal bool IsRepeated
    {
      get { return isRepeated; }
      set { isRepeated = value; }
    }

    internal EntityDefinition SubColumns
    {
      get { return subColumns; }
      set { subColumns = value; }
    }

    public override void Write(BinaryWriter bw)
    {
      base.Write(bw);

      bw.Write(IsRepeated);

      // -1 marks null so that Read can tell a null array from an empty one. An empty array writes
      // 0 and reads back as a zero-length array.
      if (FieldOrdinals == null)
        bw.Write(-1);
      else
      {
        bw.Write(FieldOrdinals.Length);

        foreach (int i in FieldOrdinals)
        {
          bw.Write(i);
        }
      }

      if (FieldNames == null)
        bw.Write(-1);
      else
      {
        bw.Write(FieldNames.Length);

        foreach (string s in FieldNames)
        {
          bw.Write(s);
        }
      }

      // Every sub-column writes its own full layout, so the format nests recursively. Read
      // rebuilds each sub-column as a NestedColumnSchema, so sub-columns must use that layout to
      // read back.
      if (SubColumns == null)
      {
        bw.Write(-1);
        return ;
      }

      bw.Write(SubColumns.Fields.Count);

      foreach (ColumnDefinition column in SubColumns.Fields)
        column.Write(bw);
    }

    public override void Read(BinaryReader br)
    {
      base.Read(br);

      IsRepeated = br.ReadBoolean();

      int c = br.ReadInt32();

      // A negative count leaves the property unchanged, which is null on a new instance.
      if (c >= 0)
      {
        FieldOrdinals = new int[c];

        for (int i = 0; i < c; i++)
          FieldOrdinals[i] = br.ReadInt32();
      }

      c = br.ReadInt32();

      if (c >= 0)
      {
        FieldNames = new string[c];

        for (int i = 0; i < c; i++)
          FieldNames[i] = br.ReadString();
      }

      c = br.ReadInt32();

      if (c >= 0)
      {
        // Sub-columns go into a DefaultColumnGroup, which has no lookup. A count of 0 still yields
        // an empty group rather than null.
        SubColumns = new DefaultColumnGroup();

        for (int i = 0; i < c; i++)
        {
          NestedColumnSchema column = new NestedColumnSchema();

          column.Read(br);

          ((DefaultColumnGroup)SubColumns).AddColumn(column);
        }
      }
    }
  }
}
