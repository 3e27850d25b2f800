using System.Collections;
using System.Text.RegularExpressions;

namespace VelneNo.Syntax
{
  /// <summary>
  /// One rule (lexer state) of a scheme: a regular expression and the sections that name its
  /// groups. The highlighter matches a3d() against a line and looks each successful group up in
  /// c() (group number → Section) for the style and the state that follow.
  /// </summary>
  internal class GroupItem : Group
  {
    private IScheme scheme;

    private string name = string.Empty;

    private string expression = string.Empty;

    private bool caseSensitive;

    private ISectionCollection sections;

    private Regex regex;

    private Hashtable sectionMap;

    public GroupItem()
    {
      this.sections = new SectionCollection(this, null);
    }

    public GroupItem(IScheme scheme)
    {
      this.scheme = scheme;
      this.sections = new SectionCollection(this, scheme);
    }

    public string Name
    {
      get { return this.name; }
      set { this.name = value ?? string.Empty; }
    }

    /// <summary>
    /// The rule's expression; setting it drops the compiled expression and the group map.
    /// </summary>
    public string Expression
    {
      get { return this.expression; }
      set
      {
        this.expression = value ?? string.Empty;
        this.Invalidate();
      }
    }

    public bool CaseSensitive
    {
      get { return this.caseSensitive; }
      set
      {
        this.caseSensitive = value;
        this.Invalidate();
      }
    }

    public ISectionCollection Sections
    {
      get { return this.sections; }
    }

    /// <summary>
    /// Binds the rule and its sections to the scheme (after the scheme was read or its rules
    /// replaced); the sections take the rule's case flag.
    /// </summary>
    protected internal void a(IScheme scheme)
    {
      this.scheme = scheme;
      ISectionCollection old = this.sections;
      this.sections = new SectionCollection(this, scheme);
      foreach (ISection section in old)
      {
        Section item = section as Section;
        if (item != null)
          item.Attach(scheme, this.sections, this.caseSensitive);
        this.sections.Add(section);
      }
      this.Invalidate();
    }

    /// <summary>
    /// The compiled expression (ignoring case unless the rule is case-sensitive).
    /// </summary>
    protected internal Regex a3d()
    {
      if (this.regex == null)
      {
        RegexOptions options = RegexOptions.Multiline;
        if (!this.caseSensitive)
          options |= RegexOptions.IgnoreCase;
        this.regex = new Regex(this.expression, options);
      }
      return this.regex;
    }

    /// <summary>
    /// The sections by the number of the regex group each names (a section's name is a group
    /// name or number; "0" is the whole match). Names that are no group of the expression are
    /// skipped; the first section for a group wins.
    /// </summary>
    protected internal Hashtable c()
    {
      if (this.sectionMap == null)
      {
        Regex expr = this.a3d();
        Hashtable map = new Hashtable();
        foreach (ISection section in this.sections)
        {
          int number = expr.GroupNumberFromName(section.a2q());
          if (number >= 0 && !map.ContainsKey(number))
            map.Add(number, section);
        }
        this.sectionMap = map;
      }
      return this.sectionMap;
    }

    public void Invalidate()
    {
      this.regex = null;
      this.sectionMap = null;
    }

    public string a25()
    {
      return this.name;
    }

    public bool a29()
    {
      return this.caseSensitive;
    }

    /// <summary>
    /// The rule's index among its scheme's rules, -1 while it belongs to none.
    /// </summary>
    public int a3e()
    {
      Language language = this.scheme as Language;
      if (language == null)
        return -1;
      return language.Rules().IndexOf(this);
    }
  }
}
