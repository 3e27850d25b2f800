/*
 * Describes one column or constraint of a table. Every yes/no trait lives as a bit of one
 * ConstraintFlags value, reached through paired get_/set_ methods, while size, type, position,
 * owning table and member columns sit in plain fields. A constraint name left empty is derived
 * from the primary-key or unique flag and the table name. ReadFrom and WriteTo store the item in a
 * fixed binary order that each must keep in step with the other, with member columns appended as a
 * count followed by each column's own record.
 */
using System;

namespace Devart.Data
{
  [System.Diagnostics.DebuggerDisplay("{Name} ({DbType})")]
  internal class SchemaItemBase : DataObjectBase, ISchemaObject
  {
    /// <summary>
    /// Null or empty means get_ConstraintName derives a name instead of returning this one.
    /// </summary>
    private string constraintName;
    private string name;
    /// <summary>
    /// Bit set behind every Is* accessor; it starts at zero, so all flags are clear before the
    /// constructor runs.
    /// </summary>
    private ConstraintFlags options;
    private int size;
    private int precision;
    private int scale;
    private System.Data.DbType dataType;
    private int nativeType;
    private string expression;
    private int position;
    private TableInfo table;
    /// <summary>
    /// Member columns of a constraint. The constructor sets the shared empty array, but set_Columns
    /// accepts null, which WriteTo writes as a count of zero.
    /// </summary>
    private ColumnInfo[] columns;

    /// <summary>
    /// One zero-length array shared by every instance; since it has no elements, no holder can
    /// change it.
    /// </summary>
    private static readonly ColumnInfo[] emptyColumns = new ColumnInfo[0];

    /// <summary>
    /// A new item therefore has the Indexed, AutoIncrement, Required, NotNull and Computed bits set
    /// and Virtual clear. A caller building an item without these traits has to clear them itself.
    /// </summary>
    internal SchemaItemBase()
    {
      set_Columns(emptyColumns);
      set_IsIndexed(true);
      set_IsAutoIncrement(true);
      set_IsRequired(true);
      set_IsNotNull(true);
      set_IsComputed(true);
      set_IsVirtual(false);
    }

    #region Metadata

    [System.Runtime.CompilerServices.SpecialName]
    public string get_Name() => name;

    [System.Runtime.CompilerServices.SpecialName]
    public void set_Name(string value) => name = value;

    [System.Runtime.CompilerServices.SpecialName]
    public ConstraintFlags get_Options() => options;

    [System.Runtime.CompilerServices.SpecialName]
    public void set_Options(ConstraintFlags value) => options = value;

    /// <summary>
    /// Each Is* pair from here to IsVirtual reads or changes one ConstraintFlags member through
    /// GetAttribute and SetAttribute; the flags have no field of their own.
    /// </summary>
    [System.Runtime.CompilerServices.SpecialName]
    public bool get_IsEnabled() => GetAttribute(ConstraintFlags.Enabled);

    [System.Runtime.CompilerServices.SpecialName]
    public void set_IsEnabled(bool value) => SetAttribute(ConstraintFlags.Enabled, value);

    [System.Runtime.CompilerServices.SpecialName]
    public bool get_IsHidden() => GetAttribute(ConstraintFlags.Hidden);

    [System.Runtime.CompilerServices.SpecialName]
    public void set_IsHidden(bool value) => SetAttribute(ConstraintFlags.Hidden, value);

    [System.Runtime.CompilerServices.SpecialName]
    public bool get_IsReadOnly() => GetAttribute(ConstraintFlags.ReadOnly);

    [System.Runtime.CompilerServices.SpecialName]
    public void set_IsReadOnly(bool value) => SetAttribute(ConstraintFlags.ReadOnly, value);

    [System.Runtime.CompilerServices.SpecialName]
    public bool get_IsSystem() => GetAttribute(ConstraintFlags.System);

    [System.Runtime.CompilerServices.SpecialName]
    public void set_IsSystem(bool value) => SetAttribute(ConstraintFlags.System, value);

    [System.Runtime.CompilerServices.SpecialName]
    public bool get_IsPrimaryKey() => GetAttribute(ConstraintFlags.PrimaryKey);

    [System.Runtime.CompilerServices.SpecialName]
    public void set_IsPrimaryKey(bool value) => SetAttribute(ConstraintFlags.PrimaryKey, value);

    [System.Runtime.CompilerServices.SpecialName]
    public bool get_IsUnique() => GetAttribute(ConstraintFlags.Unique);

    [System.Runtime.CompilerServices.SpecialName]
    public void set_IsUnique(bool value) => SetAttribute(ConstraintFlags.Unique, value);

    [System.Runtime.CompilerServices.SpecialName]
    public bool get_IsForeignKey() => GetAttribute(ConstraintFlags.ForeignKey);

    [System.Runtime.CompilerServices.SpecialName]
    public void set_IsForeignKey(bool value) => SetAttribute(ConstraintFlags.ForeignKey, value);

