namespace Devart.Shell
{
  /// <summary>
  /// A keyword of a help context: the text that names a topic, and how it is used.
  /// </summary>
  public class HelpKeyword
  {
    private readonly string value;
    private readonly HelpKeywordUsage usage;

    public HelpKeyword(string value)
      : this(value, HelpKeywordUsage.F1Keyword)
    {
    }

    public HelpKeyword(string value, HelpKeywordUsage usage)
    {
      this.value = value;
      this.usage = usage;
    }

    public string Value
    {
      get { return value; }
    }

    public HelpKeywordUsage Usage
    {
      get { return usage; }
    }

    public override string ToString()
    {
      return value;
    }
  }
}
