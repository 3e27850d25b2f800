using System.Collections.Generic;
using System.Text;

namespace Devart.SytaTor
{
  /// <summary>
  /// Splits a qualified object name into its parts at the dots outside the converter's quotes
  /// (a skipped part, as in "db..t", stays an empty part).
  /// </summary>
  public static class SchemaObjectNameSplitter
  {
    public static string[] Split(this ISchemaObjectNameConverter converter, string name, bool clearQuotes = true, bool removeEmpty = false)
    {
      if (name == null)
        return null;
      var parts = new List<string>();
      var part = new StringBuilder();
      string begin = converter.IdentQuoteBegin, end = converter.IdentQuoteEnd;
      bool quoted = false;
      for (int i = 0; i < name.Length; i++)
      {
        char c = name[i];
        if (quoted)
        {
          // A doubled closing quote stands for the quote itself.
          if (!string.IsNullOrEmpty(end) && c == end[0])
          {
            if (i + 1 < name.Length && name[i + 1] == end[0])
              part.Append(c).Append(name[++i]);
            else
            {
              quoted = false;
              part.Append(c);
            }
          }
          else
            part.Append(c);
        }
        else if (!string.IsNullOrEmpty(begin) && c == begin[0])
        {
          quoted = true;
          part.Append(c);
        }
        else if (c == '.')
        {
          AddPart(converter, parts, part.ToString(), clearQuotes, removeEmpty);
          part.Length = 0;
        }
        else
          part.Append(c);
      }
      AddPart(converter, parts, part.ToString(), clearQuotes, removeEmpty);
      return parts.ToArray();
    }

    private static void AddPart(ISchemaObjectNameConverter converter, List<string> parts, string part, bool clearQuotes, bool removeEmpty)
    {
      part = part.Trim();
      if (removeEmpty && part.Length == 0)
        return;
      parts.Add(clearQuotes ? converter.ClearQuotes(part) : part);
    }
  }
}
