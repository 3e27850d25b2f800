using System;
using System.Collections.Generic;
using System.Drawing;
using System.Linq;
using Devart.Shell;
using Devart.Shell.LanguageService;
using Devart.SytaTor.LanguageService;
using Devart.SytaTor.LanguageService.Lexer;

namespace Devart.SytaTor.SqlServer
{
  /// <summary>
  /// The syntax actions of the script object builder (016's ScriptObjectBuilder, 017's SqlScriptObjectBuilder) that
  /// SQL Server's source raises when it parses a script (SqlServerSource.Parse(ParseOptions, ISqlScriptState)), read
  /// over SQL Server's tokens: CREATE TABLE with its columns (type and sizes, NULL/NOT NULL, IDENTITY(seed, step)), its
  /// primary, unique and foreign keys, checks and a column's default, named or not; CREATE [UNIQUE] [NON]CLUSTERED INDEX
  /// with its table and columns; CREATE VIEW/PROCEDURE/FUNCTION/TRIGGER by name (a routine's
  /// body between AS and the batch's end, a trigger's table, a view's SELECT, the object's text); GRANT/DENY/REVOKE;
  /// ALTER TABLE ... ADD a column or constraint (a default FOR its column). Names keep their
  /// parts (schema-qualified, a skipped part empty).
  /// </summary>
  internal class SqlServerScriptReader
  {
    private const uint Prefix = 0x80000, AlterObject = 0x80002, StartObject = 0x80003, EndObject = 0x80004, AddReference = 0x80005, SetProperty = 0x80006, CreateModel = 0x80007, CreateTypeReference = 0x80008,
      UpdateLocation = 0x8000C, StartBody = 0x80010, EndBody = 0x80011;

    private static readonly SqlServerTokenSourceProvider Tokenizer = new SqlServerTokenSourceProvider();

    private readonly List<SqlToken> tokens = new List<SqlToken>();
    private readonly string[] lines;
    private readonly ISyntaxActionTarget target;
    private int index;
    private bool objectOpen; // a view, routine or trigger that the batch's end closes
    private bool bodyOpen;

    private SqlServerScriptReader(string text, ISyntaxActionTarget target)
    {
      this.lines = text.Replace("\r\n", "\n").Split('\n');
      this.target = target;
      ISqlTokenSource source = Tokenizer.GetTokens(text, true);
      while (source.NextToken())
        this.tokens.Add((SqlToken)source.CurrentToken);
    }

    /// <summary>Raises the actions of the text to the builder's target of each provider that gives one for the parse.</summary>
    public static void Raise(IEnumerable<ISyntaxTargetProvider> providers, ParseOptions options, string text)
    {
      foreach (ISyntaxTargetProvider provider in providers.ToArray())
      {
        ISyntaxActionTarget target = provider.BeforeParse(options);
        if (target == null)
          continue;
        try
        {
          if (target.Prefix == Prefix) // the builder's actions go to the builder's targets only
            new SqlServerScriptReader(text ?? string.Empty, target).Read();
        }
        finally
        {
          provider.AfterParse(target);
        }
      }
    }

    private void Read()
    {
      while (this.index < this.tokens.Count)
      {
        if (this.Is("GO") && (this.index == 0 || this.tokens[this.index - 1].End.Y < this.Token.Start.Y))
        {
          this.CloseObject(this.index - 1);
          this.index++;
        }
        else if (this.Is("CREATE"))
          this.ReadCreate();
        else if (this.Is("GRANT") || this.Is("DENY") || this.Is("REVOKE"))
          this.ReadPermission();
        else if (this.Is("ALTER") && this.Is("TABLE", 1) && !this.objectOpen)
          this.ReadAlterTable();
        else
          this.index++;
      }
      this.CloseObject(this.tokens.Count - 1);
    }

    private SqlToken Token
    {
      get { return this.tokens[this.index]; }
    }

    private bool Is(string text, int offset = 0)
    {
      int at = this.index + offset;
      return at < this.tokens.Count && string.Equals(this.tokens[at].Text, text, StringComparison.OrdinalIgnoreCase);
    }