    [System.Runtime.CompilerServices.SpecialName]
    public bool get_IsIndexed() => GetAttribute(ConstraintFlags.Indexed);

    [System.Runtime.CompilerServices.SpecialName]
    public void set_IsIndexed(bool value) => SetAttribute(ConstraintFlags.Indexed, value);

    [System.Runtime.CompilerServices.SpecialName]
    public bool get_IsAutoIncrement() => GetAttribute(ConstraintFlags.AutoIncrement);

    [System.Runtime.CompilerServices.SpecialName]
    public void set_IsAutoIncrement(bool value) => SetAttribute(ConstraintFlags.AutoIncrement, value);

    [System.Runtime.CompilerServices.SpecialName]
    public bool get_IsComputed() => GetAttribute(ConstraintFlags.Computed);

    [System.Runtime.CompilerServices.SpecialName]
    public void set_IsComputed(bool value) => SetAttribute(ConstraintFlags.Computed, value);

    [System.Runtime.CompilerServices.SpecialName]
    public bool get_IsRequired() => GetAttribute(ConstraintFlags.Required);

    [System.Runtime.CompilerServices.SpecialName]
    public void set_IsRequired(bool value) => SetAttribute(ConstraintFlags.Required, value);

    [System.Runtime.CompilerServices.SpecialName]
    public bool get_IsNotNull() => GetAttribute(ConstraintFlags.NotNull);

    [System.Runtime.CompilerServices.SpecialName]
    public void set_IsNotNull(bool value) => SetAttribute(ConstraintFlags.NotNull, value);

    [System.Runtime.CompilerServices.SpecialName]
    public bool get_IsDefault() => GetAttribute(ConstraintFlags.Default);

    [System.Runtime.CompilerServices.SpecialName]
    public void set_IsDefault(bool value) => SetAttribute(ConstraintFlags.Default, value);

    [System.Runtime.CompilerServices.SpecialName]
    public bool get_IsCascade() => GetAttribute(ConstraintFlags.Cascade);

    [System.Runtime.CompilerServices.SpecialName]
    public void set_IsCascade(bool value) => SetAttribute(ConstraintFlags.Cascade, value);

    [System.Runtime.CompilerServices.SpecialName]
    public bool get_IsClustered() => GetAttribute(ConstraintFlags.Clustered);

    [System.Runtime.CompilerServices.SpecialName]
    public void set_IsClustered(bool value) => SetAttribute(ConstraintFlags.Clustered, value);

    [System.Runtime.CompilerServices.SpecialName]
    public bool get_IsSearchable() => GetAttribute(ConstraintFlags.Searchable);

    [System.Runtime.CompilerServices.SpecialName]
    public void set_IsSearchable(bool value) => SetAttribute(ConstraintFlags.Searchable, value);

    [System.Runtime.CompilerServices.SpecialName]
    public bool get_IsSortable() => GetAttribute(ConstraintFlags.Sortable);

    [System.Runtime.CompilerServices.SpecialName]
    public void set_IsSortable(bool value) => SetAttribute(ConstraintFlags.Sortable, value);

    [System.Runtime.CompilerServices.SpecialName]
    public bool get_IsFilterable() => GetAttribute(ConstraintFlags.Filterable);

    [System.Runtime.CompilerServices.SpecialName]
    public void set_IsFilterable(bool value) => SetAttribute(ConstraintFlags.Filterable, value);

    [System.Runtime.CompilerServices.SpecialName]
    public bool get_IsVirtual() => GetAttribute(ConstraintFlags.Virtual);

    [System.Runtime.CompilerServices.SpecialName]
    public void set_IsVirtual(bool value) => SetAttribute(ConstraintFlags.Virtual, value);

    /// <summary>
    /// Size of the column in bytes
    /// </summary>
    [System.Runtime.CompilerServices.SpecialName]
    public int get_Size() => size;

    [System.Runtime.CompilerServices.SpecialName]
    public void set_Size(int value) => size = value;

    [System.Runtime.CompilerServices.SpecialName]
    public int get_Precision() => precision;

    [System.Runtime.CompilerServices.SpecialName]
    public void set_Precision(int value) => precision = value;

    [System.Runtime.CompilerServices.SpecialName]
    public int get_Scale() => scale;

    [System.Runtime.CompilerServices.SpecialName]
    public void set_Scale(int value) => scale = value;

    /// <summary>
    /// Type of the column
    /// </summary>
    [System.Runtime.CompilerServices.SpecialName]
    public System.Data.DbType get_DataType() => dataType;

    [System.Runtime.CompilerServices.SpecialName]
    public void set_DataType(System.Data.DbType value) => dataType = value;

    /// <summary>
    /// Database specified type value.
    /// </summary>
    [System.Runtime.CompilerServices.SpecialName]
    public int get_NativeType() => nativeType;

    [System.Runtime.CompilerServices.SpecialName]
    public void set_NativeType(int value) => nativeType = value;

    [System.Runtime.CompilerServices.SpecialName]
    public string get_Expression() => expression;

