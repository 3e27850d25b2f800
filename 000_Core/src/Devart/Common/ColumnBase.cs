using System;

namespace Devart.Common
{
  /// <summary>
  /// A column of a loader's target table (SQLiteColumnDefinition, TypedColumn): its name (ParameterName), size,
  /// precision and scale. The collection it is added to names it "ColumnN" when it has no name.
  /// </summary>
  public class ColumnBase
  {
    private string name = string.Empty;
    private int size;
    private int precision;
    private int scale;

    public ColumnBase()
    {
    }

    public ColumnBase(string name, int size, int precision, int scale)
    {
      this.name = name ?? string.Empty;
      this.size = size;
      this.precision = precision;
      this.scale = scale;
    }

    public string ParameterName
    {
      get { return name; }
      set { name = value ?? string.Empty; }
    }

    /// <summary>Maximal length of the column's values.</summary>
    public virtual int Size
    {
      get { return size; }
      set { size = value; }
    }

    /// <summary>The size as the provider reports it in the column's definition.</summary>
    public virtual int ColumnSize
    {
      get { return size; }
      set { size = value; }
    }

    public virtual int Precision
    {
      get { return precision; }
      set { precision = value; }
    }

    public int Scale
    {
      get { return scale; }
      set { scale = value; }
    }

    public override string ToString()
    {
      return name;
    }
  }
}