    private bool Take(string text)
    {
      if (!this.Is(text))
        return false;
      this.index++;
      return true;
    }

    private void Act(uint action, params object[] args)
    {
      this.target.DoAction(action, args);
    }

    private Point EndOf(int last)
    {
      return last >= 0 && last < this.tokens.Count ? this.tokens[last].End : Point.Empty;
    }

    private bool IsName
    {
      get
      {
        if (this.index >= this.tokens.Count)
          return false;
        char first = this.Token.Text[0];
        return char.IsLetter(first) || first == '_' || first == '#' || first == '[' || first == '"';
      }
    }

    /// <summary>A name's parts (shop..orders: shop, an empty part, orders), as written.</summary>
    private List<string> ReadName()
    {
      List<string> names = new List<string>();
      while (true)
      {
        if (this.Is("."))
          names.Add(string.Empty);
        else if (this.IsName)
          names.Add(this.tokens[this.index++].Text);
        if (!this.Take("."))
          return names;
      }
    }

    /// <summary>Past the element at the current token: to the next comma or closing parenthesis outside parentheses.</summary>
    private string Skip()
    {
      int start = this.index, depth = 0;
      for (; this.index < this.tokens.Count; this.index++)
      {
        if (depth == 0 && (this.Is(",") || this.Is(")")))
          break;
        depth += this.Is("(") ? 1 : this.Is(")") ? -1 : 0;
      }
      return start < this.index ? this.Cut(this.tokens[start].Start, this.tokens[this.index - 1].End) : string.Empty;
    }

    /// <summary>The parenthesized list at the current token, each item's text.</summary>
    private List<string> ReadList()
    {
      List<string> items = new List<string>();
      if (!this.Take("("))
        return items;
      while (this.index < this.tokens.Count && !this.Take(")"))
      {
        items.Add(this.Skip());
        this.Take(",");
      }
      return items;
    }

    private string Cut(Point start, Point end)
    {
      List<string> text = new List<string>();
      for (int y = start.Y; y <= end.Y && y < this.lines.Length; y++)
      {
        string line = this.lines[y];
        int from = y == start.Y ? Math.Min(start.X, line.Length) : 0;
        int to = y == end.Y ? Math.Min(end.X, line.Length) : line.Length;
        text.Add(line.Substring(from, Math.Max(to - from, 0)));
      }
      return string.Join(Environment.NewLine, text.ToArray());
    }

    private void ReadCreate()
    {
      int createAt = this.index;
      SqlToken create = this.tokens[this.index++];
      if (this.Is("OR") && this.Is("ALTER", 1))
        this.index += 2;
      if (this.Is("UNIQUE") || this.Is("CLUSTERED") || this.Is("NONCLUSTERED") || this.Is("INDEX"))
      {
        if (!this.bodyOpen) // in a routine's body the builder takes nothing
          this.ReadIndex(create, createAt);
        return;
      }
      string kind = this.Take("TABLE") ? "Table" : this.Take("VIEW") ? "View" : this.Take("PROCEDURE") || this.Take("PROC") ? "Procedure"
        : this.Take("FUNCTION") ? "Function" : this.Take("TRIGGER") ? "Trigger" : null;
      if (kind == null || this.bodyOpen && kind != "Table") // in a routine's body only a table (the builder takes nothing there)
        return;
      if (!this.bodyOpen)
        this.CloseObject(createAt - 1);
      this.Act(StartObject, create.Start);
      this.Act(CreateModel, kind, this.ReadName());
      if (kind == "Table")
      {
        this.ReadTable();
        this.Act(EndObject, this.EndOf(this.index - 1));
        return;
      }
      if (kind == "Trigger" && this.Take("ON") && !this.Is("DATABASE") && !this.Is("ALL"))
        this.Act(SetProperty, "Target", this.ReadName());
      this.objectOpen = true;
      if (kind == "View")
      {
        this.ReadViewQuery();
        return;
      }
      // The routine's body: from the first AS outside parentheses (not a parameter's "@p AS type") to the batch's end.
      for (int depth = 0; this.index < this.tokens.Count && !this.Is("GO"); this.index++)
      {
        depth += this.Is("(") ? 1 : this.Is(")") ? -1 : 0;
        if (depth == 0 && this.Is("AS") && this.tokens[this.index - 1].Type != Antlr.Runtime.TokenTypes.Variable && !this.Is("EXECUTE", -1) && !this.Is("EXEC", -1))
        {
          this.index++;
          this.Act(StartBody);
          this.bodyOpen = true;
          return;
        }
      }
    }

