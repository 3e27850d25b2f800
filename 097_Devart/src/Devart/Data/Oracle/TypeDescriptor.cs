/*
 * Describes a referenced type by its source object name, splitting a quoted database link off that
 * name, and holds name groups with lookups by name.
 */
using Devart.Common;
using System.Collections.Generic;

namespace Devart.Data.Oracle
{
  internal class TypeDescriptor
  {
    public ObjectName2 Source;
    public int Position;
    public List<NameGroup> Groups;
    public Dictionary<string, List<NameGroup>> GroupsByName;
    public Dictionary<string, int> IndexByName;
    public NameGroup DefaultGroup;
    private string dbLink;

    /// <summary>
    /// A name of the form "TYPE"@"LINK" is split at the three-character sequence "@". Example:
    /// "EMP_T"@"REMOTE" has 16 characters with the separator at index 6, so DbLink becomes REMOTE
    /// (from index 9, length 6) and source.Name becomes EMP_T, with the outer quotes dropped. When
    /// there is no separator, or the name is null, DbLink is empty and the name is not changed.
    /// </summary>
    public TypeDescriptor(ObjectName2 source)
    {
      this.Source = source;
      string text = source.Name;
      if (text != null)
      {
        int index = text.IndexOf("\"@\"");
        if (index >= 0)
        {
          this.dbLink = text.Substring(index + 3, text.Length - index - 4);
          source.Name = text.Substring(1, index - 1);
        }
        else
          this.dbLink = "";
      }
      else
        this.dbLink = "";
      this.Groups = new List<NameGroup>();
      this.GroupsByName = new Dictionary<string, List<NameGroup>>();
      this.IndexByName = new Dictionary<string, int>();
    }

    public string Schema
    {
      get
      {
        return this.Source.Schema;
      }
      set
      {
        this.Source.Schema = value;
      }
    }

    public string Text
    {
      get
      {
        return this.Source.Name;
      }
      set
      {
        this.Source.Name = value;
      }
    }

    public string DbLink
    {
      get
      {
        return this.dbLink;
      }
      set
      {
        this.dbLink = value;
      }
    }

    public string Alias
    {
      get
      {
        return this.Source.Alias;
      }
      set
      {
        this.Source.Alias = value;
      }
    }
  }
}
