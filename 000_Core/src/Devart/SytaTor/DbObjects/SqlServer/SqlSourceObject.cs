using System;
using System.Text.RegularExpressions;
using Devart.Shell;

namespace Devart.SytaTor.DbObjects.SqlServer
{
  /// <summary>
  /// The base of the objects that SQL Server keeps as source text (views, procedures, functions, triggers):
  /// their CREATE statement is their text, and their ALTER statement is the same text with CREATE turned into ALTER.
  /// </summary>
  public abstract class SqlSourceObject : SqlDbObject
  {
    private static readonly Regex LeadingCreate = new Regex(@"\A(?:\s+|--[^\n]*(?:\n|\z)|/\*.*?\*/)*(CREATE)\b(?!\s+OR\s+ALTER\b)", RegexOptions.IgnoreCase | RegexOptions.Singleline);

    protected SqlSourceObject(IIocContainer container, string name, string database, string schema, IDataConnectionSupport connectionSupport, IServerInformation serverInformation)
      : base(container, name, database, schema, connectionSupport, serverInformation)
    {
    }

    /// <summary>The object's source: its CREATE statement as the server keeps it.</summary>
    public string Text { get; set; }

    public override string GetDdlText(IOptionGroup options)
    {
      return Text;
    }

    /// <summary>The source with its leading CREATE (after blanks and comments) turned into ALTER; a CREATE OR ALTER stays as written.</summary>
    public override string GetAlterText(IDbObject originalObject, IOptionGroup options)
    {
      if (string.IsNullOrEmpty(Text))
        return string.Empty;
      Match match = LeadingCreate.Match(Text);
      if (!match.Success)
        return Text;
      Group create = match.Groups[1];
      return Text.Substring(0, create.Index) + "ALTER" + Text.Substring(create.Index + create.Length);
    }
  }
}
