namespace VelneNo.Editor.TextSource
{
  /// <summary>
  /// A bookmark: line, column and number (int.MaxValue for an unnumbered one). Tells its
  /// listeners when it moves and when its list drops it.
  /// </summary>
  internal class BookMark : IBookMark
  {
    private int line;
    private int column;
    private int index;

    public BookMark(int line, int column, int index)
    {
      this.line = line;
      this.column = column;
      this.index = index;
    }

    public event BookMarkHandler RangeChanged;

    public event BookMarkHandler BookMarkDeleted;

    public int Line
    {
      get { return line; }
      set
      {
        if (line != value)
        {
          line = value;
          OnRangeChanged();
        }
      }
    }

    public int Char
    {
      get { return column; }
      set
      {
        if (column != value)
        {
          column = value;
          OnRangeChanged();
        }
      }
    }

    public int Index
    {
      get { return index; }
      set { index = value; }
    }

    protected virtual void OnRangeChanged()
    {
      if (RangeChanged != null)
        RangeChanged(this);
    }

    /// <summary>Called by the list that held this bookmark when it takes it out.</summary>
    protected internal virtual void OnDeleted()
    {
      if (BookMarkDeleted != null)
        BookMarkDeleted(this);
    }
  }
}
