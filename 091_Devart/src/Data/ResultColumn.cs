/*
 * Describes one result column: name, alias, type, size, precision, scale, nullability, and key,
 * unique and read-only flags. The second constructor derives them from a ColumnBase, and the
 * setters let callers such as BuildColumn adjust them afterwards.
 */
using System;
using System.Data;
using System.Linq;

namespace Devart.Data
{
  internal class ResultColumn
  {
    public ResultColumn()
    {
    }

    public ResultColumn(ColumnBase A_0)
    {
      this.Name = A_0.Name;
      // The alias starts equal to the name, and callers may overwrite it, even with null.
      this.Alias = A_0.Name;
      this.DbType = A_0.DbType;
      this.AllowDBNull = A_0.Nullable;
      this.IsExpression = false;
      // Read-only when the column is computed or cannot be set on create.
      this.IsReadOnly = A_0.Computed || !A_0.Createable;
      this.IsKey = A_0.Primary;
      bool unique;
      if (A_0.Unique)
        unique = true;
      else if (A_0.Primary && A_0.Parent != null)
        unique = A_0.Parent.Fields.Count<ColumnBase>(field => field.Primary) == 1;
      else
        unique = false;
      this.IsUnique = unique;
      // Precision and scale are narrowed to short by these casts.
      this.NumericPrecision = (short) A_0.Precision;
      this.NumericScale = (short) A_0.Scale;
      this.Size = A_0.Length;
      // Takes the name of A_0.Parent, and stays null when the column has no parent table,
      // as the uniqueness check above allows.
      this.Table = A_0.Parent != null ? A_0.Parent.Name : null;
      this.EnumValues = A_0.EnumValues;
    }

    public string Name { get; internal set; }

    public string Alias { get; internal set; }

    internal bool IsConstant { get; set; }

    internal object Value { get; set; }

    internal string Table { get; set; }

    public DbType DbType { get; internal set; }

    public int Size { get; internal set; }

    public short NumericPrecision { get; internal set; }

    public short NumericScale { get; internal set; }

    public bool AllowDBNull { get; internal set; }

    public bool IsExpression { get; internal set; }

    public bool IsReadOnly { get; internal set; }

    public bool IsKey { get; internal set; }

    public bool IsUnique { get; internal set; }

    public EnumItem[] EnumValues { get; internal set; }
  }
}
