/*
 * Receives callbacks from the SQL grammar through Execute and turns them into SqlNode trees. It
 * keeps one current statement builder and one current expression parser, each with a stack of
 * suspended outer ones. This lets a nested statement or nested object reference be built
 * separately, after which the outer one resumes. A statement starts with CreateCmdAnalyzer and
 * ends with the GetResult callback, which also leaves the built node readable through GetResult().
 */
using System;
using System.Collections.Generic;
using Devart.Common;
using Devart.Data.Expressions;

namespace Devart.Data.Internal.Parser
{
  internal class SqlParserActions
  {
    private SqlExpressionParser _queryExpression;
    private Stack<SqlExpressionParser> _queryExpressions;
    private SqlNodeBuilderBase _commandAnalizer;
    private Stack<SqlNodeBuilderBase> _commandAnalyzers;
    private SqlNode _value;

    public SqlParserActions()
    {
      this._queryExpression = new SqlExpressionParser();
      this._queryExpressions = new Stack<SqlExpressionParser>();
      this._commandAnalyzers = new Stack<SqlNodeBuilderBase>();
    }

    public SqlNode GetResult() => this._value;

    private void SetResult(SqlNode value) => this._value = value;

    /// <summary>
    /// Codes without a case return null; CreateParm returns its node directly.
    /// </summary>
    public object Execute(eMethodCallback methodCode, params object[] args)
    {
      object obj = (object) null;
      switch (methodCode)
      {
        case eMethodCallback.CreateCmdAnalyzer:
          this.CreateCmdAnalyzer(args);
          break;
        case eMethodCallback.GetResult:
          obj = (object) this.CompleteCommand();
          break;
        case eMethodCallback.CreateDbObjectQue:
          this.CreateDbObjectQue(args);
          break;
        case eMethodCallback.CreateDbObject:
          obj = (object) this.CreateDbObject(args);
          break;
        case eMethodCallback.CreateDbName:
          obj = (object) this.CreateDbName(args);
          break;
        case eMethodCallback.CreateQueryExpr:
          this.CreateQueryExpr(args);
          break;
        case eMethodCallback.AddStatement:
          this.CreateStatementClause(args);
          break;
        case eMethodCallback.StatementStart:
          this.StatementStart(string.Empty);
          break;
        case eMethodCallback.StatementEnd:
          this.StatementEnd(string.Empty);
          break;
        case eMethodCallback.CreateParm:
          return this.CreateParm(args);
        case eMethodCallback.CreateClause:
          this.CreateClause(args);
          break;
        case eMethodCallback.CreateAli:
          obj = (object) this.CreateAli(args);
          break;
        case eMethodCallback.CreateScoping:
          obj = (object) this.CreateScoping(args);
          break;
      }
      return obj;
    }

    public void Validate()
    {
      // Any text left on the current builder is turned into a syntax error that names it; calling
      // this before any CreateCmdAnalyzer dereferences a null builder.
      if (!string.IsNullOrEmpty(this._commandAnalizer.Text))
        throw new InvalidOperationException(string.Format("You have an error in your SQL syntax: {0}.", (object) this._commandAnalizer.Text));
    }

    private void CreateCmdAnalyzer(object[] args)
    {
      StmtType stmtType = ParserHelper.GetArgument<StmtType>(args, 0);
      switch (stmtType)
      {
        case StmtType.Select:
          // Any current builder is pushed before it is replaced, so CompleteCommand can return to
          // it once the inner statement is built.
          this.SaveCurrentCmd(this._commandAnalizer);
          this._commandAnalizer = (SqlNodeBuilderBase) new SelectStatementBuilder();
          break;
        case StmtType.Insert:
          this.SaveCurrentCmd(this._commandAnalizer);
          this._commandAnalizer = (SqlNodeBuilderBase) new InsertStatementBuilder();
          break;
        case StmtType.Update:
          this.SaveCurrentCmd(this._commandAnalizer);
          this._commandAnalizer = (SqlNodeBuilderBase) new UpdateStatementBuilder();
          break;
        case StmtType.Delete:
          this.SaveCurrentCmd(this._commandAnalizer);
          this._commandAnalizer = (SqlNodeBuilderBase) new DeleteStatementBuilder();
          break;
        case StmtType.Call:
          this.SaveCurrentCmd(this._commandAnalizer);
          this._commandAnalizer = (SqlNodeBuilderBase) new StoredProcedureBuilder();
          break;
        // Other StmtType values throw without touching the builder stack.
        default:
          throw new InvalidOperationException(string.Format("Unsupported statement type: '{0}'.", (object) stmtType.ToString()));
      }
    }

