using System;
using Devart.Data.MySql;
using Devart.Shell;
using Devart.SytaTor.Common.MySql;

namespace Devart.SytaTor.MySql
{
  /// <summary>
  /// The MySQL provider's SQL executor (ISqlExecutor of its container): 002's executor on a MySQL connection
  /// support, which the SQL document runs its scripts through and 006's profiler runs a statement through on its
  /// own connection (ExternalConnection); when the run is over its readers are closed, which ReaderClosed tells.
  /// </summary>
  internal class MySqlExecutor : SqlExecutor, IMySqlExecutor
  {
    public MySqlExecutor()
      : this(false)
    {
    }

    /// <summary>The command the executor reads a script's parameters into (002's UpdateParameters, before each run).</summary>
    protected MySqlExecutor(bool nested)
      : base(nested)
    {
      paramCommand = new MySqlExtendedCommand();
    }

    public event MySqlDataReaderClosedEventHandler ReaderClosed;

    protected override Guid EditorFactoryId
    {
      get { return Constants.MySqlProviderId; }
    }

    protected override SqlExecutor CreateExecutor(bool nested)
    {
      return new MySqlExecutor(nested);
    }

    /// <summary>The lexer 002's executor reads a DROP, USE or CALL with to tell of a database change (MySQL's words).</summary>
    internal override Devart.Common.Lexer GetLexer(string text)
    {
      return new Devart.Common.Lexer(text, MySqlLexerData.Operators, MySqlLexerData.ReservedWords, Devart.Common.LexerBehavior.Default);
    }

    protected override void DoWork()
    {
      base.DoWork();
      if (ReaderClosed != null)
        ReaderClosed(this);
    }
  }
}
