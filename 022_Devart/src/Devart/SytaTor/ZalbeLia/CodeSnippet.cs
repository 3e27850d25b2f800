/*
 * Loads a code snippet from an XML file and exposes it as a completion list item that is shown and
 * filtered by its shortcut. The internal path constructor calls Load. Load reads the header
 * fields, the Literal and Object declarations, and the code with its language. It then scans the
 * code for $id$ placeholders and records each occurrence on the matching substitution, creating a
 * bare substitution for any placeholder that was not declared. The public constructor builds an
 * unloaded snippet whose fields are set through properties. Clone copies the fields and clones
 * every substitution, so the copy gets its own substitution objects.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Xml;
using System.Text.RegularExpressions;

namespace Devart.SytaTor.ZalbeLia
{
  public class CodeSnippet : ICodeFragment, ICompletionItem, IFilterableItem, ICloneable
  {
    /// <summary>
    /// Keyed by substitution id. ReadSubstitution overwrites an existing id, while AddLiteral
    /// throws on a duplicate because Dictionary.Add does.
    /// </summary>
    protected Dictionary<string, SnippetSubstitution> substitutions = new Dictionary<string, SnippetSubstitution>();

    private string filePath;
    private string name;
    private string title;
    private string author;
    private string code;
    private string codeLanguage;
    private string complexShortcut;
    private string description;
    private string shortcut;
    private string tooltip;
    private FragmentType type;

    public CodeSnippet(string filename, string title, string author, string description)
    {
      this.name = filename;
      this.title = title;
      this.author = author;
      this.description = description;
    }

    internal CodeSnippet(string path)
    {
      this.filePath = path;

      Load(path);
    }

    public IEnumerable<SnippetSubstitution> Substitutions => substitutions.Values;

    public string FilePath => filePath;

    public string Filename => name;

    /// <summary>
    /// Returns false after a failed Load, because the XmlException handler clears code.
    /// </summary>
    public bool IsValid => !string.IsNullOrEmpty(title) && !string.IsNullOrEmpty(code);

    public string Author => author;

    public string Code
    {
      get => code;
      set => code = value;
    }

    public string ComplexShortcut
    {
      get => complexShortcut;
      set => complexShortcut = value;
    }

    public string Description
    {
      get => description;
      set => description = value;
    }

    public string Shortcut
    {
      get => shortcut;
      set => shortcut = value;
    }

    public string Title
    {
      get => title;
      set => title = value;
    }

    public string ToolTip => tooltip;

    public FragmentType Type
    {
      get => type;
      set => type = value;
    }

    /// <summary>
    /// Throws KeyNotFoundException when the id is absent, unlike the TryGetValue lookup used while
    /// filling positions.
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
    /// Malformed XML is swallowed and leaves the snippet invalid: code is cleared, other fields
    /// read before the error remain and positions are not filled. DTD processing is prohibited.
    /// </summary>
    public void Load(string path)
    {
      // The file name is set before parsing, so it is kept even when the XML fails to load.
      name = System.IO.Path.GetFileName(path);

      try
      {
        using (XmlTextReader reader = new XmlTextReader(path) { DtdProcessing = DtdProcessing.Prohibit })
        {
          while (reader.Read())
          {
            if (reader.NodeType != XmlNodeType.Element)
            {
              continue;
            }

            switch (reader.Name)
            {
              case "Title":
                {
                  title = ReadElement(reader);
                  break;
                }
              case "ToolTip":
                {
                  tooltip = ReadElement(reader);
                  break;
                }
              case "Description":
                {
                  description = ReadElement(reader);
                  break;
                }
              case "Author":
                {
                  author = ReadElement(reader);
                  break;
                }
              case "Shortcut":
                {
                  shortcut = ReadElement(reader);
                  break;
                }
              case "Literal":
                {
                  // ReadSubtree limits the nested reader to this element. Its inner ID, ToolTip
                  // and Default elements are consumed there, so they never reach the outer switch
                  // or overwrite the snippet's own tooltip.
                  ReadSubstitution(reader.ReadSubtree(), true);
                  break;
                }
              case "Object":
                {
                  ReadSubstitution(reader.ReadSubtree(), false);
                  break;
                }
              case "Code":
                {
                  // The Language attribute is read before ReadElement moves the reader off the
                  // element node, where GetAttribute could no longer see it.
                  codeLanguage = reader.GetAttribute("Language");
                  code = ReadElement(reader);
                  break;
                }
              case "SnippetType":
                {
                  string snippetTypeValue = ReadElement(reader);

                  if (!string.IsNullOrEmpty(snippetTypeValue))
                  {
                    try
                    {
                      // Values are OR-ed, so several SnippetType elements combine into one flag
                      // set. Parsing ignores case. An unknown name throws ArgumentException, which
                      // is dropped, so that element adds nothing.
                      type |= (FragmentType)Enum.Parse(typeof(FragmentType), snippetTypeValue, true);
                    }
                    catch (ArgumentException)
                    {
                    }
                  }
                  break;
                }
              default:
                {
                  break;
                }
            }
          }
        }

        // Falls back to Code when no SnippetType element moved the type off None.
        if (type == FragmentType.None)
        {
          type = FragmentType.Code;
        }

        // Runs after the whole file has been read, so declared Literal and Object entries already
        // exist and receive the positions. Undeclared placeholders get a plain SnippetSubstitution
        // with an empty tooltip.
        FillSubstitutionsPositions();
      }
      catch (XmlException)
      {
        code = null;
      }
    }

    private void FillSubstitutionsPositions()
    {
      if (code == null)
      {
        return;
      }

      // The lazy match takes the shortest run of word characters between two dollar signs. For
      // example, in "x = $name$;" it captures id "name" at Position 4 with Length 6, which equals
      // SnippetSubstitution.Length for that id.
      Regex regex = new Regex(@"\$(?<sub>(\w|\d)+?)\$");
      foreach (Match match in regex.Matches(code))
      {
        string id = match.Groups["sub"].Value;
        SnippetSubstitution substitution;
        if (!substitutions.TryGetValue(id, out substitution))
        {
          substitution = new SnippetSubstitution(id, string.Empty);
          substitutions.Add(id, substitution);
        }

        substitution.Positions.Add(new SubstitutionMatch() { Position = match.Index, Length = match.Length });
      }
    }

    private string ReadElement(XmlReader reader)
    {
      // An empty element such as <Shortcut/> has no child node, so it yields an empty string
      // instead of reading into the next element.
      if (reader.IsEmptyElement)
      {
        return string.Empty;
      }
      else
      {
        // Otherwise moves to the first child node and returns its value, which is the text or
        // CDATA content of a simple element.
        reader.Read();
        return reader.Value;
      }
    }

    /// <summary>
    /// Parts missing from the declaration stay empty strings, so a Literal without an ID is stored
    /// under the empty key.
    /// </summary>
    private void ReadSubstitution(XmlReader reader, bool isLiteral)
    {
      string id = string.Empty;
      string tooltip = string.Empty;
      string defaultValue = string.Empty;
      string type = string.Empty;
      while (reader.Read())
      {
        if (reader.NodeType != XmlNodeType.Element)
        {
          continue;
        }

        switch (reader.Name)
        {
          case "ID":
            {
              id = ReadElement(reader);
              break;
            }
          case "ToolTip":
            {
              tooltip = ReadElement(reader);
              break;
            }
          case "Default":
            {
              defaultValue = ReadElement(reader);
              break;
            }
          case "Type":
            {
              type = ReadElement(reader);
              break;
            }
          default:
            {
              break;
            }
        }
      }

      SnippetSubstitution snippetSubstitution;
      if (isLiteral)
      {
        snippetSubstitution = new SnippetLiteral(id, tooltip, defaultValue);
      }
      else
      {
        snippetSubstitution = new SnippetObject(id, tooltip, defaultValue, type);
      }

      // Indexer assignment lets a later declaration with the same ID replace an earlier one
      // instead of throwing.
      substitutions[id] = snippetSubstitution;
    }

    public int ImageIndex
    {
      get
      {
        return 601;
      }
    }
    public int OverlayIndex
    {
      get
      {
        return -1;
      }
    }
    /// <summary>
    /// The shortcut serves as both the list text and the only filter part, so the snippet list is
    /// matched by shortcut.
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
      get
      {
        return true;
      }
    }
    public string[] FilterParts
    {
      get
      {
        return new string[] { shortcut };
      }
    }

    public object Clone()
    {
      // Uses the public constructor, so no file is reloaded. The private fields are then copied
      // directly through the initializer.
      CodeSnippet snippet = new CodeSnippet(name, title, author, description)
      {
        code = code,
        complexShortcut = complexShortcut,
        filePath = filePath,
        codeLanguage = codeLanguage,
        shortcut = shortcut,
        tooltip = tooltip,
        type = type,
      };

      foreach (var sub in substitutions)
      {
        // Each substitution is cloned through its virtual Clone, so literals and objects keep
        // their concrete type and get their own positions list.
        snippet.substitutions.Add(sub.Key, (SnippetSubstitution) sub.Value.Clone());
      }

      return snippet;
    }
  }
}
