namespace Devart.Data.Internal.Parser
{
  /// <summary>
  /// The property form of TextPosition's Get/Set pairs, as the SQL lexer reads and writes them.
  /// </summary>
  internal partial struct TextPosition
  {
    public int Line
    {
      get { return line; }
      set { line = value; }
    }

    public int Column
    {
      get { return column; }
      set { column = value; }
    }
  }
}
