/*
 * Describes one PostgreSQL command parameter: its PgSqlType, an optional composite (row) type
 * found by descriptor or by name, size, scale and direction. It also holds the value converted for
 * the server, cached through the base class's GetEntry/SetEntry. The effective type is the
 * explicit one, else the type implied by the value's CLR type, else VarChar. Changing the type
 * reconverts the current value into the cache, and ConvertValue fills an empty cache on demand.
 * Each parameter knows the collection that owns it, so changing its direction can release the
 * owning command's resources.
 */
using System;
using System.Collections;

using Devart.Common;
using System.Data;
using System.Data.Common;
using System.ComponentModel;
using System.Drawing.Design;

namespace Devart.Data.PostgreSql
{
  [TypeConverter(typeof(PgSqlParameterConverter))]
  class PgSqlParameter : CommonParameter, IDbDataParameter, ICloneable
  {
    #region Fields

    private PgSqlType pgSqlType;
    private byte scale;
    private PgSqlParameterCollection collection;
    private int size;
    private PgSqlCompositeType pgtypedesc;
    internal bool useDefaultType;

    private string typeName;
    internal ArrayList c_arrayValues = new ArrayList();
    
    #endregion

    public PgSqlParameter()
    {
    }

    public PgSqlParameter(string parameterName, PgSqlType pgSqlType)
    {
      ParameterName = parameterName;
      SetPgSqlType(pgSqlType);
    }

    public PgSqlParameter(string parameterName, object value)
    {
      ParameterName = parameterName;
      Value = value;
    }

    public PgSqlParameter(string parameterName, PgSqlType dbType, int size)
    {
      ParameterName = parameterName;
      SetPgSqlType(dbType);
      Size = size;
    }

    public PgSqlParameter(string parameterName, PgSqlCompositeType desc)
    {
      ParameterName = parameterName;
      SetCustomType(desc);
    }

    public PgSqlParameter(string parameterName, PgSqlType dbType, int size, string sourceColumn)
    {
      ParameterName = parameterName;
      SetPgSqlType(dbType);
      Size = size;
      SourceColumn = sourceColumn;
    }

    /// <summary>
    /// This constructor and the next assign the type field directly, so the type is not normalized
    /// through DataTypeMap and no converted value is cached.
    /// </summary>
    public PgSqlParameter(string parameterName, PgSqlType dbType, int size,
                                ParameterDirection direction, bool isNullable, byte precision, byte scale,
                                string sourceColumn, DataRowVersion sourceVersion, object value)
    {
      c_arrayValues = new ArrayList();

      ParameterName = parameterName;
      pgSqlType = dbType;
      Size = size;
      Direction = direction;
      IsNullable = isNullable;
      Precision = precision;
      Scale = scale;
      SourceColumn = sourceColumn;
      SourceVersion = sourceVersion;
      Value = value;
    }

    public PgSqlParameter(string parameterName, PgSqlType dbType, int size,
                                ParameterDirection direction, bool isNullable, byte precision, byte scale,
                                string sourceColumn, DataRowVersion sourceVersion, bool sourceColumnNullMapping, object value)
    {
      c_arrayValues = new ArrayList();

      ParameterName = parameterName;
      pgSqlType = dbType;
      Size = size;
      Direction = direction;
      IsNullable = isNullable;
      Precision = precision;
      Scale = scale;
      SourceColumn = sourceColumn;
      SourceVersion = sourceVersion;
      SourceColumnNullMapping = sourceColumnNullMapping;
      Value = value;
    }

    /// <summary>
    /// A type name makes this a Row parameter. The name is stored directly, and the composite
    /// descriptor is looked up later by GetCustomType.
    /// </summary>
    public PgSqlParameter(string parameterName, string typeName, 
                                ParameterDirection direction, bool isNullable,
                                string sourceColumn, DataRowVersion sourceVersion, object value)
    {
      ParameterName = parameterName;
      SetPgSqlType(PgSqlType.Row);
      Direction = direction;
      IsNullable = isNullable;
      SourceColumn = sourceColumn;
      SourceVersion = sourceVersion;
      Value = value;
      
      this.typeName = typeName;
    }

