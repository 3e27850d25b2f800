namespace VelneNo.Syntax
{
  /// <summary>
  /// A section of a rule: the regex group it names (Name), the style its text gets and the rule
  /// the lexer switches to after it (both as indices into the scheme, looked up again when the
  /// section is bound to a scheme), and its reserved-word lines, whose styles win over the
  /// section's own for words they hold.
  /// </summary>
  internal class Section : ISection
  {
    private IScheme scheme;

    private ISectionCollection owner;

    private bool caseSensitive;

    private string name = string.Empty;

    private int style = -1;

    private int target = -1;

    private ILineCollection lines = new LineCollection();

    public Section()
    {
    }

    public Section(IScheme scheme, ISectionCollection owner)
    {
      this.scheme = scheme;
      this.owner = owner;
    }

    public string Name
    {
      get { return this.name; }
      set { this.name = value ?? string.Empty; }
    }

    /// <summary>
    /// Index of the section's style in the scheme's tokens; -1 for none.
    /// </summary>
    public int Style
    {
      get { return this.style; }
      set { this.style = value; }
    }

    /// <summary>
    /// Index of the rule that follows the section in the scheme's rules; -1 keeps the state.
    /// </summary>
    public int Target
    {
      get { return this.target; }
      set { this.target = value; }
    }

    public bool CaseSensitive
    {
      get { return this.caseSensitive; }
    }

    public ISectionCollection Owner
    {
      get { return this.owner; }
    }

    /// <summary>
    /// Sets the case flag and passes it, with the scheme, to the reserved-word lines.
    /// </summary>
    protected internal void a(bool caseSensitive)
    {
      this.caseSensitive = caseSensitive;
      this.AttachLines();
    }

    protected internal void Attach(IScheme scheme, ISectionCollection owner, bool caseSensitive)
    {
      this.scheme = scheme;
      this.owner = owner;
      this.a(caseSensitive);
    }

    private void AttachLines()
    {
      foreach (object line in this.lines)
      {
        ReswordSet words = line as ReswordSet;
        if (words != null)
          words.Attach(this.scheme, this.lines, this.caseSensitive);
      }
    }

    public string a2q()
    {
      return this.name;
    }

    public Group a2w()
    {
      Language language = this.scheme as Language;
      if (language == null || this.target < 0)
        return null;
      return language.GetRule(this.target);
    }

    public IEntry a2u()
    {
      Language language = this.scheme as Language;
      if (language == null || this.style < 0)
        return null;
      return language.GetToken(this.style);
    }

    public ILineCollection a2y()
    {
      return this.lines;
    }

    public int a2o(string text)
    {
      return this.lines.IndexOfLine(text);
    }
  }
}
