using System;
using System.Globalization;
using System.Text;

namespace Devart.Data.Oracle
{
  /// <summary>
  /// Schema-qualified names and the privilege texts of the queue administration calls, written
  /// from OracleQueue's callers: a name splits at its first dot outside quotes, a quoted part keeps
  /// its case, and a privilege is its name in upper case with words joined by '_' (Enqueue is
  /// ENQUEUE, ManageAny is MANAGE_ANY).
  /// </summary>
  internal static class OracleNames
  {
    /// <summary>Splits "schema.object"; schema is null when there is no prefix. unquote takes the quotes off.</summary>
    public static void Parse(string name, out string schemaName, out string objectName, bool unquote)
    {
      schemaName = null;
      objectName = name;
      if (name == null)
        return;
      bool quoted = false;
      for (int i = 0; i < name.Length; i++)
      {
        if (name[i] == '"')
          quoted = !quoted;
        else if (name[i] == '.' && !quoted)
        {
          schemaName = name.Substring(0, i).Trim();
          objectName = name.Substring(i + 1).Trim();
          break;
        }
      }
      if (unquote)
      {
        schemaName = OracleIdentifierUtils.UnquoteIdentifier(schemaName);
        objectName = OracleIdentifierUtils.UnquoteIdentifier(objectName);
      }
    }

    public static bool IsQuoted(string name)
    {
      return name != null && name.Length >= 2 && name[0] == '"' && name[name.Length - 1] == '"';
    }

    /// <summary>A catalog name as written in SQL: as it stands when the server keeps it so unquoted, else quoted.</summary>
    public static string MakeName(string name)
    {
      if (string.IsNullOrEmpty(name))
        return name;
      bool plain = name[0] >= 'A' && name[0] <= 'Z';
      foreach (char c in name)
        plain &= (c >= 'A' && c <= 'Z') || (c >= '0' && c <= '9') || c == '_' || c == '$' || c == '#';
      return plain ? name : OracleIdentifierUtils.QuoteIdentifier(name);
    }

    public static string ConvertQueuePrivilegeToString(QueuePrivilege privilege)
    {
      return ToText(privilege.ToString());
    }

    public static string ConvertSystemPrivilegeToString(SystemPrivilege privilege)
    {
      return ToText(privilege.ToString());
    }

    private static string ToText(string name)
    {
      StringBuilder text = new StringBuilder();
      for (int i = 0; i < name.Length; i++)
      {
        if (i > 0 && char.IsUpper(name[i]))
          text.Append('_');
        text.Append(char.ToUpperInvariant(name[i]));
      }
      return text.ToString();
    }
  }
}
