namespace Devart.Common
{
  /// <summary>
  /// TextSpan under the obfuscated names its SQL-text classes use (ObjectName2, SQLite's
  /// LimitClause and the select statement's modifier ranges derive from it through co; the name
  /// lists' removal marks are plain TextSpans): dpu is Start, b is End, h() marks the span changed,
  /// i() clears that mark, a(offset) shifts it, k() tells whether the recorded position still
  /// stands, j() is the length (of the text when the position no longer stands) and l() whether
  /// the span has a start (a name list's span: whether the list stands in the text, so that it can
  /// be patched in place).
  /// </summary>
  internal partial class TextSpan
  {
    internal int dpu
    {
      get { return Start; }
      set { Start = value; }
    }

    internal int b
    {
      get { return End; }
      set { End = value; }
    }

    internal void h()
    {
      MarkDirty();
    }

    internal void i()
    {
      ClearDirty();
    }

    internal void a(int offset)
    {
      Shift(offset);
    }

    internal bool k()
    {
      return IsValid();
    }

    internal int j()
    {
      return GetLength();
    }

    internal bool l()
    {
      return HasStart();
    }
  }
}