    [System.Runtime.CompilerServices.SpecialName]
    public void set_Expression(string value) => expression = value;

    [System.Runtime.CompilerServices.SpecialName]
    public int get_Position() => position;

    [System.Runtime.CompilerServices.SpecialName]
    public void set_Position(int value) => position = value;

    [System.Runtime.CompilerServices.SpecialName]
    public TableInfo get_Table() => table;

    [System.Runtime.CompilerServices.SpecialName]
    public void set_Table(TableInfo value) => table = value;

    /// <summary>
    /// Returns the stored array itself, not a copy, so writes through it change this item; ReadFrom
    /// fills its new array that way.
    /// </summary>
    [System.Runtime.CompilerServices.SpecialName]
    public ColumnInfo[] get_Columns() => columns;

    [System.Runtime.CompilerServices.SpecialName]
    public void set_Columns(ColumnInfo[] value) => columns = value;

    /// <summary>
    /// A non-empty stored name wins. Otherwise primary key takes precedence over unique: a unique
    /// item named Email on table Leads yields "UK_Leads_Email", and a primary key on that table
    /// yields "PK_Leads". Either derivation reads get_Table().Name and throws
    /// NullReferenceException when no table is set. An item with neither flag returns the stored
    /// null or empty value.
    /// </summary>
    [System.Runtime.CompilerServices.SpecialName]
    public string get_ConstraintName()
    {
      if (string.IsNullOrEmpty(constraintName))
      {
        if (get_IsPrimaryKey())
          return "PK_" + get_Table().Name;
        else
        if (get_IsUnique())
          return "UK_" + get_Table().Name + "_" + get_Name();
      }
      return constraintName;
    }

    /// <summary>
    /// Setting null or empty turns derivation back on.
    /// </summary>
    [System.Runtime.CompilerServices.SpecialName]
    public void set_ConstraintName(string value) => constraintName = value;

    #endregion

    #region auxiliary methods

    /// <summary>
    /// True only when every bit of attribute is set in the options; for a value combining several
    /// flags, a partial match returns false.
    /// </summary>
    private bool GetAttribute(ConstraintFlags attribute)
    {
      return (get_Options() & attribute) == attribute;
    }

    /// <summary>
    /// Setting ORs the bits in and clearing ANDs with their complement, so repeating either call
    /// changes nothing and other bits keep their state.
    /// </summary>
    private void SetAttribute(ConstraintFlags attribute, bool value)
    {
      if (value)
        set_Options(get_Options() | attribute);
      else
        set_Options((ConstraintFlags)((int)get_Options() & ~(int)attribute));
    }

    #endregion

    #region Serialization

    /// <summary>
    /// Reads fields in exactly WriteTo's order, so a change to one method needs the same change to
    /// the other. Table and ConstraintName are not in the record, so they keep whatever the
    /// instance already held.
    /// </summary>
    public virtual void ReadFrom(System.IO.BinaryReader br)
    {
      set_Name(br.ReadString());
      // The stored int is cast straight to the enum, so any value, including combinations not
      // named in ConstraintFlags, is taken as is.
      set_Options((ConstraintFlags)br.ReadInt32());
      set_Size(br.ReadInt32());
      set_Precision(br.ReadInt32());
      set_Scale(br.ReadInt32());
      set_DataType((System.Data.DbType)br.ReadInt32());
      set_NativeType(br.ReadInt32());
      // WriteTo stores a null expression as an empty string, so it reads back as empty, not null.
      set_Expression(br.ReadString());
      set_Position(br.ReadInt32());

      // A count of zero or less leaves the columns as they were, which is the shared empty array
      // on a new instance.
      int cons_len = br.ReadInt32();
      if (cons_len > 0)
      {
        set_Columns(new ColumnInfo[cons_len]);
        for (int i = 0; i < cons_len; i++)
        {
          // Every member column comes back as a ColumnDescriptor, whatever concrete ColumnInfo
          // type was written.
          ColumnDescriptor cons = new ColumnDescriptor();
          cons.ReadFrom(br);
          get_Columns()[i] = cons;
        }
      }
    }

    public virtual void WriteTo(System.IO.BinaryWriter bw)
    {
      // BinaryWriter.Write(string) throws ArgumentNullException on null, so the name must be set
      // before writing; Expression, by contrast, falls back to an empty string.
      bw.Write(get_Name());
      bw.Write((int)get_Options());
      bw.Write(get_Size());
      bw.Write(get_Precision());
      bw.Write(get_Scale());
      bw.Write((int)get_DataType());
      bw.Write(get_NativeType());
      bw.Write(get_Expression() ?? string.Empty);
      bw.Write(get_Position());

      // The count is written even when the array is null or empty, so ReadFrom always finds an int
      // here. Each column then writes its own record through its WriteTo.
      bw.Write(get_Columns() != null ? get_Columns().Length : 0);
      if (get_Columns() != null && get_Columns().Length > 0)
      {
        foreach (ColumnInfo cons in get_Columns())
          cons.WriteTo(bw);
      }
    }

    #endregion
  }
}
