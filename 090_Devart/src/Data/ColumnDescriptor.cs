/*
 * Describes one result column for the data layer: its name and alias, type, size, precision,
 * nullability and key flags. The ColumnInfo constructor fills these from schema metadata. The
 * parameterless one leaves them at their defaults, so that callers such as ColumnList.AddColumn
 * can set them through the internal setters.
 */
namespace Devart.Data
{
	using System;
	using System.Linq;
  using System.Data;

	internal class ColumnDescriptor
	{
    public ColumnDescriptor()
    {
    }

    public ColumnDescriptor(ColumnInfo field)
    {
      Name = field.Name;
      // The alias starts equal to the column name; nothing here derives a different one.
      Alias = field.Name;
      DbType = field.DbType;
      AllowDBNull = field.Nullable;
      IsExpression = false;
      // A column counts as read-only when it is computed or cannot be set on create, so only a
      // createable, non-computed column stays writable.
      IsReadOnly = field.Computed || !field.Createable;
      IsKey = field.Primary;
      // Unique comes from the field's own flag first. Failing that, a primary-key column is unique
      // only if it is the sole primary field of its parent, so in a table with a two-column key
      // neither column is marked unique. A key column with no parent is not unique.
      IsUnique = field.Unique ? true : 
        field.Primary && field.Parent != null ? field.Parent.Fields.Count(f => f.Primary) == 1 :
        false ;
      NumericPrecision = (short)field.Precision;
      NumericScale = (short)field.Scale;
      Size = field.Length;
      // Table stays null for a field with no parent.
      Table = field.Parent != null ? field.Parent.Name : null;
      EnumValues = field.EnumValues;
    }

    private string pfldName;
    private string paliasName;
    private bool pisConstant;
    private object pfldValue;
    private string ptableName;
    private DbType pfldDbType;
    private int pfldSize;
    private Int16 pfldPrecision;
    private Int16 pfldScale;
    private bool pallowDBNull;

    public string Name
    {
      get { return pfldName; }
      internal set { pfldName = value; }
    }

    public string Alias
    {
      get { return paliasName; }
      internal set { paliasName = value; }
    }

    internal bool IsConstant
    {
      get {return pisConstant;}
      set { pisConstant = value;}
    }

    internal object Value
    {
      get {return pfldValue;}
      set { pfldValue = value;}
    }
      
    internal string Table
    {
      get { return ptableName; }
      set { ptableName = value; }
    }

    public DbType DbType
    {
      get {return pfldDbType;}
      internal set { pfldDbType = value;}
    }

    public int Size
    {
      get { return pfldSize; }
      internal set { pfldSize = value; }
    }

    public Int16 NumericPrecision
    {
      get { return pfldPrecision; }
      internal set { pfldPrecision = value; }
    }

    public Int16 NumericScale
    {
      get { return pfldScale; }
      internal set { pfldScale = value; }
    }

    public bool AllowDBNull
    {
      get { return pallowDBNull; }
      internal set { pallowDBNull = value; }
    }

    bool pIsExpression;
    public bool IsExpression
    {
      get { return pIsExpression; }
      internal set { pIsExpression = value; }
    }

    bool pIsReadOnly = false;
    public bool IsReadOnly
    {
      get { return pIsReadOnly; }
      internal set { pIsReadOnly = value; }
    }

    bool pIsKey = false;
    public bool IsKey
    {
      get { return pIsKey; }
      internal set { pIsKey = value; }
    }

    bool pIsUnique = false;
    public bool IsUnique
    {
      get { return pIsUnique; }
      internal set { pIsUnique = value; }
    }

    ReferencedObjectEnumValue[] pEnumValues = null;
    public ReferencedObjectEnumValue[] EnumValues
    {
      get { return pEnumValues; }
      internal set { pEnumValues = value; }
    }
	}
}