    private SqlNode CompleteCommand()
    {
      // BuildNode runs on the innermost builder, and then the outer builder, if there is one,
      // becomes current again. With an empty stack the finished builder stays current, so Validate
      // and later callbacks still see it.
      this.SetResult(this._commandAnalizer.BuildNode());
      if (this._commandAnalyzers.Count > 0)
        this._commandAnalizer = this._commandAnalyzers.Pop();
      return this.GetResult();
    }

    private void SaveCurrentCmd(SqlNodeBuilderBase command)
    {
      if (command == null)
        return;
      this._commandAnalyzers.Push(command);
    }

    private SqlNode CreateDbObject(object[] args) => this._queryExpression.CreateNode(args);

    private void CreateDbObjectQue(object[] args)
    {
      string str = ParserHelper.GetArgument<string>(args, 0);
      // The "nested" argument, compared through ConnectionHelper.AreEqual, suspends the current
      // parser on the stack and starts a fresh one; any other argument resets and reuses the
      // current parser.
      if (ConnectionHelper.AreEqual(str, "nested", true))
      {
        this._queryExpressions.Push(this._queryExpression);
        this._queryExpression = new SqlExpressionParser();
      }
      else
        this._queryExpression.Reset();
    }

    private SqlNode CreateDbName(object[] args)
    {
      string str = ParserHelper.GetArgument<string>(args, 0);
      // The node is resolved before a "nested" pop, so it comes from the inner parser. Each nested
      // start must pair with a nested CreateDbName, because popping an empty stack throws
      // InvalidOperationException.
      SqlNode sqlNode = this._queryExpression.ResolveCurrent();
      if (ConnectionHelper.AreEqual(str, "nested", true))
        this._queryExpression = this._queryExpressions.Pop();
      return sqlNode;
    }

    private void CreateQueryExpr(object[] args) => this._queryExpression.SetOperand(ParserHelper.GetArgument<SqlNode>(args, 0));

    /// <summary>
    /// Argument 0 is the clause kind and argument 1 is the clause node.
    /// </summary>
    private void CreateStatementClause(object[] args) => this._commandAnalizer.ApplyClause(ParserHelper.GetArgument<StmtClauseType>(args, 0), ParserHelper.GetArgument<SqlNode>(args, 1));

    private void StatementStart(string obj)
    {
    }

    private void StatementEnd(string obj)
    {
    }

    private SqlNode CreateParm(object[] args) => this._commandAnalizer.BuildNodeFromArgs(args);

    /// <summary>
    /// Valid only while a SelectStatementBuilder is current; any other builder makes the cast throw
    /// InvalidCastException.
    /// </summary>
    private void CreateClause(object[] args) => ((SelectStatementBuilder) this._commandAnalizer).ApplyModifier(ParserHelper.GetArgument<string>(args, 0));

    private SqlNode CreateAli(object[] args)
    {
      SqlNode input = ParserHelper.GetArgument<SqlNode>(args, 0);
      string asAlias = ParserHelper.GetArgument<string>(args, 1);
      // Nodes that are not SqlInput come back unchanged, without the alias.
      if (input is SqlInput)
        ((SqlInput) input).Alias = asAlias;
      return input;
    }

    private SqlNode CreateScoping(object[] args)
    {
      SqlNode sqlNode = ParserHelper.GetArgument<SqlNode>(args, 0);
      // Follows the same pattern as CreateAli: only SqlInput nodes are marked, and every node is
      // returned.
      if (sqlNode is SqlInput)
        ((SqlInput) sqlNode).Scoped = true;
      return sqlNode;
    }
  }
}