    public override string ToString()
    {
      return ParameterName;
    }

    /// <summary>
    /// Builds a new parameter that belongs to no collection. It copies name, type, size, direction,
    /// value, source column and version, type name and null mapping, and SetTypeName looks the
    /// composite type up again by name.
    /// </summary>
    public PgSqlParameter Copy()
    {
      PgSqlParameter param = new PgSqlParameter();
      param.ParameterName = ParameterName;
      param.SetPgSqlType(GetPgSqlType());
      param.Size = Size;
      param.Direction = Direction;
      param.Value = Value;
      param.SourceColumn = SourceColumn;
      param.SourceVersion = SourceVersion;
      param.SetTypeName(GetTypeName());
      param.SourceColumnNullMapping = SourceColumnNullMapping;
      return param;
    }

    #region IDbDataParameter interface

    object ICloneable.Clone()
    {
      return Copy();
    }

    /// <summary>
    /// Resets the type to Unknown and the size to 0 but keeps any composite descriptor; ClearType
    /// below also drops the descriptor.
    /// </summary>
    public override void ResetDbType()
    {
      pgSqlType = PgSqlType.Unknown;
      size = 0;
    }

    internal void ClearType()
    {
      pgSqlType = PgSqlType.Unknown;
      pgtypedesc = null;
      size = 0;
    }

    internal void SetOwner(PgSqlParameterCollection value)
    {
      collection = value;
    }

    #region Properties

    public override DbType DbType
    {
      get
      {
        return PgSqlUtils.PgSqlTypeToDbType(GetPgSqlType());
      }
      set
      {
        SetPgSqlType(PgSqlUtils.DbTypeToPgSqlType(value));
      }
    }

    /// <summary>
    /// The descriptor is resolved from the cache by type name on first request and then kept.
    /// </summary>
    public PgSqlCompositeType GetCustomType()
    {
      if (pgtypedesc == null && !ConnectionStringHelper.IsEmpty(typeName))
        pgtypedesc = PgSqlCompositeType.GetCachedByName(typeName);
      return pgtypedesc;
    }

    /// <summary>
    /// A non-null descriptor makes this a Row parameter, stores the type's Oid in size and its full
    /// name as the type name. A PgSqlRow value built for a different descriptor is dropped. Passing
    /// null only clears the descriptor and leaves type and name as they were.
    /// </summary>
    public void SetCustomType(PgSqlCompositeType value)
    {
      pgtypedesc = value;
      if (value != null)
      {
        pgSqlType = PgSqlType.Row;
        
        // object could already ref to old typedesc, so seting to null
        if (Value != null && Value is PgSqlRow && ((PgSqlRow)Value).Descriptor != value)
          Value = null;

        size = pgtypedesc.Oid;
        typeName = pgtypedesc.FullName;
      }
    }

    public string GetTypeName()
    {
      return typeName;
    }

    /// <summary>
    /// An empty name resets size and descriptor and leaves the PgSqlType unchanged. A non-empty
    /// name switches to Row, drops a PgSqlRow value whose descriptor has a different full name, and
    /// looks the descriptor up by name.
    /// </summary>
    public void SetTypeName(string value)
    {
      size = 0;
      typeName = value;
      if (!ConnectionStringHelper.IsEmpty(value))
      {
        pgSqlType = PgSqlType.Row;

        // object could already ref to old typedesc, so seting to null
        if (Value != null && Value is PgSqlRow && String.Compare(((PgSqlRow)Value).Descriptor.FullName, value) != 0)
          Value = null;

        pgtypedesc = PgSqlCompositeType.GetCachedByName(typeName);
      }
      else
      {
        size = 0;
        pgtypedesc = null;
      }
    }

