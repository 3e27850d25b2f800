namespace Devart.Shell.Common.Text
{
  /// <summary>A run of characters of a text: its start index and its length.</summary>
  public class TextRange
  {
    private readonly int start;
    private readonly int length;

    public TextRange(int start, int length)
    {
      this.start = start;
      this.length = length;
    }

    public int Start
    {
      get { return this.start; }
    }

    public int Length
    {
      get { return this.length; }
    }

    /// <summary>The index just after the range.</summary>
    public int End
    {
      get { return this.start + this.length; }
    }

    public override string ToString()
    {
      return string.Format(System.Globalization.CultureInfo.InvariantCulture, "({0},{1})", this.start, this.length);
    }
  }
}
