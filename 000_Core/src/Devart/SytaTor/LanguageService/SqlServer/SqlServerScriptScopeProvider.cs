using System;
using System.Collections.Generic;
using System.Drawing;
using System.Linq;
using Devart.Shell;
using Devart.SytaTor.DeclarationRepository;
using Devart.SytaTor.LanguageService.Lexer;
using ScriptLocation = Devart.SytaTor.ScriptSupport.ScriptLocation;

namespace Devart.SytaTor.LanguageService.SqlServer
{
  /// <summary>
  /// SQL Server's script scopes, the SQL provider container's IScopeProviderFactory ("ScriptScopeProvider"; for
  /// "ServerScopeProvider" it gives a connection's scope, SqlServerServerScopeProvider; no file holds SQL Server's
  /// built-in declarations, so for another name it gives this provider too, which has no script there and adds no scope). No file holds the grammar's scope builder, so it reads a script's tokens: each
  /// statement (SELECT, INSERT, UPDATE, DELETE or MERGE at the outer level) is a query scope of the script, a
  /// SELECT in parentheses a child of its statement's, and each holds its table sources: a name after FROM, JOIN, a
  /// comma of the FROM list, UPDATE, INTO or DELETE, with its alias (AS optional) as an Alias, without one as a
  /// FromListItem named by the name's last part, each a reference to the table source of that name (a table
  /// variable too). A DECLARE at the outer level adds its variables to the script's scope: a table variable (a variable) with its
  /// columns, another variable with its type; a CREATE FUNCTION or PROCEDURE there its routine with its parameters, under
  /// owners of its database and schema.
  /// </summary>
  public class SqlServerScriptScopeProvider : IScriptScopeProvider, IScopeProviderFactory
  {
    private static readonly HashSet<string> Statements = new HashSet<string> { "select", "insert", "update", "delete", "merge" };
    private static readonly HashSet<string> SourceKeywords = new HashSet<string> { "from", "join", "update", "into", "delete" };
    private readonly Dictionary<string, ISqlTokenSource> scripts = new Dictionary<string, ISqlTokenSource>(StringComparer.OrdinalIgnoreCase);

    public IScopeProvider GetScopeProvider(string name)
    {
      return name == "ServerScopeProvider" ? new SqlServerServerScopeProvider() : (IScopeProvider)this;
    }

    public void SetScript(string moniker, ISqlTokenSource tokens)
    {
      lock (this.scripts)
        this.scripts[moniker] = tokens;
    }

    public IScope GetScope(string moniker)
    {
      ISqlTokenSource source;
      lock (this.scripts)
        if (!this.scripts.TryGetValue(moniker, out source) || !this.scripts.Remove(moniker)) // read once: the repository keeps the scope
          return null;
      List<SqlToken> tokens = new List<SqlToken>();
      while (source.NextToken())
        if (!((SqlToken)source.CurrentToken).IsHidden)
          tokens.Add((SqlToken)source.CurrentToken);
      ScriptScope root = new ScriptScope(ScriptScopeType.File, new ScriptLocation(Guid.Empty, moniker, new TextSpan(Point.Empty, tokens.Count > 0 ? tokens[tokens.Count - 1].End : Point.Empty), LocationType.Script));
      List<(int Depth, ScriptScope Scope, string Word)> open = new List<(int, ScriptScope, string)>(); // the open query scopes, their parenthesis depth and first word
      int depth = 0;
      bool fromList = false;
      for (int i = 0; i < tokens.Count; i++)
      {
        string word = SqlServerSyntaxSchema.Instance.IsKeyword(tokens[i].Type) ? tokens[i].Text.ToLowerInvariant() : null;
        if (word == "declare" && depth == 0)
        {
          Close(open, 0, tokens[i - (i > 0 ? 1 : 0)].End);
          i = AddVariables(root, tokens, i + 1) - 1;
          continue;
        }
        if (word == "create" && depth == 0)
        {
          Close(open, 0, tokens[i - (i > 0 ? 1 : 0)].End);
          i = AddRoutine(root, tokens, i + 1) - 1;
          continue;
        }
        if (SqlServerSyntaxSchema.Instance.IsUserVariable(tokens[i].Text) && root.GetDeclarations(DeclarationType.Variable).Any(d => string.Equals(d.Name, tokens[i].Text, StringComparison.OrdinalIgnoreCase)))
          (open.Count > 0 ? open[open.Count - 1].Scope : root).AddReference(new ScriptReference(tokens[i].Text, // a use of a DECLAREd variable, in its statement's scope
            ((IScriptLocation)root.Location).CreateNested(new TextSpan(tokens[i].Start, tokens[i].End)), Devart.SytaTor.ZalbeLia.CodeContexts.Variable));
        if (tokens[i].Text == "(")
          depth++;
        else if (tokens[i].Text == ")")
        {
          Close(open, depth, tokens[i].Start);
          depth--;
        }
        else if (word != null && Statements.Contains(word) && (depth == 0 ? (open.Count == 0 || word != "select" || !IsInsert(open)) : i > 0 && tokens[i - 1].Text == "("))
        {
          if (depth == 0)
            Close(open, 0, tokens[i - (i > 0 ? 1 : 0)].End);
          ScriptScope parent = open.Count > 0 ? open[open.Count - 1].Scope : root;
          ScriptScope scope = new ScriptScope(ScriptScopeType.Query | (depth > 0 ? ScriptScopeType.CorrelatedSubquery : ScriptScopeType.None),
            ((IScriptLocation)root.Location).CreateNested(new TextSpan(tokens[i].Start, ((IScriptLocation)root.Location).Span.End)));
          parent.AddScope(scope);
          open.Add((depth, scope, word));
        }
        if (open.Count == 0 || open[open.Count - 1].Depth != depth)
          continue;
        if (word != null)
          fromList = word == "from" || (fromList && word == "join");
        if ((word != null && SourceKeywords.Contains(word)) || (fromList && tokens[i].Text == ","))
          i = AddSource(open[open.Count - 1].Scope, tokens, i + 1) - 1;
      }
      return root;
    }