    internal int GetSize()
    {
      return size;
    }

    internal void SetSize(int value)
    {
      size = value;
    }

    /// <summary>
    /// Resolution order is an explicit type, then the type mapped from a non-null value's CLR type,
    /// then VarChar. For example, an Unknown parameter holding an int reports whatever
    /// TypeToPgSqlType gives for Int32.
    /// </summary>
    public PgSqlType GetPgSqlType()
    {
      if (pgSqlType != PgSqlType.Unknown)
        return pgSqlType;
      if (!ConnectionStringHelper.IsNull(Value))
        return PgSqlUtils.TypeToPgSqlType(Value.GetType());
      return PgSqlType.VarChar;
    }

    /// <summary>
    /// The requested type is first normalized through DataTypeMap, and only a real change triggers
    /// reconversion. If the current value cannot be converted to the new type, the cache is set to
    /// null, so ConvertValue retries and reports the failure when the value is actually needed.
    /// </summary>
    public void SetPgSqlType(PgSqlType value)
    {
      PgSqlType t = DataTypeMap.PgSqlTypeConverter((int)value);
      if (t != pgSqlType)
      {
        pgSqlType = t;
        try
        {
          SetEntry(PgSqlUtils.ObjectToPgSqlValue(Value, pgSqlType));
        }
        catch
        {
          SetEntry(null);
        }
      }
    }

    /// <summary>
    /// A null Value is returned as is; any other value goes through ConvertValue and its cache.
    /// </summary>
    public object GetProviderValue()
    {
      if (Value == null)
        return Value;

      return ConvertValue();
    }

    /// <summary>
    /// Stores the value in the cache unconverted, skipping the store when the same reference is
    /// already there.
    /// </summary>
    public void SetRawValue(object value)
    {
      if (GetEntry() == value)
        return;

      SetEntry(value);
    }

    /// <summary>
    /// Precision is not kept: the getter always returns 0 and the setter discards its value.
    /// </summary>
    public byte Precision
    {
      get { return 0; }
      set { }
    }

    public byte Scale
    {
      get { return scale; }
      set { scale = value; }
    }

    public override ParameterDirection Direction
    {
      get { return base.Direction; }
      // Only Input, Output, InputOutput and ReturnValue are accepted; anything else throws
      // NotSupportedException. When the direction actually changes on a parameter owned by a
      // collection with a command, that command's resources are released.
      set
      {
        switch (value)
        {
          case ParameterDirection.Input:
          case ParameterDirection.Output:
          case ParameterDirection.InputOutput:
          case ParameterDirection.ReturnValue:
            {
              ParameterDirection prev_val = base.Direction;

              base.Direction = value;

              if (prev_val == value || collection == null || collection.OwnerCommand == null)
                return;

              collection.OwnerCommand.ReleaseResources();
              return;
            }
          default:
            throw new NotSupportedException();
        }
      }

    }

    #endregion

    /// <summary>
    /// Returns the cached converted value, filling the cache first when it is empty. With an
    /// Unknown type the raw Value is cached unchanged; otherwise Value is converted to pgSqlType. A
    /// failed conversion becomes an InvalidCastException naming both the CLR type and the
    /// PostgreSQL type.
    /// </summary>
    internal object ConvertValue()
    {
      object entry = GetEntry();

      if (entry == null)
      {
        if (pgSqlType == PgSqlType.Unknown)
          entry = Value;
        else
        {
          try
          {
            entry = PgSqlUtils.ObjectToPgSqlValue(Value, pgSqlType);
          }
          catch
          {
            throw new InvalidCastException(string.Format("Cannot convert parameter value of type '{0}' to PostgreSQL type '{1}.{2}'.", Value.GetType(), pgSqlType.GetType().Name, pgSqlType));
          }
        }
        SetEntry(entry);
      } 
     
      return entry;
    }
        
    #endregion
  }
}
