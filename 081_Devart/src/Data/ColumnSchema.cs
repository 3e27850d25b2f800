/*
 * Holds a column's schema: name, size, precision, scale, DbType, position, default value, sort
 * order, owning table and enumerated options. All its boolean attributes are packed into one
 * ColumnFlags field. Each boolean property reads and writes one bit through HasFlag and SetFlag.
 * The property names do not match the bit names, so check the accessor to see which bit a property
 * touches. LoadFrom and SaveTo handle the fields in one fixed order and must stay in step.
 */
using System;
using System.Data;
using System.Diagnostics;
using System.IO;

namespace Devart.Data
{
  [DebuggerDisplay("{Name} ({DbType})")]
  internal class ColumnSchema : ColumnInfo, ISerializableRecord
  {
    /// <summary>
    /// A new column has empty Options and has the bits behind Nullable, Sortable, Required,
    /// Insertable and Updatable set. Descending is cleared explicitly.
    /// </summary>
    internal ColumnSchema()
    {
      Options = EmptyOptions;

      Nullable = true;

      Sortable = true;

      Required = true;

      Insertable = true;

      Updatable = true;

      Descending = false;
    }

    public string Name
    {
      get { return name; }
      set { name = value; }
    }

    public ColumnFlags Flags
    {
      get { return flags; }
      set { flags = value; }
    }

    /// <summary>
    /// Mapped to ColumnFlags.IsKey. Property names here do not follow the flag names: for example,
    /// ReadOnly uses IsNotNull and Insertable uses ColumnFlags.ReadOnly.
    /// </summary>
    public bool Identity
    {
      get { return HasFlag(ColumnFlags.IsKey); }
      set { SetFlag(ColumnFlags.IsKey, value); }
    }

    public bool AutoIncrement
    {
      get { return HasFlag(ColumnFlags.IsAutoIncrement); }
      set { SetFlag(ColumnFlags.IsAutoIncrement, value); }
    }

    public bool ReadOnly
    {
      get { return HasFlag(ColumnFlags.IsNotNull); }
      set { SetFlag(ColumnFlags.IsNotNull, value); }
    }

    public bool Hidden
    {
      get { return HasFlag(ColumnFlags.IsUnique); }
      set { SetFlag(ColumnFlags.IsUnique, value); }
    }

    public bool PrimaryKey
    {
      get { return HasFlag(ColumnFlags.IsPrimaryKey); }
      set { SetFlag(ColumnFlags.IsPrimaryKey, value); }
    }

    public bool UniqueKey
    {
      get { return HasFlag(ColumnFlags.IsAlternateKey); }
      set { SetFlag(ColumnFlags.IsAlternateKey, value); }
    }

    public bool Searchable
    {
      get { return HasFlag(ColumnFlags.NotPersistent); }
      set { SetFlag(ColumnFlags.NotPersistent, value); }
    }

    public bool Nullable
    {
      get { return HasFlag(ColumnFlags.PersistAsNull); }
      set { SetFlag(ColumnFlags.PersistAsNull, value); }
    }

    public bool Sortable
    {
      get { return HasFlag(ColumnFlags.PersistAsDefault); }
      set { SetFlag(ColumnFlags.PersistAsDefault, value); }
    }

    public bool Updatable
    {
      get { return HasFlag(ColumnFlags.IsProcessed); }
      set { SetFlag(ColumnFlags.IsProcessed, value); }
    }

    public bool Required
    {
      get { return HasFlag(ColumnFlags.WriteOnly); }
      set { SetFlag(ColumnFlags.WriteOnly, value); }
    }

    public bool Insertable
    {
      get { return HasFlag(ColumnFlags.ReadOnly); }
      set { SetFlag(ColumnFlags.ReadOnly, value); }
    }

    public bool Selectable
    {
      get { return HasFlag(ColumnFlags.SourceOnly); }
      set { SetFlag(ColumnFlags.SourceOnly, value); }
    }

    public bool Computed
    {
      get { return HasFlag(ColumnFlags.Included); }
      set { SetFlag(ColumnFlags.Included, value); }
    }

    public bool Filterable
    {
      get { return HasFlag(ColumnFlags.Property); }
      set { SetFlag(ColumnFlags.Property, value); }
    }

    public bool Indexed
    {
      get { return HasFlag(ColumnFlags.ReadAccess); }
      set { SetFlag(ColumnFlags.ReadAccess, value); }
    }

    public bool Clustered
    {
      get { return HasFlag(ColumnFlags.WriteAccess); }
      set { SetFlag(ColumnFlags.WriteAccess, value); }
    }