    private static bool IsInsert(List<(int Depth, ScriptScope Scope, string Word)> open)
    {
      return open[open.Count - 1].Word == "insert";
    }

    /// <summary>Ends the open scopes of that depth or deeper where the position is.</summary>
    private static void Close(List<(int Depth, ScriptScope Scope, string Word)> open, int depth, Point end)
    {
      while (open.Count > 0 && open[open.Count - 1].Depth >= depth)
      {
        ((IScriptLocation)open[open.Count - 1].Scope.Location).Span.End = end;
        open.RemoveAt(open.Count - 1);
      }
    }

    /// <summary>Adds the variables a DECLARE names from the index (a table variable with its columns, another with its
    /// type); returns the index after them.</summary>
    private static int AddVariables(ScriptScope scope, List<SqlToken> tokens, int index)
    {
      while (index + 1 < tokens.Count && SqlServerSyntaxSchema.Instance.IsUserVariable(tokens[index].Text))
      {
        SqlToken name = tokens[index++];
        if (string.Equals(tokens[index].Text, "as", StringComparison.OrdinalIgnoreCase) && index + 1 < tokens.Count)
          index++;
        bool table = string.Equals(tokens[index].Text, "table", StringComparison.OrdinalIgnoreCase);
        IScriptLocation location = ((IScriptLocation)scope.Location).CreateNested(new TextSpan(name.Start, name.End));
        TypedDeclaration variable = new TypedDeclaration(name.Text, DeclarationType.Variable,
          default(Devart.Windows.Forms.Drawing.ImageResource), table ? null : new DataTypeInfo(tokens[index].Text), location);
        scope.AddDeclaration(variable);
        int depth = 0;
        bool columnStart = false;
        for (index++; index < tokens.Count && (depth > 0 || tokens[index].Text == "("); index++)
        {
          if (table && columnStart && SqlServerSyntaxSchema.Instance.IsIdentifier(tokens[index].Type, false) && index + 1 < tokens.Count)
            variable.Members.Add(new ColumnDeclaration(tokens[index].Text, new DataTypeInfo(tokens[index + 1].Text), location) { Parent = variable });
          depth += tokens[index].Text == "(" ? 1 : tokens[index].Text == ")" ? -1 : 0;
          columnStart = depth == 1 && (tokens[index].Text == "(" || tokens[index].Text == ",");
        }
        if (index >= tokens.Count || tokens[index].Text != ",")
          break;
        index++;
      }
      return index;
    }

