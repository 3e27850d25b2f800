/*
 * Models the placeholders of a code snippet. The base substitution holds an id, a tooltip and the
 * list of places it occurs in the code. A literal adds a default value, and an object adds a type
 * on top of that. Each Clone builds the most derived type and calls CopyTo to copy the positions.
 */
using System.Collections.Generic;
using System.Xml.XPath;

namespace Devart.SytaTor.ZalbeLia
{
  public class SnippetSubstitution : System.ICloneable
  {
    private string id;
    private string tooltip;
    private List<SubstitutionMatch> positions = new List<SubstitutionMatch>();

    public SnippetSubstitution(string id, string tooltip)
    {
      this.id = id;
      this.tooltip = tooltip;
    }

    public string Id => id;

    public List<SubstitutionMatch> Positions => positions;

    /// <summary>
    /// Counts the two dollar signs around the id, so "name" gives 6, the length of "$name$".
    /// </summary>
    public int Length => id.Length + 2;

    public string Tooltip => tooltip;

    public virtual object Clone()
    {
      SnippetSubstitution result = new SnippetSubstitution(id, tooltip);
      CopyTo(result);
      return result;
    }

    public virtual void CopyTo(SnippetSubstitution substitution)
    {
      // Gives the target its own list, so adding positions to a clone leaves the source's list
      // unchanged.
      substitution.positions = new List<SubstitutionMatch>(positions);
    }
  }

  public class SnippetLiteral : SnippetSubstitution
  {
    private string defaultValue;

    public SnippetLiteral(string id, string tooltip, string defaultValue) : base(id, tooltip)
    {
      // A null or empty default becomes a single space, so DefaultValue is never empty.
      this.defaultValue = string.IsNullOrEmpty(defaultValue) ? " " : defaultValue;
    }

    public string DefaultValue => defaultValue;

    public override object Clone()
    {
      SnippetLiteral result = new SnippetLiteral(Id, Tooltip, defaultValue);
      CopyTo(result);
      return result;
    }
  }

  public class SnippetObject : SnippetLiteral
  {
    private string type;

    public SnippetObject(string id, string tooltip, string defaultValue, string type) : base(id, tooltip, defaultValue)
    {
      this.type = type;
    }

    public string Type => type;

    public override object Clone()
    {
      SnippetObject result = new SnippetObject(Id, Tooltip, DefaultValue, type);
      CopyTo(result);
      return result;
    }
  }
}