    public bool Ascending
    {
      get { return HasFlag(ColumnFlags.InsertAccess); }
      set { SetFlag(ColumnFlags.InsertAccess, value); }
    }

    public bool Descending
    {
      get { return HasFlag(ColumnFlags.NoInsert); }
      set { SetFlag(ColumnFlags.NoInsert, value); }
    }

    public int Size
    {
      get { return size; }
      set { size = value; }
    }

    public int Precision
    {
      get { return precision; }
      set { precision = value; }
    }

    public int Scale
    {
      get { return scale; }
      set { scale = value; }
    }

    public DbType DbType
    {
      get { return dbType; }
      set { dbType = value; }
    }

    public int OrdinalPosition
    {
      get { return ordinalPosition; }
      set { ordinalPosition = value; }
    }

    public string DefaultValue
    {
      get { return defaultValue; }
      set { defaultValue = value; }
    }

    public int SortOrder
    {
      get { return sortOrder; }
      set { sortOrder = value; }
    }

    public SchemaObject Table
    {
      get { return table; }
      set { table = value; }
    }

    public EnumValue[] Options
    {
      get { return options; }
      set { options = value; }
    }

    /// <summary>
    /// Without a stored name, a primary key column gets PK_ plus the table name. A unique key
    /// column gets UK_, the table name, an underscore and the column name, so table Orders with
    /// column Code gives UK_Orders_Code. The primary key form wins when both bits are set.
    /// Otherwise the stored value is returned as is, even if null or empty. Table must be set for
    /// the generated forms.
    /// </summary>
    public string ConstraintName
    {
      get
      {
        if (string.IsNullOrEmpty(constraintName))

        {
          if (PrimaryKey)

          {
            return "PK_" + Table.Name;
          }

          if (UniqueKey)

          {
            return "UK_" + Table.Name + "_" + Name;
          }
        }

        return constraintName;
      }
      set { constraintName = value; }
    }

    /// <summary>
    /// True only when every bit of attr is set, so a combined mask needs all of its bits.
    /// </summary>
    private bool HasFlag(ColumnFlags attr)
    {
      return (Flags & attr) == attr;
    }

    /// <summary>
    /// Sets or clears only the bits in attr and leaves all other bits as they were.
    /// </summary>
    private void SetFlag(ColumnFlags attr, bool val)
    {
      if (val)

        Flags = Flags | attr;
      else

        Flags = Flags & ~attr;
    }

    /// <summary>
    /// Reads the fields in exactly the order SaveTo writes them.
    /// </summary>
    public virtual void LoadFrom(BinaryReader br)
    {
      Name = br.ReadString();

      Flags = (ColumnFlags)br.ReadInt32();

      Size = br.ReadInt32();

      Precision = br.ReadInt32();

      Scale = br.ReadInt32();

      DbType = (DbType)br.ReadInt32();

      OrdinalPosition = br.ReadInt32();

      DefaultValue = br.ReadString();

      SortOrder = br.ReadInt32();

      // A count of 0 keeps the current Options, which is the empty array on a new instance. Every
      // option is read back as an OptionEntry, whatever EnumValue type was saved.
      int c = br.ReadInt32();

      if (c > 0)
      {
        Options = new EnumValue[c];

        for (int i = 0; i < c; i++)
        {
          OptionEntry option = new OptionEntry();

          option.LoadFrom(br);

          Options[i] = option;
        }
      }
    }

    public virtual void SaveTo(BinaryWriter bw)
    {
      bw.Write(Name);

      bw.Write((int)Flags);

      bw.Write(Size);

      bw.Write(Precision);

      bw.Write(Scale);

      bw.Write((int)DbType);

      bw.Write(OrdinalPosition);

      // A null default value is written as an empty string, so it loads back as empty rather than
      // null.
      bw.Write(DefaultValue ?? string.Empty);

      bw.Write(SortOrder);

      // The count is always written, 0 for null or empty Options, so LoadFrom can read it
      // unconditionally.
      bw.Write(Options != null ? Options.Length : 0);

      if (Options != null && Options.Length > 0)
      {
        foreach (EnumValue option in Options)
          option.SaveTo(bw);
      }
    }

    private string constraintName;
    private string name;
    private ColumnFlags flags;
    private int size;
    private int precision;
    private int scale;
    private DbType dbType;
    private int ordinalPosition;
    private string defaultValue;
    private int sortOrder;
    private SchemaObject table;
    private EnumValue[] options;

    /// <summary>
    /// One shared zero-length array, so a new column's Options starts out non-null.
    /// </summary>
    private static readonly EnumValue[] EmptyOptions = new EnumValue[0];
  }
}