    /// <summary>Adds the routine a CREATE [OR ALTER] FUNCTION or PROCEDURE at the index declares (by its name's last
    /// part; a function with its result type) with its parameters; returns the index after them (of CREATE's next word
    /// for anything else).</summary>
    private static int AddRoutine(ScriptScope scope, List<SqlToken> tokens, int index)
    {
      int start = index - 1;
      if (index + 1 < tokens.Count && string.Equals(tokens[index].Text, "or", StringComparison.OrdinalIgnoreCase))
        index += 2;
      string kind = index < tokens.Count ? tokens[index].Text.ToLowerInvariant() : null;
      bool function = kind == "function";
      if (!function && kind != "procedure" && kind != "proc")
        return start + 1;
      string name = null;
      List<string> names = new List<string>();
      for (index++; index < tokens.Count && SqlServerSyntaxSchema.Instance.IsIdentifier(tokens[index].Type, false); index += 2)
      {
        names.Add(name = tokens[index].Text);
        if (index + 1 >= tokens.Count || tokens[index + 1].Text != ".")
        {
          index++;
          break;
        }
      }
      if (name == null)
        return index;
      IScriptLocation location = ((IScriptLocation)scope.Location).CreateNested(new TextSpan(tokens[start].Start, tokens[index - 1].End));
      TypedDeclaration routine = function ? new FunctionDeclaration(name, DeclarationType.Function, default(Devart.Windows.Forms.Drawing.ImageResource), null, location)
        : new TypedDeclaration(name, DeclarationType.Procedure, default(Devart.Windows.Forms.Drawing.ImageResource), null, location);
      // The types tree holds routines under a database and a schema: the routine stands under owners of the names it
      // gives them, one of each a name, an empty one standing for the current default owner of its kind.
      IDeclaration owner = null;
      foreach (DbObjectType ownerType in new DbObjectType[] { DeclarationType.Database, DeclarationType.Schema })
      {
        string ownerName = names.Count > (ownerType == DeclarationType.Database ? 2 : 1) ? names[names.Count - (ownerType == DeclarationType.Database ? 3 : 2)] : string.Empty;
        IEnumerable<IDeclaration> siblings = owner == null ? scope.GetDeclarations(ownerType) : ((ICompositeDeclaration)owner).Members.GetMembersOfType(ownerType);
        IDeclaration next = siblings.FirstOrDefault(d => string.Equals(d.Name, ownerName, StringComparison.OrdinalIgnoreCase));
        if (next == null)
        {
          next = new ScriptVirtualOwner(ownerName, ownerType, scope.Location) { Invisible = ownerName.Length == 0, Parent = owner };
          if (owner == null)
            scope.AddDeclaration(next);
          else
            ((ICompositeDeclaration)owner).Members.Add(next);
        }
        owner = next;
      }
      routine.Parent = owner;
      ((ICompositeDeclaration)owner).Members.Add(routine);
      int depth = 0;
      for (; index < tokens.Count; index++)
      {
        string text = tokens[index].Text;
        if (depth == 0 && (string.Equals(text, "as", StringComparison.OrdinalIgnoreCase) || string.Equals(text, "with", StringComparison.OrdinalIgnoreCase) || string.Equals(text, "returns", StringComparison.OrdinalIgnoreCase)))
          break;
        depth += text == "(" ? 1 : text == ")" ? -1 : 0;
        if (depth < 0 || (function && depth == 0 && text == ")"))
        {
          index++;
          break;
        }
        if (SqlServerSyntaxSchema.Instance.IsUserVariable(text) && index + 1 < tokens.Count)
        {
          int type = string.Equals(tokens[index + 1].Text, "as", StringComparison.OrdinalIgnoreCase) && index + 2 < tokens.Count ? index + 2 : index + 1;
          routine.Members.Add(new ParameterDeclaration(text, new DataTypeInfo(tokens[type].Text), System.Data.ParameterDirection.Input, location) { Parent = routine });
        }
      }
      if (function && index + 1 < tokens.Count && string.Equals(tokens[index].Text, "returns", StringComparison.OrdinalIgnoreCase))
      {
        bool table = string.Equals(tokens[index + 1].Text, "table", StringComparison.OrdinalIgnoreCase) || SqlServerSyntaxSchema.Instance.IsUserVariable(tokens[index + 1].Text);
        routine.DataTypeInfo = table ? null : new DataTypeInfo(tokens[index + 1].Text);
        if (table)
          routine.Type = DeclarationType.TableValuedFunction;
        index += 2;
      }
      return index;
    }

    /// <summary>Adds the table source (a dotted name, AS and an alias) that starts at the index; returns the index after it.</summary>
    private static int AddSource(ScriptScope scope, List<SqlToken> tokens, int index)
    {
      SqlServerSyntaxSchema schema = SqlServerSyntaxSchema.Instance;
      List<string> names = new List<string>();
      int start = index;
      while (index < tokens.Count && (schema.IsIdentifier(tokens[index].Type, false) || names.Count == 0 && schema.IsUserVariable(tokens[index].Text)))
      {
        names.Add(tokens[index++].Text);
        if (index + 1 < tokens.Count && tokens[index].Text == "." && schema.IsIdentifier(tokens[index + 1].Type, false))
          index++;
        else
          break;
      }
      if (names.Count == 0)
        return index;
      string alias = null;
      int asAt = index < tokens.Count && string.Equals(tokens[index].Text, "as", StringComparison.OrdinalIgnoreCase) ? index + 1 : index;
      if (asAt < tokens.Count && schema.IsIdentifier(tokens[asAt].Type, false))
      {
        alias = tokens[asAt].Text;
        index = asAt + 1;
      }
      IScriptLocation location = ((IScriptLocation)scope.Location).CreateNested(new TextSpan(tokens[start].Start, tokens[index - 1].End));
      IDeclaration variable = null; // a table variable is the one its DECLARE made (the types tree holds no table variables)
      for (IScriptScope outer = scope; outer != null && variable == null && names.Count == 1; outer = outer.ParentScope)
        variable = outer.GetDeclarations(DeclarationType.Variable).FirstOrDefault(d => string.Equals(d.Name, names[0], StringComparison.OrdinalIgnoreCase));
      DbObjectType kind = alias != null ? DeclarationType.Alias : DeclarationType.FromListItem;
      scope.AddDeclaration(variable != null ? new ReferenceDeclaration(variable, alias ?? names[0], kind, default(Devart.Windows.Forms.Drawing.ImageResource), location, false)
        : new ReferenceDeclaration(0, alias ?? names[names.Count - 1], kind, default(Devart.Windows.Forms.Drawing.ImageResource), location, names.ToArray(), DeclarationType.TablesSourceTypes));
      return index;
    }
  }
}