    /// <summary>A view's SELECT, after its options and AS to the batch's end: 016's "ViewQuery", read into the view's columns (a column list names them instead).</summary>
    private void ReadViewQuery()
    {
      for (int at = 0; !this.Is("(") && this.index + at < this.tokens.Count && !this.Is("GO", at); at++)
        if (this.Is("AS", at) && this.index + at + 1 < this.tokens.Count && !this.Is("GO", at + 1))
        {
          int last = at + 1;
          while (this.index + last + 1 < this.tokens.Count && !this.Is("GO", last + 1))
            last++;
          if (this.Is(";", last))
            last--;
          this.Act(SetProperty, "ViewQuery", this.Cut(this.tokens[this.index + at + 1].Start, this.tokens[this.index + last].End));
          return;
        }
    }

    /// <summary>
    /// ALTER TABLE name [WITH CHECK|NOCHECK] ADD column | [CONSTRAINT name] DEFAULT expr FOR column | constraint, ...: 017's alter object of
    /// the table, whose columns and constraints it makes the table's. Its other actions are not read.
    /// </summary>
    private void ReadAlterTable()
    {
      SqlToken alter = this.tokens[this.index];
      this.index += 2;
      List<string> names = this.ReadName();
      if (this.Is("WITH") && (this.Is("CHECK", 1) || this.Is("NOCHECK", 1)))
        this.index += 2;
      if (!this.Take("ADD"))
        return;
      // The statement's tokens alone (to a ; or the next statement), as a table's parentheses bound its CREATE.
      int end = this.index;
      for (int depth = 0; end < this.tokens.Count && (depth > 0 || !StatementStarts.Contains(this.tokens[end].Text.ToUpperInvariant())); end++)
        depth += this.tokens[end].Text == "(" ? 1 : this.tokens[end].Text == ")" ? -1 : 0;
      List<SqlToken> rest = this.tokens.GetRange(end, this.tokens.Count - end);
      this.tokens.RemoveRange(end, rest.Count);
      this.Act(StartObject, alter.Start);
      this.Act(AlterObject, "Table", names);
      do
      {
        string constraint = this.Take("CONSTRAINT") ? this.tokens[this.index++].Text : null;
        if (!this.ReadConstraint(constraint, false) && this.IsName && constraint == null && !this.Is("PERIOD"))
          this.ReadColumn();
        this.Skip();
      }
      while (this.Take(","));
      this.Act(EndObject, this.EndOf(this.index - 1));
      this.index = end;
      this.tokens.AddRange(rest);
    }

    private static readonly HashSet<string> StatementStarts = new HashSet<string> { ";", "GO", "CREATE", "ALTER", "DROP", "GRANT", "DENY", "REVOKE", "INSERT", "SELECT",
      "EXEC", "EXECUTE", "PRINT", "IF", "DECLARE", "USE", "BEGIN" };

