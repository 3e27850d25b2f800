namespace VelneNo.Editor
{
  /// <summary>What a CustomDraw call paints: the text run and where it starts (display line, column).</summary>
  internal class DrawInfo
  {
    private string text = string.Empty;

    public DrawInfo()
    {
    }

    public DrawInfo(int line, int ch, string text)
    {
      Line = line;
      Char = ch;
      Text = text;
    }

    /// <summary>Display line.</summary>
    public int Line { get; set; }

    /// <summary>Display column of the run's first character.</summary>
    public int Char { get; set; }

    public string Text
    {
      get { return text; }
      set { text = value ?? string.Empty; }
    }
  }
}
