/*
 * Holds per-entity flags and names (Filterable, Sortable, Primary, Caption, SqlName) on top of
 * EntityDefinition, and makes the base create ApiField objects as its fields.
 * QuickBooksSelectRewriter fetches one of these per table and checks its Sortable flag before
 * accepting a filtered, sorted or limited query.
 */
using Devart.Data.Expressions;

namespace Devart.Data.QuickBooks
{
  internal sealed class ColumnInfo : EntityDefinition
  {
    private bool FFilterable;
    private bool FSortable;
    private string FCaption;
    private string FSqlName;
    private bool FPrimary;

    /// <summary>
    /// The cache goes straight to EntityDefinition; this class keeps no reference of its own.
    /// </summary>
    internal ColumnInfo(SchemaObjectCache connection)
      : base(connection)
    {
    }

    public bool Filterable
    {
      get { return FFilterable; }
      set { FFilterable = value; }
    }

    public bool Sortable
    {
      get { return FSortable; }
      set { FSortable = value; }
    }

    public string Caption
    {
      get { return FCaption; }
      set { FCaption = value; }
    }

    public string SqlName
    {
      get { return FSqlName; }
      set { FSqlName = value; }
    }

    public bool Primary
    {
      get { return FPrimary; }
      set { FPrimary = value; }
    }

    protected override ColumnDefinition CreateField()
    {
      return new ApiField();
    }
  }
}