    /// <summary>[UNIQUE] [CLUSTERED|NONCLUSTERED] INDEX name ON table (column [ASC|DESC], ...): 017's "Index" of the table.</summary>
    private void ReadIndex(SqlToken create, int createAt)
    {
      bool unique = this.Take("UNIQUE");
      bool? clustered = this.Take("CLUSTERED") ? true : this.Take("NONCLUSTERED") ? false : (bool?)null;
      if (!this.Take("INDEX") || !this.IsName || !this.Is("ON", 1))
        return;
      this.CloseObject(createAt - 1);
      string name = this.tokens[this.index].Text;
      this.index += 2;
      SqlToken first = this.Token;
      List<string> names = this.ReadName(); // the table's parts, then the index's name
      names.Add(name);
      this.Act(StartObject, create.Start);
      this.Act(CreateModel, "Index", names, new TextSpan(first.Start, this.EndOf(this.index - 1)));
      if (unique)
        this.Act(SetProperty, "IsUnique");
      if (clustered.HasValue)
        this.Act(SetProperty, "IsClustered", clustered.Value);
      if (this.Take("("))
        while (this.index < this.tokens.Count && !this.Take(")"))
        {
          SqlToken column = this.tokens[this.index++];
          this.Act(SetProperty, "AddColumn", column.Text, this.Is("DESC") || this.Is("ASC") ? this.Token.Text : null, new TextSpan(column.Start, column.End));
          this.Skip();
          this.Take(",");
        }
      this.Act(EndObject, this.EndOf(this.index - 1));
    }

    /// <summary>The view, routine or trigger still open ends at the token given (the batch's last).</summary>
    private void CloseObject(int last)
    {
      if (!this.objectOpen)
        return;
      if (this.bodyOpen)
        this.Act(EndBody);
      this.Act(UpdateLocation, this.EndOf(last), new Func<Point, Point, string>(this.Cut));
      this.Act(EndObject, this.EndOf(last));
      this.objectOpen = this.bodyOpen = false;
    }

    private void ReadTable()
    {
      if (!this.Take("("))
        return;
      while (this.index < this.tokens.Count && !this.Take(")"))
      {
        string constraint = this.Take("CONSTRAINT") ? this.tokens[this.index++].Text : null;
        if (!this.ReadConstraint(constraint, true) && this.IsName && constraint == null && !this.Is("INDEX") && !this.Is("FOREIGN") && !this.Is("PERIOD"))
          this.ReadColumn();
        this.Skip();
        this.Take(",");
      }
    }

    private void ReadColumn()
    {
      this.Act(StartObject, this.Token.Start);
      this.Act(CreateModel, "Column", this.tokens[this.index++].Text);
      if (!this.Is("AS"))
        this.Act(CreateTypeReference, this.ReadName(), this.ReadList());
      bool? notNull = null;
      while (this.index < this.tokens.Count && !this.Is(",") && !this.Is(")"))
      {
        string constraint = this.Take("CONSTRAINT") ? this.tokens[this.index++].Text : null;
        if (this.ReadConstraint(constraint, false))
          continue;
        if (this.Take("NOT") && this.Take("NULL"))
          notNull = true;
        else if (this.Take("NULL"))
          notNull = false;
        else if (this.Take("IDENTITY"))
        {
          this.Act(SetProperty, "IsIdentity");
          List<string> parameters = this.ReadList();
          if (parameters.Count == 2)
            this.Act(SetProperty, "IdentityParameters", parameters[0].Replace(" ", string.Empty), parameters[1].Replace(" ", string.Empty));
        }
        else if (this.Take("("))
        {
          this.Skip();
          this.Take(")");
        }
        else
          this.index++;
      }
      this.Act(SetProperty, "IsNotNull", notNull == true);
      this.Act(EndObject, this.EndOf(this.index - 1));
    }

