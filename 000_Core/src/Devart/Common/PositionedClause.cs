namespace Devart.Common
{
  /// <summary>
  /// A piece of an SQL text that knows where it stands in that text (first and last character,
  /// -1 while it stands nowhere): a name of a parsed statement or one of its clauses. A piece that
  /// was changed is rendered anew when the statement's text is rebuilt; an unchanged one is only
  /// moved (Shift) by what the pieces before it added or removed.
  /// </summary>
  internal class PositionedClause
  {
    private int startIndex = -1;
    private int endIndex = -1;
    private bool changed;

    public int StartIndex
    {
      get { return startIndex; }
      set { startIndex = value; }
    }

    public int EndIndex
    {
      get { return endIndex; }
      set { endIndex = value; }
    }

    /// <summary>The first character (StartIndex under the name the clauses use).</summary>
    public int Start
    {
      get { return startIndex; }
      set { startIndex = value; }
    }

    /// <summary>The last character (EndIndex under the name the clauses use).</summary>
    public int End
    {
      get { return endIndex; }
      set { endIndex = value; }
    }

    public bool IsPositioned()
    {
      return startIndex >= 0 && endIndex >= 0;
    }

    public void Invalidate()
    {
      changed = true;
    }

    /// <summary>Takes the piece as it stands now as unchanged (after it was read from the text).</summary>
    public void AcceptChanges()
    {
      changed = false;
    }

    /// <summary>The length of the piece's text.</summary>
    public int Length()
    {
      string text = ToString();
      return text == null ? 0 : text.Length;
    }

    public bool IsUnchanged()
    {
      return !changed;
    }

    /// <summary>Moves the piece by count characters (nothing for a piece that stands nowhere).</summary>
    public void Shift(int count)
    {
      if (IsPositioned())
      {
        startIndex += count;
        endIndex += count;
      }
    }

    /// <summary>The piece's text; separator goes before an alias where the piece has one.</summary>
    internal virtual string Render(string separator)
    {
      return ToString();
    }
  }
}
