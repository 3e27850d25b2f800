namespace Devart.Data
{
  using System;
  using System.ComponentModel;
  using System.Data;
  using System.Diagnostics;
  using System.IO;

  /// <summary>
  /// Column metadata.
  /// </summary>
  [DebuggerDisplay("{Name} ({DbType})")]
  internal class Column2 : ColumnBase, IColumn
  {
    private string uniqueKeyName = null;
    private ColumnFlags flags;

    /// <summary>
    /// Creates new instance of the <see cref="Column2"/> class.
    /// </summary>
    internal Column2()
    {
      // Shared empty array, so EnumValues is never null for a new column.
      EnumValues = emptyValues;
      Sortable = true;
      Filterable = true;
      Createable = true;
      Updateable = true;
      Groupable = true;
      Hidden = false;
    }

    /// <summary>
    /// Column name.
    /// </summary>
    public string Name { get; set; }
    /// <summary>
    /// Flags bitmask.
    /// </summary>
    public ColumnFlags Flags { get => flags; set => flags = value; }
    /// <summary>
    /// Is field required.
    /// </summary>
    public bool Required { get => GetFlag(ColumnFlags.Required); set => SetFlag(ColumnFlags.Required, value); }
    /// <summary>
    /// Custom field.
    /// </summary>
    public bool Custom { get => GetFlag(ColumnFlags.IsCustom); set => SetFlag(ColumnFlags.IsCustom, value); }
    /// <summary>
    /// Computed field.
    /// </summary>
    public bool Computed { get => GetFlag(ColumnFlags.IsComputed); set => SetFlag(ColumnFlags.IsComputed, value); }
    /// <summary>
    /// Is nullable.
    /// </summary>
    public bool Nullable { get => GetFlag(ColumnFlags.Nullable); set => SetFlag(ColumnFlags.Nullable, value); }
    /// <summary>
    /// Is field part of primary key.
    /// </summary>
    public bool Primary { get => GetFlag(ColumnFlags.IsKey); set => SetFlag(ColumnFlags.IsKey, value); }
    /// <summary>
    /// Is field part of any unique key.
    /// </summary>
    public bool Unique { get => GetFlag(ColumnFlags.IsUnique); set => SetFlag(ColumnFlags.IsUnique, value); }
    /// <summary>
    /// Field has default value.
    /// </summary>
    public bool HasDefault { get => GetFlag(ColumnFlags.HasDefault); set => SetFlag(ColumnFlags.HasDefault, value); }
    /// <summary>
    /// Field is sortable.
    /// </summary>
    public bool Sortable { get => GetFlag(ColumnFlags.CanSort); set => SetFlag(ColumnFlags.CanSort, value); }
    /// <summary>
    /// Field is filterable.
    /// </summary>
    public bool Filterable { get => GetFlag(ColumnFlags.CanFilter); set => SetFlag(ColumnFlags.CanFilter, value); }
    /// <summary>
    /// Field is groupable.
    /// </summary>
    public bool Groupable { get => GetFlag(ColumnFlags.CanGroup); set => SetFlag(ColumnFlags.CanGroup, value); }
    /// <summary>
    /// Field can be used in INSERT command.
    /// </summary>
    public bool Createable { get => GetFlag(ColumnFlags.CanInsert); set => SetFlag(ColumnFlags.CanInsert, value); }
    /// <summary>
    /// Field can be used in UPDATE command.
    /// </summary>
    public bool Updateable { get => GetFlag(ColumnFlags.CanUpdate); set => SetFlag(ColumnFlags.CanUpdate, value); }
    /// <summary>
    /// Values of the fields are required for right working of the UPDATE and DELETE commands.
    /// </summary>
    public bool RequiredDMLKey { get => GetFlag(ColumnFlags.RequriedDMLKey); set => SetFlag(ColumnFlags.RequriedDMLKey, value); }
    /// <summary>
    /// Values of the fields are identifying UPDATE and DELETE commands strictly.
    /// </summary>
    public bool DMLKey { get => GetFlag(ColumnFlags.DMLKey); set => SetFlag(ColumnFlags.DMLKey, value); }
    /// <summary>
    /// Values of the fields are required for right working of the SELECT command.
    /// </summary>
    public bool RequiredSelectKey { get => GetFlag(ColumnFlags.RequriedSelectKey); set => SetFlag(ColumnFlags.RequriedSelectKey, value); }
    /// <summary>
    /// Field type is unsigned.
    /// </summary>
    public bool Unsigned { get => GetFlag(ColumnFlags.Unsigned); set => SetFlag(ColumnFlags.Unsigned, value); }
    /// <summary>
    /// Field is enum.
    /// </summary>
    public bool Enum { get => GetFlag(ColumnFlags.IsEnum); set => SetFlag(ColumnFlags.IsEnum, value); }
    /// <summary>
    /// Field is multi-select enum.
    /// </summary>
    public bool MultiEnum { get => GetFlag(ColumnFlags.IsEnumFlags); set => SetFlag(ColumnFlags.IsEnumFlags, value); }
    /// <summary>
    /// Field hidden for UI.
    /// </summary>
    public bool Hidden { get => GetFlag(ColumnFlags.Hidden); set => SetFlag(ColumnFlags.Hidden, value); }


    public int Length { get; set; }
    public int Precision { get; set; }
    public int Scale { get; set; }
    public DbType DbType { get; set; }
    public int NativeType { get; set; }
    public string DefaultValue { get; set; }
    public int ProviderFlags { get; set; }
    public EntityBase Parent { get; set; }
    public EnumItem[] EnumValues { get; set; }

    public string UniqueKeyName
    {
      get
      {
        // With no explicit name, primary keys use "PK_" plus the table name, e.g. "PK_Lists", and
        // unique columns "UK_" plus table and column, e.g. "UK_Lists_Email"; this needs Parent to
        // be set.
        if (String.IsNullOrEmpty(uniqueKeyName))
        {
          if (Primary)
            return "PK_" + Parent.Name;
          if (Unique)
            return "UK_" + Parent.Name + "_" + Name;
        }
        return uniqueKeyName;
      }
      set
      {
        uniqueKeyName = value;
      }
    }

    /// <summary>
    /// True only when every bit of the given flag is set.
    /// </summary>
    private bool GetFlag(ColumnFlags flag) => (Flags & flag) == flag;

    private void SetFlag(ColumnFlags flag, bool value)
    {
      if (value)
        Flags |= flag;
      else
        Flags = Flags & ~flag;
    }

    /// <summary>
    /// Fields must be read in exactly the order Serialize writes them; subclasses read their own
    /// data after this.
    /// </summary>
    public virtual void Deserialize(BinaryReader reader)
    {
      Name = reader.ReadString();
      Flags = (ColumnFlags)reader.ReadInt32();
      Length = reader.ReadInt32();
      Precision = reader.ReadInt32();
      Scale = reader.ReadInt32();
      DbType = (DbType)reader.ReadInt32();
      NativeType = reader.ReadInt32();
      DefaultValue = reader.ReadString();
      ProviderFlags = reader.ReadInt32();


      var valLen = reader.ReadInt32();
      // With a count of zero, EnumValues keeps its current value instead of being reset.
      if (valLen > 0)
      {
        EnumValues = new EnumItem[valLen];
        for (int i = 0; i < valLen; i++)
        {
          var v = new EnumValue();
          v.Deserialize(reader);
          EnumValues[i] = v;
        }
      }
    }

    public virtual void Serialize(BinaryWriter writer)
    {
      writer.Write(Name);
      writer.Write((int)Flags);
      writer.Write(Length);
      writer.Write(Precision);
      writer.Write(Scale);
      writer.Write((int)DbType);
      writer.Write(NativeType);
      writer.Write(DefaultValue ?? string.Empty);
      writer.Write(ProviderFlags);
      // A null EnumValues is written as a count of 0, the same as an empty array.
      writer.Write(EnumValues != null ? EnumValues.Length : 0);
      if (EnumValues != null && EnumValues.Length > 0)
      {
        foreach (var enm in EnumValues)
          enm.Serialize(writer);
      }
    }

    private static readonly EnumItem[] emptyValues = new EnumItem[0];
  }
}