    /// <summary>A primary or unique key, a check (a table's or a column's) or a column's default; false for anything else.</summary>
    private bool ReadConstraint(string name, bool ofTable)
    {
      bool primary = this.Is("PRIMARY") && this.Is("KEY", 1), foreign = this.Is("FOREIGN") && this.Is("KEY", 1) || this.Is("REFERENCES");
      if (!primary && !foreign && !this.Is("UNIQUE") && !this.Is("CHECK") && (ofTable || !this.Is("DEFAULT")) || foreign && this.bodyOpen) // a reference in a body would go to the routine
        return false;
      this.Act(StartObject, this.Token.Start);
      object[] names = name == null ? new object[0] : new object[] { name };
      if (foreign)
      {
        this.Act(CreateModel, new object[] { "ForeignKey" }.Concat(names).ToArray());
        if (this.Take("FOREIGN") && this.Take("KEY"))
          this.Act(SetProperty, "FK_OwnColumn", this.ReadList());
        else
          this.Act(SetProperty, "FK_OwnColumn"); // a column's own: the column
        if (this.Take("REFERENCES"))
        {
          SqlToken first = this.Token;
          List<string> table = this.ReadName();
          this.Act(AddReference, table, new TextSpan(first.Start, this.EndOf(this.index - 1)), DbObjectType.Table, "TargetObject");
          if (this.Is("("))
            this.Act(SetProperty, "FK_ReferencesColumn", this.ReadList());
        }
      }
      else if (this.Take("DEFAULT"))
      {
        this.Act(CreateModel, new object[] { "DefaultConstraint" }.Concat(names).ToArray());
        int start = this.index;
        if (!this.Take("-"))
          this.Take("+");
        if (!this.Is("("))
          this.index++;
        this.ReadList(); // a parenthesized value, or a function's arguments
        this.Act(SetProperty, "SetExpression", start < this.index ? this.Cut(this.tokens[start].Start, this.EndOf(this.index - 1)) : string.Empty);
        if (this.Take("FOR") && this.IsName) // an ALTER TABLE's default names its column
          this.Act(SetProperty, "Column", this.tokens[this.index++].Text);
        if (this.Is("WITH") && this.Is("VALUES", 1))
        {
          this.index += 2;
          this.Act(SetProperty, "WithValues");
        }
      }
      else if (this.Take("CHECK"))
      {
        this.Act(CreateModel, new object[] { "CheckConstraint" }.Concat(names).ToArray());
        if (this.Take("NOT") && this.Take("FOR"))
          this.index++;
        if (this.Take("("))
        {
          this.Act(SetProperty, "SetExpression", this.Skip());
          this.Take(")");
        }
      }
      else
      {
        this.Act(CreateModel, new object[] { "UniqueKey" }.Concat(names).ToArray());
        if (primary)
          this.Act(SetProperty, "IsPrimary");
        this.index += primary ? 2 : 1;
        if (!this.Take("CLUSTERED"))
          this.Take("NONCLUSTERED");
        if (ofTable)
          this.ReadList();
      }
      this.Act(EndObject, this.EndOf(this.index - 1));
      return true;
    }

    /// <summary>GRANT/DENY/REVOKE [GRANT OPTION FOR] permission [(columns)], ... [ON [class::]target [(columns)]] TO|FROM grantee, ...</summary>
    private void ReadPermission()
    {
      SqlToken statement = this.tokens[this.index++];
      this.Act(StartObject, statement.Start);
      this.Act(CreateModel, "Permission");
      this.Act(SetProperty, "State", statement.Text.ToUpperInvariant());
      if (this.Is("GRANT") && this.Is("OPTION", 1) && this.Is("FOR", 2))
        this.index += 3;
      while (this.IsName && !this.Is("ON") && !this.Is("TO") && !this.Is("FROM"))
      {
        List<string> words = new List<string>();
        while (this.IsName && !this.Is("ON") && !this.Is("TO") && !this.Is("FROM"))
          words.Add(this.tokens[this.index++].Text.ToUpperInvariant());
        this.Act(SetProperty, "Permission", string.Join(" ", words.ToArray()), this.Is("(") ? this.ReadList() : null);
        if (!this.Take(","))
          break;
      }
      if (this.Take("ON"))
      {
        string type = null;
        if (this.Is(":", 1) && this.Is(":", 2))
        {
          type = this.Token.Text.ToUpperInvariant();
          this.index += 3;
        }
        List<string> names = this.ReadName();
        this.Act(SetProperty, "Target", names, this.Is("(") ? this.ReadList() : null, type);
      }
      if (this.Take("TO") || this.Take("FROM"))
        do
          if (this.IsName)
            this.Act(SetProperty, "Grantee", this.tokens[this.index++].Text);
        while (this.Take(","));
      this.Act(EndObject, this.EndOf(this.index - 1));
    }
  }
}
