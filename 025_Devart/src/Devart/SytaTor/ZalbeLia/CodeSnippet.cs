/*
 * Loads a code snippet from an XML file and models its placeholders. Load walks the elements,
 * filling the header fields and the code text, and turns each Literal or Object block into a
 * SnippetLiteral or SnippetObject keyed by its ID. After reading, each $id$ occurrence in the code
 * is recorded as a position on the substitution with that ID, and a bare one is created when none
 * was declared. CodeSnippet also acts as a completion and filter item keyed on its shortcut, and
 * Clone copies it with each substitution cloned.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Text.RegularExpressions;
using System.Xml;

namespace Devart.SytaTor.ZalbeLia
{
  /// <summary>
  /// A named placeholder in snippet code together with every place it occurs; a base class for
  /// declared literals and objects.
  /// </summary>
  public class SnippetSubstitution : ICloneable
  {
    private string id;
    private string tooltip;
    private List<SubstitutionMatch> positions = new List<SubstitutionMatch>();

    public SnippetSubstitution(string id, string tooltip)
    {
      this.id = id;
      this.tooltip = tooltip;
    }

    public string Id
    {
      get { return id; }
    }

    public List<SubstitutionMatch> Positions
    {
      get { return positions; }
    }

    /// <summary>
    /// This is the width of the placeholder as written in code, delimiters included: id "table"
    /// gives "$table$", so 5 + 2 = 7, which equals the match length recorded by
    /// AnalyzeSubstitutionsInCode.
    /// </summary>
    public int Length
    {
      get { return id.Length + 2; }
    }

    public string Tooltip
    {
      get { return tooltip; }
    }

    public virtual object Clone()
    {
      SnippetSubstitution result = new SnippetSubstitution(id, tooltip);
      this.CopyTo(result);
      return result;
    }

    /// <summary>
    /// The clone gets its own list, so adding or removing positions on one copy leaves the other's
    /// list unchanged; the list entries themselves are not cloned here.
    /// </summary>
    public virtual void CopyTo(SnippetSubstitution substitution)
    {
      substitution.positions = new List<SubstitutionMatch>(positions);
    }
  }

  public class SnippetLiteral : SnippetSubstitution
  {
    private string defaultValue;

    public SnippetLiteral(string id, string tooltip, string defaultValue)
      : base(id, tooltip)
    {
      // A null or empty default becomes a single space, so a literal always has some text to
      // insert.
      this.defaultValue =  string.IsNullOrEmpty(defaultValue) ? " " : defaultValue;
    }

    public string DefaultValue
    {
      get { return defaultValue; }
    }

    public override object Clone()
    {
      SnippetLiteral result = new SnippetLiteral(Id, Tooltip, defaultValue);
      this.CopyTo(result);
      return result;
    }
  }

  public class SnippetObject : SnippetLiteral
  {
    private string type;

    public SnippetObject(string id, string tooltip, string defaultValue, string type)
      : base(id, tooltip, defaultValue)
    {
      this.type = type;
    }

    public string Type
    {
      get { return type; }
    }

    /// <summary>
    /// Passing the properties, not the fields, works because the base constructor already turned an
    /// empty default into a space, and passing that space again leaves it unchanged.
    /// </summary>
    public override object Clone()
    {
      SnippetObject result = new SnippetObject(Id, Tooltip, DefaultValue, type);
      this.CopyTo(result);
      return result;
    }
  }

  public class CodeSnippet : ICodeFragment, ICompletionItem, IFilterableItem, ICloneable
  {
    private const int CodeSnippetImageIndex = 601;

    private string filePath;
    private string author;
    private string title;
    private string tooltip;
    private string description;
    private string shortcut;
    private string complexShortcut;
    private string code;
    private string language;
    private string filename;
    private FragmentType type;

    /// <summary>
    /// Keyed by placeholder ID. Declarations from Literal and Object blocks replace earlier entries
    /// with the same ID, while AddLiteral throws on a duplicate ID.
    /// </summary>
    protected Dictionary<string, SnippetSubstitution> substitutions = new Dictionary<string, SnippetSubstitution>();

    public CodeSnippet(string filename, string title, string author, string description)
    {
      this.filename = filename;
      this.title = title;
      this.author = author;
      this.description = description;
    }

    /// <summary>
    /// Used when a snippet comes from disk; fields that the file lacks stay null.
    /// </summary>
    internal CodeSnippet(string path)
    {
      filePath = path;
      Load(path);
    }

    public IEnumerable<SnippetSubstitution> Substitutions
    {
      get
      {
        return substitutions.Values;
      }
    }

    public string FilePath
    {
      get
      {
        return filePath;
      }
    }

    public string Filename
    {
      get
      {
        return filename;
      }
    }

    /// <summary>
    /// A snippet without a title or code is invalid; Load clears the code when the XML cannot be
    /// parsed, which makes it invalid.
    /// </summary>
    public bool IsValid
    {
      get
      {
        return !string.IsNullOrEmpty(title) && !string.IsNullOrEmpty(code);
      }
    }

    public string Author
    {
      get
      {
        return author;
      }
    }

    public string Code
    {
      get
      {
        return code;
      }
      set
      {
        code = value;
      }
    }

    public string ComplexShortcut
    {
      get
      {
        return complexShortcut;
      }
      set
      {
        complexShortcut = value;
      }
    }

    public string Description
    {
      get
      {
        return description;
      }
      set
      {
        description = value;
      }
    }

    public string Shortcut
    {
      get
      {
        return shortcut;
      }
      set
      {
        shortcut = value;
      }
    }

    public string Title
    {
      get
      {
        return title;
      }
      set
      {
        title = value;
      }
    }

    public string ToolTip
    {
      get
      {
        return tooltip;
      }
    }

    public FragmentType Type
    {
      get
      {
        return type;
      }
      set
      {
        type = value;
      }
    }

    /// <summary>
    /// Throws KeyNotFoundException when no substitution has this ID.
    /// </summary>
    public SnippetSubstitution GetSubstitution(string id)
    {
      return substitutions[id];
    }

    public void AddLiteral(SnippetLiteral literal)
    {
      substitutions.Add(literal.Id, literal);
    }

    public void RemoveLiteral(string id)
    {
      substitutions.Remove(id);
    }

    /// <summary>
    /// Reads elements in document order, so a later Title, Code or other single-valued element
    /// replaces an earlier one. The substitution scan runs only after the whole file has been read,
    /// so that declared literals and objects already exist when their positions are added.
    /// </summary>
    public void Load(string path)
    {
      filename = Path.GetFileName(path);
      try
      {
        using (XmlTextReader reader = new XmlTextReader(path))
        {
          // With no resolver, external DTDs and entities referenced by the file are not fetched.
          reader.XmlResolver = null;
          while (reader.Read())
          {
            if (reader.NodeType == XmlNodeType.Element)
            {
              string nodeName = reader.Name;
              switch (nodeName)
              {
                case "Title":
                  title = ReadProperty(reader);
                  break;
                case "ToolTip":
                  tooltip = ReadProperty(reader);
                  break;
                case "Description":
                  description = ReadProperty(reader);
                  break;
                case "Author":
                  author = ReadProperty(reader);
                  break;
                case "Shortcut":
                  shortcut = ReadProperty(reader);
                  break;
                case "Literal":
                  LoadDeclaration(reader.ReadSubtree(), true);
                  break;
                case "Object":
                  LoadDeclaration(reader.ReadSubtree(), false);
                  break;
                case "Code":
                  language = reader.GetAttribute("Language");
                  code = ReadProperty(reader);
                  break;
                case "SnippetType":
                  string typeString = ReadProperty(reader);
                  if (!string.IsNullOrEmpty(typeString))
                  {
                    try
                    {
                      // Flags are combined with OR, so several SnippetType elements add up; a name
                      // that is not a FragmentType member is ignored.
                      type |= (FragmentType) Enum.Parse(typeof (FragmentType), typeString, true);
                    }
                    catch (ArgumentException)
                    {
                    }
                  }
                  break;
              }
            }
          }
        }

        // A file that names no recognized snippet type is treated as a plain code snippet.
        if (type == FragmentType.Unknown)
          type = FragmentType.CodeSnippet;

        AnalyzeSubstitutionsInCode();
      }
      catch (XmlException)
      {
        // A file that fails to parse is reported as invalid through IsValid.
        code = null;
      }
    }

    private void AnalyzeSubstitutionsInCode()
    {
      if (code == null)
      {
        return;
      }

      // Matches a non-empty run of word characters between two dollar signs, lazily and without
      // overlap. For "SELECT $col$ FROM $table$" it finds col at index 7, length 5, and table at
      // index 18, length 7. "$$" produces no match.
      Regex regex = new Regex("\\$(?<sub>(\\w|\\d)+?)\\$");
      MatchCollection subs = regex.Matches(code);

      foreach (Match match in subs)
      {
        string subsId = match.Groups["sub"].Value;
        SnippetSubstitution snippetSubstitution;

        // A placeholder used in code but never declared still gets an entry, with an empty
        // tooltip, so each occurrence has a substitution to attach to.
        if (substitutions.TryGetValue(subsId, out snippetSubstitution) == false)
        {
          snippetSubstitution = new SnippetSubstitution(subsId, string.Empty);
          substitutions.Add(subsId, snippetSubstitution);
        }

        snippetSubstitution.Positions.Add(new SubstitutionMatch()
        {
          Position = match.Index,
          Length = match.Length
        });
      }
    }

    /// <summary>
    /// Returns the value of the node right after the start tag, such as its text or CDATA content;
    /// a self-closing element gives an empty string.
    /// </summary>
    private string ReadProperty(XmlReader reader)
    {
      if (reader.IsEmptyElement)
        return string.Empty;

      reader.Read();
      return reader.Value;
    }

    /// <summary>
    /// Reads only the subtree of a single Literal or Object element. Child fields missing from it
    /// stay empty strings, and a literal's empty default then becomes a space in the SnippetLiteral
    /// constructor.
    /// </summary>
    private void LoadDeclaration(XmlReader reader, bool literal)
    {
      string id = string.Empty;
      string tooltip = string.Empty;
      string defaultValue = string.Empty;
      string type = string.Empty;

      while (reader.Read())
        if (reader.NodeType == XmlNodeType.Element)
          switch (reader.Name)
          {
            case "ID":
              id = ReadProperty(reader);
              break;
            case "ToolTip":
              tooltip = ReadProperty(reader);
              break;
            case "Default":
              defaultValue = ReadProperty(reader);
              break;
            case "Type":
              type = ReadProperty(reader);
              break;
          }

      SnippetSubstitution declaration;
      if (literal)
        declaration = new SnippetLiteral(id, tooltip, defaultValue);
      else
        declaration = new SnippetObject(id, tooltip, defaultValue, type);

      // The indexer is used rather than Add, so a repeated ID replaces the earlier declaration
      // instead of throwing.
      substitutions[id] = declaration;
    }

    #region ICompletionItem Members
    public int ImageIndex
    {
      get
      {
        return CodeSnippetImageIndex;
      }
    }

    public int OverlayIndex
    {
      get { return -1; }
    }

    /// <summary>
    /// The completion list shows the shortcut, and FilterParts filters on that same value.
    /// </summary>
    public string Text
    {
      get
      {
        return shortcut;
      }
    }

    public bool CanSelectAsBestMatch
    {
      get { return true; }
    }

    #endregion

    #region IFilterableItem Members

    public string[] FilterParts
    {
      get { return new string[] { Shortcut }; }
    }

    #endregion

    #region ICloneable Members

    /// <summary>
    /// Builds the copy through the public constructor rather than by loading, then copies the
    /// remaining fields. Each substitution is cloned through its virtual Clone, so literals and
    /// objects keep their type and their own position lists.
    /// </summary>
    public object Clone()
    {
      CodeSnippet snippet = new CodeSnippet(filename, title, author, description);
      snippet.code = code;
      snippet.complexShortcut = complexShortcut;
      snippet.filePath = filePath;
      snippet.language = language;
      snippet.shortcut = shortcut;
      snippet.tooltip = tooltip;
      snippet.type = type;
      foreach (KeyValuePair<string, SnippetSubstitution> pair in this.substitutions)
      {
        snippet.substitutions.Add(pair.Key, (SnippetSubstitution)pair.Value.Clone());
      }
      return snippet;
    }

    #endregion
  }
}
